/*
 * Fades the alpha of the attached UI Image, or else the sprite, back and forth between Min and Max
 * on a 0 to 255 scale each frame. Play restarts the pulse for some seconds or forever, Stop ends
 * it, and Update then hides the graphic.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Update also runs in the editor, so the pulse shows outside play mode.
/// </summary>
[ExecuteInEditMode]
public class Glow : MonoBehaviour
{
    private SpriteRenderer _sprite;
    private Image _Image;

    public float Min;
    public float Max = 255;
    public float Value;
    public float GlowTime = 1f;
    public float Duration = -1f; //Duracao total do Glow, -1 eh eterno
    public GlowStatus Status;

    void Start()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        _Image = gameObject.GetComponent<UnityEngine.UI.Image>();
        Value = Min;
    }

    void Update()
    {
        // -1 means endless; a positive value counts down, and any other value hides the graphic in
        // the else branch.
        if (Duration == -1 || Duration > 0)
        {
            if (_Image != null)
            {
                _Image.enabled = true;
            }
            else
            {
                GetComponent<Renderer>().enabled = true;
            }

            if (Duration > 0)
            {
                Duration = Mathf.Clamp(Duration - Time.deltaTime, 0, Duration);
            }

            if (Status == GlowStatus.Indo)
            {
                // Moves 255 units per GlowTime seconds: with GlowTime 1, Min 0 and Max 255 a full
                // rise takes one second, and clamping lands exactly on Max so the direction flips.
                Value = Mathf.Clamp(Value + Time.deltaTime * 255 / GlowTime, Min, Max);
                if (Value == Max) Status = GlowStatus.Vindo;
            }
            else
            {
                Value = Mathf.Clamp(Value - Time.deltaTime * 255 / GlowTime, Min, Max);
                if (Value == Min) Status = GlowStatus.Indo;
            }

            // Dividing by 255 turns the scale into a 0 to 1 alpha and keeps the existing RGB.
            if (_sprite != null) _sprite.color = new Color(_sprite.color.r, _sprite.color.g, _sprite.color.b, Value / 255);
            if (_Image != null) _Image.color = new Color(_Image.color.r, _Image.color.g, _Image.color.b, Value / 255);
        }
        else
        {
            if (_Image != null)
            {
                _Image.enabled = false;
            }
            else
            {
                GetComponent<Renderer>().enabled = false;
            }
        }
    }

    public void Play(float _duration = -1f)
    {
        Duration = _duration;
        Value = Min;
        Status = GlowStatus.Indo;
    }

    public void Stop()
    {
        Duration = 0f;
    }

}
