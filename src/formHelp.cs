/*
 * Shows a chain of localized tutorial messages one at a time in one of four speech bubbles, chosen
 * by the left and up flags. Show keeps the side flags, copies the tags into a queue and sets the
 * saved ShowHelp value on that bubble's toggle. It then writes the first tag's translation, with
 * the player's name inserted, into the bubble, removes that tag and fades the popup in. CloseHelp
 * saves the toggle and calls Show again, on the same bubble, while tags remain. Once the queue is
 * empty it fades out and runs OnCompleted. Deactivation then triggers OnDisable, which returns the
 * hint arrow and tokens to the Board layer.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class formHelp : MonoBehaviour
{
    /// <summary>
    /// Fades the whole popup; Show and CloseHelp tween its alpha between 0 and 1.
    /// </summary>
    [Header("Editor")] public CanvasGroup CanvasGroup;
    public TextMeshProUGUI labelHelpRight;

    public Toggle ShowHelpRight;

    public TextMeshProUGUI labelHelpLeft;

    public Toggle ShowHelpLeft;

    public TextMeshProUGUI labelHelpUpLeft;

    public Toggle ShowHelpUpLeft;

    public TextMeshProUGUI labelHelpUpRight;

    public Toggle ShowHelpUpRight;

    /// <summary>
    /// Tokens that OnDisable moves back to the Board layer; the list is emptied each time the popup
    /// is disabled.
    /// </summary>
    [Header("Runtime")] public List<Token> HelpTokens = new();

    /// <summary>
    /// LeftSide and UpSide record which bubble Show used, so CloseHelp reads the toggle of that
    /// same bubble.
    /// </summary>
    public bool LeftSide;
    public bool UpSide;
    /// <summary>
    /// Pending tutorial term names; Show displays the front entry and removes it.
    /// </summary>
    public List<string> Tags = new();

    public Action OnCompleted;

    public Vector3 OriginalDialogPos = new Vector2(-118, -272f);
    private Vector3 _positionOffSet;

    private void Update()
    {
    }

    public void OnDisable()
    {
        // Unity's null check also skips a destroyed arrow, and null entries are skipped below for
        // the same reason.
        if (LevelInterface.instance.HintArrow)
            LevelInterface.instance.HintArrow.gameObject.layer = LayerMask.NameToLayer("Board");
        foreach (var helpToken in HelpTokens)
            if (helpToken != null)
                helpToken.gameObject.layer = LayerMask.NameToLayer("Board");
        HelpTokens.Clear();
    }

    /// <summary>
    /// Expects at least one tag, since Tags[0] is read. For tags {"A","B"} it shows term
    /// "Tutorial/A" and leaves {"B"} queued. x and y only fill _positionOffSet.
    /// </summary>
    public void Show(string[] tags, float x, float y, Action onCompleted, bool leftSide = false,
        bool upSide = false)
    {
        LeftSide = leftSide;
        UpSide = upSide;
        // Exactly one bubble's parent is left active, and only that bubble's toggle is set from
        // the saved ShowHelp.
        if (leftSide)
        {
            if (upSide)
            {
                ShowHelpUpLeft.isOn = Main.main.player.SaveData.ShowHelp;
                labelHelpUpLeft.transform.parent.gameObject.SetActive(true);
                labelHelpUpRight.transform.parent.gameObject.SetActive(false);
                labelHelpLeft.transform.parent.gameObject.SetActive(false);
                labelHelpRight.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                ShowHelpLeft.isOn = Main.main.player.SaveData.ShowHelp;
                labelHelpUpLeft.transform.parent.gameObject.SetActive(false);
                labelHelpUpRight.transform.parent.gameObject.SetActive(false);
                labelHelpLeft.transform.parent.gameObject.SetActive(true);
                labelHelpRight.transform.parent.gameObject.SetActive(false);
            }
        }
        else
        {
            if (upSide)
            {
                ShowHelpUpRight.isOn = Main.main.player.SaveData.ShowHelp;
                labelHelpUpLeft.transform.parent.gameObject.SetActive(false);
                labelHelpUpRight.transform.parent.gameObject.SetActive(true);
                labelHelpLeft.transform.parent.gameObject.SetActive(false);
                labelHelpRight.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                ShowHelpRight.isOn = Main.main.player.SaveData.ShowHelp;
                labelHelpUpRight.transform.parent.gameObject.SetActive(false);
                labelHelpUpLeft.transform.parent.gameObject.SetActive(false);
                labelHelpLeft.transform.parent.gameObject.SetActive(false);
                labelHelpRight.transform.parent.gameObject.SetActive(true);
            }
        }

        // The tags are copied rather than kept, so the caller's array is never changed. This is
        // also why CloseHelp can pass Tags.ToArray() back in.
        Tags.Clear();
        Tags.AddRange(tags);

        _positionOffSet = new Vector3(x, y);


        OnCompleted = onCompleted;

        // The translation is used as a format string, so {0} becomes the player's name. Any other
        // unescaped brace in the term makes string.Format throw.
        if (leftSide)
        {
            if (upSide)
                labelHelpUpLeft.text = string.Format(LocalizationManager.GetTermTranslation("Tutorial/" +
                    Tags[0]), Main.main.player.Name);
            else
                labelHelpLeft.text = string.Format(LocalizationManager.GetTermTranslation("Tutorial/" +
                    Tags[0]), Main.main.player.Name);
        }
        else
        {
            if (upSide)
                labelHelpUpRight.text = string.Format(LocalizationManager.GetTermTranslation("Tutorial/" +
                    Tags[0]), Main.main.player.Name);
            else
                labelHelpRight.text = string.Format(LocalizationManager.GetTermTranslation("Tutorial/" +
                    Tags[0]), Main.main.player.Name);
        }

        Tags.RemoveAt(0);
        gameObject.SetActive(true);
        // Alpha is reset so every message, chained ones included, fades in from transparent.
        CanvasGroup.alpha = 0;
        CanvasGroup.DOFade(1f, 0.5f);
    }


    public void CloseHelp()
    {
        // The toggle is saved first, so a chained message's bubble shows the player's choice.
        if (LeftSide)
            Main.main.player.SaveData.ShowHelp = UpSide ? ShowHelpUpLeft.isOn : ShowHelpLeft.isOn;
        else
            Main.main.player.SaveData.ShowHelp = UpSide ? ShowHelpUpRight.isOn : ShowHelpRight.isOn;

        // Chained messages keep the bubble of the first one.
        if (Tags.Count > 0)
        {
            MasterAudio.PlaySound("sfx-click");
            Show(Tags.ToArray(), transform.localPosition.x, transform.localPosition.y, OnCompleted, LeftSide, UpSide);
            return;
        }

        // Deactivating after the fade runs OnDisable.
        CanvasGroup.DOFade(0f, 0.5f).OnComplete(() => gameObject.SetActive(false));

        // The callback runs at once, before the fade-out finishes.
        OnCompleted?.Invoke();
    }
}
