/*
 * Runs a dialog scene as a queue of lines, each spoken by a character who appears on the left or
 * right with a typewriter reveal. Show resets both sides and shows the first line, and each
 * Continue press runs the line's hide callback and then shows the next line or closes the scene.
 * Closing plays the hide animations, records the dialog tag in the player's save data and saves.
 * The mask methods place a spotlight cutout at a fixed spot or on a followed object.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// One line of a scene: the localization term suffix, the speaker, the side it prefers, and
/// optional callbacks for when the line appears and when the player continues past it.
/// </summary>
public class CityDialogInfo
{
    public string Tag;
    public CityCharacters CityCharacter;
    public Action ActionOnShow;
    public Action ActionOnHide;
    public CityDialogPos CityDialogPos;

    public CityDialogInfo(string tag, CityDialogPos pos, CityCharacters cityCharacter, Action actionOnShow = null, Action actionOnHide = null)
    {
        this.Tag = tag;
        this.CityDialogPos = pos;
        this.CityCharacter = cityCharacter;
        this.ActionOnShow = actionOnShow;
        this.ActionOnHide = actionOnHide;
    }
}

public class formCityDialog : MonoBehaviour
{
    public Animator LeftAnimator;
    public Animator RightAnimator;
    public List<RectTransform> LeftCharacters = new List<RectTransform>();
    public List<RectTransform> RightCharacters = new List<RectTransform>();

    public TextMeshProUGUI LeftText;
    public TextMeshProUGUI RightText;

    public ToJ.Mask Mask;

    [Header("Runtime")]
    public CityCharacters RightVisible = CityCharacters.Invisible;
    public CityCharacters LeftVisible = CityCharacters.Invisible;
    public string DialogTag = "";

    /// <summary>
    /// Lines still to show; ShowNext removes from the front, so the list passed to Show is
    /// consumed.
    /// </summary>
    public List<CityDialogInfo> CurrentDialogList;

    public CityDialogInfo CurrentDialog;

    /// <summary>
    /// True until the first line starts writing, which makes only that reveal start 0.7 s late.
    /// </summary>
    private bool first;

    private string tagToSave;

    /// <summary>
    /// dialogs needs at least one entry, since ShowNext reads index 0 at once. Both sides start
    /// invisible, so the first speaker always gets a Show trigger.
    /// </summary>
    public void Show(string _tagToSave, string dialogTag, List<CityDialogInfo> dialogs)
    {
        this.LeftAnimator.gameObject.SetActive(false);
        this.RightAnimator.gameObject.SetActive(false);

        this.LeftVisible = CityCharacters.Invisible;
        this.RightVisible = CityCharacters.Invisible;

        this.CurrentDialogList = dialogs;
        this.DialogTag = dialogTag;
        this.tagToSave = _tagToSave;

        first = true;

        Dialogs.ShowDialog(gameObject);

        ShowNext();
    }

    private void OnDisable()
    {
        // Records tagToSave, only once, every time the form is disabled, however it was closed.
        if (!Main.main.player.SaveData.CityDialogs.Dialogs.Contains(tagToSave))
        {
            Main.main.player.SaveData.CityDialogs.Dialogs.Add(tagToSave);
        }

        Main.main.Save();

        this.RightVisible = CityCharacters.Invisible;
        this.LeftVisible = CityCharacters.Invisible;
    }

    private void ShowNext()
    {
        //Bloqueia botões
        Main.main.SetBlockedUITickCount(1);

        CurrentDialog = CurrentDialogList[0];
        CurrentDialogList.RemoveAt(0);

        //Direita ou direita não é invisivel ou noto do mesmo personagem
        if ((CurrentDialog.CityDialogPos != CityDialogPos.Left && this.RightVisible == CityCharacters.Invisible) ||
            this.RightVisible == CurrentDialog.CityCharacter)
        {
            this.RightAnimator.gameObject.SetActive(true);

            if (this.RightVisible != CurrentDialog.CityCharacter)
            {
                foreach (RectTransform tr in this.RightCharacters)
                {
                    tr.gameObject.SetActive(false);
                }

                // The enum value indexes the list, so RightCharacters must follow the order of
                // CityCharacters.
                this.RightCharacters[(int)CurrentDialog.CityCharacter].gameObject.SetActive(true);

                this.RightAnimator.SetTrigger("Show");
            }

            // {0} in the translated term becomes the player's name.
            this.RightText.text = String.Format(LocalizationManager.GetTermTranslation("Dialogs/" + CurrentDialog.Tag), Main.main.player.Name);

            this.RightVisible = CurrentDialog.CityCharacter;

            AnimateWriting(RightText);
        }
        //Esquerda: any line the right side does not take, replacing the character shown there
        else
        {
            this.LeftAnimator.gameObject.SetActive(true);

            if (this.LeftVisible != CurrentDialog.CityCharacter)
            {
                foreach (RectTransform tr in this.LeftCharacters)
                {
                    tr.gameObject.SetActive(false);
                }

                this.LeftCharacters[(int)CurrentDialog.CityCharacter].gameObject.SetActive(true);

                this.LeftAnimator.SetTrigger("Show");
            }

            this.LeftText.text = String.Format(LocalizationManager.GetTermTranslation("Dialogs/" + CurrentDialog.Tag), Main.main.player.Name);

            this.LeftVisible = CurrentDialog.CityCharacter;

            AnimateWriting(LeftText);
        }

        CurrentDialog.ActionOnShow?.Invoke();
    }

    private void AnimateWriting(TextMeshProUGUI labelText)
    {
        // Completing any running tween on this label first keeps two reveals from driving
        // maxVisibleCharacters at once.
        labelText.DOKill(true);
        labelText.maxVisibleCharacters = 0;
        // Speed-based at 50 characters per second, so a 100-character line takes 2 s.
        labelText.DOMaxVisibleCharacters(labelText.text.Length, 50).SetSpeedBased().SetDelay(first ? 0.7f : 0).SetEase(Ease.Linear);

        first = false;
    }

    //Called by button
    public void Continue()
    {
        // The finished line's ActionOnHide runs before the next line's ActionOnShow.
        CurrentDialog.ActionOnHide?.Invoke();

        if (this.CurrentDialogList.Count > 0)
        {
            ShowNext();
        }
        else
        {
            StartCoroutine(CloseThisDialog());
        }
    }

    public void ShowMask(Vector2 size, Vector2 pos, bool instantly = false)
    {
        Mask.GetComponent<RectTransform>().sizeDelta = size;
        Mask.GetComponent<RectTransform>().anchoredPosition = pos;
        Mask.IsMaskingEnabled = true;
        this.Mask.enabled = true;
        this.Mask.gameObject.SetActive(true);

        // Otherwise the mask starts with zero height and springs to full size over one second.
        if (instantly)
        {
            this.Mask.GetComponent<RectTransform>().transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            this.Mask.GetComponent<RectTransform>().transform.localScale = new Vector3(1, 0, 1);
            Mask.GetComponent<RectTransform>().transform.DOScale(Vector3.one, 1).SetEase(Ease.OutElastic);
        }
    }

    public void ShowMaskFollow(Vector2 size, GameObject _objectToFollow)
    {
        Mask.GetComponent<RectTransform>().sizeDelta = size;
        Mask.transform.position = _objectToFollow.transform.position;
        Mask.GetComponent<RectTransform>().transform.localScale = new Vector3(1, 0, 1);
        Mask.IsMaskingEnabled = true;
        this.Mask.gameObject.SetActive(true);

        // FollowObject gets the target; the position set above is only the starting point.
        Mask.GetComponent<FollowObject>().Follow = _objectToFollow;

        Mask.GetComponent<RectTransform>().transform.DOScale(Vector3.one, 1).SetEase(Ease.OutElastic);
    }

    public void HideMask()
    {
        // Zero size, zero scale and a far-off position leave nothing of the mask on screen.
        this.Mask.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
        this.Mask.GetComponent<RectTransform>().anchoredPosition = new Vector3(-10000, -10000);
        this.Mask.GetComponent<RectTransform>().transform.localScale = Vector3.zero;
        Mask.IsMaskingEnabled = false;
        this.Mask.gameObject.SetActive(false);
    }

    public IEnumerator CloseThisDialog()
    {
        // Buttons are blocked again before the one-second wait for the Hide animations, and
        // DialogTag is stored only after that wait.
        Main.main.SetBlockedUITickCount(1);

        this.LeftAnimator.SetTrigger("Hide");
        this.RightAnimator.SetTrigger("Hide");

        yield return new WaitForSeconds(1f);

        if (!Main.main.player.SaveData.CityDialogs.Dialogs.Contains(DialogTag))
        {
            Main.main.player.SaveData.CityDialogs.Dialogs.Add(DialogTag);
        }

        Main.main.Save();

        Dialogs.CloseDialog(gameObject);
    }
}
