/*
 * The loading screen kept on the persistent Main: a full-screen group and its progress bar, shown
 * by LoadingScreen and faded out by MainBase when a scene becomes active.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
    public static Loading instance;
    public CanvasGroup CanvasGroupBar;
    public CanvasGroup CanvasGroup;

    void Awake()
    {
        instance = this;
    }
}
