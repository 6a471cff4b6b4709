// Stand-in for DOTween Pro's DOTweenAnimation (DG.Tweening): a component that builds one tween on its own object
// from its settings when it starts, and plays, pauses or restarts it on demand.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public partial class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType
        {
            Move,
            LocalMove,
            Rotate,
            LocalRotate,
            Scale,
            Color,
            Fade,
            PunchPosition,
            PunchRotation,
            PunchScale,
            ShakePosition,
            ShakeRotation,
            ShakeScale
        }

        public AnimationType animationType = AnimationType.Move;
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool autoPlay = true;
        public bool isRelative;
        public bool isIndependentUpdate;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = Color.white;
        // Punch and shake: the number of swings; punch: the elasticity (0..1).
        public int optionalInt0 = 10;
        public float optionalFloat0 = 1f;

        private Tweener _tween;

        private void Start()
        {
            if (_tween == null) Create(autoPlay);
        }

        public void DOPlay()
        {
            if (_tween == null || _tween.Killed) Create(true);
            else _tween.Playing = true;
        }

        public void DOPause()
        {
            if (_tween != null) _tween.Playing = false;
        }

        /// <summary>Plays the tween again from its start values (fromHere: from the current values).</summary>
        public void DORestart(bool fromHere = false)
        {
            if (_tween == null || _tween.Killed || fromHere)
            {
                if (_tween != null) _tween.Kill();
                Create(true);
            }
            else
            {
                _tween.Restart();
            }
        }

        // Fade and Color tween the UI graphic on this object (DOTweenAnimation.UI.cs).
        partial void CreateGraphicTween(ref Tweener tween);

        private void Create(bool play)
        {
            var tr = transform;
            Tweener t = null;
            var eased = true;
            switch (animationType)
            {
                case AnimationType.Move:
                    t = VectorTween(() => tr.position, v => tr.position = v);
                    break;
                case AnimationType.LocalMove:
                    t = VectorTween(() => tr.localPosition, v => tr.localPosition = v);
                    break;
                case AnimationType.Rotate:
                    t = RotationTween(() => tr.rotation, q => tr.rotation = q);
                    break;
                case AnimationType.LocalRotate:
                    t = RotationTween(() => tr.localRotation, q => tr.localRotation = q);
                    break;
                case AnimationType.Scale:
                    t = VectorTween(() => tr.localScale, v => tr.localScale = v);
                    break;
                case AnimationType.Color:
                case AnimationType.Fade:
                    // Only a UI Graphic takes these here. DOTween Pro also fades and colors
                    // sprites, renderer materials and lights, which in this stub get no tween,
                    // only the warning below.
                    CreateGraphicTween(ref t);
                    break;
                case AnimationType.PunchPosition:
                    t = PunchTween(() => tr.localPosition, v => tr.localPosition = v);
                    eased = false;
                    break;
                case AnimationType.PunchRotation:
                    t = PunchTween(() => tr.localEulerAngles, v => tr.localEulerAngles = v);
                    eased = false;
                    break;
                case AnimationType.PunchScale:
                    t = PunchTween(() => tr.localScale, v => tr.localScale = v);
                    eased = false;
                    break;
                case AnimationType.ShakePosition:
                    t = ShakeTween(() => tr.localPosition, v => tr.localPosition = v);
                    eased = false;
                    break;
                case AnimationType.ShakeRotation:
                    t = ShakeTween(() => tr.localEulerAngles, v => tr.localEulerAngles = v);
                    eased = false;
                    break;
                case AnimationType.ShakeScale:
                    t = ShakeTween(() => tr.localScale, v => tr.localScale = v);
                    eased = false;
                    break;
            }
            _tween = t;
            if (t == null)
            {
                Debug.LogWarning("DOTweenAnimation on " + name + ": no tween for " + animationType);
                return;
            }
            t.SetEase(eased ? easeType : Ease.Linear).SetLoops(loops, loopType).SetDelay(delay).SetUpdate(isIndependentUpdate);
            // The stub always keeps the tween for replay. DOTween Pro has an autoKill setting, on
            // by default, that kills the tween when it is done.
            t.AutoKill = false;
            t.Playing = play;
        }

        private Tweener VectorTween(Func<Vector3> get, Action<Vector3> set)
        {
            var end = endValueV3;
            var relative = isRelative;
            return new Tweener(transform, duration, () =>
            {
                var from = get();
                var to = relative ? from + end : end;
                return e => set(from + (to - from) * e);
            });
        }

        private Tweener RotationTween(Func<Quaternion> get, Action<Quaternion> set)
        {
            var end = endValueV3;
            var relative = isRelative;
            return new Tweener(transform, duration, () =>
            {
                var from = get();
                if (relative)
                {
                    // Relative: turn by the given angles (may be more than a full turn).
                    return e => set(from * Quaternion.Euler(end * e));
                }
                var to = Quaternion.Euler(end);
                return e => set(Quaternion.Slerp(from, to, e));
            });
        }

        private Tweener PunchTween(Func<Vector3> get, Action<Vector3> set)
        {
            var punch = endValueV3;
            var vibrato = optionalInt0;
            var elasticity = optionalFloat0;
            return new Tweener(transform, duration, () =>
            {
                var from = get();
                return e => set(from + punch * ShortcutExtensions.Punch(e, vibrato, elasticity));
            });
        }

        /// <summary>Moves between random offsets within the strength (endValueV3), each smaller, back to the start.</summary>
        private Tweener ShakeTween(Func<Vector3> get, Action<Vector3> set)
        {
            var strength = endValueV3;
            // Here the shake has optionalInt0 segments however long it lasts. DOTween instead
            // scales the number of shakes by the duration.
            var count = Mathf.Max(1, optionalInt0);
            return new Tweener(transform, duration, () =>
            {
                var from = get();
                var points = new Vector3[count + 1];
                for (var i = 1; i < count; i++)
                {
                    points[i] = Vector3.Scale(strength, UnityEngine.Random.insideUnitSphere) * (1f - (float)i / count);
                }
                return e =>
                {
                    var x = Mathf.Clamp01(e) * count;
                    var i = Mathf.Min((int)x, count - 1);
                    set(from + points[i] + (points[i + 1] - points[i]) * (x - i));
                };
            });
        }
    }
}
