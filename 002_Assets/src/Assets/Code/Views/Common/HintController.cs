/*
 * Keeps the hint arrow on its target each frame after updates run, and shows its child arrows only
 * while the target exists and is active in the hierarchy.
 */
using UnityEngine;

namespace Assets.Code.Views.Common
{
    /// <summary>
    /// The hint arrow: it stays on its target and shows while the target is there and active.
    /// </summary>
    public class HintController : MonoBehaviour
    {
        public static HintController Instance { get; private set; }

        public Transform Target;

        /// <summary>
        /// Starts as true, so a missing target hides the arrows on the first frame.
        /// </summary>
        private bool _isShown = true;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void LateUpdate()
        {
            var isShown = Target != null && Target.gameObject.activeInHierarchy;
            if (isShown)
            {
                transform.position = Target.position;
            }

            // Children are toggled only when visibility changes, not on every frame.
            if (_isShown != isShown)
            {
                _isShown = isShown;
                foreach (Transform arrow in transform)
                {
                    arrow.gameObject.SetActive(isShown);
                }
            }
        }
    }
}
