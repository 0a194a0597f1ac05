/*
 * Plays up to three splash images from the streaming-assets folder while the scene named "splash"
 * preloads in the background. Start kicks off the three image loads and the scene load, then fades
 * the black overlay out. Update counts time; once the overlay is clear and more than 2 seconds
 * have passed, it fades to black and swaps in the next loaded image. When no further image
 * applies, it fades to black and lets the preloaded scene activate. A key press while an image is
 * fully visible shortens the wait.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PublisherSplash : MonoBehaviour
{
    public Image Black;
    bool Completed;
    float Delay;
    public Sprite Splash1, Splash2, Splash3;
    private string Splash1File, Splash2File, Splash3File;
    public Image SplashSprites;
    public int SplashNow = 1;
    AsyncOperation async;
    public bool PodeSair = false;
    public bool LoadingMain = true;
    private void Start()
    {
        Splash1File = Application.streamingAssetsPath + "/splash1.jpg";
        Splash2File = Application.streamingAssetsPath + "/splash2.jpg";
        Splash3File = Application.streamingAssetsPath + "/splash3.jpg";
        StartCoroutine(LoadSplash1());
        StartCoroutine(LoadSplash2());
        StartCoroutine(LoadSplash3());
        Black.gameObject.SetActive(true);
        Black.DOFade(0, 1);
        // With LoadingMain false, the Update chain can end as soon as no next image is available;
        // while it is true, Update would keep retrying instead.
        LoadingMain = false;
        StartCoroutine(LoadSplash());
    }
    IEnumerator LoadSplash1()
    {
        // When the streaming-assets path is a URL, as on some platforms, the file has to be
        // fetched with WWW; otherwise it is read straight from disk.
        if (Splash1File.Contains("://"))
        {
            using var www = new WWW(Splash1File);
            yield return www;
            if (string.IsNullOrEmpty(www.error) && www.texture)
            {
                Splash1 = Sprite.Create(www.texture, new Rect(0.0f, 0.0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 1);
            }
        }
        else
        {
            // The 2x2 texture is a placeholder that LoadImage resizes to the decoded image.
            // Sprites use a centered pivot and 1 pixel per unit.
            var texture = new Texture2D(2, 2);
            if (File.Exists(Splash1File))
            {
                texture.LoadImage(File.ReadAllBytes(Splash1File));
                Splash1 = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1);
            }
        }
        // Only this first loader assigns the on-screen sprite. If the file is missing, Splash1
        // keeps its inspector sprite, and that is what is shown.
        SplashSprites.sprite = Splash1;
    }
    IEnumerator LoadSplash2()
    {
        if (Splash2File.Contains("://"))
        {
            using var www = new WWW(Splash2File);
            yield return www;
            if (string.IsNullOrEmpty(www.error) && www.texture)
            {
                Splash2 = Sprite.Create(www.texture, new Rect(0.0f, 0.0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 1);
            }
        }
        else
        {
            var texture = new Texture2D(2, 2);
            if (File.Exists(Splash2File))
            {
                texture.LoadImage(File.ReadAllBytes(Splash2File));
                Splash2 = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1);
            }
        }
    }
    IEnumerator LoadSplash3()
    {
        if (Splash3File.Contains("://"))
        {
            using var www = new WWW(Splash3File);
            yield return www;
            if (string.IsNullOrEmpty(www.error) && www.texture)
            {
                Splash3 = Sprite.Create(www.texture, new Rect(0.0f, 0.0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 1);
            }
        }
        else
        {
            var texture = new Texture2D(2, 2);
            if (File.Exists(Splash3File))
            {
                texture.LoadImage(File.ReadAllBytes(Splash3File));
                Splash3 = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1);
            }
        }
    }
    private void Update()
    {
        if (!Completed)
        {
            Delay += Time.deltaTime;
            // The exact alpha-0 test waits for any fade-in to finish. Delay keeps counting during
            // fades, so the 2 seconds include fade time.
            if ((Delay > 2 && !Completed && Black.color.a == 0))
            {
                Delay = 0;
                SplashNow++;
                // A splash is used only if its image has loaded by the time its turn comes. If
                // Splash2 is missing at step 2, the chain goes straight to the menu branch and
                // Splash3 is not shown.
                if (SplashNow==2 && Splash2)
                {
                    Black.DOFade(1, 1).OnComplete(() => ShowSplash2());
                }
                else if (SplashNow == 3 && Splash3)
                {
                    Black.DOFade(1, 1).OnComplete(() => ShowSplash3());
                }
                else if (!LoadingMain)
                {
                    Completed = true;
                    Black.DOFade(1, 1).OnComplete(() => GoToMenu());
                }
                else
                {
                    // Pushes Delay past 2 so the check retries on the next frame.
                    Delay = 3.5f;
                }
            }

            // A key press after the first second of a fully visible image sets Delay above 2, so
            // the next frame advances.
            if (Input.anyKeyDown && Black.color.a == 0 && Delay>1)
            {
                Delay = 4f;
            }
        }
    }

    private void ShowSplash3()
    {
        SplashSprites.sprite = Splash3;
        Black.DOFade(0, 1);
    }

    private void ShowSplash2()
    {
        SplashSprites.sprite = Splash2;
        Black.DOFade(0, 1);
    }

    public void GoToMenu()
    {
        // Releases the scene that LoadSplash has held back since Start began loading it.
        async.allowSceneActivation = true;
    }

    IEnumerator LoadSplash()
    {
        // Activation is held back so the scene loads while the splashes play; the coroutine
        // resumes only after GoToMenu allows activation.
        async = SceneManager.LoadSceneAsync("splash", LoadSceneMode.Single);
        async.allowSceneActivation = false;
        yield return async;
        PodeSair = true;
    }
}
