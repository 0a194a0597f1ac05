/*
 * Fades a SpriteRenderer's alpha in or out over FadeTime seconds and can run a one-shot callback
 * when a fade ends. Awake records the authored alpha as the fade target and hides the sprite.
 * FadeIn and FadeOut set the start alpha and a status that Update advances each frame. While a
 * fade runs, UI input stays blocked through Main.main. A finished fade-out deactivates the object,
 * which also drops it from the shared list used by FadeOutAll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpriteFadeInOut : MonoBehaviour
{
    public static List<SpriteFadeInOut> SpriteListFadeInOut = new List<SpriteFadeInOut>();

    public float FadeTime = 1.0f;
    float FadeTickCount = 0f;
    private Action OnFadeIn;
    private Action OnFadeOut;
    public SpriteRenderer _spriteNative;

    /// <summary>
    /// 0 idle, 1 fading in, 2 fading out.
    /// </summary>
    int status = 0;

    public float MaxAlpha;

    void Awake()
    {
        _spriteNative = gameObject.GetComponent<SpriteRenderer>();

        MaxAlpha = _spriteNative.color.a;

        _spriteNative.color = new Color(_spriteNative.color.r, _spriteNative.color.g, _spriteNative.color.b, 0f);
    }

    void Start()
    {
    }

    void OnEnable()
    {
        SpriteListFadeInOut.Add(this);
    }

    void OnDisable()
    {
        SpriteListFadeInOut.Remove(this);
    }

    void Update()
    {
        if (status == 0)
            return;

        if (Main.main)
        {
            // Renewed every frame of a fade, so the block holds until the fade ends and sets it
            // back to 0.
            Main.main.SetBlockedUITickCount(1.0f);
        }
        
        FadeTickCount += Time.deltaTime;

        // Clamping lands the last frame exactly on the target; with FadeTime 1 and MaxAlpha 0.8,
        // alpha is 0.4 at 0.5 s and 0.8 at the end.
        if (FadeTickCount > FadeTime)
            FadeTickCount = FadeTime;
        
        if (status == 1)
        {
            if (_spriteNative)
                _spriteNative.color = new Color(_spriteNative.color.r, _spriteNative.color.g, _spriteNative.color.b, Mathf.Lerp(0, MaxAlpha, FadeTickCount / FadeTime));

            if (FadeTickCount >= FadeTime)
            {
                status = 0;
                if (Main.main)
                {
                    Main.main.BlockedUiTickCount = 0.0f;
                }

                if (OnFadeIn != null)
                {
                    OnFadeIn();
                    // Cleared after the call so a later FadeIn without a callback does not run it
                    // again.
                    OnFadeIn = null;
                }
            }
        }
        
        if (status == 2)
        {
            if (_spriteNative)
                _spriteNative.color = new Color(_spriteNative.color.r, _spriteNative.color.g, _spriteNative.color.b, Mathf.Lerp(MaxAlpha, 0f, FadeTickCount / FadeTime));

            if (FadeTickCount >= FadeTime)
            {
                status = 0;
                if (Main.main)
                {
                    Main.main.BlockedUiTickCount = 0.0f;
                }

                if (OnFadeOut != null)
                {
                    OnFadeOut();
                    OnFadeOut = null;
                }

                gameObject.SetActive(false);
            }
        }
    }

    public void FadeIn()
    {
        // On first activation this runs Awake, so MaxAlpha is captured before the alpha is set
        // here.
        gameObject.SetActive(true);

        if (_spriteNative)
            _spriteNative.color = new Color(_spriteNative.color.r, _spriteNative.color.g, _spriteNative.color.b, 0f);

        FadeTickCount = 0f;

        status = 1;
    }

    public void FadeOut()
    {
        gameObject.SetActive(true);

        if (_spriteNative)
            _spriteNative.color = new Color(_spriteNative.color.r, _spriteNative.color.g, _spriteNative.color.b, MaxAlpha);

        FadeTickCount = 0f;

        status = 2;
    }

    public static void FadeOutAll()
    {
        foreach (var sprite in SpriteListFadeInOut)
        {
            sprite.FadeOut();
        }
    }
    
    public void FadeIn(System.Action exitNow)
    {
        OnFadeIn = exitNow;
        FadeIn();
    }
    
    public void FadeOut(System.Action exitNow)
    {
        OnFadeOut = exitNow;
        FadeOut();
    }
}
