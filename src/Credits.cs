/*
 * Plays the credits screen: the logo and version label fade in over two seconds, then the scroll
 * moves linearly to MaxY over CreditsTime seconds and the scene changes. A click ends it early.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class Credits : MonoBehaviour
{
    [Header("Editor")]
    public int CreditsTime;
    public RectTransform Scroll;
    public TextMeshPro LabelVersion;
    public CanvasGroup LogoGroup;


    public int MaxY;

    Tween completedCall;

    // Use this for initialization
    void Start()
    {
        LogoGroup.alpha = 0;
        LabelVersion.color = new Color(LabelVersion.color.r, LabelVersion.color.g, LabelVersion.color.b, 0);
        LogoGroup.DOFade(1, 2);
        LabelVersion.DOFade(1, 2);
        Scroll.DOAnchorPos(new Vector3(0, MaxY), CreditsTime, false).SetDelay(2).SetEase(Ease.Linear);
        // Fires when the scroll ends: the two-second delay plus CreditsTime.
        completedCall = DOVirtual.DelayedCall(CreditsTime + 2, Completed);
        Main.main.FadeOutBlack();
    }

    // Update is called once per frame
    void Update()
    {
        //Touch
        if (Input.GetMouseButtonUp(0))
        {
            //Não permite clicar enquanto estiver carregando
            if (!LoadingScreen.LoadingNow)
            {
                Completed();
            }
        }
    }


    private void Completed()
    {
        // Returns to the scene stored in NeedBackTo and clears it, so a later exit goes to the
        // main menu. A click kills the timed call, so it cannot fire later in another scene.
        completedCall.Kill();
        if (LoadingScreen.NeedBackTo != "")
        {
            LoadingScreen.LoadLevel(LoadingScreen.NeedBackTo);
            LoadingScreen.NeedBackTo = "";
        }
        else
        {
            LoadingScreen.LoadLevel("mainmenu");
        }
    }
}
