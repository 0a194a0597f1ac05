/*
 * Animated counter widget for one level goal. Set binds it to a BoardObjective, registers itself
 * on that objective and loads its sprite. FixedUpdate then eases the shown number toward Qtde
 * minus QtdeCompleted. When the number reaches zero it swaps the label for the Completed mark with
 * a sound and a pulse, and Objetive goals also get a 100-coin reward.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelObjective : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Config")]
    public Image ObjectiveSprite;
    public TextMeshProUGUI label;
    public GameObject Completed;
    public CanvasGroup Help;
    public TextMeshProUGUI HelpText;
    [Header("Runtime")]
    public BoardObjective Objective;
    public float           Value;
    public ObjectiveType   ObjectiveType;
    
    void Start()
    {
    }

    /// <summary>
    /// Moves Value at 20 units per second toward the remaining count, clamped so it never passes
    /// it; with a 0.02 s fixed step, going from 10 to 7 takes about 8 ticks of 0.4.
    /// </summary>
    void FixedUpdate()
    {
        var v = Objective.Qtde - Objective.QtdeCompleted;
        if (Value > v)
            Value = Mathf.Clamp(Value - Time.fixedDeltaTime * 20f, v, Value);
        if (Value < v)
            Value = Mathf.Clamp(Value + Time.fixedDeltaTime * 20f, Value, v);

        // The cast truncates, so 9.6 shows as x9.
        label.SetText("x{0}",(int) Value);
        
        if (Value < 0)
            Value = 0;

        if (Value <= 0)
        {
            label.gameObject.SetActive(false);
            // Completed is inactive only before a completion, so the sound, pulse and coins run
            // once per drop to zero rather than every tick.
            if (!Completed.gameObject.activeSelf)
            {
                MasterAudio.PlaySound("sfx_task_completed");
                
                ObjectiveSprite.transform.DOScale(Vector3.one * 1.2f, 0.5f).SetLoops(6, LoopType.Yoyo).SetEase(Ease.OutBack);
                if (ObjectiveType == ObjectiveType.Objetive)
                    CoinGemBonus.Spawn(
                        100,0, 
                        Board.board.BoardToInterfacePos(transform.position), 
                        LevelInterface.instance.CoinsImage.transform.position);
                
            }

            Completed.gameObject.SetActive(true);
        }
        else
        {
            // If the remaining count rises again, the label returns and the mark is cleared, which
            // re-arms the completion effects.
            label.gameObject.SetActive(true);
            Completed.gameObject.SetActive(false);
        }

        
    }

    public void Set(string spriteId, BoardObjective _objective)
    {
        var spriteName = spriteId;
        if (_objective == Board.board.Objectives.SpecialToken2)
            spriteName = "token_special_2";
        else if (_objective == Board.board.Objectives.SpecialToken)
            spriteName = "token_special_1";
        var sprite = Board.board.getTokenSprite(spriteName);
        
        Objective = _objective;
        Objective.LevelObjective = this;                                  
        ObjectiveSprite.sprite = sprite;
        // Starting at the remaining count makes the widget show the goal number at once instead of
        // counting up from zero.
        Value = Objective.Qtde - Objective.QtdeCompleted;

        ObjectiveType = ObjectiveType.Objetive;
    }

    public void Glow()
    {
        // Skips while a tween on this transform runs, so rapid calls do not stack scales.
        if (DOTween.IsTweening(transform))
            return;
        transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f).SetEase(Ease.InOutBounce).SetLoops(2, LoopType.Yoyo);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Fades the Help panel out over 0.1 s and deactivates it once the fade ends.
        DOTween.To(() => Help.alpha, x => Help.alpha = x, 0f, 0.1f)
            .OnComplete(() => { Help.gameObject.SetActive(false); });
    }
}
