// Stand-in for EasyTouch (HedgehogTeam.EasyTouch): gestures raised from the engine's mouse input each frame.
using System;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class BaseFinger
    {
        public Vector2 deltaPosition;
    }

    public class Gesture : BaseFinger
    {
        public Vector2 swipeVector;
    }

    public static class EasyTouch
    {
        public static event Action<Gesture> On_TouchStart, On_Drag, On_Swipe, On_PinchIn, On_PinchOut, On_PinchEnd;
        static Vector3 lastMouse;

        static EasyTouch()
        {
            Engine.PreUpdate += RaiseGestures;
            Engine.Cleared += () =>
            {
                On_TouchStart = On_Drag = On_Swipe = On_PinchIn = On_PinchOut = On_PinchEnd = null;
            };
        }

        // Left button down starts a touch and moving while it is held drags. Pinches and swipes need
        // two fingers or a flick, which a mouse does not give.
        static void RaiseGestures()
        {
            Vector3 mouse = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                On_TouchStart?.Invoke(new Gesture());
            }
            else if (Input.GetMouseButton(0) && mouse != lastMouse)
            {
                On_Drag?.Invoke(new Gesture { deltaPosition = mouse - lastMouse, swipeVector = mouse - lastMouse });
            }
            lastMouse = mouse;
        }
    }
}
