/*
 * Each time the object is enabled, hides the label's text and reveals it letter by letter over
 * half a second with a sine ease.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class IngredientNameEffect : MonoBehaviour
{
    public TextMeshProUGUI label;
    void Start()
    {
    }

    private void OnEnable()
    {
        label.maxVisibleCharacters = 0;
        DOTween.To(() => label.maxVisibleCharacters, x => label.maxVisibleCharacters = x, label.text.Length, 0.5f).SetEase(Ease.InOutSine);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
