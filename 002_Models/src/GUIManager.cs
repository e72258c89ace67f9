/*
 * Base for GUI controllers that sit on a camera. CreateCamera spawns the GUI camera prefab. Start
 * binds the KUIButtons returned by Find.AllTypeOf to the subclass's ButtonHandler through
 * KUIButtonManager.
 */
using System.Collections;
using System.Collections.Generic;
using KGui;
using UnityEngine;


[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(KUIButtonManager))]
public abstract class GUIManager : MonoBehaviour
{
    public static Camera CreateCamera()
    {
        Transform tranCamera = ResourcesManager.Load<Transform>("Prefabs/GUI/GUICamera");
        return (Instantiate(tranCamera) as Transform).camera;
    }

    protected virtual void Start()
    {
        // init KGui for this camera
        KGUISetup();
    }

    /// <summary>
    /// A button that already has a listener keeps it, since AddButton sets the delegate only when
    /// none is set. tran is passed on to KGuiBase.InitUnder and may be null.
    /// </summary>
    protected void KGUISetup(Transform tran = null)
    {
        KGuiBase.InitUnder(this.camera, tran);

        KUIButton[] arrayButton = Find.AllTypeOf<KUIButton>();
        foreach (KUIButton button in arrayButton)
        {
            // register button event
            KUIButtonManager.AddButton(button, this.ButtonHandler);
        }
    }

    private IEnumerator KGUISetupSyn(Transform tran = null)
    {
        yield return null;

        KGuiBase.InitUnder(this.camera, tran);

        KUIButton[] btns = Find.AllTypeOf<KUIButton>();
        foreach (KUIButton b in btns)
        {
            // register button event
            KUIButtonManager.AddButton(b, ButtonHandler);
        }
    }

    protected abstract void ButtonHandler(KUIButton sender, KUIButton.Event status);
}
