/*
 * Shared startup and housekeeping for a persistent game object. Awake sets the frame rate, tween
 * capacity, save folder and build label. Start picks the target resolution and runs StartGame,
 * then FinishLoading, and Update polls keyboard shortcuts every frame. Derived classes fill in the
 * Load, SaveNow and LoadPrefabs hooks, while this class applies cursor, audio, screen mode and
 * language settings stored in Main.main.SaveData. Most members read and write shared state through
 * the static Main.main instead of this instance's own fields. A countdown in BlockedUiTickCount,
 * lowered in FixedUpdate, drives the input-blocking overlay.
 */
using System;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Events;

/// <summary>
/// O script Main é o arquivo principal do jogo. A maior parte das funções de controle
/// estão contidas nele.
/// </summary>
public class MainBase : MonoBehaviour
{ 
    [Header("Config")]
    public GameConfig Config;
    
    [Header("Editor")]
    public Canvas Canvas;
    /// <summary>
    /// Full-screen overlay faded by FadeInBlack and FadeOutBlack; it is moved to the last sibling
    /// each time so it draws over the rest of the canvas.
    /// </summary>
    public CanvasGroup BlackFront;
    /// <summary>
    /// Shown by FixedUpdate whenever Main.main.IsUiBlocked is true and hidden otherwise.
    /// </summary>
    public RectTransform UIDisableInput;
    public Loading Loading;
    [Header("Editor")]
    public Texture2D CursorTexture;
    public TextMeshProUGUI BuildVersion;
    public TextMeshProUGUI BuildFPS;
    
    [Header("Runtime")]
    public GameSpriteAtlas GameSpriteAtlas;
    public string SaveFolder;
    public string BuildVersionText;
    public bool ShowBuildVersion;
    public bool GameStarted;
    public bool LoadingFinished;
    /// <summary>
    /// Set by SetFullScreen and cleared by the next Update, which then applies the resolution once
    /// from the main loop.
    /// </summary>
    public bool NeedChangeResolution;
    public Vector2 RunningResolution;
    public float RunningTime;
    /// <summary>
    /// Seconds left during which the UI counts as blocked; FixedUpdate lowers it every fixed step
    /// and it may go below zero, which still reads as unblocked.
    /// </summary>
    public float BlockedUiTickCount;

    // Static methods
    public bool IsCheatEnabled
    {
        // True in the editor, or when the config enables cheats, which Awake forces on for
        // development players.
        get { return Application.isEditor || Config.CheatMode; }
    }
    public static string Version
    {
        get { return Main.main.Config.GameVersion.GameVersionAsTextWithBetaLabel; }
    }
    public static string VersionDate
    {
        get { return Main.main.Config.VersionDate.AsText; }
    }
    public static string VersionDateNoYear
    {
        get { return Main.main.Config.VersionDate.AsTextNoYear; }
    }

    private float deltaTime;

    public virtual void Awake()
    {
        Debug.Log("Starting Main...");

        Application.targetFrameRate = 60;
        Application.runInBackground = false;
        
        // Development builds outside the editor get cheat mode, so the F4, F5 and Ctrl+F12
        // shortcuts in Update work there too.
        if (!Application.isEditor
            && Debug.isDebugBuild)
        {
            Main.main.Config.CheatMode = true;
        }
        
        // Sets the tween capacity to 350 tweeners and 50 sequences.
        DOTween.SetTweensCapacity(350, 50);
        
        // Stops this from being destroyed load the next scene
        DontDestroyOnLoad(gameObject);

        // Prepare Save folder
        SaveFolder = GetSaveFolder();
        Debug.Log("Save Folder : " + SaveFolder);
        if (!Directory.Exists(SaveFolder))
        {
            Directory.CreateDirectory(SaveFolder);
        }
        
        // The label shows the save path with forward slashes, then version, date and publisher; it
        // is visible only if ShowBuildVersion is already set.
        BuildVersionText = "Save Folder : " + SaveFolder.Replace("\\", "/") + "\n";
        BuildVersionText += $"Build {Version} {VersionDate} - Publisher: {Config.Publisher}";
        BuildVersion.transform.parent.gameObject.SetActive(ShowBuildVersion);
        BuildVersion.text = BuildVersionText;
        Debug.Log(BuildVersionText);
        
        Analytics.CustomEvent("Game Started", new Dictionary<string, object>
        {
            { "Publisher", Main.main.Config.Publisher.ToString() }
        });
        
        // Prepare Sprite's Address
        GameSpriteAtlas.StartSpriteList();
        // Every later scene switch runs OnChangeScene, which fades out the loading screen.
        SceneManager.activeSceneChanged += OnChangeScene;
    }

