/*
 * Runs the in-level HUD as a single MonoBehaviour that other code reaches through the static
 * instance. It snapshots the player's coins and gems in OnEnable and writes them back in OnDisable
 * unless the board reports the level completed. Show starts a timed intro (FadeIn, then
 * StartGameNow five seconds later), and only when the intro fade finishes do Playing and
 * CanShowHelp turn on. From then on, FixedUpdate refreshes the counters, advances the play clock
 * and opens the out-of-time or out-of-moves dialog. CheckHelp picks at most one tutorial per call;
 * CheckNeedShowHelp records its tag in the save data so it never repeats. While a tutorial is
 * open, highlighted objects move to the "CameraHelp" layer, and the closing callback moves them
 * back to "Board".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using ToJ;
using System;
using DG.Tweening;
using I2.Loc;
using I2.TextAnimation;
using System.Linq;
using DarkTonic.MasterAudio;
using SkyInspector;


public enum LevelStatus
{
    lsPlaying,
    lsWaitingForTokensComplete,
    lsCompleted
}


/// <summary>
/// Besides the HUD, holds the tutorial spotlight state (HelpMask, ArrowHelp, layer swaps) and the
/// scene-loading buttons wired from the UI.
/// </summary>
public class LevelInterface : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDisable. The closing callbacks built in CheckHelp read
    /// formHelp and the labels through this field, so they depend on it still being set when they
    /// run.
    /// </summary>
    public static LevelInterface instance;
    public Camera CameraInterface;

    [Header("Editor")]
    public Dialog DemoEndedDialog;
    public Image GemsImage;
    public Image CoinsImage;
    public TextMeshProUGUI labelLevel;
	public TextMeshProUGUI labelCoin;

	public formPowerUp formPowerUp;

    public GameObject MovesInterface;
    public RectTransform BaseMoves;
	public RectTransform BaseTime;

	public RectTransform TopBar;
	public RectTransform RightBar;

    public RectTransform PanelPowerups;
    public TextMeshProUGUI PowerupsNotAvailableExpert;
    public LevelPowerUpBar LevelPowerUpBar;
	
	public TextMeshProUGUI labelTime;
	public TextMeshProUGUI labelMovementsLeft;
    public TextAnimation labelNoValidMoves;
    public TextAnimation labelShuffle;
    public Button btMenu;

    public PowerUpUse PowerUpUseAllOfAKind;

	public TMPro.TextMeshProUGUI labelGameMode;
	public TMPro.TextMeshProUGUI labelGameModeText;




	
    [Header("Config")]
	public Dialog formMenu;
	public Dialog formLevelCompleted;
	public Dialog formNoMovesLeft;
    public Dialog formNoTimeLeft;
    public Dialog formGameHelp;
    public formHelp formHelp;
    public ArrowHelp ArrowHelp;
    public RectTransform HelpMask;
    public HintArrow HintArrow;


    public GameObject HintArrowPowerUp;

    public CanvasGroup LevelStartCanvasGroup;
    public TextMeshProUGUI LevelStartText;
    /// <summary>
    /// RestartLevel and RestartLevel1 turn off removeGroupsOnSceneChange before reloading "level",
    /// so the sound groups this Master Audio creator made are kept across the reload.
    /// </summary>
    public DynamicSoundGroupCreator SoundGroudCreator;
    public LayerMask EvertythingMask;

	[Header("Runtime")]
	public List<PowerUp> PowerUps = new List<PowerUp>();
	public float TemBonusPowerUp = -1;
    /// <summary>
    /// Coin and gem balances captured in OnEnable. OnDisable writes both back when the board is not
    /// completed, which undoes any change made during an unfinished level, whether coins or gems
    /// went up or down.
    /// </summary>
    public int CoinsOnLevelStart;
    public int GemsOnLevelStart;
    /// <summary>
    /// False until the intro fade in StartGameNow completes. FixedUpdate sets it false again when
    /// it opens an end dialog, so that dialog is opened only once rather than on every physics
    /// step.
    /// </summary>
    public bool Playing = false;
    /// <summary>
    /// Seconds of unpaused play, counted by FixedUpdate. CheckHelp requires more than 1 second
    /// before any tutorial.
    /// </summary>
    public float PlayingTickCount = 0;
    /// <summary>
    /// Seconds since the last tutorial opened. Awake presets it to 2, so the first tutorial is held
    /// back only by PlayingTickCount. CheckNeedShowHelp resets it to 0, so the next tutorial waits
    /// more than 2 further seconds.
    /// </summary>
    public float LastHelpTickCount;
    /// <summary>
    /// While false, FixedUpdate does not advance either tick counter, so CheckHelp cannot pass its
    /// timing test during the intro.
    /// </summary>
    bool CanShowHelp = false;

    /// <summary>
    /// Registers the singleton and presets the help timer, so the timer check in CheckHelp is
    /// effectively satisfied from the start.
    /// </summary>
    public void Awake()
    {
        instance = this;
        LastHelpTickCount = 2f;
    }

    /// <summary>
    /// Snapshots the balances that OnDisable may restore.
    /// </summary>
    public void OnEnable()
    {
        CoinsOnLevelStart = Main.main.player.SaveData.Coin;
        GemsOnLevelStart = Main.main.player.SaveData.Gem;
        
    }

    /// <summary>
    /// Clears the singleton first. It then restores the OnEnable snapshot whenever the component is
    /// disabled while Board.board.WasCompleted is false, for example when the scene is left
    /// mid-level.
    /// </summary>
    public void OnDisable()
    {
        instance = null;
        if (!Board.board.WasCompleted)
        {
            Main.main.player.SaveData.Coin = CoinsOnLevelStart;
            Main.main.player.SaveData.Gem = GemsOnLevelStart;
            
        }
    }

	/// <summary>
	/// Runs every physics step. Start also calls it once so the labels are filled before the first
	/// step.
	/// </summary>
	public void FixedUpdate()
	{
        // The menu button stays locked while a power-up is active, so the menu cannot open in the
        // middle of a power-up use.
        btMenu.interactable = LevelPowerUpBar.ActivePowerUp == null;

        // The counters pause whenever a modal is open or the board is busy, so tutorial timing
        // measures only idle play time.
        if (Dialogs.Modals.Count == 0 && CanShowHelp && Board.board.CanMoveAndUpdate)
        {
            PlayingTickCount += Time.fixedDeltaTime;
            LastHelpTickCount += Time.fixedDeltaTime;
        }

        // When a token is assigned, the mask is re-placed on it every step so the spotlight
        // follows the token as it moves.
        if (HelpMaskToFollow)
        {
            HelpMask.transform.position = HelpMaskToFollow.transform.position;
        }


        // Both labels are refreshed in every mode, even when their base is hidden. Example:
        // MovesLimit 20 with 7 movements shows "13".
        labelMovementsLeft.text = (Board.board.MovesLimit - Board.board.Statistics.Movements).ToString();
        // Remaining seconds are rounded before formatting. Example: TimeLimit 90 and TimePlaying
        // 30.4 give 59.6, which rounds to 60. The mspace tag makes TextMesh Pro give every
        // character the same width, so the text does not shift as the digits change.
        labelTime.text = "<mspace=2.7em>" + GameUtils.SecondsToTimeTextWithOutLabels(Mathf.RoundToInt(Board.board.TimeLimit - Board.board.Statistics.TimePlaying)) + "</mspace>";

        // The clock and the end checks run only in active play: intro finished, no dialog visible,
        // board playing, the out-of-time animation not running, and the board able to move.
        if (Playing && !Dialogs.IsThereAnyVisible  && Board.board.Status == BoardStatus.bsPlaying && !formOutOfTime.AnimatingTime && Board.board.CanMoveAndUpdate)
        {
            // The clock starts only after the first move, so time spent before the player acts is
            // not charged.
            if (Board.board.Statistics.Movements >= 1)
                Board.board.Statistics.TimePlaying += Time.fixedDeltaTime;

            // Relaxed has no case here, so this method never opens an end dialog for that mode.
            switch (Main.main.player.SaveData.GameType)
            {
                case GameType.Timed:
                    // Both board timers must exceed 1 second, so the dialog waits until a second
                    // has passed with no movement and no spawn. Clearing Playing stops any further
                    // checks.
                    if (!Board.board.HasTimeLeft() && Board.board.LastMovementTickCount > 1f && Board.board.LastSpawnTickCount > 1f)
                    {
                        Playing = false;
                        Dialogs.ShowDialog(formNoTimeLeft, 0, ShowDialogEffect.Fade);
                    }
                    // Caps TimePlaying at the limit in use so it stops growing while the board
                    // settles. Example: a limit of 60 and 60.02 accumulated leaves 60.
                    if (Board.board.Statistics.TimePlaying > Board.board.TimeLimit)
                        Board.board.Statistics.TimePlaying = Board.board.TimeLimit;
                    break;
                case GameType.MovesLimited:
                    // Same settle rule as the timed case, using the movement check instead of the
                    // clock.
                    if (!Board.board.HasMovementsAvailable() && Board.board.LastMovementTickCount > 1f && Board.board.LastSpawnTickCount > 1f)
                    {
                        Playing = false;
                        Dialogs.ShowDialog(formNoMovesLeft, 0, ShowDialogEffect.Fade);
                    }
                    break;
            }
        }

        
	}

	// Use this for initialization
	public void Start () 
	{
        labelLevel.text = Main.main.player.SaveData.Level.ToString();
        // The localized template receives the level number as argument 0 and a line break as
        // argument 1.
        LevelStartText.text = string.Format(ScriptLocalization.Global.levelstart, Main.main.player.SaveData.Level, "\n");
        CanShowHelp = false;

        AdjustInterface();

        FixedUpdate();
	}

    /// <summary>
    /// The offsets are relative, so every call pushes the top bar a further 200 up and the right
    /// bar a further 200 right over 2 seconds.
    /// </summary>
    public void Hide()
    {
        TopBar.DOAnchorPosY(200, 2f).SetEase(Ease.OutSine).SetRelative();
        RightBar.DOAnchorPosX(200, 2f).SetEase(Ease.OutSine).SetRelative();
    }

    /// <summary>
    /// Tweens the bars and the board to fixed absolute positions over 2 seconds and fades out the
    /// intro text. When the fade ends, play and help are switched on.
    /// </summary>
    public void StartGameNow()
    {
        TopBar.DOAnchorPos(new Vector2(-100, -45), 2f).SetEase(Ease.OutSine);
        RightBar.DOAnchorPos(new Vector2(-100, 0), 2f).SetEase(Ease.OutSine);
        Board.board.transform.DOMove(new Vector3(-610, -690, -1), 2f); 

        // Passes the same 2-second span as the tweens to Main.main.SetBlockedUITickCount.
        Main.main.SetBlockedUITickCount(2f);

        // Plays animation index 1 of the intro text's TextAnimation.
        LevelStartText.gameObject.GetComponent<TextAnimation>().PlayAnim(1);


        MasterAudio.PlaySound("sfx_levelstartnow");

        // Playing and CanShowHelp change only in OnComplete, so FixedUpdate's end checks and help
        // timers stay idle for the whole intro. The overlay's grandparent is then turned off.
        LevelStartCanvasGroup.DOFade(0, 2f).OnComplete( 
            ()=> 
            {
                Playing = true;
                CanShowHelp = true;

                LevelStartText.transform.parent.parent.gameObject.SetActive(false);
            }
        );
    }

    /// <summary>
    /// Entry point for starting a level's intro; it just runs FadeIn.
    /// </summary>
    public void Show()
    {
        FadeIn();
    }   

    /// <summary>
    /// Timeline, counted from the board's fade-in callback. At 0 the overlay becomes active and
    /// transparent. At 1 s it starts fading in, which shows the text and plays the sound, and it is
    /// fully shown at 2 s. At 5 s StartGameNow runs, and its 2-second fade ends the intro at 7 s.
    /// </summary>
    void FadeIn()
    {
        Board.board.FadeIn(() =>
        {
            LevelStartText.gameObject.SetActive(false); 

            LevelStartCanvasGroup.transform.parent.gameObject.SetActive(true);
            LevelStartCanvasGroup.alpha = 0;
            LevelStartCanvasGroup.DOFade(1, 1f).SetDelay(1f).OnStart(
                ()=> 
                {
                    LevelStartText.gameObject.SetActive(true); 
                    MasterAudio.PlaySound("sfx_levelstartnow");
                }
            );
            
            // The third argument makes DOTween ignore Time.timeScale, so a paused or slowed time
            // scale does not delay the start.
            DOVirtual.DelayedCall(5f, StartGameNow, true);

        });
    }

    /// <summary>
    /// Keeps the Master Audio groups, fades the board out and reloads the "level" scene.
    /// </summary>
    public void RestartLevel()
    {
        SoundGroudCreator.removeGroupsOnSceneChange = false;
        Board.board.FadeOut();
        LoadingScreen.LoadLevel("level");
    }

    /// <summary>
    /// Closes any open modal before leaving for the "city" scene.
    /// </summary>
    public void BackToCity()
    {
		Dialogs.CloseModals();
		LoadingScreen.LoadLevel("city");
    }

	/// <summary>
	/// Opens the in-level menu dialog. FixedUpdate keeps the button that triggers it disabled while
	/// a power-up is active.
	/// </summary>
	public void Menu()
	{
		Dialogs.ShowDialog(formMenu, 0, ShowDialogEffect.Fade);
	}

    public void Options()
	{
        Dialogs.ShowDialog(Main.main.formOptions, 0, ShowDialogEffect.Fade);
	}
	
	public void QuitGame()
	{
        Dialogs.ShowDialog(Main.main.formQuitGame, 0, ShowDialogEffect.Fade);
	}

	/// <summary>
	/// Closes open modals and loads the "village" scene.
	/// </summary>
	public void Map()
	{
		Dialogs.CloseModals();
		LoadingScreen.LoadLevel("village");
	}

	/// <summary>
	/// Loads "mainmenu" without closing modals first, unlike BackToCity and Map.
	/// </summary>
	public void MainMenu()
	{
		LoadingScreen.LoadLevel("mainmenu");
	}

    /// <summary>
    /// Opens at most one tutorial per call. It acts only when help is enabled in the save data, no
    /// modal is open, more than 1 s of play and more than 2 s since the last help have passed, no
    /// help form is visible, and Board.board.EstaTudoRealmenteParado() is true. A pending power-up
    /// tutorial is tried first. If it does not open, the level-specific chain below is tried.
    /// </summary>
    public void CheckHelp()
    {
        if (Board.board.IsPlaying && Main.main.player.SaveData.ShowHelp && Dialogs.Modals.Count == 0 && PlayingTickCount > 1 && LastHelpTickCount > 2f && !formHelp.gameObject.activeSelf && Board.board.EstaTudoRealmenteParado())
        {
            // For a newly generated power-up, the first token of that type is spotlighted. Its
            // layer changes to "CameraHelp" so it draws above the mask, the mask is a 150 by 150
            // square that follows the token, and the method returns. The closing callback hides
            // the mask and moves the token back to "Board".
            if (Board.board.PowerUpGenerated != TipoToken.None)
            {
                if (Board.board.PowerUpGenerated == TipoToken.Bomb)
                {
                    // FirstOrDefault returns null when no bomb is on the board, and the next check
                    // then skips to the level tutorials.
                    Token _token = (from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.Bomb)
                        select token).FirstOrDefault();

                    if (_token)
                    {
                        if (CheckNeedShowHelp(new string[] { "tutorial_bomb" }, 0, 0, () =>
                        {
                            HideHelpMask();
                             GameUtils.SetLayer(_token.gameObject, LayerMask.NameToLayer("Board"), true);
                        }, false, _token.transform.localPosition.y < 560 ))
                        {
                            GameUtils.SetLayer(_token.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                            ShowHelpMask(Board.board.BoardToInterfacePos(_token.transform.position), new Vector2(150, 150));
                            HelpMask.GetComponent<FollowObject>().Follow = _token.gameObject;
                            return;
                        }
                    }
                }
                else   
                    if (Board.board.PowerUpGenerated == TipoToken.FireCrack)
                    {
                        Token _token = (from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.FireCrack)
                                        select token).FirstOrDefault();

                        if (_token)
                        {
                            if (CheckNeedShowHelp(new string[] { "tutorial_firecrack" }, 0, 0, () =>
                            {
                                HideHelpMask();
                                GameUtils.SetLayer(_token.gameObject, LayerMask.NameToLayer("Board"), true);
                            }, false, _token.transform.localPosition.y < 560))
                            {
                                GameUtils.SetLayer(_token.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                ShowHelpMask(Board.board.BoardToInterfacePos(_token.transform.position), new Vector2(150, 150));
                                HelpMask.GetComponent<FollowObject>().Follow = _token.gameObject;
                                return;
                            }
                        }
                    }
                    else   
                        if (Board.board.PowerUpGenerated == TipoToken.AllOfAKind)
                        {
                            Token _token = (from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.AllOfAKind)
                                            select token).FirstOrDefault();

                            if (_token)
                            {
                                if (CheckNeedShowHelp(new string[] { "tutorial_allofakind" }, 0, 0, () =>
                                {
                                    HideHelpMask();
                                    GameUtils.SetLayer(_token.gameObject, LayerMask.NameToLayer("Board"), true);
                                }, false, _token.transform.localPosition.y < 560))
                                {
                                    GameUtils.SetLayer(_token.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                    ShowHelpMask(Board.board.BoardToInterfacePos(_token.transform.position), new Vector2(150, 150));
                                    HelpMask.GetComponent<FollowObject>().Follow = _token.gameObject;
                                    return;
                                }
                            }
                        }
                        else   
                            if (Board.board.PowerUpGenerated == TipoToken.Dynamite)
                            {
                                Token _token = (from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.Dynamite)
                                                select token).FirstOrDefault();

                                if (_token)
                                {
                                    if (CheckNeedShowHelp(new string[] { "tutorial_dynamite" }, 0, 0, () =>
                                    {
                                        HideHelpMask();
                                        GameUtils.SetLayer(_token.gameObject, LayerMask.NameToLayer("Board"), true);
                                    }, false, _token.transform.localPosition.y < 560))
                                    {
                                        GameUtils.SetLayer(_token.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                        ShowHelpMask(Board.board.BoardToInterfacePos(_token.transform.position), new Vector2(150, 150));
                                        HelpMask.GetComponent<FollowObject>().Follow = _token.gameObject;
                                        return;
                                    }
                                }
                            }

            }
            else
            {
                Board.board.PowerUpGenerated = TipoToken.None;
            }



            // Level 1 runs a fixed sequence, one step per call: tutorial1, then
            // tutorial_specialtile after at least 1 movement, then tutorial2 after at least 2,
            // then tutorial3. Each step opens only after the previous one is recorded, and then
            // only when the timers and the closed-form check pass again.
            if (Main.main.player.SaveData.Level == 1)
            {
                if (CheckNeedShowHelp(new string[] { "tutorial1" }, 0, 0, () =>
                {
                    HideHelpMask();

                    // Moves both each help token and its sprite back to "Board" once the first
                    // tutorial closes.
                    foreach (var token in instance.formHelp.HelpTokens)
                    {
                        token.gameObject.layer = LayerMask.NameToLayer("Board");
                        token.tokenSprite.gameObject.layer = LayerMask.NameToLayer("Board");
                    }
                }))
                {
                    ShowHelpMask(new Vector2(-271, 136f), new Vector2(200, 300));
                    // Puts the board into its help swap mode and calls ShowHint with false while
                    // the first tutorial is shown.
                    Board.board.ShowingHelpSwapMode = true;
    
                    Board.board.ShowHint(false);
                }
                else
                    if (Board.board.Statistics.Movements >= 1)
                    {
                        if (CheckNeedShowHelp(new string[] { "tutorial_specialtile" }, 0, 0, () =>
                        {
                            // The closing callback resets every tab to "Board", not only the
                            // special ones that were lifted.
                            foreach (BoardTab tab in from tab in Board.board.Tabs.Cast<BoardTab>()
                                                select tab)
                            {
                                GameUtils.SetLayer(tab.gameObject, LayerMask.NameToLayer("Board"), true);
                            }

                            HideHelpMask();
                        }))
                        {
                            ShowHelpMask(new Vector2(-110, -43), new Vector2(460, 380));

                            // Only tabs with a special token are lifted above the mask.
                            foreach (BoardTab tab in from tab in Board.board.Tabs.Cast<BoardTab>().Where(tab => tab.SpecialToken)
                                                 select tab)
                            {
                                GameUtils.SetLayer(tab.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                            }
                        }
                        else
                        if (Board.board.Statistics.Movements >= 2)
                        {
                            if (CheckNeedShowHelp(new string[] { "tutorial2" }, 0, 0, () =>
                            {
                                HideHelpMask();
                                HideArrowHelp();
                            }))
                            {
                                ShowHelpMask(new Vector2(-413, 343f), new Vector2(360, 180));
                                // ShowArrowHelp adds 180 degrees, so the -90 passed here becomes
                                // 90.
                                ShowArrowHelp(new Vector3(-426, 209, -90), new Vector2(0, 50f), new Vector3(0, 0, -90));
                            }
                            else
                                if (CheckNeedShowHelp(new string[] { "tutorial3" }, 0, 0, () =>
                                {
                                    HideHelpMask();
                                    HideArrowHelp();
                                }, true))
                                {
                                    // The spotlight is centred on the menu button's position, and
                                    // the arrow sits at that position moved by Translate(0, 150,
                                    // 0).
                                    ShowHelpMask(btMenu.transform.position, new Vector2(300, 170));
                                    ShowArrowHelp(btMenu.transform.position.Translate(0, 150, 0), new Vector2(0, 50f), new Vector3(0, 0, 90));
                                }
                        }
                    }
            }
            else
            if (Main.main.player.SaveData.Level == 2 && Board.board.Statistics.Movements >= 3)
            {
                // The && short-circuits, so only the tag matching the current game type is checked
                // and recorded. Relaxed games get neither tutorial.
                if (Main.main.player.SaveData.GameType == GameType.Timed && CheckNeedShowHelp(new string[] { "tutorial_timed" }, 0, 0, () =>
                {
                    HideHelpMask();
                }, true))
                {
                    ShowHelpMask(instance.labelTime.transform.position, new Vector2(200, 200));
                }
                else
                    if (Main.main.player.SaveData.GameType == GameType.MovesLimited && CheckNeedShowHelp(new string[] { "tutorial_moveslimited" }, 0, 0, () =>
                    {
                        HideHelpMask();
                    }, true))
                    {
                        ShowHelpMask(instance.labelMovementsLeft.transform.position, new Vector2(200, 200));
                    }
            }
            else
            if (Main.main.player.SaveData.Level == 3)
            {
                if (CheckNeedShowHelp(new string[] { "tutorial_box" }, 0, 0, () =>
                {
                    HideHelpMask();
                },false, true))
                {
                    ShowHelpMask(new Vector2(-90, -225), new Vector2(550, 450));
                }
            }
            else
                if (Main.main.player.SaveData.Level == 6)
                {
                    // Lifts every Sign token without moving the mask. The callback repeats the
                    // same query when the help closes, so it resets whatever matches at that
                    // moment.
                    if (CheckNeedShowHelp(new string[] { "tutorial_concrete" }, 0, 0, () =>
                    {
                        foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.Sign)
                                                 select token)
                        {
                            GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("Board"), true);
                        }
                    }, false, true))
                    {
                        foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.Sign)
                                                 select token)
                        {
                            GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                        }
                    }
                }
                else
                    if (Main.main.player.SaveData.Level == 7)
                    {
                        // Same lift-and-restore pattern, applied to RollingRock tokens.
                        if (CheckNeedShowHelp(new string[] { "tutorial_sewerlid" }, 0, 0, () =>
                        {
                            foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.RollingRock)
                                                 select token)
                            {
                                GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("Board"), true);
                            }
                        }))
                        {
                            foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.RollingRock)
                                                 select token)
                            {
                                GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                            }
                        }
                    }
                    else
                        if (Main.main.player.SaveData.Level == 9)
                        {
                            // Lifts the BeltTNT tokens and also opens a large fixed spotlight. The
                            // callback hides that spotlight again and moves the tokens back to
                            // "Board".
                            if (CheckNeedShowHelp(new string[] { "tutorial_demolition" }, 0, 0, () =>
                            {
                                HideHelpMask();

                                foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.BeltTNT)
                                                         select token)
                                {
                                    GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("Board"), true);
                                }
                            }, true, true))
                            {
                                foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.BeltTNT)
                                                         select token)
                                {
                                    GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                }

                                ShowHelpMask(new Vector2(120, -75), new Vector2(680, 820));
                            }
                        }
                        else
                            if (Main.main.player.SaveData.Level == 12)
                            {
                                if (CheckNeedShowHelp(new string[] { "tutorial_bar" }, 0, 0, () =>
                                {
                                    // Only Bar-obstacle tokens whose local y is above 560 are
                                    // lifted and later restored.
                                    foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.PresoPattern == TabObstacle.Bar && token.transform.localPosition.y > 560)
                                                             select token)
                                    {
                                        GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("Board"), true);
                                    }
                                }))
                                {
                                    foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.PresoPattern == TabObstacle.Bar && token.transform.localPosition.y > 560)
                                                             select token)
                                    {
                                        GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                    }
                                }
                            }
                            else
                                if (Main.main.player.SaveData.Level == 18)
                                {
                                    if (CheckNeedShowHelp(new string[] { "tutorial_cancela" }, 0, 0, () =>
                                    {
                                        // Tabs with a positive Cancela value are lifted.
                                        foreach (BoardTab tab in from tab in Board.board.Tabs.Cast<BoardTab>().Where(tab => tab.Cancela > 0)
                                                                 select tab)
                                        {
                                            GameUtils.SetLayer(tab.gameObject, LayerMask.NameToLayer("Board"), true);
                                        }

                                    }))
                                    {
                                        foreach (BoardTab tab in from tab in Board.board.Tabs.Cast<BoardTab>().Where(tab => tab.Cancela > 0)
                                                                 select tab)
                                        {
                                            GameUtils.SetLayer(tab.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                        }
                                    }
                                }
                                else
                                    if (Main.main.player.SaveData.Level == 19)
                                    {
                                        if (CheckNeedShowHelp(new string[] { "tutorial_brickwall" }, 0, 0, () =>
                                        {
                                            // Same lift-and-restore pattern, applied to Brick
                                            // tokens.
                                            foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.Brick)
                                                                     select token)
                                            {
                                                GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("Board"), true);
                                            }


                                        }))
                                        {
                                            foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.Brick)
                                                                     select token)
                                            {
                                                GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                            }
                                        }
                                    }
                                    else
                                        if (Main.main.player.SaveData.Level == 24)
                                        {
                                            if (CheckNeedShowHelp(new string[] { "tutorial_blockage" }, 0, 0, () =>
                                            {
                                                // Only the four block sprites of each tab with a
                                                // blockage change layer; the tab itself stays on
                                                // "Board".
                                                foreach (BoardTab tab in from tab in Board.board.Tabs.Cast<BoardTab>().Where(tab => tab.HaveBlockage())
                                                                         select tab)
                                                {
                                                    GameUtils.SetLayer(tab.BlockDownSprite.gameObject, LayerMask.NameToLayer("Board"), true);
                                                    GameUtils.SetLayer(tab.BlockLeftSprite.gameObject, LayerMask.NameToLayer("Board"), true);
                                                    GameUtils.SetLayer(tab.BlockRightSprite.gameObject, LayerMask.NameToLayer("Board"), true);
                                                    GameUtils.SetLayer(tab.BlockUpSprite.gameObject, LayerMask.NameToLayer("Board"), true);
                                                }
                                            }))
                                            {
                                                foreach (BoardTab tab in from tab in Board.board.Tabs.Cast<BoardTab>().Where(tab => tab.HaveBlockage())
                                                                         select tab)
                                                {
                                                    GameUtils.SetLayer(tab.BlockDownSprite.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                                    GameUtils.SetLayer(tab.BlockLeftSprite.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                                    GameUtils.SetLayer(tab.BlockRightSprite.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                                    GameUtils.SetLayer(tab.BlockUpSprite.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                                }
                                            }
                                        }
                                        else
                                            if (Main.main.player.SaveData.Level == 26)
                                            {
                                                if (CheckNeedShowHelp(new string[] { "tutorial_smoke" }, 0, 0, () =>
                                                {
                                                    // Same lift-and-restore pattern, for tokens where
                                                    // IsSmoke is true.
                                                    foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.IsSmoke())
                                                                             select token)
                                                    {
                                                        GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("Board"), true);
                                                    }
                                                }))
                                                {
                                                    foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.IsSmoke())
                                                                             select token)
                                                    {
                                                        GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                                    }
                                                }
                                            }
                                            else
                                                if (Main.main.player.SaveData.Level == 31)
                                                {
                                                    if (CheckNeedShowHelp(new string[] { "tutorial_earth" }, 0, 0, () =>
                                                    {
                                                        HideHelpMask();

                                                        // Same lift-and-restore pattern for tokens where
                                                        // IsEarth is true, plus a fixed spotlight that the
                                                        // callback hides.
                                                        foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.IsEarth())
                                                                                 select token)
                                                        {
                                                            GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("Board"), true);
                                                        }
                                                    }, false, true))
                                                    {
                                                        foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.IsEarth())
                                                                                 select token)
                                                        {
                                                            GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                                        }

                                                        ShowHelpMask(new Vector2(-130, -256), new Vector2(620, 230));
                                                    }
                                                }
                                                else
                                                    if (Main.main.player.SaveData.Level == 35)
                                                    {
                                                        if (CheckNeedShowHelp(new string[] { "tutorial_warp" }, 0, 0, () =>
                                                        {
                                                            // Tabs where IsWarpInOut is true are lifted and
                                                            // later restored.
                                                            foreach (BoardTab tab in from tab in Board.board.Tabs.Cast<BoardTab>().Where(tab => tab.IsWarpInOut)
                                                                                     select tab)
                                                            {
                                                                GameUtils.SetLayer(tab.gameObject, LayerMask.NameToLayer("Board"), true);
                                                            }

                                                        }, false, true))
                                                        {
                                                            foreach (BoardTab tab in from tab in Board.board.Tabs.Cast<BoardTab>().Where(tab => tab.IsWarpInOut)
                                                                                     select tab)
                                                            {
                                                                GameUtils.SetLayer(tab.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                                            }
                                                        }
                                                    }
                                                    else
                                                        if (Main.main.player.SaveData.Level == 39)
                                                        {
                                                            // The snowflake tutorial comes first. The ice
                                                            // tutorial is checked only after the snowflake one
                                                            // is already recorded, and only while TemIce is
                                                            // above 3.
                                                            if (CheckNeedShowHelp(new string[] { "tutorial_snowflake" }, 0, 0, () =>
                                                            {
                                                                foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.SnowFlake)
                                                                                         select token)
                                                                {
                                                                    GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("Board"), true);
                                                                }
                                                            }, true))
                                                            {
                                                                foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.Info.TipoToken == TipoToken.SnowFlake)
                                                                                         select token)
                                                                {
                                                                    GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                                                }
                                                            }
                                                            else
                                                                if (Board.board.TemIce > 3)
                                                                {
                                                                    if (CheckNeedShowHelp(new string[] { "tutorial_ice" }, 0, 0, () =>
                                                                    {
                                                                        // As with bars, only ice-obstacle tokens whose local
                                                                        // y is above 560 are affected.
                                                                        foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.PresoPattern == TabObstacle.Ice && token.transform.localPosition.y > 560)
                                                                                                 select token)
                                                                        {
                                                                            GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("Board"), true);
                                                                        }
                                                                    }))
                                                                    {
                                                                        foreach (Token token in from token in Board.board.TokenList.Cast<Token>().Where(token => token.PresoPattern == TabObstacle.Ice && token.transform.localPosition.y > 560)
                                                                                                 select token)
                                                                        {
                                                                            GameUtils.SetLayer(token.gameObject, LayerMask.NameToLayer("CameraHelp"), true);
                                                                        }
                                                                    }
                                                                }
                                                        }
        }

    }

    
    /// <summary>
    /// Adds 180 degrees on z to the requested rotation before showing the arrow.
    /// </summary>
    private void ShowArrowHelp(Vector3 pos, Vector2 offSet, Vector3 rotation)
    {
        ArrowHelp.Show(pos,  offSet, rotation + new Vector3(0,0,180));
    }

    /// <summary>
    /// Shrinks the arrow to zero over 0.1 s and then deactivates it.
    /// </summary>
    private void HideArrowHelp()
    {
        ArrowHelp.transform.DOScale(Vector3.zero, .1f).SetEase(Ease.Linear).OnComplete(() =>
        {
            ArrowHelp.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Moves the mask far off-screen (y -2000) and turns masking off at once. The object itself is
    /// deactivated half a second later.
    /// </summary>
    private void HideHelpMask()
    {
        HelpMask.gameObject.SetActive(true);
        HelpMask.transform.position = new Vector3(0, -2000, 0);
        HelpMask.GetComponent<ToJ.Mask>().IsMaskingEnabled = false;

        DOVirtual.DelayedCall(.5f, () =>
        {
            HelpMask.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Position and size are set in the mask's RectTransform anchor space, and masking is turned
    /// on.
    /// </summary>
    public void ShowHelpMask(Vector2 pos, Vector2 size)
    {
        HelpMask.gameObject.SetActive(true);
        HelpMask.anchoredPosition = pos;
        HelpMask.sizeDelta = size;
        HelpMask.GetComponent<ToJ.Mask>().IsMaskingEnabled = true;


    }

    
    /// <summary>
    /// Only tags[0] is checked and recorded, while the whole array goes to formHelp.Show. The tag
    /// is saved before the form opens, so a help counts as seen as soon as it is shown, and a
    /// repeated tag returns false with no side effects. On success it resets LastHelpTickCount,
    /// which starts the 2-second gap that CheckHelp enforces, and calls
    /// BoardCamera.instance.AcabaZoom().
    /// </summary>
    public bool CheckNeedShowHelp(string[] tags, float X, float Y, Action onComplete, bool leftSide = false, bool upSide = false)
    {
        if (Main.main.player.SaveData.Help.Contains(tags[0]))
        {
            return false;
        }


        Main.main.player.SaveData.Help.Add(tags[0]);

        formHelp.Show(tags, X, Y, onComplete, leftSide, upSide);
        

        LastHelpTickCount = 0;

        BoardCamera.instance.AcabaZoom();

        return true;
    }

    public RectTransform CanvasFront;
    /// <summary>
    /// When set, FixedUpdate moves HelpMask onto this token every physics step.
    /// </summary>
    Token HelpMaskToFollow;

    /// <summary>
    /// Moves every board token and its children back to the "Board" layer. GetComponentsInChildren
    /// also returns the token's own transform but skips inactive children, so those children keep
    /// their current layer.
    /// </summary>
    public void RemoveAllFromFrontLayer()
    {
        foreach (Token token in Board.board.TokenList)
        {
            token.gameObject.layer = LayerMask.NameToLayer("Board");

            foreach (Transform transform in token.transform.GetComponentsInChildren<Transform>())
            {
                transform.gameObject.layer = LayerMask.NameToLayer("Board");
            }
        }    
    }

    /// <summary>
    /// Expert mode hides the power-up panel and shows a notice in its place. The GameType decides
    /// which single counter appears: moves base, time base, or the game-mode label for Relaxed. A
    /// GameMode value without a case leaves the mode text unchanged.
    /// </summary>
    public void AdjustInterface()
    {
        PanelPowerups.gameObject.SetActive(Main.main.player.SaveData.GameMode != GameMode.Expert);
        PowerupsNotAvailableExpert.gameObject.SetActive(Main.main.player.SaveData.GameMode == GameMode.Expert);

        BaseMoves.gameObject.SetActive(Main.main.player.SaveData.GameType == GameType.MovesLimited);
		BaseTime.gameObject.SetActive(Main.main.player.SaveData.GameType == GameType.Timed);
		labelGameMode.gameObject.SetActive(Main.main.player.SaveData.GameType == GameType.Relaxed);

		switch (Main.main.player.SaveData.GameMode)
		{
			case GameMode.Casual: 
				{
					labelGameModeText.text = ScriptLocalization.Global.casual;
					break;
				}
			case GameMode.Advanced: 
				{
					labelGameModeText.text = ScriptLocalization.Global.advanced;
					break;
				}
			case GameMode.Expert: 
				{
					labelGameModeText.text = ScriptLocalization.Global.expert;
					break;
				}
		}
    }

    /// <summary>
    /// Asks every PowerUp in the list to refresh its displayed info.
    /// </summary>
    public void UpdatePowerUps()
    {
        foreach (PowerUp pup in PowerUps)
        {
            pup.UpdatePowerUpInfo();
        }
    }

    /// <summary>
    /// Sets the saved level to 1, keeps the sound groups and reloads "level". Unlike RestartLevel,
    /// it does not fade the board out first.
    /// </summary>
    public void RestartLevel1()
    {
        Main.main.player.SaveData.Level = 1;
        SoundGroudCreator.removeGroupsOnSceneChange = false;
        LoadingScreen.LoadLevel("level");
    }

    /// <summary>
    /// Opens the game help dialog with the same fade used by the other menu dialogs.
    /// </summary>
    public void GameHelp()
    {
        Dialogs.ShowDialog(formGameHelp, 0, ShowDialogEffect.Fade);
    }
}
