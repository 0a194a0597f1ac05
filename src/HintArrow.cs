/*
 * Shows a single arrow, reached through the static instance, that bobs in one of four directions.
 * Show places and restarts it, and Update fades it in, then out, and switches it off.
 */
using DG.Tweening;
using UnityEngine;

public class HintArrow : MonoBehaviour
{
    public SpriteRenderer Arrow;
    public HintArrowDirection Direction;
    /// <summary>
    /// Seconds since the last Show; this decides whether the arrow fades in or out.
    /// </summary>
    public float TickCount;
    public static HintArrow instance;

    private void Awake()
    {
        instance = this;
    }
    
    void Update()
    {
        if (Arrow)
        {
            // Alpha rises by one per second for the first 5 s and then falls at the same rate, so
            // an arrow at full alpha at 5 s is gone by about 6 s.
            Arrow.color = TickCount < 5
                ? new Color(1, 1, 1, Mathf.Clamp(Arrow.color.a + Time.deltaTime, 0, 1))
                : new Color(1, 1, 1, Mathf.Clamp(Arrow.color.a - Time.deltaTime, 0, 1));

            // The object is disabled and its tween killed only once the arrow has fully faded
            // after the 5 s mark.
            if (TickCount > 5
                && Arrow.color.a == 0)
            {
                gameObject.SetActive(false);
                transform.DOKill();
            }

            TickCount += Time.deltaTime;
        }
    }

    public void Show(HintArrowDirection _dir, Vector3 _position)
    {
        Direction = _dir;
        gameObject.transform.position = _position;
        gameObject.SetActive(true);
        Arrow.color = new Color(1, 1, 1, 0);
        TickCount = 0;

        transform.DOKill();
        
        switch (_dir)
        {
            case HintArrowDirection.Left:
                gameObject.transform.localEulerAngles = new Vector3(0, 0, 180);
                // Each direction sets the rotation and bobs 50 units along one axis, relative to
                // the start, for 10 one-second yoyo loops; the even loop count ends back at the
                // start.
                transform.DOLocalMoveX(-50, 1).SetRelative().SetLoops(10, LoopType.Yoyo).SetEase(Ease.InOutSine);
                break;
            case HintArrowDirection.Right:
                gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
                transform.DOLocalMoveX(50, 1).SetRelative().SetLoops(10, LoopType.Yoyo).SetEase(Ease.InOutSine);
                break;
            case HintArrowDirection.Up:
                gameObject.transform.localEulerAngles = new Vector3(0, 0, 90);
                transform.DOLocalMoveY(50, 1).SetRelative().SetLoops(10, LoopType.Yoyo).SetEase(Ease.InOutSine);
                break;
            case HintArrowDirection.Down:
                transform.DOLocalMoveY(-50, 1).SetRelative().SetLoops(10, LoopType.Yoyo).SetEase(Ease.InOutSine);
                gameObject.transform.localEulerAngles = new Vector3(0, 0, 270);
                break;
        }
    }

    public void Hide()
    {
        // Hide also stops the bobbing tween, which Disable alone leaves in place.
        transform.DOKill();
        Disable();
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
