/*
 * Builds the cross-promotion screen. Start picks a games list file, LoadGames reads it into Games,
 * and CreateGameListAvatars spawns one avatar under GamesArea for each game available for the
 * current publisher. Left and Right step CurrentAvatarPos through Avatars with wrap-around, and
 * ShowAvatarsBanner shows that avatar's banner and picks which of the three buttons is visible.
 * PlayItFree opens the link of the avatar last shown, so ShowAvatarsBanner must have run first.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Security.Cryptography;
using UnityEngine.Rendering;
using UnityEngine.Networking;
using TMPro;
using System.IO;

public class crosspromotion_games : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other code can reach the screen; a later instance replaces an earlier one.
    /// </summary>
    public static crosspromotion_games instance;
    [Header("Runtime")]
    public List<crosspromotion_avatar> Avatars = new List<crosspromotion_avatar>();
    public cross_games Games = new cross_games();
    /// <summary>
    /// -1 means no avatar is chosen yet; the first Right call moves it to 0, and the first Left
    /// call wraps it to the last avatar.
    /// </summary>
    public int CurrentAvatarPos = (-1);

    public string CurrentGameName;
    public Image Banner;
    public RectTransform btMoreInfo;
    public RectTransform btPlayFree;
    public RectTransform btPlayNow;
    public Transform GamesArea;
    /// <summary>
    /// True when the list came from the copy shipped in streaming assets rather than the one in
    /// persistent data.
    /// </summary>
    public bool CrossFromGameNotInternet;
    /// <summary>
    /// Set when the bundled path is a URL, as on Android where streaming assets sit inside the jar,
    /// so the list has to be read through a web request instead of the File APIs.
    /// </summary>
    public bool IsRunningOnMobile = false;
    public string Folder;
    public crosspromotion_avatar CurrentAvatar; 

    /// <summary>
    /// Inicializa a referência estática
    /// </summary>
    public void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Inicializa o script - Faz requisição do arquivo de configuração na pasta do streamming
    /// </summary>
    private void Start()
    {
        var path = System.IO.Path.Combine(Application.streamingAssetsPath, "crosspromotion/") + "games.txt";
        var downloadedPath = System.IO.Path.Combine(Application.persistentDataPath, "crosspromotion/games.txt");

        // The copy in persistent data wins only when the CrossUpdated preference is 1 and the file
        // is present; otherwise the bundled copy is used.
        if (PlayerPrefs.GetInt("CrossUpdated") == 1 && File.Exists(downloadedPath))
        {
            Folder = Path.GetDirectoryName(downloadedPath);
            CrossFromGameNotInternet = false;
            StartCoroutine(LoadGames(downloadedPath));
        }
        else if (File.Exists(path) || path.Contains("://") || path.Contains("jar:"))
        {
            IsRunningOnMobile = path.Contains("://") || path.Contains("jar:");
            CrossFromGameNotInternet = true;
            Folder = Path.GetDirectoryName(path);
            StartCoroutine(LoadGames(path));
        }
        else
        {
            // With no list anywhere, the screen is skipped and the main menu is loaded.
            LoadingScreen.LoadLevel("mainmenu");
        }
    }

    public void FadeInBanner()
    {
        // Alpha is forced to zero first so the one-second tween always runs from fully transparent
        // to opaque.
        Banner.color = new Color(1f, 1f, 1f, 0f);
        Banner.DOFade(1f, 1f);
    }

    IEnumerator LoadGames(string gamesList)
    {

        var JSON = "";
        
        if (gamesList.Contains("://") || gamesList.Contains("jar:"))
        {
            WWW www = new WWW(gamesList);
            yield return www;
            JSON = www.text;
        }
        else
        {
            JSON = File.ReadAllText(gamesList);
        }
        
        // FromJsonOverwrite fills the existing Games object in place, so keys missing from the
        // JSON keep their current values.
        JsonUtility.FromJsonOverwrite(JSON, Games);

        CreateGameListAvatars();
    }
  
    void CreateGameListAvatars()
    {
        var qt=0;
        // Reseeds Unity's random generator from the current millisecond, a value from 0 to 999.
        UnityEngine.Random.InitState(DateTime.Now.Millisecond);
        GameUtils.Shuffle<cross_game>(Games.Games);
        crosspromotion_avatar.Delay = 0.3f;

        // Walking backwards and inserting at index 0 leaves Avatars in the same order as the
        // shuffled Games list, minus games without the current publisher's platform.
        for (var i = Games.Games.Count - 1; i >= 0; i--)
        {
            if (Games.Games[i].HavePlatform(Main.main.Config.Publisher))
            {
                var avatarObject = (GameObject)Instantiate(Resources.Load("Avatar"));
                var avatar = avatarObject.GetComponent<crosspromotion_avatar>();
                avatar.name = Games.Games[i].Name;
                avatar.Game = Games.Games[i];
                avatar.transform.SetParent(GamesArea);
                avatar.transform.localPosition = Vector3.zero;
                avatar.Configure();
                this.Avatars.Insert(0,avatar);
                qt++;
            }

            // The width is 180 per avatar and never under 946: 6 avatars give 1080, and 4 give 946
            // because 720 is smaller. It is set on every pass, so the last pass leaves the width
            // for the full count.
            GamesArea.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Max(946,qt*180), GamesArea.GetComponent<RectTransform>().sizeDelta.y);
        }
    }
    
    private void Update()
    {
  
    }

    public void Left()
    {
        CurrentAvatarPos--;
        if (CurrentAvatarPos < 0)
            CurrentAvatarPos = this.Avatars.Count-1;

        ShowAvatarsBanner();
    }
    
    public void Right()
    {
        CurrentAvatarPos++;
        if (CurrentAvatarPos > this.Avatars.Count-1)
            CurrentAvatarPos = 0;

        ShowAvatarsBanner();
    }

    /// <summary>
    /// CurrentAvatarPos must already be in range, so callers go through Left or Right.
    /// </summary>
    public void ShowAvatarsBanner()
    {
        if (Avatars.Count > 0)
        {
            CurrentAvatar = this.Avatars[CurrentAvatarPos];
            Banner.sprite = CurrentAvatar.BannerSprite;
            // The current app shows Play Now; any other game shows Play Free if it is free, or
            // More Info if not.
            btPlayFree.gameObject.SetActive(!SameName() && CurrentAvatar.Game.IsFree());
            btMoreInfo.gameObject.SetActive(!SameName() && !CurrentAvatar.Game.IsFree());
            btPlayNow.gameObject.SetActive(SameName());
        }
    }
     

    public bool SameName()
    {
        // The second test also matches names that use a colon where the product name has " -", so
        // "Game - Part" matches "Game: Part".
        return CurrentAvatar.Game.Name == Application.productName || CurrentAvatar.Game.Name == Application.productName.Replace(" -", ":");
    } 

    public void PlayItFree()
    {
        // Opens the link of the avatar last shown by ShowAvatarsBanner.
        Application.OpenURL(CurrentAvatar.Game.GetLink());
    }
}
