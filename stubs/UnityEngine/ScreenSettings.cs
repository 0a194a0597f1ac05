// Stand-in for Unity's screen, cursor, quality and system settings and RectTransformUtility: plain state on a fixed 1920x1080 screen.
using System;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    // The screen starts (and returns on Engine.Clear) at 1920x1080 full screen; SetResolution changes it.
    public static class Screen
    {
        static Screen()
        {
            SetResolution(1920, 1080, true);
            Engine.Cleared += () => SetResolution(1920, 1080, true);
        }

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution { get; private set; }
        public static Resolution[] resolutions => new[] { new Resolution { width = 1920, height = 1080 } };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            currentResolution = new Resolution { width = width, height = height };
        }
    }

    public enum CursorMode
    {
        Auto
    }

    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    public static class QualitySettings
    {
        static int level;

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            level = index;
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.VersionString;
    }

    public static class RectTransformUtility
    {
        // Orthographic only: the screen point is mapped through the camera (or taken as is without one) onto the rectangle's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            var point = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            worldPoint = new Vector3(point.x, point.y, rect.position.z);
            return true;
        }
    }
}
