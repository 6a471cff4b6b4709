using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Code.Core.Window
{
    /// <summary>
    /// A window opened by WindowManager: its scene, the root objects of that scene, the context it was opened with
    /// and the actions to run when it has opened and when it closes.
    /// </summary>
    public class Window
    {
        public string WindowId;
        public Action<Window> OnOpenedAction;
        public Action<Window, object> OnClosedAction;
        public object RawContext;
        public LoadSceneMode LoadMode;
        public WindowStatus WindowStatus;

        /// <summary>
        /// Asked to close while it was still loading: it closes as soon as it has loaded.
        /// </summary>
        public bool NeedClean;

        public Scene Scene;
        public Transform[] Roots;

        /// <summary>
        /// Shows a window that is already loaded: its root objects become active again.
        /// </summary>
        public void Show()
        {
            if (Roots == null)
            {
                return;
            }
            foreach (var root in Roots)
            {
                if (root != null)
                {
                    root.gameObject.SetActive(true);
                }
            }
        }
    }
}
