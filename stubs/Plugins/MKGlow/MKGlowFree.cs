// Stand-in for MK Glow Free (MK.Glow): the camera glow effect keeps its settings; nothing is drawn.
using UnityEngine;

namespace MK.Glow
{
    public class MKGlowFree : MonoBehaviour
    {
        public float GlowIntensity = 0.3f;
    }
}
