// Unity engine stand-in: physics (placeholder until the physics part lands).
namespace UnityEngine
{
    public static partial class Physics
    {
        internal static void Reset()
        {
        }

        internal static void Step(float dt)
        {
        }
    }
}
