/*
 * Ticking read loads the UFO JSON array into data on the next frame.
 */
using UnityEngine;
using Plugins.Json;

public class UfoDataGenerator : MonoBehaviour
{
	public bool read = false;
    public bool write = false;

    public UfoData[] data;

    void Update()
    {
        if (read)
        {
			// The flag is cleared before loading, so a load that throws is not retried every
			// frame.
			read = false;
            TextAsset text = Resources.Load(ResourcesManager.Path.UfoData,typeof(TextAsset)) as TextAsset;
            data = JsonInterface.DeserializeObject<UfoData[]>(text.text);
            
        }
    }
}
