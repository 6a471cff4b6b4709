// Unity UI stand-in (UnityEngine.UI): the controls a player works (Button, Toggle in a ToggleGroup, Scrollbar,
// InputField). Values set while the object is still data (scene or prefab loading) fire no events, as in Unity;
// a host clicks a Button or a Toggle through HostClick, which honours interactable and the object being active.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        private bool _interactable = true;
        private Graphic _targetGraphic;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        /// <summary>The image the control tints and swaps; unless set, the graphic on the control's own object.</summary>
        public Image image
        {
            get { return (_targetGraphic != null ? _targetGraphic : GetComponent<Graphic>()) as Image; }
            set { _targetGraphic = value; }
        }

        internal bool Clickable
        {
            get { return isActiveAndEnabled && _interactable; }
        }

        internal bool Live
        {
            get { return gameObject != null && gameObject.IsLive; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
            set { _onClick = value; }
        }

        /// <summary>Host: the player clicks the button. False (and nothing happens) if it is inactive or not interactable.</summary>
        public bool HostClick()
        {
            if (!Clickable) return false;
            _onClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool _isOn;
        private ToggleGroup _group;
        private ToggleEvent _onValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        public bool isOn
        {
            get { return _isOn; }
            set { Set(value, Live); }
        }

        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                if (_group != null) _group.Unregister(this);
                _group = value;
                JoinGroup();
            }
        }

        /// <summary>Host: the player clicks the toggle. False (and nothing happens) if it is inactive or not interactable.</summary>
        public bool HostClick()
        {
            if (!Clickable) return false;
            isOn = !_isOn;
            return true;
        }

        private void OnEnable()
        {
            JoinGroup();
        }

        private void OnDisable()
        {
            if (_group != null) _group.Unregister(this);
        }

        private void JoinGroup()
        {
            if (_group == null || !isActiveAndEnabled) return;
            _group.Register(this);
            if (_isOn) _group.NotifyToggleOn(this, Live);
        }

        /// <summary>In an active group that does not allow all off, the last toggle on stays on.</summary>
        internal void Set(bool value, bool notify)
        {
            if (_isOn == value) return;
            _isOn = value;
            if (_group != null && _group.isActiveAndEnabled && isActiveAndEnabled)
            {
                if (_isOn || (!_group.allowSwitchOff && !_group.AnyTogglesOn()))
                {
                    _isOn = true;
                    _group.NotifyToggleOn(this, notify);
                }
            }
            if (notify) _onValueChanged.Invoke(_isOn);
        }
    }

    /// <summary>Keeps at most one of its enabled toggles on.</summary>
    public class ToggleGroup : MonoBehaviour
    {
        private bool _allowSwitchOff;
        [NonSerialized] private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get { return _allowSwitchOff; }
            set { _allowSwitchOff = value; }
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return _toggles.Where(t => t.isOn).ToList();
        }

        internal bool AnyTogglesOn()
        {
            return _toggles.Any(t => t.isOn);
        }

        internal void Register(Toggle toggle)
        {
            if (!_toggles.Any(t => ReferenceEquals(t, toggle))) _toggles.Add(toggle);
        }

        internal void Unregister(Toggle toggle)
        {
            _toggles.RemoveAll(t => ReferenceEquals(t, toggle));
        }

        internal void NotifyToggleOn(Toggle toggle, bool notify)
        {
            foreach (var t in _toggles.ToList())
            {
                if (!ReferenceEquals(t, toggle)) t.Set(false, notify);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        private float _size = 0.2f;

        public float size
        {
            get { return _size; }
            set { _size = Mathf.Clamp01(value); }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = "";
        private SubmitEvent _onEndEdit = new SubmitEvent();
        private OnChangeEvent _onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (_text == value) return;
                _text = value;
                if (Live) _onValueChanged.Invoke(_text);
            }
        }

        public SubmitEvent onEndEdit
        {
            get { return _onEndEdit; }
            set { _onEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }
    }
}
