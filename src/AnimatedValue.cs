/*
 * Shows a coin, gem or XP total from the save data in a TextMesh Pro label, easing the shown
 * number toward the saved one instead of jumping. Every physics step reads the save field chosen
 * by TypeValue and passes it to SetValue. SetValue starts a DOTween tween on CurrentValue whenever
 * the target changes. The label always prints CurrentValue rounded to an integer.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class AnimatedValue : MonoBehaviour
{
    public TextMeshProUGUI label;
    [Header("Config")]
    public AnimatedValueType TypeValue;
    [Header("Runtime")]
    public float Value;
    public float CurrentValue;
    public float AnimTime = 1;
    public Ease Easing = Ease.OutSine;
    public Tweener AnimationTweener;
    public bool Started = false;

    void OnEnable()
    {
        if (TypeValue == AnimatedValueType.Gem)
            CurrentValue = Main.main.player.SaveData.Gem;
        if (TypeValue == AnimatedValueType.Coin)
            CurrentValue = Main.main.player.SaveData.Coin;
        if (TypeValue == AnimatedValueType.XP)
            CurrentValue = Main.main.player.SaveData.XP;
    }

    void FixedUpdate()
    {
        if (TypeValue == AnimatedValueType.Gem)
            SetValue(Main.main.player.SaveData.Gem);
        if (TypeValue == AnimatedValueType.Coin)
            SetValue(Main.main.player.SaveData.Coin);
        if (TypeValue == AnimatedValueType.XP)
            SetValue(Main.main.player.SaveData.XP);

        label.text = string.Format("{0}", Mathf.RoundToInt(CurrentValue));
    }

    public void SetValue(float value,bool noAnimate = false)
    {
        // Jumps straight to the value, stops any running tween and marks the counter as started,
        // so later animated calls ease from here.
        if(noAnimate)
        {
            CurrentValue = value;
            Value = value;
            label.text = string.Format("{0}", Mathf.RoundToInt(CurrentValue));

            Started = true;
            AnimationTweener.Kill();
            return;
        }
        else
        {
            // The first animated call snaps to the value, so the counter does not count up from
            // zero when it first appears.
            if (!Started)
            {
                CurrentValue = value;
                Value = value;
                Started = true;
            }

            // A new tween runs from the shown number to the target over AnimTime, killing the
            // earlier one so only one tween writes CurrentValue; e.g. coins going 100 to 150 ease
            // CurrentValue from 100 to 150.
            if(!Mathf.Approximately(Value,value))
            {
                Value = value;
                AnimationTweener.Kill();
                AnimationTweener = DOTween.To(() => CurrentValue, x => CurrentValue = x, Value, AnimTime).SetEase(Easing);
            }
            label.text = string.Format("{0}", Mathf.RoundToInt(CurrentValue));
        }
    }
}