    private void OnChangeScene(UnityEngine.SceneManagement.Scene current, UnityEngine.SceneManagement.Scene next)
    {
        // Entering any scene other than the one named loading fades the bar out in 0.2 s and the
        // whole loading screen in 1 s; the loading scene itself leaves them untouched.
        if (next.name != "loading")
        {
            Loading.instance.CanvasGroupBar.DOFade(0, 0.2f);
            Loading.instance.CanvasGroup.DOFade(0, 1f);
        }
    }

    public virtual void Update()
    {
        if (NeedChangeResolution)
        {
            NeedChangeResolution = false;
            ChangeGameRosolution();
        }
        
        if (Input.GetKeyDown(KeyCode.Escape)) /* Escape key */
        {
            // The top modal, the last in Dialogs.Modals, handles Escape only if its escape button
            // exists, is interactable and has at least one persistent listener set in the
            // inspector; buttons with only runtime listeners fall through to the ReturnEscapeEvent
            // flag instead.
            if (Dialogs.Modals.Count > 0
                && Dialogs.Modals[^1].EscapeButton != null
                && Dialogs.Modals[^1].EscapeButton.interactable
                && Dialogs.Modals[^1].EscapeButton.onClick.GetPersistentEventCount() > 0)
            {
                Dialogs.Modals[^1].EscapeButton.onClick.Invoke();
            }
            else
            {
                ReturnEscapeEvent.EscapePressed = true;
            }
        }

        if (Input.GetKeyDown(KeyCode.Return)) /* Enter key */
        {
            // Enter follows the same rule with the top modal's OK button, otherwise raising
            // ReturnEscapeEvent.OkPressed.
            if (Dialogs.Modals.Count > 0
                && Dialogs.Modals[^1].OkButton != null
                && Dialogs.Modals[^1].OkButton.interactable
                && Dialogs.Modals[^1].OkButton.onClick.GetPersistentEventCount() > 0)
            {
                Dialogs.Modals[^1].OkButton.onClick.Invoke();
            }
            else
            {
                ReturnEscapeEvent.OkPressed = true;
            }
        }

        // Exponential moving average of the frame time with weight 0.1, used for the FPS readout:
        // an average of 0.016 s and a 0.026 s frame give 0.016 + 0.1 × 0.010 = 0.017 s.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        
        if (IsCheatEnabled)
        {
            if(Input.GetKeyDown(KeyCode.F5)) 
            {
                // F5 toggles between normal speed and 5x; pressed at any other speed, such as 0.1,
                // it returns to 1.
                Time.timeScale = Mathf.Approximately(Time.timeScale, 1)
                    ? 5
                    : 1;
            }
            if(Input.GetKeyDown(KeyCode.F4))
            {
                // F4 toggles between normal speed and 0.1x slow motion, or returns to 1 from any
                // other speed.
                Time.timeScale = Mathf.Approximately(Time.timeScale, 1)
                    ? 0.1f
                    : 1;
            }
        }

        if (ShowBuildVersion)
        {
            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;
            // With an average of 0.017 s this shows 17.0 ms (59 fps).
            BuildFPS.text = string.Format(" {0:0.0} ms ({1:0.} fps)", msec, fps);
        }
        
        // Left Ctrl+Alt+V or left Ctrl+Alt+B toggles the label and the flag together, so the FPS
        // text stops updating while it is hidden.
        if ((Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt)) &&
            (Input.GetKeyDown(KeyCode.V) || Input.GetKeyDown(KeyCode.B)))
        {
            BuildVersion.transform.parent.gameObject.SetActive(
                !BuildVersion.transform.parent.gameObject.activeSelf);
            ShowBuildVersion = !ShowBuildVersion;
        }
        
