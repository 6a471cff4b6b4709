using System;

namespace Assets.Code.Core.Window
{
    /// <summary>
    /// A script in a window's scene that needs time to close (an animation): WindowManager hands it the action
    /// that unloads the window, to be called when it is done.
    /// </summary>
    public interface IWindowClosingHandler
    {
        void OnWindowClosed(Action cleanupWindowAction);
    }
}
