// Stand-in for ProCamera2D's shake extension (Com.LuisPedroFonseca.ProCamera2D): shakes offset the camera object's
// local position (in its XY plane) and rotation over time on the engine's clock, each smaller than the last,
// and leave it at rest when they end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    [Serializable]
    public class ShakePreset
    {
        public string Name;
        public Vector2 Strength;
        public float Duration = 0.5f;
        public int Vibrato = 10;
        public float Randomness = 0.1f;
        public float InitialAngle = -1f;
        public Vector3 Rotation;
        public float Smoothness = 0.1f;
    }

    public class ProCamera2DShake : MonoBehaviour
    {
        private sealed class ActiveShake
        {
            public float Duration;
            public float Elapsed;
            public float Smoothness;
            public Vector3[] Offsets;
            public Vector3[] Angles;
            public Vector3 Offset;
            public Vector3 Angle;
        }

        private static ProCamera2DShake _instance;

        public List<ShakePreset> ShakePresets = new List<ShakePreset>();

        private readonly List<ActiveShake> _shakes = new List<ActiveShake>();
        private Quaternion _originRotation = Quaternion.identity;
        private Vector3 _appliedOffset;
        private Vector3 _restPosition;
        private bool _applied;

        public static ProCamera2DShake Instance
        {
            get
            {
                if (_instance == null) _instance = FindObjectOfType<ProCamera2DShake>();
                return _instance;
            }
        }

        private void Awake()
        {
            _instance = this;
            _originRotation = transform.localRotation;
        }

        /// <summary>Shakes for the duration: vibrato swings of the position up to strength (camera right/up),
        /// starting at initialAngle degrees (random if negative), each turned about half a turn plus the
        /// randomness; the rotation swings up to rotation (degrees per axis). rotationStrength is the time the
        /// camera takes to follow each swing.</summary>
        public void Shake(float duration, Vector2 strength, int vibrato = 10, float randomness = 0.1f, float initialAngle = -1f, Vector3 rotation = default(Vector3), float rotationStrength = 0.1f)
        {
            vibrato = Mathf.Max(1, vibrato);
            var shake = new ActiveShake
            {
                Duration = Mathf.Max(duration, 0.0001f),
                Smoothness = rotationStrength,
                Offsets = new Vector3[vibrato + 1],
                Angles = new Vector3[vibrato + 1]
            };
            var angle = initialAngle < 0f ? UnityEngine.Random.Range(0f, 360f) : initialAngle;
            for (var i = 0; i < vibrato; i++)
            {
                var fade = 1f - (float)i / vibrato;
                var rad = angle * Mathf.Deg2Rad;
                shake.Offsets[i] = new Vector3(Mathf.Cos(rad) * strength.x, Mathf.Sin(rad) * strength.y, 0f) * fade;
                shake.Angles[i] = rotation * (i % 2 == 0 ? fade : -fade);
                angle += 180f + UnityEngine.Random.Range(-randomness, randomness) * 360f;
            }
            _shakes.Add(shake);
        }

        public void ShakeUsingPreset(string presetName)
        {
            var preset = ShakePresets.Find(p => p != null && p.Name == presetName);
            if (preset == null)
            {
                Debug.LogWarning("ProCamera2DShake: no shake preset named " + presetName);
                return;
            }
            Shake(preset.Duration, preset.Strength, preset.Vibrato, preset.Randomness, preset.InitialAngle, preset.Rotation, preset.Smoothness);
        }

        /// <summary>Ends all shakes and puts the camera back at rest.</summary>
        public void StopShaking()
        {
            _shakes.Clear();
            Apply(Vector3.zero, Vector3.zero);
        }

        /// <summary>The camera's current rotation becomes the one shakes return to.</summary>
        public void ResetOriginRotation()
        {
            _originRotation = transform.localRotation;
        }

        private void LateUpdate()
        {
            if (_shakes.Count == 0) return;
            var dt = Time.deltaTime;
            var offset = Vector3.zero;
            var angle = Vector3.zero;
            foreach (var s in _shakes.ToArray())
            {
                s.Elapsed += dt;
                if (s.Elapsed >= s.Duration)
                {
                    _shakes.Remove(s);
                    continue;
                }
                var n = s.Offsets.Length - 1;
                var i = Mathf.Min((int)(s.Elapsed / s.Duration * n), n - 1);
                var follow = s.Smoothness <= 0f ? 1f : 1f - (float)Math.Exp(-dt / s.Smoothness);
                s.Offset += (s.Offsets[i] - s.Offset) * follow;
                s.Angle += (s.Angles[i] - s.Angle) * follow;
                offset += s.Offset;
                angle += s.Angle;
            }
            Apply(offset, angle);
        }

        private void Apply(Vector3 offset, Vector3 angle)
        {
            var rest = _shakes.Count == 0;
            if (rest && !_applied) return;
            var t = transform;
            // The game may move the camera while it shakes: then its new place is the rest position.
            if (!_applied || t.localPosition != _restPosition + _appliedOffset) _restPosition = t.localPosition;
            _appliedOffset = rest ? Vector3.zero : t.localRotation * offset;
            t.localPosition = _restPosition + _appliedOffset;
            t.localRotation = rest ? _originRotation : _originRotation * Quaternion.Euler(angle);
            _applied = !rest;
        }
    }
}