        if ((Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt)) &&
            (Input.GetKeyDown(KeyCode.S)))
        {
            // Left Ctrl+Alt+S hands the save folder path to the operating system through OpenURL.
            Application.OpenURL(SaveFolder);
        }
        
        if (IsCheatEnabled)
        {
            if(Input.GetKey(KeyCode.LeftControl) &&
               Input.GetKeyDown(KeyCode.F12))
            {
                // Left Ctrl+F12, with cheats on only, reloads the active scene by its build index.
                UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            }
        }
    }


    /// <summary>
    /// Stores the slider value in the save data and reapplies both volumes to Master Audio at once.
    /// </summary>
    public void SetSFXVolume(float value)
    {
        Main.main.SaveData.SfxVolume = value;
        UpdateAudioVolume();
    }

    public void SetMusicVolume(float value)
    {
        Main.main.SaveData.MusicVolume = value;
        UpdateAudioVolume();
    }

    void Start()
    {
        // HACK: Sometimes, in Windows, the final resolution is not the last full resolution
        RunningResolution = new Vector2(
            Screen.resolutions[Screen.resolutions.Length - 1].width,
            Screen.resolutions[Screen.resolutions.Length - 1].height);
        
        Debug.Log("Start Game... Resolution " + RunningResolution);
        // StartCoroutine runs Load only up to its first yield, so FinishLoading executes in this
        // same frame without waiting for Load to complete.
        StartGame();
        FinishLoading();
    }

    public void StartGame()
    {
        // Guard so that repeated calls start the Load coroutine only once.
        if(GameStarted)
            return;

        GameStarted = true;
        StartCoroutine(Load());
    }

    public void SetCustomCursor(bool customCursor)
    {
        // Only Windows and macOS players use the custom texture, with its hotspot at the top-left
        // corner; other platforms always get the system cursor, but the choice is saved either
        // way.
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Cursor.SetCursor(customCursor ? CursorTexture : null, Vector2.zero, CursorMode.Auto);
        }
        else
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
        Main.main.SaveData.CustomCursor = customCursor;
    }

    /// <summary>
    /// Applies the saved cursor and volume settings, then calls the LoadPrefabs hook; SetFullScreen
    /// checks LoadingFinished before it starts the macOS retries.
    /// </summary>
    public void FinishLoading()
    {
        Debug.Log("Finishing Loading...");
        LoadingFinished = true;
        
        SetCustomCursor(Main.main.SaveData.CustomCursor);
        UpdateAudioVolume();

        LoadPrefabs();
    }
    
    public virtual void LoadPrefabs() {}

    private void FixedUpdate()
    {
        RunningTime += Time.fixedDeltaTime;

        // Counts the UI block down; only SetBlockedUITickCount can push it higher.
        BlockedUiTickCount -= Time.fixedDeltaTime;
        
        UIDisableInput.gameObject.SetActive(Main.main.IsUiBlocked);
    }

    private static void UpdateAudioVolume()
    {
        MasterAudio.MasterVolumeLevel = Main.main.SaveData.SfxVolume;
        MasterAudio.PlaylistMasterVolume = Main.main.SaveData.MusicVolume;
    }

    public void SetBlockedUITickCount(float seconds)
    {
        // Only extends the block: with 0.3 s left, a call with 0.1 keeps 0.3, while a call with 1
        // raises it to 1.
        if (seconds > BlockedUiTickCount)
        {
            BlockedUiTickCount = seconds;
        }
    }
    
    public virtual IEnumerator Load()
    {
        yield return null;
    }

    /// <summary>
    /// Saving runs as a coroutine on this object, so the caller returns before SaveNow finishes.
    /// </summary>
    public virtual void Save()
    {
        StartCoroutine(SaveNow());
    }

    public virtual IEnumerator SaveNow()
    {
        yield return null;
    }

    void OnApplicationFocus(bool focusStatus)
    {
        //This function is called when the player click on the icon or the task panel
    }
    
    void OnApplicationQuit()
    {
        Debug.Log("Application ending after " + Time.time + " seconds");
    }

    /// <summary>
    /// Eesse código serve pra resolver um bug da Unity de leitura do mouse
    /// e de travar o processamento dos eventos.
    /// </summary>
    /// <param name="Delay"></param>
    /// <returns></returns>
    public IEnumerator ResetEventSystem(float Delay)
    {
        // WaitForSeconds uses scaled time, so under the F4 slow motion a delay of 1 lasts 10 real
        // seconds.
        yield return new WaitForSeconds(Delay);
        var events = EventSystem.current;

        events.enabled = false;
        events.enabled = true;
    }

    public void SetFullScreen(bool fullScreen)
    {
        Main.main.SaveData.FullScreen = fullScreen;
        Screen.fullScreen = fullScreen;
        // The resolution itself is applied on the next Update; macOS players that have finished
        // loading also get the delayed retries in ChangeResolutionMac.
        NeedChangeResolution = true;

        if (Application.platform == RuntimePlatform.OSXPlayer
            && LoadingFinished)
        {
            StartCoroutine(ChangeResolutionMac(fullScreen));
        }
    }

    public IEnumerator ChangeResolutionMac(bool fullscreen)
    {
        // Applies the resolution again 0.2, 0.7 and 1.7 seconds after the call, then turns full
        // screen off once more if the saved setting is windowed.
        yield return new WaitForSeconds(0.2f);
        ChangeGameRosolution();
        yield return new WaitForSeconds(0.5f);
        ChangeGameRosolution();
        yield return new WaitForSeconds(1f);
        ChangeGameRosolution();
        
        if (!Main.main.SaveData.FullScreen)
        {
            Screen.fullScreen = false;
        }
    }

    private void ChangeGameRosolution()
    {
        if (!Main.main.SaveData.FullScreen)
        {
            // Windowed mode uses 80 percent of the chosen resolution on each axis, truncated, so
            // 1920x1080 becomes 1536x864.
            Screen.SetResolution((int)(RunningResolution.x * 0.8f), (int) (RunningResolution.y * 0.8f), false);
            Debug.Log($"Windowed Mode - {(int)(RunningResolution.x * 0.8f)}x{(int)(RunningResolution.y * 0.8f)}");
        }
        else
        {
            // In full screen, SetResolution is called only when the current screen size differs
            // from RunningResolution.
            if (!Mathf.Approximately(Screen.currentResolution.width, RunningResolution.x) ||
                !Mathf.Approximately(Screen.currentResolution.height, RunningResolution.y))
            {
                Screen.SetResolution((int) (RunningResolution.x), (int) (RunningResolution.y), true);
            }
            Debug.Log($"Full Screen - {(int)RunningResolution.x}x{(int)RunningResolution.y}");
        }
    }

    public Player player
    {
        get
        {
            // Returns null when no valid player is active, such as for an index of -1 or an index
            // equal to the list count.
            if (Main.main.SaveData.ActivePlayerIndex >= 0
                && Main.main.SaveData.ActivePlayerIndex <= Main.main.SaveData.playerList.Count - 1)
            {
                return Main.main.SaveData.playerList[Main.main.SaveData.ActivePlayerIndex];
            }
            return null;
        }
    }
    
    public bool IsUiBlocked
    {
        get
        {
            return BlockedUiTickCount > 0;
        }
    }
    
    private static string GameNameSaveFolder = "My Downtown";
    private string GetSaveFolder()
    {
        // In the editor and the Windows player, saves go to a fixed subfolder of the user's
        // application data folder; other platforms use Unity's persistentDataPath.
        if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                $"MelbeRo\\{GameNameSaveFolder}\\");
        }
        return Application.persistentDataPath;
    }
    
    public void BuyNow()
    {
        LoadingScreen.LoadLevel("paywall");
    }

    internal void StartUnlockedInfo()
    {
        // Copies from the config whether this build is the full game into the save data, replacing
        // any stored value.
        Main.main.SaveData.UnlockedGame = Config.FullGame;
    }

    public bool CheckExternalTranslation()
    {
        Debug.Log(LocalizationManager.CurrentLanguage);
        // Returns false and leaves localization unchanged unless the config asks for an external
        // translation.
        if (!Config.ExternalTranslation)
        {
            return false;
        }

        // Reads a UTF-8 CSV from StreamingAssets named after the configured language code, imports
        // it into the first localization source, and switches to that source's second language
        // before relocalizing every text.
        string internalTranslation = LocalizationReader.ReadCSVfile(
            Application.streamingAssetsPath + "/" + Config.GameLanguage.AsLanguageCode() + ".txt", Encoding.UTF8);
        LocalizationManager.Sources[0].Import_CSV("", internalTranslation);
        LocalizationManager.CurrentLanguage = LocalizationManager.Sources[0].mLanguages[1].Name;
        LocalizationManager.LocalizeAll();
        return true;
    }

    public void ConfiguraGameLanguage()
    {
        
        if (Main.main.SaveData.GameLanguage == "")
        {
            Main.main.SaveData.GameLanguage = Application.systemLanguage.ToString();
        }

        // The saved language ends up as the configured language's name, applied to I2 Localization
        // and then read back from CurrentLanguage.
        Main.main.SaveData.GameLanguage = Config.GameLanguage.AsLanguageName();
        LocalizationManager.CurrentLanguage = Main.main.SaveData.GameLanguage;

        Main.main.SaveData.GameLanguage = LocalizationManager.CurrentLanguage;
    }

    public void FadeInBlack(Action onComplete = null, float alpha = 1)
    {
        // The overlay goes to the top of its siblings and starts transparent; the build label's
        // parent is then raised above it, so the build info stays readable.
        BlackFront.rectTransform().SetAsLastSibling();
        BlackFront.alpha = 0;
        BlackFront.gameObject.SetActive(true);
        // An alpha below 1 gives a partial dim; onComplete runs when the 0.5 s fade ends, and the
        // overlay stays active.
        BlackFront.DOFade(alpha, 0.5f).SetEase(Ease.OutSine).OnComplete(() =>
        {
            onComplete?.Invoke();
        });
        BuildVersion.transform.parent.SetAsLastSibling();
    }

    public void FadeOutBlack(Action onComplete = null)
    {
        BlackFront.rectTransform().SetAsLastSibling();
        // Starts fully opaque whatever the current alpha, fades over 0.3 s, then deactivates the
        // overlay before calling onComplete.
        BlackFront.alpha = 1;
        
        BlackFront.DOFade(0, 0.3f).SetEase(Ease.InSine).OnComplete(() =>
        {
            BlackFront.gameObject.SetActive(false);
            onComplete?.Invoke();
        });
        BuildVersion.transform.parent.SetAsLastSibling();
    }
}
