/*
 * Editor-only gizmo helper that labels a point in the scene view; it draws nothing in a build.
 */
using UnityEngine;

public static class GizmosUtils
{
    public static void DrawText(GUISkin skin, string text, Vector3 position, Color color, int fontSize, float yOffset) { }
}
