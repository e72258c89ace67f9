/*
 * Builds and runs one stage. Start reads the stage number from the level name, sets up the skill
 * manager, GUI manager and game controller, and wires every Shooter to them. Only then does it let
 * the base class register the instance and enter Ready, before switching to Playing. Each status
 * change is passed to both the GUI manager and the controller, game events are forwarded to the
 * GUI, and touches are routed by status.
 */
using UnityEngine;
using Models;


public class NormalIngameManager : IngameManager
{
    public SkillManager skillManager;

    // manager of ingame sceen
    public new static NormalIngameManager instance
    {
        get { return (NormalIngameManager)_instance; }
    }


    #region            attribute and refer

    // record current stage
    public int stage
    {
        get { return _stage; }
    }
    private int _stage;

    // refer of IngameGUIManager
    protected NormalIngameGUIManager guiManager
    {
        get { return (NormalIngameGUIManager)_guiManager; }
        set { _guiManager = value; }
    }

    // refer of GameController
    protected NormalGameController gameController
    {
        get { return (NormalGameController)_gameController; }
        set { _gameController = value; }
    }
    #endregion


    #region            implement abstract

    // stage status changed
    protected override void sceneStatusChanged()
    {
        if (guiManager != null)
        {
            guiManager.StatusChange(statusPrevious, statusCurrent);
        }

        if (gameController != null)
        {
            gameController.StatusChange(statusPrevious, statusCurrent);
        }
    }
    #endregion

    #region            action at game condition

    public void UfoDieAt(Ufo ufo, Vector2 pos)
    {
        if (guiManager != null)
        {
            // The coin count is the UFO's max HP rounded to an int; for example, 7.6 gives 8
            // coins.
            guiManager.SqueezeCoin(pos, Mathf.RoundToInt(ufo.GetMaxHp()));
        }
    }
    public void LifeCurrent(int life, int lifeMax)
    {
        if (guiManager != null)
        {
            guiManager.LifeCurrent(life, lifeMax);
        }
    }

    public void DisplayMessageWave(int wave)
    {
        if (guiManager != null)
        {
            // Wave numbers are shown within a cycle of ten: wave 13 shows 3, and wave 20 shows 10
            // instead of 0.
            wave %= 10;
            if (wave == 0)
            {
                wave = 10;
            }
            guiManager.DisplayMessageWave(wave);
        }
    }

    public void DisplayMessageWarning(bool shouldDisplay)
    {
        if (guiManager != null)
        {
            guiManager.DisplayMessageWarning(shouldDisplay);
        }
    }

    public void DisplayBossNotice(int index)
    {
        if (guiManager != null)
        {
            guiManager.DisplayBossNotice(index);
        }
    }
    #endregion


    #region            life cycle 

    protected override void Start()
    {
        // init private member
        _stage = int.Parse(Application.loadedLevelName.Replace("Ingame_stage", string.Empty));
        skillManager = new SkillManager();

        // init GUI
        KGui.KGuiBase.InitUnder(camera, transform);

        // create gui camera and add script on it
        Camera c = GUIManager.CreateCamera();
        guiManager = c.gameObject.AddComponent<NormalIngameGUIManager>();


        // init camera
        Transform prefab = ResourcesManager.Load<Transform>("Prefabs/Ingame/IngameCamera");
        Transform tranCamera = Instantiate(prefab) as Transform;
        gameController = new NormalGameController(tranCamera.camera, stage);


        // init other refer
        var shooters = Find.AllTypeOf<Shooter>();
        foreach (var shooter in shooters) 
        {
            // Hits from each shooter go to the controller and its touches go to TouchOnScreen, so
            // the controller has to exist before this loop runs.
            shooter.hitReceiver = gameController.UfoHitListener;
            shooter.TouchScreenPosition = TouchOnScreen;
        }


        // Runs after the GUI manager and controller are assigned, so the Ready change made during
        // base start-up reaches both of them.
        base.Start();
        
        // play background music
        AudioPlayer.PlayBGM(AudioPlayer.Clip.IngameBG);

        // change status to Playing
        statusCurrent = Status.Playing;
    }

    protected override void Update()
    {
        base.Update();
        switch (statusCurrent)
        {
            case Status.Playing:
                // Skill timing advances only in Playing, so pause, boss notice and the skill
                // states freeze it.
                skillManager.Update(Time.deltaTime);
                break;
        }
    }

    #endregion

    #region            private method

    // handler when finger touch screen
    void TouchOnScreen(TouchPhase phase, Vector2 pos)
    {
        switch (statusCurrent)
        {
            // During Skilling only a touch's Began phase is used to place the skill, in both the
            // GUI and the controller. In Playing every phase goes to the GUI, and all other
            // statuses ignore touches.
            case Status.Skilling:
                switch (phase)
                {
                    case TouchPhase.Began:
                        guiManager.HoldSkillAtScreen(pos);
                        gameController.HoldSkillAtScreen(pos);
                        break;
                }
                break;

            case Status.Playing:
                guiManager.HitAtScreen(pos, phase);
                break;
        }
    }
    #endregion
}
