/*
 * Keeps the coin balance in Prefs, saving after each change and returning the balance read back.
 */
using UnityEngine;

public class CoinManager
{
    static string Key = ResourcesManager.SaveKey.Coin;

    public static int Current()
    {
        if (Prefs.HasKey(Key))
        {
            return Prefs.GetInt(Key);
        }
        return 0;
    }

    public static int Add(int value)
    {
		Prefs.SetInt(Key, Current() + value);
        Prefs.Save();
		return Current();
    }

    public static int Reduce(int value)
    {
		// Floors at zero: 30 coins minus 50 saves 0.
		Prefs.SetInt(Key, Mathf.Max(0, Current() - value));
        Prefs.Save();
		return Current();
    }
}
