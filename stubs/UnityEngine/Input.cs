// Stand-in for Unity's Input (state set by the host, one frame at a time) and Time (advanced only by Engine.Frame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The values differ from Unity's (there Return is 13 and Mouse0 is 323); only the names, and
    /// Mouse0 to Mouse2 being consecutive, match.
    /// </summary>
    public enum KeyCode
    {
        None,
        Return,
        Escape,
        Alpha1,
        Alpha2,
        B,
        C,
        D,
        F,
        G,
        H,
        N,
        R,
        S,
        U,
        V,
        RightArrow,
        LeftArrow,
        F1,
        F2,
        F4,
        F5,
        F12,
        LeftShift,
        LeftControl,
        LeftAlt,
        Mouse0,
        Mouse1,
        Mouse2
    }

    public enum TouchPhase
    {
        Began,
        Moved
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releaseAtEnd = new HashSet<KeyCode>();
        static float wheel;

        public static Vector3 mousePosition { get; private set; }
        public static string inputString { get; private set; } = "";
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static int touchCount => 0;
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// This matches enum member names, ignoring case, so Unity key names with spaces, such as
        /// "left shift", throw here.
        /// </summary>
        public static bool GetKeyDown(string name) => GetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// Every other axis reads 0 here, where Unity throws for an axis missing from its input
        /// settings.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? wheel : 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");

        // Host side. A pressed key (or mouse button) is down and held for this frame and up the next.
        public static void PressKey(KeyCode key)
        {
            HoldKey(key);
            releaseAtEnd.Add(key);
        }

        public static void HoldKey(KeyCode key)
        {
            if (held.Add(key))
            {
                down.Add(key);
            }
        }

        public static void ReleaseKey(KeyCode key)
        {
            if (held.Remove(key))
            {
                up.Add(key);
            }
        }

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        public static void Click() => PressKey(KeyCode.Mouse0);

        public static void TypeText(string text) => inputString += text;

        public static void ScrollWheel(float delta) => wheel = delta;

        internal static void EndFrame()
        {
            down.Clear();
            up = new HashSet<KeyCode>(releaseAtEnd);
            held.ExceptWith(releaseAtEnd);
            releaseAtEnd.Clear();
            inputString = "";
            wheel = 0;
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            up.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Time
    {
        /// <summary>
        /// This is a constant here; in Unity fixedDeltaTime can be set.
        /// </summary>
        public const float fixedDeltaTime = Engine.FrameTime;
        public static float timeScale { get; set; } = 1;
        public static float deltaTime => Engine.inFixedStep ? fixedDeltaTime : unscaledDeltaTime * timeScale;
        public static float unscaledDeltaTime => Engine.FrameTime;
        /// <summary>
        /// There is no smoothing here, unlike Unity.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
            unscaledTime += unscaledDeltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1;
            time = unscaledTime = frameCount = 0;
        }
    }
}
