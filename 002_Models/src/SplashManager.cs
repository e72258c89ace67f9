/*
 * Runs the splash scene. It can wipe saved preferences and asks for the current user in the
 * background. It then fades the logo in and out, darkens the background and plays the opening
 * video. When the video finishes, it sets up the ad plugins and changes to the main menu a second
 * later. Everything after Start is driven by the LogoAppear coroutine and the video callback, so
 * the menu is reached only if that callback fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using KGui;
using Plugins;
using Plugins.Ad;
using Plugins.Scoreoid;
using UnityEngine;

public class SplashManager : MonoBehaviour
{
    // view of logo
    public MeshRenderer logo;

    // record user status
    public bool clearData;


    #region            Delete key

    // Delte key at PlayerPref. of user device
    private void DeleteKey()
    {
        // Wipes the saved keys that SaveKey.AllKeys lists when clearData is enabled; this must run
        // before the user lookup and anything else that reads them.
        Prefs.DeleteAll();
        Prefs.Save();
    }
    #endregion


    #region            life cycle

    private void Start()
    {
        // clearData is set on the component; when it is on, the wipe happens before the user
        // request is sent.
        if (clearData)
        {
            DeleteKey();
        }

        // get user at scoreoid

        SolravioUser.CurrentUser(GetUserCallback);

        KGuiBase.InitUnder(camera);

        StartCoroutine(LogoAppear());
    }

    private IEnumerator LogoAppear()
    {
        float colorInterval = 0;
        Color color = Color.white;

        color.a = 0.0f;
        colorInterval = 0.08f;

        // logo fades in
        color.a = 0.0f;
        // Alpha rises by 0.08 every 0.04 s, so the fade-in takes about half a second. The loop
        // overshoots past 1, and the next line snaps the logo to full white.
        while (color.a <= 1.0f)
        {
            logo.material.color = color;
            yield return new WaitForSeconds(0.04f);

            color.a += colorInterval;
        }
        logo.material.color = Color.white;

        // logo fades out
        yield return new WaitForSeconds(2.0f);

        color.a = 1.0f;
        // The fade-out mirrors the fade-in after a two-second hold, and the lines after the loop
        // leave the logo at alpha 0.
        while (color.a >= 0.0f)
        {
            logo.material.color = color;
            yield return new WaitForSeconds(0.04f);

            color.a -= colorInterval;
        }
        color.a = 0.0f;
        logo.material.color = color;

        // background goes darker
        color = Color.white;
        color.a = 1.0f;
        // Red, green, blue and alpha drop together by 0.08 per step from white, and the lines
        // after the loop set the camera background to plain black.
        while (color.a >= 0.0f)
        {
            camera.backgroundColor = color;
            yield return new WaitForSeconds(0.04f);

            color.r -= colorInterval;
            color.g -= colorInterval;
            color.b -= colorInterval;
            color.a -= colorInterval;
        }
        camera.backgroundColor = Color.black;

        // play video

        string path = String.Format("{0}/Video/Opening.mp4", Application.streamingAssetsPath);
        UnityVideo.Play(path,
                        true, UnityVideo.InterfaceOrientation.InterfaceOrientationLandscape, () =>
                                                                  {
                                                                      UnityAdmob.Init("YOUR_ADMOB_AD_UNIT_ID",
                                                                                      UnityAdmob.AdmobOrientation.AdmobOrientationPortrait,
                                                                                      UnityAdmob.
                                                                                          AdmobVerticalAlignment.
                                                                                          AdmobVerticalAlignmentTop,
                                                                                      UnityAdmob.
                                                                                          AdmobHorizontalAlignment.
                                                                                          AdmobHorizontalAlignmentCenter);

                                                                      // for video ad
                                                                      AdColony.Configure("1.0", "YOUR_ADCOLONY_APP_ID", new []{"YOUR_ADCOLONY_ZONE_ID"});

                                                                      // Invoke finds Load by its name string, so renaming
                                                                      // Load stops the scene change; it runs one second
                                                                      // after the video ends.
                                                                      Invoke("Load", 1);
                                                                  });
    }
    #endregion


    #region              get instance of user

    // callback when user is get from server
    static void GetUserCallback(Error error, SolravioUser user)
    {
        // The result is only logged; the error argument is not checked.
        Debug.Log("user is: " + user);
    }
    #endregion


    private void Load()
    {
        // change scene
        SceneManager.Change(new Scene("MainMenu")
                                {
                                    shouldBack = true
                                });
    }
}
