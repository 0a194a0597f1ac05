/*
 * A tutorial arrow pointing at a control. Show switches it on with an endless scale pulse, placing
 * and turning it first when given a position; Hide stops the pulse and switches it off.
 */
using DG.Tweening;
using UnityEngine;

public class ArrowHelp : MonoBehaviour
{
    public void Show()
    {
        transform.DOKill();
        gameObject.SetActive(true);
        transform.localScale = Vector3.one;
        transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    public void Show(Vector3 pos, Vector2 offset, Vector3 rotation)
    {
        transform.position = pos + new Vector3(offset.x, offset.y, 0);
        transform.localEulerAngles = rotation;
        Show();
    }

    public void Hide()
    {
        transform.DOKill();
        gameObject.SetActive(false);
    }
}
