// Stand-in for Unity UI Extensions' scroll snaps (UnityEngine.UI.Extensions): pages are the children of the
// ScrollRect's content, laid out side by side one viewport apart; going to a page slides the content there
// (unscaled time) and then reports the page; a drag left between pages snaps to the nearest one.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public abstract class ScrollSnapBase : MonoBehaviour
    {
        public int StartingScreen;
        public float transitionSpeed = 7.5f;
        public UnityEvent<int> OnSelectionChangeEndEvent = new UnityEvent<int>();

        private readonly List<RectTransform> _pages = new List<RectTransform>();
        private RectTransform _content;
        private int _currentPage;
        private bool _moving;
        private bool _laidOut;
        private Vector2 _placed;

        public int CurrentPage
        {
            get { return _currentPage; }
        }

        // 0 = horizontal (x), 1 = vertical (y).
        protected abstract int Axis { get; }

        private float PageSize
        {
            get
            {
                var rect = transform as RectTransform;
                var size = rect == null ? Vector2.zero : rect.sizeDelta;
                return Axis == 0 ? size.x : size.y;
            }
        }

        private void Awake()
        {
            _content = GetComponent<ScrollRect>().content;
        }

        private void Start()
        {
            if (!_laidOut)
            {
                InitialiseChildObjectsFromScene();
                UpdateLayout();
                _currentPage = Mathf.Clamp(StartingScreen, 0, Mathf.Max(0, _pages.Count - 1));
                Place(Target(_currentPage));
            }
        }

        /// <summary>Takes the content's children as the pages.</summary>
        public void InitialiseChildObjectsFromScene()
        {
            _pages.Clear();
            if (_content == null) return;
            foreach (Transform child in _content)
            {
                var page = child as RectTransform;
                if (page != null) _pages.Add(page);
            }
        }

        /// <summary>Lays the pages out one page size apart and sizes the content to hold them.</summary>
        public void UpdateLayout()
        {
            if (_content == null) return;
            _laidOut = true;
            var size = PageSize;
            var step = Axis == 0 ? size : -size;
            for (var i = 0; i < _pages.Count; i++)
            {
                _pages[i].anchoredPosition = Axis == 0 ? new Vector2(i * step, 0f) : new Vector2(0f, i * step);
            }
            var total = size * _pages.Count;
            _content.sizeDelta = Axis == 0 ? new Vector2(total, _content.sizeDelta.y) : new Vector2(_content.sizeDelta.x, total);
        }

        /// <summary>Slides to the page; OnSelectionChangeEndEvent reports it when there.</summary>
        public void GoToScreen(int screenIndex)
        {
            if (_pages.Count == 0) return;
            _currentPage = Mathf.Clamp(screenIndex, 0, _pages.Count - 1);
            _moving = true;
        }

        private Vector2 Target(int page)
        {
            var offset = page * PageSize;
            return Axis == 0 ? new Vector2(-offset, _content.anchoredPosition.y) : new Vector2(_content.anchoredPosition.x, offset);
        }

        private void Place(Vector2 position)
        {
            _content.anchoredPosition = position;
            _placed = position;
        }

        private void Update()
        {
            if (_content == null || _pages.Count == 0) return;
            if (!_moving)
            {
                // Dragged by the player and let go: snap to the nearest page.
                if (_content.anchoredPosition != _placed && !Input.GetMouseButton(0))
                {
                    var along = Axis == 0 ? -_content.anchoredPosition.x : _content.anchoredPosition.y;
                    var size = PageSize;
                    GoToScreen(size <= 0f ? 0 : (int)System.Math.Round(along / size));
                }
                return;
            }
            var target = Target(_currentPage);
            var step = Mathf.Clamp01(transitionSpeed * Time.unscaledDeltaTime);
            var now = _content.anchoredPosition + (target - _content.anchoredPosition) * step;
            if ((target - now).magnitude < 0.5f) now = target;
            Place(now);
            if (now != target) return;
            _moving = false;
            OnSelectionChangeEndEvent.Invoke(_currentPage);
        }
    }

    public class HorizontalScrollSnap : ScrollSnapBase
    {
        protected override int Axis
        {
            get { return 0; }
        }
    }

    public class VerticalScrollSnap : ScrollSnapBase
    {
        protected override int Axis
        {
            get { return 1; }
        }
    }
}
