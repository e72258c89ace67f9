using KGui;

/// <summary>
/// Base class for ingame GUI
/// </summary>
public abstract class IngameGUIManager : GUIManager
{
    /// <summary>
    /// Registration is skipped on purpose so buttons are not registered again from another class.
    /// </summary>
    protected override void Start()
    {
        //Do not call base.Start() to avoid to register againt again in another class
    }

    public abstract void StatusChange(IngameManager.Status fromStatus, IngameManager.Status toStatus);

    /// <summary>
    /// Does nothing, so events reaching this handler are not passed on.
    /// </summary>
    protected override void ButtonHandler(KUIButton sender, KUIButton.Event status)
    {
        //Block to prevent to pass to another class
    }
}
