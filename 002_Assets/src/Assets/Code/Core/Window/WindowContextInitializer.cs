using System;
using UnityEngine;

namespace Assets.Code.Core.Window
{
    /// <summary>
    /// Placed in a window's scene: hands the context the window was opened with to the scripts of the scene.
    /// They subscribe in their Awake and get the context before their Start, whichever wakes first.
    /// </summary>
    public class WindowContextInitializer : MonoBehaviour
    {
        /// <summary>
        /// The window this scene belongs to; the scene's name when not set.
        /// </summary>
        public string TargetWindowId;

        private bool _isInited;
        private object _context;
        private Action<object> _onWindowInit;

        public event Action<object> OnWindowInit
        {
            add
            {
                _onWindowInit += value;
                if (_isInited)
                {
                    value(_context);
                }
            }
            remove
            {
                _onWindowInit -= value;
            }
        }

        private void Awake()
        {
            if (string.IsNullOrEmpty(TargetWindowId))
            {
                TargetWindowId = gameObject.scene.name;
            }

            // WindowManager keeps the window, with its context, from the moment it is asked to open; of several windows
            // of that id, this scene is the first one that no scene has taken yet.
            var window = WindowManager.Instance == null ? null : WindowManager.Instance.GetUntakenWindowBy(TargetWindowId);
            if (window != null)
            {
                window.Scene = gameObject.scene;
            }
            _context = window == null ? null : window.RawContext;
            _isInited = true;
            if (_onWindowInit != null)
            {
                _onWindowInit(_context);
            }
        }
    }
}
