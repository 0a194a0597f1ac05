// Stand-in for the ToJ mask asset: keeps whether masking is on.
using UnityEngine;

namespace ToJ
{
    public class Mask : MonoBehaviour
    {
        public bool IsMaskingEnabled = true;
    }
}
