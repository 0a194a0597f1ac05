/*
 * Handles the extras menu: outside links, the credits scene and rating. The more-games, rate and
 * social buttons appear only when the configured publisher is mobile.
 */
using UnityEngine;

public class formExtras : MonoBehaviour {
    public RectTransform btMoreGames;
    public RectTransform btRate;
    public RectTransform btFaceBook;

    void Awake()
    {
        btMoreGames.gameObject.SetActive(Main.main.Config.Publisher.isMobile());
        btRate.gameObject.SetActive(Main.main.Config.Publisher.isMobile());
        btFaceBook.gameObject.SetActive(Main.main.Config.Publisher.isMobile());
    }

    public void Privacy()
    {
        Application.OpenURL("http://www.studio.example/privacy-policy/");
    }

    public void Facebook()
    {
        Application.OpenURL("https://www.facebook.com/examplestudiogames/");
    }

    public void MoreGames()
    {
        Application.OpenURL("http://www.studio.example/");
    }


    public void Credits()
    {
        // Saves before leaving this scene for the credits.
        Main.main.Save();

        LoadingScreen.LoadLevel("credits");
    }

    public void Rate()
    {
        // Only one publisher case has a rating link; for any other, Rate does nothing.
        switch (Main.main.Config.Publisher)
        {
            case Publisher.MacAppStore:
                Application.OpenURL("macappstore://itunes.apple.com/app/idYOUR_APP_ID?mt=12");
                break;
        }
    }
}
