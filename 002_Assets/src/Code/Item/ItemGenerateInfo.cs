using UnityEngine;

namespace Code.Item
{
    /// <summary>
    /// A spawn point (tag ItemGeneratePoint, named by its digit): items leave it along its forward axis turned
    /// by a random rotation between the two, at Speed (never above MaxSpeed).
    /// </summary>
    public class ItemGenerateInfo : MonoBehaviour
    {
        public float Speed = 10f;
        public float MaxSpeed = 20f;
        public Vector3 RandomDirectionRotation1;
        public Vector3 RandomDirectionRotation2;
    }
}
