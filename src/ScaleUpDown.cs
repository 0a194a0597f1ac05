/*
 * Pulses local scale back and forth between MinValue and MaxValue at Speed units per second on the
 * chosen axes; unchosen axes stay at 1. getScale sets the start value: MaxValue, or MinValue when
 * PadraoMin is set.
 */
using UnityEngine;

public class ScaleUpDown : MonoBehaviour
{
    [Header("Config")]
    public float MinValue = 0.9f;
    public float MaxValue = 1.0f;
    public float Speed = 1.0f;

    public bool PadraoMin = false;

    public bool ScaleX = true;
    public bool ScaleY = true;
    public bool ScaleZ = true;

    [Header("Runtime")] 
    public bool Active = true;
    /// <summary>
    /// 0 while growing, 1 while shrinking.
    /// </summary>
    int UpDown = 0;

    public Vector3 Scale;

    public float ScaleAnim;

    void Awake()
    {
        getScale();
    }

    void Update()
    {
        // While inactive the value is reset every frame before the step below, so the scale stays
        // within one step of the start.
        if (!Active)
        {
            getScale();
        }

        if (UpDown == 0)
        {
            ScaleAnim += Time.deltaTime * Speed;
            Scale = new Vector3(ScaleX ? ScaleAnim : 1, ScaleY ? ScaleAnim : 1, ScaleZ ? ScaleAnim : 1);
            // Clamped and reversed at the limit; with MinValue 0.9, MaxValue 1.0 and Speed 1, each
            // half cycle takes 0.1 s.
            if (ScaleAnim > MaxValue)
            {
                ScaleAnim = MaxValue;
                Scale = new Vector3(ScaleX ? ScaleAnim : 1, ScaleY ? ScaleAnim : 1, ScaleZ ? ScaleAnim : 1);
                UpDown = 1;
            }
        }
        else
        {
            ScaleAnim -= Time.deltaTime * Speed;
            Scale = new Vector3(ScaleX ? ScaleAnim : 1, ScaleY ? ScaleAnim : 1, ScaleZ ? ScaleAnim : 1);
            if (ScaleAnim < MinValue)
            {
                ScaleAnim = MinValue;
                Scale = new Vector3(ScaleX ? ScaleAnim : 1, ScaleY ? ScaleAnim : 1, ScaleZ ? ScaleAnim : 1);
                UpDown = 0;
            }
        }

        this.transform.localScale = Scale;
    }

    void getScale()
    {
        Scale = PadraoMin ? new Vector3(ScaleX ? MinValue : 1, ScaleY ? MinValue : 1, ScaleZ ? MinValue : 1) : new Vector3(ScaleX ? MaxValue : 1, ScaleY ? MaxValue : 1, ScaleZ ? MaxValue : 1);
        ScaleAnim = PadraoMin ? MinValue : MaxValue;
    }
}
