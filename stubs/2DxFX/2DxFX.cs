// Stand-in for 2DxFX sprite effects: components that keep the effect values src sets.
using UnityEngine;

public class _2dxFX_DesintegrationFX : MonoBehaviour
{
    public float Desintegration;
}

public class _2dxFX_Distortion : MonoBehaviour
{
    public float _Alpha = 1;
}

public class _2dxFX_Liquify : MonoBehaviour
{
    public float TurnToLiquid;
}

public class _2dxFX_Shiny_Reflect : MonoBehaviour
{
}
