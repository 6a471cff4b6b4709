// Unity engine stand-in: the UI canvas. Its settings are kept; nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        private Camera _worldCamera;
        private bool _overrideSorting;

        public Camera worldCamera
        {
            get { return _worldCamera; }
            set { _worldCamera = value; }
        }

        public bool overrideSorting
        {
            get { return _overrideSorting; }
            set { _overrideSorting = value; }
        }
    }
}
