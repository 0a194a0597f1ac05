/*
 * Holds one global shadow switch, on by default, in a static field.
 */
using UnityEngine;

public class _2DxFX : MonoBehaviour
{
    public static bool ActiveShadow = true;

}
