/*
 * Holds one wave definition, read from a JSON text asset under Data/WaveData named by its id.
 * Static helpers read the saved best wave and the maximum wave count, which is kept in its own
 * text asset, and group waves into stages of ten.
 */
using UnityEngine;
using Plugins.Json;
using System.IO;
using System.Security.Cryptography;

public class WaveData
{
    public int id;
    public float totalHp;
    public float interval;

    public UfoType[] ufoTypes;

    public string update;
    public string hash;

    public class UfoType
    {
        public int type;
        public int amount;
    }

    public WaveData()
    {
    }

    /// <summary>
    /// Loads wave id at once; if no asset exists, every field except id keeps its default.
    /// </summary>
    public WaveData(int id)
    {
        this.id = id;
        Load();
    }

    void Load()
    {
        TextAsset textAsset = Resources.Load(GetPath(id), typeof(TextAsset)) as TextAsset;
        if (textAsset != null)
        {
            var data = JsonInterface.DeserializeObject<WaveData>(textAsset.text);
            totalHp = data.totalHp;
            interval = data.interval;
            ufoTypes = data.ufoTypes;
            update = data.update;
            hash = data.hash;
        }
    }

    public static string GetDirectory()
    {
        return "Data/WaveData/";
    }

    public static string GetMaxWavePath()
    {
        return GetDirectory() + "MaxWaveNumber";
    }

    public static string GetPath(int id)
    {
        return GetDirectory() + id;
    }

    /// <summary>
    /// Checks the file on disk under Application.dataPath, not through Resources, so the answer
    /// depends on the project's asset folder being present.
    /// </summary>
    public static bool Exists(int id)
    {
        return File.Exists(Application.dataPath + "/Resources/" + GetPath(id) + ".txt");
    }

    public static int GetBestWave()
    {
        int retVal = 0;
        if (Prefs.HasKey(ResourcesManager.SaveKey.WaveData))
        {
            retVal = Prefs.GetInt(ResourcesManager.SaveKey.WaveData);
        }
        // Clamped to 0..max wave, so a saved value above the maximum reads as the maximum.
        retVal = Mathf.Clamp(retVal, 0, GetMaxWave());
        return retVal;
    }

    /// <summary>
    /// Ten waves make a stage: best wave 25 gives 24/10+1 = 3, wave 10 gives 1, and wave 0 also
    /// gives 1.
    /// </summary>
    public static int GetBestStage()
    {
        int retVal = GetBestWave() - 1;
        return Mathf.Max(1, retVal / 10 + 1);
    }

    /// <summary>
    /// Parses the asset text on each call; text that is not an integer throws.
    /// </summary>
    public static int GetMaxWave()
    {
        TextAsset textAsset = ResourcesManager.Load<TextAsset>(GetMaxWavePath());
        return int.Parse(textAsset.text);
    }

    public static int GetMaxStage()
    {
        int wave = GetMaxWave();
        // Integer division: 35 waves make 3 stages.
        return wave / 10;
    }
}
