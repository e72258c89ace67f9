/*
 * Tracks the in-game scene's status as bit flags and passes each change to the subclass through
 * sceneStatusChanged, while ticking the shared game controller every frame. Start registers the
 * instance through the base class before entering Ready, and a subclass is expected to assign
 * _gameController before the first Update.
 */
using UnityEngine;


public abstract class IngameManager : Manager
{
    #region            status of game

    // flag of game
    public enum Status
    {
        Ready = 1 << 0,
        Playing = 1 << 1,
        Pause = 1 << 2,
        BossNotice = 1 << 3,
        ToBeEnd = 1 << 4,
        End = 1 << 5,
        Lose = 1 << 6,
        Win = 1 << 7,
        Unlock = 1 << 8,
        Skill = 1 << 9,
        /// <summary>
        /// Skilling and SkillingToPlay keep the Skill bit and add their own bit, so Skilling is 512
        /// | 1024 = 1536; a switch on the exact value still tells them apart.
        /// </summary>
        Skilling = Skill | 1 << 10,
        SkillingToPlay = Skill | 1 << 11,
    }

    // record previous status
    private Status _statusPrevious;
    public Status statusPrevious
    {
        get { return _statusPrevious; }
    }

    // record current status
    private Status _statusCurrent;
    public Status statusCurrent
    {
        get { return _statusCurrent; }
        set
        {
            // The old value is saved as previous before the new one is stored, and the hook runs
            // even when the value is unchanged.
            _statusPrevious = _statusCurrent;
            _statusCurrent = value;
            sceneStatusChanged();
        }
    }


    #endregion

    #region            implemented abstract

    // called at sceneStatusChanged instantly
    protected abstract void sceneStatusChanged();

    #endregion


    #region            manager

    public static new IngameManager instance
    {
        get { return (IngameManager)_instance; }
    }
    #endregion


    #region            life cycle

    // initial member and obtain instance of ingame manager
    protected override void Start()
    {
        base.Start();

        statusCurrent = Status.Ready;
    }

    protected override void Update()
    {
        base.Update();

        // update gameController
        _gameController.Update();
    }
    #endregion


    protected IngameGUIManager _guiManager;
    protected GameController _gameController;
}
