/*
 * Options dialog that applies sound, cursor, fullscreen, help, hint, mouse-wheel and language
 * changes right away, and then either saves them or rolls them back. OnEnable loads the current
 * values into the controls and takes a backup of the global save data. Ok then saves, while Cancel
 * restores that backup before closing. Update rewrites the game-mode and game-type labels every
 * frame, so changes made in the game-mode dialog show up. A child language panel holds one toggle
 * handler per language. Each handler switches the localization language, stores it in the save
 * data and refreshes the flag button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using TMPro;
using System;
using I2.Loc;
using DG.Tweening;

public class interfaceOptions : MonoBehaviour
{
    [Header("Language")]
    public List<Sprite> SpriteFlags = new List<Sprite>();
    /// <summary>
    /// Language uses fixed indexes into this list: 0 English, 1 Polish, 2 German, 3 Czech, 4
    /// Russian. The toggles must be assigned in that order.
    /// </summary>
    public List<Toggle> LanguageToggles = new List<Toggle>();
    

    public Slider SFXVolume;
    public Slider MusicVolume;
    

    [Header("Buttons")]
    public Toggle cbCustomCursor;
    public Toggle cbFullScreen;
    public Toggle cbZoomMouseWheel;
    public Toggle cbShowHelp;
    public Toggle cbShowHint;
    public TextMeshProUGUI labelGameMode;
    public TextMeshProUGUI labelGameType;
    public Image btFlag;
    public RectTransform LanguageGameObject;
    

    // Use this for initialization
    public void Awake()
    {
        // These three toggles are hidden on mobile but not removed, so the checks in OnEnable
        // still find them and set their values.
        cbCustomCursor.gameObject.SetActive(!Application.isMobilePlatform);
        cbFullScreen.gameObject.SetActive(!Application.isMobilePlatform);
        cbZoomMouseWheel.gameObject.SetActive(!Application.isMobilePlatform);
    }

    void OnEnable()
    {
        if (cbCustomCursor)
        {
            cbCustomCursor.isOn = Main.main.SaveData.CustomCursor;
        }

        if (cbFullScreen)
        {
            cbFullScreen.isOn = Main.main.SaveData.FullScreen;
        }

        // The help, hint and mouse-wheel settings belong to the active player, so they are skipped
        // when no player is loaded.
        if (Main.main.player != null)
        {
            cbShowHelp.isOn = Main.main.player.SaveData.ShowHelp;
            cbShowHint.isOn = Main.main.player.SaveData.ShowHint;
            if (cbZoomMouseWheel)
            {
                cbZoomMouseWheel.isOn = Main.main.player.MouseWheel;
            }
        }

        this.SFXVolume.value = Main.main.SaveData.SfxVolume;
        this.MusicVolume.value = Main.main.SaveData.MusicVolume;

        UpdateFlagSpriteOptions();
        // The backup is taken after the controls are filled in, so Cancel returns the global save
        // data to its state when the dialog opened.
        Main.main.SaveData.Backup();
    }

    public void OnDisable()
    {
        // AdjustInterface is called only when a level interface exists, meaning the dialog was
        // opened during play.
        if (LevelInterface.instance)
        {
            LevelInterface.instance.AdjustInterface();
        }
    }

    public void UpdateFlagSpriteOptions()
    {
        // The flag comes from GameLanguage, so every language handler updates GameLanguage before
        // calling this.
        btFlag.sprite = Main.main.GameSpriteAtlas.GetSprite(GameUtils.AsFlagSprite(Main.main.SaveData.GameLanguage));        
    }

    /// <summary>
    /// This handler and the ones below apply each change as soon as the control changes. Ok makes
    /// the changes permanent, and Cancel relies on Restore to undo them.
    /// </summary>
    public void ShowHelp(bool value)
    {
        Main.main.player.SaveData.ShowHelp = value;        
    }

    public void ShowHint(bool value)
    {
        Main.main.player.SaveData.ShowHint = value;      
    }

    public void CustomCursor(bool value)
    {
        Main.main.SetCustomCursor(value);
    }

    public void FullScreen(bool value)
    {
        Main.main.SetFullScreen(value);
    }

    public void SetSfxVolume(float volume)
    {
        Main.main.SetSFXVolume(volume);
    }


    public void SetMusicVolume(float volume)
    {
        Main.main.SetMusicVolume(volume);
    }

    public void SetMouseWheel(bool value)
    {
        Main.main.player.MouseWheel = value;
    }

    /// <summary>
    /// Values outside the listed cases leave the label's earlier text unchanged, and so does a
    /// dialog opened while no player is loaded.
    /// </summary>
    void Update()
    {
        if (Main.main.player == null) return;
        switch (Main.main.player.SaveData.GameMode)
        {
            case GameMode.Casual:
                labelGameMode.text = LocalizationManager.GetTermTranslation("Global/casual");
                break;
            case GameMode.Advanced:
                labelGameMode.text = LocalizationManager.GetTermTranslation("Global/advanced");
                break;
            case GameMode.Expert:
                labelGameMode.text = LocalizationManager.GetTermTranslation("Global/expert");
                break;
            default:
                break;
        }

        switch (Main.main.player.SaveData.GameType)
        {
            case GameType.Relaxed:
                labelGameType.text = LocalizationManager.GetTermTranslation("Global/relaxed");
                break;
            case GameType.Timed:
                labelGameType.text = LocalizationManager.GetTermTranslation("Global/timed");
                break;
            case GameType.MovesLimited:
                labelGameType.text = LocalizationManager.GetTermTranslation("Global/moveslimited");
                break;
            default:
                break;
        }
    }

    public void Ok()
    {
        Main.main.Save();
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }

    public void Cancel()
    {
        Main.main.SaveData.Restore();
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }

    /// <summary>
    /// Toggles call their handlers with false too; returning on false means only the toggle being
    /// turned on acts. Assigning CurrentLanguage only when it differs avoids switching to the
    /// language already in use. GameLanguage is still written each time.
    /// </summary>
    public void Portuguese(bool isOn)
    {
        if (!isOn) return;

        if (LocalizationManager.CurrentLanguage != "Portuguese (Brazil)")
        {

            LocalizationManager.CurrentLanguage = "Portuguese (Brazil)";
        }
        
        Main.main.SaveData.GameLanguage = "Portuguese (Brazil)";

        UpdateFlagSpriteOptions();
    }

    public void English(bool isOn)
    {
        if (!isOn) return;

        if (LocalizationManager.CurrentLanguage != "English (United States)")
        {

            LocalizationManager.CurrentLanguage = "English (United States)";
        }

        Main.main.SaveData.GameLanguage = "English (United States)";

        UpdateFlagSpriteOptions();
    }

    public void German(bool isOn)
    {
        if (!isOn) return;

        if (LocalizationManager.CurrentLanguage != "German")
        {

            LocalizationManager.CurrentLanguage = "German";
        }

        Main.main.SaveData.GameLanguage = "German";

        UpdateFlagSpriteOptions();
    }

    public void Italian(bool isOn)
    {
        if (!isOn) return;

        if (LocalizationManager.CurrentLanguage != "Italian")
        {

            LocalizationManager.CurrentLanguage = "Italian";
        }

        Main.main.SaveData.GameLanguage = "Italian";

        UpdateFlagSpriteOptions();
    }

    public void Japanese(bool isOn)
    {
        if (!isOn) return;

        if (LocalizationManager.CurrentLanguage != "Japanese")
        {

            LocalizationManager.CurrentLanguage = "Japanese";
        }

        Main.main.SaveData.GameLanguage = "Japanese";

        UpdateFlagSpriteOptions();
    }

    public void French(bool isOn)
    {
        if (!isOn) return;

        if (LocalizationManager.CurrentLanguage != "French")
        {

            LocalizationManager.CurrentLanguage = "French";
        }

        Main.main.SaveData.GameLanguage = "French";

        UpdateFlagSpriteOptions();
    }

    public void Dutch(bool isOn)
    {
        if (!isOn) return;

        if (LocalizationManager.CurrentLanguage != "Dutch")
        {

            LocalizationManager.CurrentLanguage = "Dutch";
        }

        Main.main.SaveData.GameLanguage = "Dutch";

        UpdateFlagSpriteOptions();
    }

    public void Russian(bool isOn)
    {
        if (!isOn) return;

        if (LocalizationManager.CurrentLanguage != "Russian")
        {

            LocalizationManager.CurrentLanguage = "Russian";
        }

        Main.main.SaveData.GameLanguage = "Russian";

        UpdateFlagSpriteOptions();
    }

    public void Polish(bool isOn)
    {
        if (!isOn) return;

        if (LocalizationManager.CurrentLanguage != "Polish")
        {

            LocalizationManager.CurrentLanguage = "Polish";
        }

        Main.main.SaveData.GameLanguage = "Polish";

        UpdateFlagSpriteOptions();
    }

    public void Spanish(bool isOn)
    {
        if (!isOn) return;

        if (LocalizationManager.CurrentLanguage != "Spanish")
        {

            LocalizationManager.CurrentLanguage = "Spanish";
        }

        Main.main.SaveData.GameLanguage = "Spanish";

        UpdateFlagSpriteOptions();
    }

    public void Czech(bool isOn)
    {
        if (!isOn) return;

        if (LocalizationManager.CurrentLanguage != "Czech")
        {

            LocalizationManager.CurrentLanguage = "Czech";
        }

        Main.main.SaveData.GameLanguage = "Czech";

        UpdateFlagSpriteOptions();
    }





    /// <summary>
    /// The panel's Image stays disabled while the panel scales in and is turned on only when the
    /// 0.5 s tween ends.
    /// </summary>
    public void Language()
    {
        LanguageGameObject.GetComponent<Image>().enabled = false;
        LanguageGameObject.transform.localScale = new Vector3(0, 0, 1);
        LanguageGameObject.gameObject.SetActive(true);
        LanguageGameObject.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack) .OnComplete(() =>
        {
            LanguageGameObject.GetComponent<Image>().enabled = true;
        });

        // Matching is done with Contains, so "English (United States)" turns on toggle 0.
        // Languages other than these five leave every toggle as it was.
        if (Main.main.SaveData.GameLanguage.Contains("English")) LanguageToggles[0].isOn = true;
        if (Main.main.SaveData.GameLanguage.Contains("Polish")) LanguageToggles[1].isOn = true;
        if (Main.main.SaveData.GameLanguage.Contains("German")) LanguageToggles[2].isOn = true;
        if (Main.main.SaveData.GameLanguage.Contains("Czech")) LanguageToggles[3].isOn = true;
        if (Main.main.SaveData.GameLanguage.Contains("Russian")) LanguageToggles[4].isOn = true;

        MasterAudio.PlaySound("sfx_menu_in");
    }

    public void LanguageClose()
    {
        // The panel is deactivated only after the 0.5 s shrink finishes, but its Image is turned
        // off right away on the line after this tween.
        LanguageGameObject.transform.DOScale(new Vector3(0, 0, 1), 0.5f).SetEase(Ease.InSine) .OnComplete(() =>
        {
            LanguageGameObject.gameObject.SetActive(false);
        });
        LanguageGameObject.GetComponent<Image>().enabled = false;

        MasterAudio.PlaySound("sfx_menu_out");
    }

    public void ChangeGameMode()
    {
        // The mode and type chosen in that dialog appear here through the labels refreshed in
        // Update.
        Dialogs.ShowDialog(Main.main.formGameMode, 0, ShowDialogEffect.Fade);
    }
}
