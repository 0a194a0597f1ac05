// Stand-in for CameraPlay: screen positions through the current camera; effects are recorded, not drawn.
using System.Collections.Generic;
using UnityEngine;

public static class CameraPlay
{
    public static Camera CurrentCamera;
    public static readonly List<string> Effects = new List<string>();

    static CameraPlay()
    {
        Engine.Cleared += () =>
        {
            CurrentCamera = null;
            Effects.Clear();
        };
    }

    public static float PosScreenX(Vector3 position)
    {
        return Viewport(position).x;
    }

    public static float PosScreenY(Vector3 position)
    {
        return Viewport(position).y;
    }

    static Vector3 Viewport(Vector3 position)
    {
        return (CurrentCamera ? CurrentCamera : Camera.main).WorldToViewportPoint(position);
    }

    public static void Pinch(float x, float y, float time, float size)
    {
        Effects.Add($"Pinch {x} {y} {time} {size}");
    }

    public static void Shockwave(float x, float y, float time, float speed)
    {
        Effects.Add($"Shockwave {x} {y} {time} {speed}");
    }
}
