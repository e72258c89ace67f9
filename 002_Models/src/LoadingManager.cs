/*
 * Runs between scenes. It tears down the scene being left, except its own hierarchy and the plugin
 * objects, then picks a loading picture from the pair of scene names, holds it for two seconds and
 * loads the target scene. SceneManager.currentScene already names the target here, and its
 * previous names the scene being left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Plugins.Ad;
using Plugins.GoogleAnalytics;
using Plugins.Purchase;
using Plugins.Scoreoid;
using UnityEngine;

public class LoadingManager : MonoBehaviour
{
    // used when transit scene
    public Transform tranLoading;

    // transform of this object
    private Transform tran;


    #region            life cycle

    private void Start()
    {
        tran = transform;
        StartCoroutine(LoadProcedure());
    }

    // load next scene
    private IEnumerator LoadProcedure()
    {
        // init tracking
        SolroLor.Init();
        // Waits one frame after tracking starts before the teardown begins.
        yield return null;

        // destroy objects which may incur trouble
        GameObject[] allObjects = Find.AllTypeOf<GameObject>();
        foreach (var g in allObjects)
        {
            if (g != null)
            {
                // just destroy objects which are not plugins
                if (g.transform.root != tran && g != AudioPlayer.GetGameObject() &&
                    g != GATracking.GetGameObject() && g != UnityIAP.GetGameObject() &&
                    g != ScoreoidConnector.GetGameObject() &&
                    g.GetComponent<Facebook.AbstractFacebook>() == null &&
                    g.GetComponent<AdColony>() == null)
                {
                    Destroy(g);
                }
            }
        }

        // destroy saprks
        SparkManager.DeleteAll();

        // stop all current sfx
        AudioPlayer.StopAllSFX();

        // release current unused sources
        Resources.UnloadUnusedAssets();

        // load material
        Material mat = null;
        // The key joins the previous name and the target name. For example, "MainMenu" +
        // "Ingame_stage4" gives "MainMenuIngame_stage4", which strips to "4" and loads
        // "Materials/Loading/Stage4_loading". Any other pair falls through to the optional story
        // picture.
        switch (SceneManager.currentScene.previous.name + SceneManager.currentScene.name)
        {
            case "SplashScreenMainMenu":
                mat = ResourcesManager.Load<Material>("Materials/Loading/SplashScreen");
                break;
            case "MainMenuIngame_stage1":
            case "MainMenuIngame_stage2":
            case "MainMenuIngame_stage3":
            case "MainMenuIngame_stage4":
            case "MainMenuIngame_stage5":
            case "MainMenuIngame_stage6":
            case "MainMenuIngame_stage7":
            case "MainMenuIngame_stage8":
            case "MainMenuIngame_stage9":
                mat =
                    ResourcesManager.Load<Material>("Materials/Loading/" +
                                                    string.Format("Stage{0}_loading",
                                                                  SceneManager.currentScene.name.Replace(
                                                                      "Ingame_stage", string.Empty)));
                break;
            default:
                mat = ResourcesManager.Load<Material>("Materials/Loading/story_loading_optional");
                break;
        }
        tranLoading.renderer.material = mat;

        // init gui
        KGui.KGuiBase.InitUnder(camera, null);

        // show loading idle
        yield return new WaitForSeconds(2.0f);

        Load(SceneManager.currentScene.name);
    }

    // enter next scene in the end
    private void Load(string scene)
    {
        // The banner ad is shown only when the target is the main menu and is hidden for every
        // other scene.
        if (scene == "MainMenu")
        {
            UnityAdmob.Show(true);
        }
        else
        {
            UnityAdmob.Show(false);
        }

        Application.LoadLevel(scene);
    }
    #endregion
}
