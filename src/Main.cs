/*
 * Holds the game's single Main instance, which extends MainBase with this game's save data, store
 * item list, cheat key and main menu dialogs. Load reads the save on a worker thread, preferring
 * the compressed file over the plain one, overwrites the in-memory SaveData, then applies the
 * screen and volume settings and picks the language. SaveNow does the reverse, serializing and
 * compressing on a worker thread while a flag stops a second save from starting. The helper types
 * supply publisher and language lists and version text.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using DarkTonic.MasterAudio;
using System.Diagnostics;
using System.Threading;


public static class PublisherAndLanguageExternsions
{
    /// <summary>
    /// True only when the publisher is in mobilePublishers; SitePublishers is not consulted here.
    /// </summary>
    public static bool isMobile(this Publisher pub)
    {
        return mobilePublishers.Contains(pub);
    }

    /// <summary>
    /// The file name, without .txt, of the language's external translation in StreamingAssets.
    /// </summary>
    public static string AsLanguageCode(this GameLanguage language)
    {
        switch (language.Detected())
        {
            case GameLanguage.French: return "fr";
            case GameLanguage.German: return "de";
            case GameLanguage.Spanish: return "es";
            case GameLanguage.Dutch: return "nl";
            case GameLanguage.Italian: return "it";
            case GameLanguage.Portuguese: return "pt";
        }
        return "en";
    }

    /// <summary>
    /// The I2 language name that the options screen switches to for this language.
    /// </summary>
    public static string AsLanguageName(this GameLanguage language)
    {
        switch (language.Detected())
        {
            case GameLanguage.French: return "French";
            case GameLanguage.German: return "German";
            case GameLanguage.Spanish: return "Spanish";
            case GameLanguage.Dutch: return "Dutch";
            case GameLanguage.Italian: return "Italian";
            case GameLanguage.Portuguese: return "Portuguese (Brazil)";
        }
        return "English (United States)";
    }

    /// <summary>
    /// AutoDetect becomes the system language, or English when that is not one of the list.
    /// </summary>
    private static GameLanguage Detected(this GameLanguage language)
    {
        if (language == GameLanguage.AutoDetect
            && !Enum.TryParse(Application.systemLanguage.ToString(), out language))
        {
            language = GameLanguage.English;
        }
        return language;
    }

    public static List<GameLanguage>    ListLanguages   = new List<GameLanguage>{	    GameLanguage.AutoDetect,
                                                                                        GameLanguage.English,
                                                                                        GameLanguage.French, 
                                                                                        GameLanguage.German,
                                                                                        GameLanguage.Spanish, 
                                                             	                        GameLanguage.Dutch, 
                                                            	                        GameLanguage.Italian, 
                                                            	                        GameLanguage.Portuguese };

    public static List<Publisher>       SitePublishers  = new List<Publisher>{          Publisher.MelbeRo,
                                                                                        Publisher.BigFish,
                                                                                        Publisher.GameHouse,
                                                                                        Publisher.SAD,
                                                                                        Publisher.IWIN,
                                                                                        Publisher.Alawar,
                                                                                        Publisher.Immanitas,
                                                                                        Publisher.Wildtangent,
                                                                                        Publisher.Intenium
                                                                                    };

    public static List<Publisher>       mobilePublishers  = new List<Publisher>{    Publisher.GoogleAndroidFree,
                                                                                    Publisher.GoogleAndroidFull,
                                                                                    Publisher.AmazonAndroidFree,
                                                                                    Publisher.AmazonAndroidFull,
                                                                                    Publisher.iOSFree,
                                                                                    Publisher.iOSFull,
                                                                                };
}

[Serializable]
public class GameVersion
{
    public int Major        = 0;
    public int Minor        = 1;
    public int Build        = 0;

    /// <summary>
    /// The build number is left out when it is zero: Major 1, Minor 2, Build 0 gives 1.2, while
    /// Build 3 gives 1.2.3.
    /// </summary>
    public string GameVersionAsText
    {
        get
        {
            if(Build > 0)
            {
                return $"{Major}.{Minor}.{Build}";
            }
            else
            {
                return $"{Major}.{Minor}";
            }
        }
    }

    /// <summary>
    /// Any version with Major 0 gets a Beta suffix, so the defaults 0, 1, 0 read 0.1 Beta.
    /// </summary>
    public string GameVersionAsTextWithBetaLabel
    {
        get
        {
            if(Major > 0)
            {
                return GameVersionAsText;
            }
            else
            {
                return $"{GameVersionAsText} Beta";
            }
        }
    }
}

[Serializable]
public class SaveData : BaseSaveData
{

}

public class Main : MainBase
{
    /// <summary>
    /// Set by the first Awake and used by the other scripts here as their route to the save data,
    /// player and store items.
    /// </summary>
    public static Main  	main;

    [Header("Editor")]
    public Dialog       formOptions;
    public Dialog       formQuitGame;
    public Dialog       formExtras;
    public Dialog       formGameMode;
    public frameNeedMoreCoins   frameNeedMoreCoins;
    public frameGems    frameGems;

    [Header("SaveData")]
    public bool         SavingNow = false;
    public SaveData     SaveData;
    public List<CityStoreItem> CityStoreItemList              = new List<CityStoreItem>();

    public override void Awake()
    {
        // Only the first instance becomes Main.main and runs the base setup; any later copy
        // destroys its own GameObject.
        if (Main.main == null)
        {
            Main.main= this;
            base.Awake();

            // A SaveData left unset in the inspector is created here so that Load has an object to
            // overwrite field by field.
            if (SaveData == null)
            {
                SaveData    = new SaveData();
            }
            
            // Only the instance that stays creates the spawn pool, as a child of Main.
            Instantiate(Resources.Load("Prefabs/GlobalSpawnPool"), this.transform);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public override void Update()
    {
        base.Update();

        // The G key adds 1000 coins and 1000 gems to the active player, and only while cheats are
        // enabled.
        if (IsCheatEnabled == false)
            return;

        if (Input.GetKeyDown(KeyCode.G))
        {
            Main.main.player.SaveData.Coin  += 1000;
            Main.main.player.SaveData.Gem   += 1000;
        }
    }

    public override IEnumerator Load()
    {
        string 	LoadData	= "";

        // The compressed gamesave.sav is preferred; the plain save.sav is read only when
        // gamesave.sav is absent.
        string SavePath = Path.Combine(SaveFolder, "gamesave.sav");
        if (!File.Exists(SavePath))
            SavePath = Path.Combine(SaveFolder, "save.sav");

        if (File.Exists(SavePath))
        {
            UnityEngine.Debug.Log("Loading Game...");
            // Reading and decoding run on a worker thread while the coroutine waits; only a
            // gamesave file goes through CLZF2.Decompress before UTF-8 decoding.
            yield return new GameUtils.WaitForThreadedTask(new Action(() =>
                                          {
                                              Byte[] Data = File.ReadAllBytes(SavePath);
                                              if(SavePath.Contains("gamesave"))
                                              {
                                                  Data = CLZF2.Decompress(Data);
                                              }
                                              LoadData   = Encoding.UTF8.GetString(Data, 0, Data.Length);
                                          }), System.Threading.ThreadPriority.Normal);
        }

        // FromJsonOverwrite replaces only the fields present in the JSON, so values missing from
        // the save keep their current values; the restored screen and volume settings are then
        // applied.
        if (LoadData != "")
        {
            JsonUtility.FromJsonOverwrite(LoadData, SaveData);
            SetFullScreen(SaveData.FullScreen);
            SetMusicVolume(SaveData.MusicVolume);
            SetSFXVolume(SaveData.SfxVolume);
        }
        else
        {
            // With no save, the language is taken from the name of the system language enum, such
            // as English or French.
            SaveData.GameLanguage   = Application.systemLanguage.ToString();
            LocalizationManager.CurrentLanguage = SaveData.GameLanguage;
            UnityEngine.Debug.Log("No Previous Game Found...");
        }

        // A full build always marks the game as unlocked, whatever the save says.
        if(Config.FullGame)
        {
            SaveData.UnlockedGame   = true;
        }

        // The saved or system language is set up only when CheckExternalTranslation returns false.
        if(CheckExternalTranslation() == false)
        {
            ConfiguraGameLanguage();
        }

        yield return null;
    }

    public override IEnumerator SaveNow()
    {
        if(SavingNow == false)
        {
            SavingNow       = true;
            UnityEngine.Debug.Log("Saving Game...");
            // With no players nothing is written, so any file already on disk stays as it was.
            if(SaveData.playerList.Count <= 0)
            {
                SavingNow   = false;
                yield break;
            }

            Stopwatch       stopwatch   = new Stopwatch();
            stopwatch.Start();


            // Serialization, compression and the write all run on a worker thread; an error in
            // compression or writing is only logged, and the coroutine still goes on to finish
            // normally.
            yield return new GameUtils.WaitForThreadedTask(new Action(() => 
                {
                    string      JsonData    = JsonUtility.ToJson(SaveData);
                    string      path        = Path.Combine(SaveFolder, "gamesave.sav");

                    Byte[]      Data        = Encoding.UTF8.GetBytes(JsonData);
                    try
                    {
                        Data                = CLZF2.Compress(Data);
                        File.WriteAllBytes(path, Data);
                    }
                    catch(Exception err)
                    {
                        UnityEngine.Debug.LogError($"Error Saving Game :{err.Message}");
                    }

                    stopwatch.Stop();
            }), System.Threading.ThreadPriority.Normal);

            UnityEngine.Debug.Log($"Time taken to Game Save : {stopwatch.Elapsed}");

            // Clearing the flag only after one more frame means any save requested before then is
            // dropped rather than queued.
            yield return null;
            SavingNow			= false;
        }
    }

    public override void LoadPrefabs()
    {
        base.LoadPrefabs();
        UnityEngine.Debug.Log("Starting Form Options...");
        // Each dialog is created under the canvas and hidden at once so it is ready to be shown;
        // only the options dialog is reset to the canvas's local origin.
        formOptions = (GameObject.Instantiate(Resources.Load("Prefabs/formOptions"), Canvas.transform) as GameObject).GetComponent<Dialog>();
        formOptions.transform.localPosition = Vector3.zero;
        formOptions.gameObject.SetActive(false);

        UnityEngine.Debug.Log("Starting Form Quit Game...");
        formQuitGame    = (GameObject.Instantiate(Resources.Load("Prefabs/formQuitGame"), Canvas.transform) as GameObject).GetComponent<Dialog>();
        formQuitGame.gameObject.SetActive(false);

        UnityEngine.Debug.Log("Starting FormGameMode...");
        formGameMode    = (GameObject.Instantiate(Resources.Load("Prefabs/formGameMode"), Canvas.transform) as GameObject).GetComponent<Dialog>();
        formGameMode.gameObject.SetActive(false);
        
        UnityEngine.Debug.Log("Starting Form Extras");
        formExtras      = (GameObject.Instantiate(Resources.Load("Prefabs/formExtras"), Canvas.transform) as GameObject).GetComponent<Dialog>();
        formExtras.gameObject.SetActive(false);
    }
}
