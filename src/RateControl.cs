/*
 * Decides when to ask for a rating and opens the right store page. LogStart and LogEvent bump
 * counters and call Save, which raises NeedShowRateScreen when a threshold is met and writes every
 * counter to PlayerPrefs. CheckRateScreen polls that flag once a second and shows formRate when
 * the scene and UI allow it. RateNow and ShowMoreGames pick a store URL from
 * Main.main.Config.Publisher.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;
using UnityEngine;

public class RateControl : MonoBehaviour
{
    public static RateControl instance;
    [Header("Runtime")]
    public int EventCount;
    public int StartCount;
    /// <summary>
    /// Once true, Save stops raising the prompt but still writes the counters.
    /// </summary>
    public bool DontAsk;
    /// <summary>
    /// Counts the start-count prompts raised so far; 0 selects the first threshold, and anything
    /// higher selects the second.
    /// </summary>
    public int ShowCount;

    [Header("Config")]
    public int EventsToShow = 10;
    public int StartsToShowFirstTime = 3;
    /// <summary>
    /// After the first start-count prompt, each further one comes after this many starts.
    /// </summary>
    public int StartsToShowSecondTimeTime = 8;
    public List<string> LevelsToIgnore= new List<string>();
    public string iOSAppID = "";
    public string LastVersionRated = "";
    /// <summary>
    /// Set back to true after each prompt; CheckRateScreen ignores LevelsToIgnore only while this
    /// is false.
    /// </summary>
    public bool UseIgnoreLevelsList = true;

    public formRate formRate;
    public bool NeedShowRateScreen;
    const string kUniRateiOSAppStoreURLFormat = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=";
    const string kUniRateiOS7AppStoreURLFormat = "itms-apps://itunes.apple.com/app/id";
    const string kUniRateAndroidMarketURLFormat = "market://details?id=";
    const string kUniRateAmazonAppstoreURLFormat = "amzn://apps/android?p=";

    private float iOSVersion
    {
        get
        {
            float OSVersion = -1.0f;

            var version = SystemInfo.operatingSystem.Replace("iPhone OS ", "");
            var dot = version.IndexOf('.');
            // Takes the major version before the first dot: "iPhone OS 12.4.1" becomes "12.4.1",
            // then "12", giving 12. If parsing fails, TryParse yields 0, which counts as below 7.
            float.TryParse(dot > 0 ? version.Substring(0, dot) : version, out OSVersion);

            return OSVersion;
        }
    }

    void Awake()
    {
        // The counters that Save wrote in earlier runs are read back, so starts and events add up
        // across sessions.
        instance = this;
        EventCount = PlayerPrefs.GetInt("EventCount");
        StartCount = PlayerPrefs.GetInt("StartCount");
        DontAsk = PlayerPrefs.GetInt("DontAsk") == 1;
        ShowCount = PlayerPrefs.GetInt("ShowCount");
        LastVersionRated = PlayerPrefs.GetString("LastVersionRated");
    }

    IEnumerator CheckRateScreen()
    {
        while (true)
        {
            if (this.NeedShowRateScreen)
            {
                // The form shows in any scene not on the list, or in any scene when the list is
                // switched off, and waits while Main.main.BlockedUiTickCount is above zero.
                if (!this.LevelsToIgnore.Contains(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name) || !this.UseIgnoreLevelsList)
                {
                    if (Main.main.BlockedUiTickCount <= 0)
                    {
                        this.UseIgnoreLevelsList = true;
                        this.formRate.Show();
                        // The flag is cleared after showing so each raised request opens the form
                        // once.
                        this.NeedShowRateScreen = false;
                    }
                }
            }

            yield return new WaitForSeconds(1);
        }

    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(CheckRateScreen());
        LogStart();
    }

    // Update is called once per frame
    void Update()
    {
        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.F2))
            {
                // Editor-only F2 shortcut to open the form; it is skipped when no form is
                // assigned.
                this.formRate?.Show();
            }
        }
    }

    internal static void LogStart()
    {
        // Does nothing when no instance exists, so starts logged before RateControl is set up are
        // not counted.
        if (instance)
        {
            instance.StartCount++;
            instance.Save();
        }
    }

    internal static void LogEvent()
    { 
        if (instance)
        {
            instance.EventCount++;
            instance.Save();
        }
    }

    public void Save()
    {
        if (!DontAsk)
        {
            // The event count must equal the threshold exactly: with EventsToShow at 10, the tenth
            // event raises the prompt and resets the count to 0. Only one branch runs per call,
            // and events are checked first.
            if (this.EventCount == this.EventsToShow)
            {
                this.EventCount = 0;
                this.NeedShowRateScreen = true;
            }
            else if (this.StartCount >= this.StartsToShowFirstTime && ShowCount==0)
            {
                this.StartCount = 0;
                this.ShowCount++;
                this.NeedShowRateScreen = true;
            }
            else if (this.StartCount >= this.StartsToShowSecondTimeTime && ShowCount>0)
            {
                this.StartCount = 0;
                this.ShowCount++;
                this.NeedShowRateScreen = true;
            }
        }

        // The counters are written whether or not a prompt was raised, so they carry over between
        // sessions.
        PlayerPrefs.SetInt("EventCount", this.EventCount);
        PlayerPrefs.SetInt("StartCount", this.StartCount);
        PlayerPrefs.SetInt("DontAsk", this.DontAsk ? 1 : 0);
        PlayerPrefs.SetInt("ShowCount", this.ShowCount); 
        PlayerPrefs.SetString("LastVersionRated", this.LastVersionRated);
    }

    public static void RateNow()
    {
        if (Main.main.Config.Publisher == Publisher.iOSFree || Main.main.Config.Publisher == Publisher.iOSFull)
        {
            // iOS 7 and later use the app page link and older versions use the reviews page link,
            // both with iOSAppID appended.
            Application.OpenURL(instance.iOSVersion >= 7.0f ? kUniRateiOS7AppStoreURLFormat + instance.iOSAppID : kUniRateiOSAppStoreURLFormat + instance.iOSAppID);
        }
        else if (Main.main.Config.Publisher == Publisher.GoogleAndroidFree || Main.main.Config.Publisher == Publisher.GoogleAndroidFull)
        {
            Application.OpenURL(kUniRateAndroidMarketURLFormat + Application.identifier);
        }
        else if (Main.main.Config.Publisher==Publisher.AmazonAndroidFree || Main.main.Config.Publisher == Publisher.AmazonAndroidFull)
        {
            Application.OpenURL(kUniRateAmazonAppstoreURLFormat + Application.identifier);
        }

        // Set for every publisher, including those with no store branch, so the prompt is not
        // raised again.
        instance.DontAsk = true;
        instance.Save();
    }
    

    public static void ShowMoreGames()
    {
        // Each branch opens the matching store's publisher or search page; any other publisher
        // opens the website.
        if (Main.main.Config.Publisher == Publisher.WindowsStore)
        { 
            Application.OpenURL("ms-windows-store://publisher/?name=TorraVio Games");
        } 
        else if (Main.main.Config.Publisher == Publisher.GoogleAndroidFree || Main.main.Config.Publisher == Publisher.GoogleAndroidFull)
        { 
            Application.OpenURL("market://search?q=pub:TorraVio Games");
        }
        else if (Main.main.Config.Publisher == Publisher.AmazonAndroidFree || Main.main.Config.Publisher == Publisher.AmazonAndroidFull)
        { 
            // Amazon opens this app's own page with showAll=1 appended.
            Application.OpenURL(kUniRateAmazonAppstoreURLFormat + Application.identifier + "&showAll=1");
        }
        else if (Main.main.Config.Publisher == Publisher.iOSFree || Main.main.Config.Publisher == Publisher.iOSFull)
        {
            Application.OpenURL("https://itunes.apple.com/br/developer/torravio-comunicacao-e-desenvolvimento-ltda/id000000000");
        }
        else
        {
            Application.OpenURL("http://www.torravio.example");
        }
    }
}
