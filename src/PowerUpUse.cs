/*
 * Draggable icon that applies a power-up to the board. Starting a drag makes it the bar's
 * ActivePowerUp, so LevelPowerUpBar picks targets under the pointer. Dropping spends one Qtde and
 * plays the effect: Breaker flies to TokenEmFoco and calls Mata mid-timeline, and AllOfaKind sends
 * a LetterPowerUp to each target. Shuffle instead starts on pointer down or drag start.
 * BackToStartPosition returns the icon and clears PowerUp.UsingPowerUp.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.UI;

public class PowerUpUse : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    [Header("Editor")]
    public PowerUp PowerUp;
    public Image PowerUpUseImage;
    public RectTransform GameCanvas;
    public PlayableDirector PlayableDirector;
    public PlayableAsset PlayableAsset;
    [Header("Runtime")]
    public Transform OldParent;
    public Vector3   OriginalPosition;
    public bool Draging;
    public Vector3 globalMousePos;
    [Space]
    public Vector3   DragOffSet;

    private void Awake()
    {
        // The starting anchored position and parent are kept so BackToStartPosition can return the
        // icon after it has been moved under GameCanvas.
        OriginalPosition = GetComponent<RectTransform>().anchoredPosition;
        OldParent = transform.parent;
        // Hidden by alpha rather than by deactivation, so the GameObject stays active.
        Hide();
    }

    void Hide()
    {
        PowerUpUseImage.color = new Color(1,1,1, 0);
    }
    
    void Show()
    {
        PowerUpUseImage.color = new Color(1,1,1, 1);
    }
 
    void Update()
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Moves only when the screen point maps onto GameCanvas's plane; the icon then sits
        // DragOffSet away from that point.
        if(RectTransformUtility.ScreenPointToWorldPointInRectangle(GameCanvas, eventData.position, eventData.pressEventCamera, out globalMousePos))
        {
            transform.position = globalMousePos;
        }
        Draging = true;
        
        transform.position += DragOffSet;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        LevelInterface.instance.LevelPowerUpBar.HideInfo();
        PowerUp.HideQtde();
            
        // Shuffle needs no target, so it runs at once and never becomes ActivePowerUp.
        if (PowerUp.PowerUpType == PowerUpType.Shuffle)
        {
            StartCoroutine(FazShuffle());
            return;
        }
        LevelInterface.instance.LevelPowerUpBar.ActivePowerUp = this;
        Show();
        PowerUp.PowerUpImage.DOFade(0, 0.25f);
        Draging = true;
        // Moving the icon under GameCanvas as the last sibling lets it draw over the bar and board
        // UI while dragged.
        transform.SetParent(GameCanvas);
        transform.SetAsLastSibling();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!Draging)
            return;
        switch (PowerUp.PowerUpType)
        {
            case PowerUpType.Breaker:
                // Dropping with no focused token spends nothing and just returns the icon.
                if (LevelInterface.instance.LevelPowerUpBar.TokenEmFoco)
                {
                    PowerUp.UsingPowerUp = true;
                    // The count is spent at drop time, before any animation.
                    PowerUp.PowerUpSave.Qtde--;
                    var mata = LevelInterface.instance.LevelPowerUpBar.TokenEmFoco;
                    transform.DOMove(
                            mata.Anexadoem.PositionCameraInterface().Translate(10, 50, 0),
                            0.1f)
                        .SetEase(Ease.OutSine)
                        .OnComplete(() =>
                        {
                            PlayableDirector.Play(PlayableAsset);
                            // The token is killed halfway through the timeline and the icon
                            // returns when the timeline ends; for a 2 s timeline that is at 1 s
                            // and at 2 s.
                            GameUtils.DelayedEvent(this, (float)PlayableDirector.duration/2f, () =>
                            {
                                mata.Mata();
                            });
                            GameUtils.DelayedEvent(this, (float)PlayableDirector.duration, BackToStartPosition);
                        });
                    MasterAudio.PlaySound("sfx-breaker");
                }
                else
                {
                    BackToStartPosition();
                }

                // Cleared in every case so the bar stops tracking targets; the bar then empties
                // TokensAfetados on its next Update.
                LevelInterface.instance.LevelPowerUpBar.ActivePowerUp = null;
                break;
            case PowerUpType.AllOfaKind:
                if (LevelInterface.instance.LevelPowerUpBar.TokensAfetados.Count>0)
                {
                    PowerUp.PowerUpSave.Qtde--;
                    StartCoroutine(AllOfAKind());
                }
                else
                {
                    BackToStartPosition();
                } 
                
                LevelInterface.instance.LevelPowerUpBar.ActivePowerUp = null;
                break;
            case PowerUpType.Shuffle:
                LevelInterface.instance.LevelPowerUpBar.ActivePowerUp = null;
                break;
            default:
                // Any other type throws.
                throw new System.ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// True only for AllOfaKind, the type that strikes a group of tokens.
    /// </summary>
    public bool FocoPoderEmGrupo() { return PowerUp.PowerUpType == PowerUpType.AllOfaKind; }

    public IEnumerator AllOfAKind()
    {
        PowerUp.UsingPowerUp = true;
        var afetados = new List<Token>();
        // A copy is taken because the bar empties TokensAfetados on its next Update once the drop
        // clears ActivePowerUp, while this coroutine keeps using the targets for over a second.
        afetados.AddRange(LevelInterface.instance.LevelPowerUpBar.TokensAfetados);
        foreach (var t in afetados)
        {
            // Targets are tagged with the PowerUp blocked reason before any animation starts.
            t.BlockedReason = TokenBlockedReason.PowerUp;
        }
        transform.DOMove(transform.position.Translate(100, 40, 0), 1).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(1f);
        PowerUpUseImage.sprite = Board.board.getTokenSprite("all_of_kind_opened");
        PowerUpUseImage.SetNativeSize();
        // This pulse loops endlessly while the letters are sent; the DOKill below is what stops
        // it.
        transform.DOScale(new Vector3(1f,1.2f,1f), 0.1f).SetLoops(-1, LoopType.Yoyo);
        foreach (var t in afetados)
        {
            LetterPowerUp.Spawn(transform.position.Translate(-15,0,0), t);
            // Letters go out 0.1 s apart in list order, so five targets take 1 + 0.5 + 0.3 = 1.8 s
            // before the icon returns.
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.3f);
        transform.DOKill();
        PowerUpUseImage.sprite = Board.board.getTokenSprite("all_of_kind");
        PowerUpUseImage.SetNativeSize();
        BackToStartPosition();
    }

    IEnumerator FazShuffle()
    {
        // A press and the drag that follows it, or a press while a shuffle runs, start one shuffle.
        if (PowerUp.UsingPowerUp)
            yield break;
        Show();
        LevelInterface.instance.LevelPowerUpBar.HideInfo();
        PowerUp.UsingPowerUp = true;
        // Spent as soon as the shuffle starts.
        PowerUp.PowerUpSave.Qtde--;
        PowerUp.PowerUpImage.DOFade(0, 0.25f);
        transform.DOMove(new Vector3(-77,150,0), 1).SetEase(Ease.InOutSine);
        // The icon waits 3 s while the board shuffles, then returns; one second later the button
        // image and count fade back in.
        Board.board.FazShuffle(LevelInterface.instance.labelShuffle);
        yield return new WaitForSeconds(3f);
        BackToStartPosition();

        yield return new WaitForSeconds(1f);
        
        PowerUp.PowerUpImage.DOFade(1, 0.25f);
        PowerUp.ShowQtde();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // ShowInfo does nothing while a power-up is being dragged.
        LevelInterface.instance.LevelPowerUpBar.ShowInfo(PowerUp);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        LevelInterface.instance.LevelPowerUpBar.HideInfo();
    }

    void BackToStartPosition()
    {
        transform.SetParent(OldParent);
        // Sibling index 0 puts the icon behind the other children of its old parent.
        transform.SetSiblingIndex(0);
        // The shrink runs from 0.25 s to 0.5 s, so the scale reaches zero as the 0.5 s move ends.
        transform.DOScale(Vector3.zero, 0.25f).SetDelay(0.25f).SetEase(Ease.InBack);

        transform.GetComponent<RectTransform>().DOAnchorPos(OriginalPosition, 0.5f)
            .SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                // Once the icon is back, the button is restored and UsingPowerUp is cleared, which
                // lets PowerUp.Update hide this object if Qtde is now zero. Scale is reset while
                // the image is transparent.
                PowerUp.PowerUpImage.DOFade(1, 0.25f);
                PowerUp.ShowQtde();
                PowerUp.UpdatePowerUpInfo();
                PowerUp.UsingPowerUp = false;
                transform.localScale = Vector3.one;
                Hide();
            });
           
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        // Shuffle also starts on a press, with no drag needed.
        if (PowerUp.PowerUpType == PowerUpType.Shuffle)
        {
            StartCoroutine(FazShuffle());
        }
    }
}
