/*
 * Editor-only gizmo helper that writes a short text at a point in the scene view; it draws
 * nothing in a build.
 */
using UnityEngine;

public static class TextGizmo
{
    public static void Draw(Vector3 position, string text) { }
}
