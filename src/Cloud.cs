/*
 * Moves a UI element to the right without end. It starts at LeftX after passing RightX, and it can
 * start at a random x.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
    public RectTransform Nuvem;
    public float Speed = 100;
    public int LeftX;
    public int RightX;
    public bool StartRandom;

    void Start()
    {
        Nuvem = gameObject.GetComponent<RectTransform>();
        if (StartRandom)
        {
            // The start x is a random integer in [LeftX, RightX).
            Nuvem.anchoredPosition = new Vector2(Random.Range(LeftX, RightX), Nuvem.anchoredPosition.y);
        }
    }

    void Update()
    {
        // The speed is Speed/10 units per second: with the default 100, the element moves 10 units
        // per second.
        Nuvem.anchoredPosition = new Vector2(Nuvem.anchoredPosition.x + (Speed / 10) * Time.deltaTime, Nuvem.anchoredPosition.y);
        if (Nuvem.anchoredPosition.x > RightX)
        {
            Nuvem.anchoredPosition = new Vector2(LeftX, Nuvem.anchoredPosition.y);
        }
    }
}
