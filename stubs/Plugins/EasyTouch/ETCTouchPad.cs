// Stand-in for EasyTouch Controls' ETCTouchPad: turns the finger (or left mouse button) read from
// UnityEngine.Input into the pad's events: touch start, move (with the pixel delta of the frame), touch up.
using UnityEngine;
using UnityEngine.Events;

public class ETCTouchPad : MonoBehaviour
{
    public UnityEvent onTouchStart = new UnityEvent();
    public UnityEvent<Vector2> onMove = new UnityEvent<Vector2>();
    public UnityEvent onTouchUp = new UnityEvent();

    private bool _touching;
    private Vector3 _last;

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _touching = true;
            _last = Input.mousePosition;
            onTouchStart.Invoke();
        }
        else if (_touching && Input.GetMouseButton(0))
        {
            var position = Input.mousePosition;
            var delta = position - _last;
            _last = position;
            if (delta.sqrMagnitude > 0f) onMove.Invoke(delta);
        }
        if (_touching && Input.GetMouseButtonUp(0))
        {
            _touching = false;
            onTouchUp.Invoke();
        }
    }

    private void OnDisable()
    {
        _touching = false;
    }
}
