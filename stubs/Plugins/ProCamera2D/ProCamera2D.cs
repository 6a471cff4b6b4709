// Stand-in for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D): the camera rig; moves its object in the XY plane,
// at once or smoothly over a duration (unscaled time).
using System;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>
    /// No camera targets are followed here; the camera moves only when told.
    /// </summary>
    public class ProCamera2D : MonoBehaviour
    {
        private static ProCamera2D _instance;
        private Vector2 _moveFrom;
        private Vector2 _moveTo;
        private float _moveDuration;
        private float _moveElapsed;
        private Action _moveDone;
        private bool _moving;

        public static ProCamera2D Instance
        {
            get
            {
                if (_instance == null) _instance = FindObjectOfType<ProCamera2D>();
                return _instance;
            }
        }

        private void Awake()
        {
            _instance = this;
        }

        public void MoveCameraInstantlyToPosition(Vector2 cameraPos)
        {
            var p = transform.position;
            transform.position = new Vector3(cameraPos.x, cameraPos.y, p.z);
        }

        /// <summary>Moves to the position over the duration (eased in and out), then calls back.</summary>
        public void MoveCameraSmoothlyToPosition(Vector2 cameraPos, float duration, Action onComplete)
        {
            _moveFrom = transform.position;
            _moveTo = cameraPos;
            _moveDuration = duration;
            _moveElapsed = 0f;
            _moveDone = onComplete;
            _moving = true;
        }

        private void Update()
        {
            if (!_moving) return;
            _moveElapsed += Time.unscaledDeltaTime;
            var t = _moveDuration <= 0f ? 1f : Mathf.Clamp01(_moveElapsed / _moveDuration);
            var s = t * t * (3f - 2f * t);
            MoveCameraInstantlyToPosition(_moveFrom + (_moveTo - _moveFrom) * s);
            if (t < 1f) return;
            _moving = false;
            var done = _moveDone;
            _moveDone = null;
            if (done != null) done();
        }
    }
}
