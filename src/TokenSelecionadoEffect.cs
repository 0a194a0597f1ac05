/*
 * Toggles a looping squash pulse on ObjectToScale, running it while Active is true and easing back
 * to normal scale when Active turns off.
 */
using UnityEngine;
using DG.Tweening;

public class TokenSelecionadoEffect : MonoBehaviour
{
    Tweener SelectedEffect;
    [SerializeField]
    private bool _active;
    public Token Token;
    public GameObject ObjectToScale;
    public bool Active
    {
        get
        {
            return _active;
        }
        set
        {
            // Only a real change of state acts, so setting the same value twice never stacks
            // tweens or restarts the pulse. Kill(true) jumps the pulse to its end before scale 1
            // is eased back in over 0.2s.
            if(!value && _active)
            {
                SelectedEffect.Kill(true);
                ObjectToScale.transform.DOScale(Vector3.one, 0.2f);
            }


            if(_active == false && value)
            {
                // Loops forever (-1) between the current scale and (0.95, 0.85), 0.5s each way.
                SelectedEffect = ObjectToScale.transform.DOScale(new Vector3(0.95f, 0.85f, 1), 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
            }


            _active = value;
        }
    }

    void Awake()
    {
        Token = gameObject.GetComponent<Token>();
    }

    void LateUpdate()
    {
        
    }
}
