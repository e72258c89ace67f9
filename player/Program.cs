// The start: a console program that plays the engine host's part. Commands on standard input, one a line:
// tap X Y | tap NAME | hold X Y SECONDS | key Escape | wait SECONDS | screen
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        // Game data goes to GAME_DATA_DIR when that is set, otherwise to a game-player folder
        // under the user's local application data.
        string dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-player");
        Host.Start(dataDir);
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // A null separator array splits on any whitespace and empty entries are dropped, so
            // "tap   100  200" gives three words.
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without being echoed.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            // Bad numbers, missing words (index past the end) and unknown key names print "?" and
            // the loop goes on; any other exception ends the program.
            try
            {
                Run(words);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
        if (EngineHost.QuitRequested) Console.WriteLine("(the game quit)");
        if (Host.WebServices != null) Host.WebServices.Stop();
        return 0;
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "tap":
                // A number after tap means a screen point; otherwise every word after tap, joined
                // by single spaces, is an object name, so "tap btn start" looks for "btn start".
                if (w.Length >= 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
                    Host.Tap(new Vector2(x, Number(w[2])));
                else if (!Host.Tap(string.Join(" ", w, 1, w.Length - 1)))
                    Console.WriteLine("? nothing named " + string.Join(" ", w, 1, w.Length - 1) + " can be tapped");
                break;
            case "hold":
                Host.Hold(new Vector2(Number(w[1]), Number(w[2])), Number(w[3]));
                break;
            case "key":
                // Key names are matched ignoring case, so "key escape" works.
                Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                break;
            case "wait":
                Host.Wait(Number(w[1]));
                break;
            case "screen":
                Console.Write(Host.ScreenText());
                break;
            default:
                Console.WriteLine("? commands: tap X Y | tap NAME | hold X Y SECONDS | key Escape | wait SECONDS | screen");
                break;
        }
    }
}
