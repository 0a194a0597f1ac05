// Stand-in for CShake (Thinksquirrel.CShake): counts the shakes asked for.
using UnityEngine;

namespace Thinksquirrel.CShake
{
    public class CameraShake : MonoBehaviour
    {
        public static int ShakeCount;

        static CameraShake()
        {
            Engine.Cleared += () => ShakeCount = 0;
        }

        public static void ShakeAll()
        {
            ShakeCount++;
        }
    }
}
