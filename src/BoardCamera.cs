/*
 * The camera that shows the board. AcabaZoom ("finish zoom") brings any zoom tween on it to its end
 * at once, so the whole board is in view before the final explosions or a help tip.
 */
using DG.Tweening;
using UnityEngine;

public class BoardCamera : MonoBehaviour
{
    public static BoardCamera instance;

    void Awake()
    {
        instance = this;
    }

    public void AcabaZoom()
    {
        transform.DOKill(true);
    }
}
