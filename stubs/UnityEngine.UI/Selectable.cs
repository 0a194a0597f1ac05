// Stand-in for UnityEngine.UI's controls (Selectable, Button, Toggle, Slider): clicks and value changes raise their UnityEvents.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// There are no transitions or navigation, unlike Unity.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        // As in Unity, a CanvasGroup above with interactable off also blocks the control.
        public bool IsInteractable()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                    return false;
            }
            return interactable && isActiveAndEnabled;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool on;

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value)
                    return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
                isOn = !isOn;
        }
    }

    /// <summary>
    /// The value is stored as given; Unity's Slider clamps it to minValue..maxValue and rounds it
    /// when wholeNumbers is set.
    /// </summary>
    public class Slider : Selectable
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float current;

        public float value
        {
            get => current;
            set
            {
                if (current == value)
                    return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
