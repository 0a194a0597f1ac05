/*
 * Drives a HUD star meter. Each frame it takes three thresholds from the board's time or move
 * limit and maps elapsed time or moves made onto a fill level that falls across three linear
 * bands. As each band is entered it lowers the shared Board.board.Statistics.Stars count and fires
 * an animator trigger, then eases the image fill toward the target. Hovering fades in the
 * allowance left for the second and third star, but only for stars still held. Start must run
 * first so the count begins at three and the labels start hidden.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class StarBar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    [Header("Editor")]
    public Animator Animator;
    public Image StarFill;
    public TextMeshProUGUI label2StarLeft;
    public TextMeshProUGUI label3StarLeft;

    [Header("Config")]
    public float Star3Fill;
    public float Star2Fill;
    public float Star1Fill;
    /// <summary>
    /// Displayed fill, eased each frame toward FillAmmount.
    /// </summary>
    public float CurrentFillAmmount;
    [FormerlySerializedAs("MaxMove3Star")]
    public float MaxMoveTime3Star;
    [FormerlySerializedAs("MaxMove2Star")]
    public float MaxMoveTime2Star;
    [FormerlySerializedAs("MaxMove1Star")]
    public float MaxMoveTime1Star;

    [Header("Runtime")]
    public float FillAmmount = 1f;
    
    // Start is called before the first frame update
    void Start() {
        CurrentFillAmmount = 1f;
        FillAmmount = 1f;
        // Resets the shared star count so the drops in Update start from three.
        Board.board.Statistics.Stars = 3;
        // The labels start invisible, and hovering fades them in.
        label2StarLeft.color = GameUtils.ChangeAlpha(label2StarLeft.color, 0f);
        label3StarLeft.color = GameUtils.ChangeAlpha(label3StarLeft.color, 0f);
    }

    // Update is called once per frame
    void Update() {

        if (Main.main.player.SaveData.GameType == GameType.Timed) {
            // Example: with a 120 s limit and a percent of 0.5, the three-star threshold is 60 s
            // and the one-star threshold is the full 120 s.
            MaxMoveTime3Star = Mathf.RoundToInt(Board.board.TimeLimit * GameUtils.MovesPercent3);
            MaxMoveTime2Star = Mathf.RoundToInt(Board.board.TimeLimit * GameUtils.MovesPercent2);
            MaxMoveTime1Star = Mathf.RoundToInt(Board.board.TimeLimit);

            // Shows the seconds left before the star is lost; the ?? keeps the label empty if the
            // formatter returns null.
            label2StarLeft.text = GameUtils.SecondsToTimeTextWithOutLabels(Mathf.RoundToInt(MaxMoveTime2Star - Board.board.Statistics.TimePlaying)) ?? "";
            label3StarLeft.text = GameUtils.SecondsToTimeTextWithOutLabels(Mathf.RoundToInt(MaxMoveTime3Star - Board.board.Statistics.TimePlaying)) ?? "";

            if (!Board.board.Statistics.BoughtExtraTime) {
                if (Board.board.Statistics.TimePlaying <= MaxMoveTime3Star) {
                    // First band: fill falls linearly from 1 to Star3Fill, and at half of
                    // MaxMoveTime3Star it is halfway there.
                    FillAmmount = 1f - ((1f - Star3Fill) * (Board.board.Statistics.TimePlaying / MaxMoveTime3Star));
                } else if (Board.board.Statistics.TimePlaying <= MaxMoveTime2Star) {
                    // The Stars check makes the drop and the trigger fire once, on the first frame
                    // spent in this band.
                    if (Board.board.Statistics.Stars == 3) {
                        Board.board.Statistics.Stars = 2;
                        Animator.SetTrigger("DropStar3");
                    }

                    // Both differences are negative here, so the ratio runs from 0 to 1 across the
                    // band. With thresholds of 60 and 90, at 75 s the ratio is 0.5, halfway from
                    // Star3Fill to Star2Fill.
                    FillAmmount = Star3Fill - ((Star3Fill - Star2Fill) * ((MaxMoveTime3Star - Board.board.Statistics.TimePlaying) / (MaxMoveTime3Star - MaxMoveTime2Star)));
                } else {
                    if (Board.board.Statistics.Stars == 2) {
                        Board.board.Statistics.Stars = 1;
                        Animator.SetTrigger("DropStar2");
                    }

                    FillAmmount = Star2Fill - ((Star2Fill - Star1Fill) * ((MaxMoveTime2Star - Board.board.Statistics.TimePlaying) / (MaxMoveTime2Star - MaxMoveTime1Star)));
                }
            } else {
                // Once extra time has been bought, the bar shows empty and no more stars are
                // dropped.
                FillAmmount = 0f;
            }
        } else {
            MaxMoveTime3Star = Mathf.RoundToInt(Board.board.MovesLimit * GameUtils.StarPercent3);
            MaxMoveTime2Star = Mathf.RoundToInt(Board.board.MovesLimit * GameUtils.StarPercent2);
            MaxMoveTime1Star = Mathf.RoundToInt(Board.board.MovesLimit);

            // Shows the moves left before the star is lost, less one: a threshold of 20 after 5
            // moves shows 14.
            label2StarLeft.text = string.Format("{0}", MaxMoveTime2Star - Board.board.Statistics.Movements - 1);
            label3StarLeft.text = string.Format("{0}", MaxMoveTime3Star - Board.board.Statistics.Movements - 1);

            if (!Board.board.Statistics.BoughtExtraMoves) {
                // This branch uses a strict < where the timed branch uses <=, so the star drops as
                // soon as the move count reaches the threshold.
                if (Board.board.Statistics.Movements < MaxMoveTime3Star) {
                    FillAmmount = 1f - ((1f - Star3Fill) * (Board.board.Statistics.Movements / MaxMoveTime3Star));
                } else if (Board.board.Statistics.Movements < MaxMoveTime2Star) {
                    if (Board.board.Statistics.Stars == 3) {
                        Board.board.Statistics.Stars = 2;
                        Animator.SetTrigger("DropStar3");
                    }

                    FillAmmount = Star3Fill - ((Star3Fill - Star2Fill) * ((MaxMoveTime3Star - Board.board.Statistics.Movements) / (MaxMoveTime3Star - MaxMoveTime2Star)));
                } else {
                    if (Board.board.Statistics.Stars == 2) {
                        Board.board.Statistics.Stars = 1;
                        Animator.SetTrigger("DropStar2");
                    }

                    FillAmmount = Star2Fill - ((Star2Fill - Star1Fill) * ((MaxMoveTime2Star - Board.board.Statistics.Movements) / (MaxMoveTime2Star - MaxMoveTime1Star)));
                }
            } else {
                FillAmmount = 0f;
            }
        }

        // At 60 fps each frame closes about a sixth of the remaining gap, which gives a smooth
        // ease instead of a jump.
        if (!Mathf.Approximately(CurrentFillAmmount, FillAmmount)) {
            CurrentFillAmmount = Mathf.Lerp(CurrentFillAmmount, FillAmmount, Time.deltaTime * 10);
        }

        StarFill.fillAmount = CurrentFillAmmount;
    }

    public void OnPointerEnter(PointerEventData eventData) {
        label2StarLeft.DOKill(true);
        label3StarLeft.DOKill(true);

        // Only the labels for stars not yet lost fade in.
        if (Board.board.Statistics.Stars >= 2) {
            label2StarLeft.DOFade(1f, 0.5f);
        }

        if (Board.board.Statistics.Stars >= 3) {
            label3StarLeft.DOFade(1f, 0.5f);
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        // Both labels fade out whatever the star count; fading a label that is already hidden
        // changes nothing visible.
        label2StarLeft.DOFade(0f, 0.5f);
        label3StarLeft.DOFade(0f, 0.5f);
    }
}
