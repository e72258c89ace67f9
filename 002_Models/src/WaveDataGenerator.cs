/*
 * Ticking read loads waves 1, 2, 3 and onward into waves while each file exists, then clears the
 * flag.
 */
using UnityEngine;
using Plugins.Json;
using System.Collections.Generic;

public class WaveDataGenerator : MonoBehaviour
{
	public bool read = false;
    public WaveData[] waves;

    void Update()
    {
        if (read)
        {
            List<WaveData> list = new List<WaveData>();

            // Stops at the first missing id, so with files 1, 2 and 4 only waves 1 and 2 are
            // loaded.
            for (int i = 1; WaveData.Exists(i); ++i)
            {
                WaveData data = new WaveData(i);
                list.Add(data);
            }

            waves = list.ToArray();
            read = false;
        }
    }
}
