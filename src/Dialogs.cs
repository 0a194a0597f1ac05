/*
 * The stack of open modal dialogs, the top one last in Modals. ShowDialog opens a dialog, after a
 * delay and with a fade if asked, and puts it on top; CloseDialog hides it and takes it off,
 * raising OnCloseAllDialogs when the last one closes. Dialogs destroyed with their scene drop out.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Dialogs
{
    public static List<Dialog> Modals = new List<Dialog>();

    public static event Action OnCloseAllDialogs;

    public static bool IsThereAnyVisible
    {
        get
        {
            Modals.RemoveAll(modal => modal == null);
            return Modals.Count > 0;
        }
    }

    public static void ShowDialog(Dialog dialog, float delay = 0, ShowDialogEffect? effect = null, Action onComplete = null)
    {
        if (delay > 0)
        {
            DOVirtual.DelayedCall(delay, () => ShowDialog(dialog, 0, effect, onComplete));
            return;
        }
        Modals.RemoveAll(modal => modal == null || modal == dialog);
        Modals.Add(dialog);
        SceneManager.activeSceneChanged -= DropDestroyed;
        SceneManager.activeSceneChanged += DropDestroyed;
        dialog.gameObject.SetActive(true);
        CanvasGroup group = dialog.GetComponent<CanvasGroup>();
        if (effect == ShowDialogEffect.Fade && group != null)
        {
            group.alpha = 0;
            group.DOFade(1, 0.3f).OnComplete(() => onComplete?.Invoke());
            return;
        }
        onComplete?.Invoke();
    }

    public static void ShowDialog(GameObject dialog, float delay = 0, ShowDialogEffect? effect = null, Action onComplete = null)
    {
        ShowDialog(DialogOf(dialog), delay, effect, onComplete);
    }

    public static void ShowDialog(RectTransform dialog, float delay = 0, ShowDialogEffect? effect = null, Action onComplete = null)
    {
        ShowDialog(DialogOf(dialog.gameObject), delay, effect, onComplete);
    }

    public static void CloseDialog(Dialog dialog)
    {
        dialog.gameObject.SetActive(false);
        if (Modals.Remove(dialog) && !IsThereAnyVisible)
        {
            OnCloseAllDialogs?.Invoke();
        }
    }

    public static void CloseDialog(GameObject dialog)
    {
        CloseDialog(DialogOf(dialog));
    }

    public static void CloseModals()
    {
        while (IsThereAnyVisible)
        {
            CloseDialog(Modals[^1]);
        }
    }

    private static void DropDestroyed(Scene current, Scene next)
    {
        Modals.RemoveAll(modal => modal == null);
    }

    // Forms shown by their GameObject get a Dialog the first time, so they can sit on the stack.
    private static Dialog DialogOf(GameObject dialog)
    {
        Dialog component = dialog.GetComponent<Dialog>();
        return component != null ? component : dialog.AddComponent<Dialog>();
    }
}
