/*
 * Shows the logo while the main menu scene loads with activation held, and plays a sound at start.
 * A left click fades the logo out and then lets the menu activate.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour
{
    public SpriteRenderer Logo;
    public bool Saindo = false;
    AsyncOperation async;

    public TextMeshPro labelPresents;
    // Use this for initialization

    void Start()
    {
        async = SceneManager.LoadSceneAsync("mainmenu", LoadSceneMode.Single);
        async.allowSceneActivation = false;
        MasterAudio.PlaySound("airplane_01", 1f, null, 3f);
    }

    // Update is called once per frame

    void Update()
    {
        // Saindo is set when the fade starts, so later clicks don't restart it. Killing the logo's
        // running tweens first keeps them from fighting the fade.
        if (Input.GetMouseButtonDown(0) && !Saindo)
        {
            DOTween.Kill(Logo);
            Logo.DOColor(new Color(1, 1, 1, 0), 1).OnStart(() => Saindo = true).OnComplete(() => MainMenu());
        }
    }

    public void MainMenu()
    {
        Saindo = true;
        async.allowSceneActivation = true;
    }
}
