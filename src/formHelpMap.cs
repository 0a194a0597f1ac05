/*
 * Shows one localized map hint in a dialog with an optional character image. It can lift one
 * object to the dialog's parent so it is drawn in front, and pop another object in with a scale
 * tween. Show stores both objects and the lifted object's original parent. CloseHelp undoes those
 * changes, runs the callback and closes the dialog, so it relies on Show having run first.
 */
using System;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;

public class formHelpMap : MonoBehaviour
{
    [Header("Editor")] public RectTransform Char2;

    public RectTransform Char3;
    public TextMeshProUGUI labelHelp;

    /// <summary>
    /// Saved by Show so CloseHelp can return the lifted object to where it was.
    /// </summary>
    [Header("Runtime")] public Transform OldObjectToBringToFrontParent;

    public RectTransform ObjectToBringToFront;
    public RectTransform ObjectToActivate;

    public Action OnComplete;

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Char values other than 2 or 3 show no character. Tag is used as the full localization term.
    /// </summary>
    public void Show(int Char, string Tag, RectTransform _ObjectToBringToFront = null, RectTransform _ObjectToActivate = null, Action _OnComplete = null)
    {
        OnComplete = _OnComplete;

        Char2.gameObject.SetActive(false);
        Char3.gameObject.SetActive(false);

        ObjectToBringToFront = _ObjectToBringToFront;
        ObjectToActivate = _ObjectToActivate;
        if (ObjectToBringToFront != null)
        {
            OldObjectToBringToFrontParent = ObjectToBringToFront.transform.parent;
            // Moving it under the dialog's parent makes it the last child there, so it draws above
            // earlier siblings. Its world position is kept.
            ObjectToBringToFront.transform.SetParent(transform.parent);
        }

        if (ObjectToActivate != null)
        {
            ObjectToActivate.gameObject.SetActive(true);
            // Scales from (0,0,1) to full size over 0.3 s; OutBack briefly overshoots past 1.
            ObjectToActivate.transform.localScale = new Vector3(0, 0, 1);
            ObjectToActivate.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
        }


        switch (Char)
        {
            case 2:
                Char2.gameObject.SetActive(true);
                break;
            case 3:
                Char3.gameObject.SetActive(true);
                break;
        }

        labelHelp.text = LocalizationManager.GetTranslation(Tag);

        Dialogs.ShowDialog(GetComponent<Dialog>(), 0f, ShowDialogEffect.Fade, null);
    }


    public void CloseHelp()
    {
        // Reparenting keeps the world position, so the object stays where it appears on screen.
        if (ObjectToBringToFront != null) ObjectToBringToFront.transform.SetParent(OldObjectToBringToFrontParent);
        if (ObjectToActivate != null)
            ObjectToActivate.transform.DOScale(new Vector3(0, 0, 1), 0.3f).SetEase(Ease.InBack).OnComplete(() =>
                ObjectToActivate.gameObject.SetActive(false));


        // The callback runs before the dialog starts closing.
        if (OnComplete != null) OnComplete();

        Dialogs.CloseDialog(gameObject);
    }
}
