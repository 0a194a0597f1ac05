/*
 * Drives the main menu scene. On load it plays a disintegrate-to-shine title effect, fades in from
 * black and makes sure a player is selected or created. After that, its public methods are wired
 * to buttons: some open dialogs held by Main.main, others save and load another scene through
 * LoadingScreen. Which buttons show depends on SaveData.UnlockedGame and Config.LevelEditor. The
 * welcome label is refreshed every physics step with the current player's name.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently woken MainMenu, so other code can reach the menu without
    /// holding a reference.
    /// </summary>
    public static MainMenu instance;

    [Header("Config")]
    public TextMeshProUGUI edWelcome;
    public TextMeshProUGUI BuildVersion;

    [Header("Edit")]
    public _2dxFX_DesintegrationFX Desintegration;
    public _2dxFX_Shiny_Reflect Shine;

    [Header("Dialogs")]
    public Dialog formCreatePlayer;
    public formError formError;
    public RectTransform formPlayers;
    public RectTransform btExtras;
    public CanvasGroup btAchievements;
    public GameObject btLevelEditor;
    public RectTransform btBuy;
    public RectTransform btUnlockNow;
    public RectTransform btQuit;
    public RectTransform btMoreGames;

    private void Awake()
    {
        Shine.enabled = false;
        Desintegration.enabled = true;

        // The title starts fully disintegrated and tweens to 0 over 3 seconds. The shine effect is
        // switched on only when that tween finishes, so the two effects never run at the same
        // time.
        Desintegration.Desintegration = 1;
        DOTween.To(() => Desintegration.Desintegration, x => Desintegration.Desintegration = x, 0, 3).OnComplete(() =>
        {
            Shine.enabled = true;
            Desintegration.enabled = false;
        });

        instance = this;
        BuildVersion.text = "<color=yellow>Version</color> "+MainBase.Version+" <color=yellow>- Build</color> "+ MainBase.VersionDate;
        // The version label is always built but is shown only when cheats are enabled.
        BuildVersion.gameObject.SetActive(Main.main.IsCheatEnabled);

        Main.main.FadeOutBlack();
    }

    // Start is called before the first frame update
    void Start()
    {
        LoadingScreen.LasttLevelLoaded = "mainmenu";

        // A player named "Player(Editor)" has its name cleared, which makes the check below treat
        // it as having no player.
        if (Main.main?.player!=null && Main.main.player.Name == "Player(Editor)")
        {
            Main.main.player.Name = "";
        }
        if (Main.main?.player == null || Main.main.SaveData.ActivePlayerIndex == -1 || Main.main.player.Name == "")
        {
            // With no saved players at all, the create-player dialog opens; otherwise the first
            // saved player becomes the active one.
            if (Main.main?.SaveData.playerList.Count == 0)
            {
                Dialogs.ShowDialog(formCreatePlayer, 2f);
            }
            else
            {
                Main.main.SaveData.ActivePlayerIndex = 0;
            }
        }

        // Both the extras buttons and the welcome label start hidden and appear 1.5 seconds in:
        // the buttons fade in linearly over 1 second, while the label pops from zero scale with an
        // elastic ease.
        btExtras.GetComponent<CanvasGroup>().alpha = 0;
        btExtras.GetComponent<CanvasGroup>().DOFade(1, 1).SetDelay(1.5f).SetEase(Ease.Linear);
        edWelcome.transform.localScale = new Vector3(0, 0, 1);
        edWelcome.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutElastic).SetDelay(1.5f);

         Main.main.SetBlockedUITickCount(1);

        if (!Main.main.Config.LevelEditor)
        {
            btLevelEditor.gameObject.SetActive(false);
        }

        // An unlocked game shows only Quit among these three buttons. In the else branch
        // UnlockedGame is false, so those expressions resolve to showing Unlock Now and hiding
        // More Games.
        if (Main.main.SaveData.UnlockedGame)
        {
            btUnlockNow.gameObject.SetActive(false);
            btQuit.gameObject.SetActive(true);
            btMoreGames.gameObject.SetActive(false);
        }
        else
        {
            btQuit.gameObject.SetActive(false);
            btUnlockNow.gameObject.SetActive(!Main.main.SaveData.UnlockedGame);
            btMoreGames.gameObject.SetActive(Main.main.SaveData.UnlockedGame);
        }
        
    }

    public void ChangePlayer()
    {
        Dialogs.ShowDialog(formPlayers, 0);
    }

    public void Quit()
    {
        Dialogs.ShowDialog(Main.main.formQuitGame, 0, ShowDialogEffect.Fade);
    }

    public void Options()
    {
        Dialogs.ShowDialog(Main.main.formOptions, 0, ShowDialogEffect.Fade);
    }

    public void Play()
    {
        // Saving first means progress is written before the city scene replaces this one;
        // LevelEditor follows the same order.
        Main.main.Save();
        LoadingScreen.LoadLevel("city");
    }

    public void LevelEditor()
    {
        Main.main.Save();
        LoadingScreen.LoadLevel("editor");
    }

    public void Extras()
    {
        Dialogs.ShowDialog(Main.main.formExtras, 0, ShowDialogEffect.Fade);
    }

    // Update is called once per frame
    public void Update()
    {
    }
    private void FixedUpdate()
    {
        // Runs every physics step, so a change of player or name shows up without any callback.
        // With no player, the localized "player" term is shown instead.
        edWelcome.text = Main.main.player!=null? Main.main.player.Name: I2.Loc.LocalizationManager.GetTranslation("player");
    }

    public void BuyNow()
    {
        LoadingScreen.LoadLevel("demo");
    }

    public void UnlockNow()
    {
        LoadingScreen.LoadLevel("paywall");
    }

    public void MoreGames()
    {
        // Opens an external web page in the system browser; this scene stays loaded.
        Application.OpenURL("http://www.studio-games.example");
    }
}
