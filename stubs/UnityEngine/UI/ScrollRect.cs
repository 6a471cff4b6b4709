// Unity UI stand-in (UnityEngine.UI): a scroll view. Its scroll position is a value a host sets (below 0 or above 1
// when pulled past the end); every change fires onValueChanged. Nothing is laid out.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content;
        private Vector2 _normalizedPosition = new Vector2(0f, 1f);
        private ScrollRectEvent _onValueChanged = new ScrollRectEvent();

        public ScrollRectEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return _normalizedPosition; }
            set
            {
                if (_normalizedPosition == value) return;
                _normalizedPosition = value;
                if (gameObject != null && gameObject.IsLive) _onValueChanged.Invoke(_normalizedPosition);
            }
        }
    }
}
