/*
 * Runs the cross-promotion screen and refreshes its local cache of promoted games. On wake it
 * fades the screen in and remembers the quality level, restoring it when disabled. Start launches
 * the update on Main.main; it downloads a games list, stores it under persistentDataPath and
 * fetches missing icon and banner images. Buttons open mail and social links, scroll the game
 * strip, or close the screen while Update fades the group out.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class crosspromotion : MonoBehaviour
{
    [Header("Config")]
    public string UpdateUrl = "http://crosspromotion.garritix.com/crosspromotion/";
    
    [Header("Runtime")]
    public bool Closing = false;
    public RectTransform Content;
    
    [Header("Editor")]
    public CanvasGroup CrossGroup;

    public string Email;

    public string FacebookURL;

    public string TwitterURL;

    public CanvasGroup CanvasGroup;

    int CurrentQuality;
    
    void Awake()
    {
        CurrentQuality = QualitySettings.GetQualityLevel();
        
        CanvasGroup.alpha = 0;
        CanvasGroup.DOFade(1, 2);
    }

    void OnDisable()
    {
        QualitySettings.SetQualityLevel(CurrentQuality);
    }

    void Start()
    {
        // Running on Main.main keeps the download going after Close loads another scene and this
        // screen goes away.
        Main.main.StartCoroutine(UpdateCrossPromotion());
    }

    void Update()
    {
        if (Closing)
        {
            // Loses 2 alpha per second, so a fully visible group fades out in 0.5 s.
            CrossGroup.alpha -= Time.deltaTime * 2;
        }

        if (CrossGroup.alpha < 0)
        {
            CrossGroup.gameObject.SetActive(false);
        }
    }

    public void SendEmail()
    {
        // Subject is the application's product name; the body is empty.
        SendMailCrossPlatform.SendEmail(Email, Application.productName, "");
        MasterAudio.PlaySound("sfx-click");
    }

    public void Facebook()
    {
        Application.OpenURL(FacebookURL);
        MasterAudio.PlaySound("sfx-click");
    }

    public void Twitter()
    {
        Application.OpenURL(TwitterURL);
        MasterAudio.PlaySound("sfx-click");
    }

    public void Close()
    {
        Closing = true;
        MasterAudio.PlaySound("sfx-click");
        LoadingScreen.LoadLevel("mainmenu");
    }

    public IEnumerator UpdateCrossPromotion()
    {
        yield return new WaitForSeconds(1.0f);

        var GamesUpdate = new cross_games();

        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "crosspromotion/"));
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "crosspromotion/iconsbanners"));

        WWW CrossPromotionDownload = new WWW(UpdateUrl + "games.txt");
        yield return CrossPromotionDownload;

        string games = CrossPromotionDownload.text;

        // An empty reply or a 404 page text counts as failure, and the cache is left as it was.
        if (games != "" && !games.Contains("404 Not Found"))
        {
            // CrossUpdated stays 0 until every image has been handled, so a run cut short leaves
            // it at 0.
            PlayerPrefs.SetInt("CrossUpdated", 0);

            Debug.Log("Load Data from Games.txt -" + games);
            JsonUtility.FromJsonOverwrite(games, GamesUpdate);

            // The raw downloaded bytes are cached, not a re-serialised copy.
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "crosspromotion/games.txt"),
                CrossPromotionDownload.bytes);
            // Lets Check if we have new Banners and Icons

            string iconsFolder = Path.Combine(Application.persistentDataPath, "crosspromotion/iconsbanners");

            foreach (var crossGame in GamesUpdate.Games)
            {
                string imageName = Path.Combine(Application.persistentDataPath, "crosspromotion/iconsbanners/" + crossGame.AvatarImageName + ".png");

                // Images already on disk are never fetched again, and a name that resolves outside
                // the icons folder is skipped. A failed download writes nothing, so the next update
                // fetches it again.
                if (IsInsideFolder(imageName, iconsFolder) && !File.Exists(imageName))
                {
                    Debug.Log("Downloading - " + UpdateUrl + "/iconsbanners/" + crossGame.AvatarImageName + ".png");

                    var imageDownload = new WWW(UpdateUrl + "/iconsbanners/" + crossGame.AvatarImageName + ".png");
                    // Downloads run one at a time in list order.
                    yield return imageDownload;

                    if (string.IsNullOrEmpty(imageDownload.error))
                        File.WriteAllBytes(imageName, imageDownload.bytes);
                    imageDownload.Dispose();
                }
                
                imageName = Path.Combine(Application.persistentDataPath, "crosspromotion/iconsbanners/" + crossGame.BannerImageName + ".png");

                if (IsInsideFolder(imageName, iconsFolder) && !File.Exists(imageName))
                {
                    Debug.Log("Downloading - " + UpdateUrl + "/iconsbanners/" + crossGame.BannerImageName + ".png");

                    var imageDownload = new WWW(UpdateUrl + "/iconsbanners/" + crossGame.BannerImageName + ".png");
                    yield return imageDownload;

                    if (string.IsNullOrEmpty(imageDownload.error))
                        File.WriteAllBytes(imageName, imageDownload.bytes);
                    imageDownload.Dispose();
                }
            }
            
            PlayerPrefs.SetInt("CrossUpdated", 1);

            Debug.Log("CrossPromotion - Update Completed");
        }
        else
        {
            Debug.Log("CrossPromotion - Update Failed");
        }
    }

    private static bool IsInsideFolder(string path, string folder)
    {
        // The appended separator stops a sibling folder from matching by prefix; e.g.
        // .../iconsbanners2/a.png does not start with .../iconsbanners/.
        string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) +
                            Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(fullFolder, System.StringComparison.Ordinal);
    }

    public void Left()
    {
        // Moves the strip 50 units per press; Right moves it the other way.
        Content.transform.Translate(50, 0, 0);
    }

    public void Right()
    {
        Content.transform.Translate(-50, 0, 0);
    }
}
