using UnityEngine;
using KGui;

public class ScalePrefabScene :MonoBehaviour  
{
    // Use this for initialization
    void Start()
    {
        

		// The GUI layer is set up with this object's camera before the scene's buttons are
		// registered.
		KGuiBase.InitUnder(camera);

        KUIButtonManager.AddAllSenceButtons(null);

    }
	
    // Update is called once per frame
    void Update()
    {
    }
}
