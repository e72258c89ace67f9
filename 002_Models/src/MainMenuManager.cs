/*
 * Drives the main menu: every scene button reports to one handler, and the sound, credit and start
 * buttons either toggle music or open a popup. While a popup is open all buttons are disabled, and
 * the field holding that popup stays non-null until its close callback clears it and re-enables
 * the buttons. Escape opens the exit popup only when all three fields are null, so popups never
 * stack.
 */
using System.Collections;
using System.Collections.Generic;
using PopUpMessage;
using SelectMenu;
using UnityEngine;

public class MainMenuManager : MonoBehaviour
{
    // button for turn on off sound
    public KGui.KUIButton btn_Sound;


    private ExitPopMessageManager exitManager;
    private CreditPopMessageManager creditManager;
    private SelectMenuManager selectMenu;


    private void Start()
    {
        // init GUI
        KGui.KGuiBase.InitUnder(camera);


        KGui.KUIButtonManager.AddAllSenceButtons(ButtonHandler);

        AudioPlayer.PlayBGM(AudioPlayer.Clip.IngameBG);

        // check bgm stasus
        btn_Sound.currentSituation = AudioPlayer.GetBGMSwitch() ? 0 : 1;
    }


    private void Update()
    {
        // quit when player wants
        if (Input.GetKeyDown(KeyCode.Escape) && exitManager == null && creditManager == null && selectMenu == null)
        {
            // Buttons are disabled before the exit popup appears and are re-enabled only in its
            // close callback, which also clears exitManager so Escape works again.
            KGui.KUIButtonManager.DisableAllButton();
            exitManager = ExitPopMessageManager.Create(camera, tranPopup =>
                                                                {
                                                                    exitManager = null;
                                                                    KGui.KUIButtonManager.EnableAllButton();
                                                                });
        }
    }

    private IEnumerator GuiSetup()
    {
        yield return null;
        KGui.KUIButtonManager.AddAllSenceButtons(ButtonHandler);
    }


    #region            popMessage

    // called when popup message destory
    void OnPopupDestroy()
    {
        // enable all previous buttons
        KGui.KUIButtonManager.EnableAllButton();
    }
    #endregion


    #region            button handler

    // handler for each buttons
    protected void ButtonHandler(KGui.KUIButton sender, KGui.KUIButton.Event status)
    {
        // Only the Released event is acted on; all other button events are ignored.
        switch (status)
        {
            case KGui.KUIButton.Event.Released:
                ButtonReleased(sender);
                break;
        }
    }

    // handler when button is released
    void ButtonReleased(KGui.KUIButton sender)
    {
        switch (sender.name)
        {
            case "btn_sound":
                // turn on or turn off sound
                AudioPlayer.SetBGMSwitch(!AudioPlayer.GetBGMSwitch(), AudioPlayer.Clip.IngameBG);
                sender.currentSituation = AudioPlayer.GetBGMSwitch() ? 0 : 1;
                break;

            case "btn_credit":
                KGui.KUIButtonManager.DisableAllButton();
                creditManager = CreditPopMessageManager.Create(camera, tranPopup =>
                                                                        {
                                                                            KGui.KUIButtonManager.EnableAllButton();
                                                                            creditManager = null;
                                                                        });
                break;

            case "btn_start":
                KGui.KUIButtonManager.DisableAllButton();

                // Opens the select menu directly on its stage page; its close callback takes no
                // argument, unlike the callbacks of the two popups.
                selectMenu = SelectMenuManager.CreateWithInitPage(camera, SelectMenuManager.Page.Stage,
                                                                  () =>
                                                                  {
                                                                      KGui.KUIButtonManager.EnableAllButton();
                                                                      selectMenu = null;
                                                                  });
                break;
        }

        // The click sound plays for every released scene button, including names not matched
        // above.
        AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
    }
    #endregion
}
