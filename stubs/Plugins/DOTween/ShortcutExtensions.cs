// Stand-in for DOTween (DG.Tweening): the shortcut tweens on transforms, and completing or killing the tweens
// of a component.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.position;
                return e => target.position = from + (endValue - from) * e;
            });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.rotation;
                var to = Quaternion.Euler(endValue);
                // The mode is ignored, so this always takes the shortest turn, unlike DOTween,
                // where FastBeyond360 and the axis-add modes can spin past 360 degrees.
                return e => target.rotation = Quaternion.Slerp(from, to, e);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                return e => target.localScale = from + (endValue - from) * e;
            });
        }

        /// <summary>Scales out by punch and springs back to the start scale: vibrato swings, each smaller;
        /// elasticity is how far (0..1) the swings go past the start the other way.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var tween = new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                return e => target.localScale = from + punch * Punch(e, vibrato, elasticity);
            });
            return tween.SetEase(Ease.Linear);
        }

        internal static float Punch(float t, int vibrato, float elasticity)
        {
            if (t <= 0f || t >= 1f) return 0f;
            var s = Mathf.Sin(2f * Mathf.PI * Mathf.Max(1, vibrato) * t);
            if (s < 0f) s *= Mathf.Clamp01(elasticity);
            return s * (1f - t);
        }

        /// <summary>Completes the tweens on this target; returns how many.</summary>
        public static int DOComplete(this Component target)
        {
            var tweens = DOTween.Live(target);
            foreach (var t in tweens) t.Complete();
            return tweens.Count;
        }

        /// <summary>Kills the tweens on this target (completing them first if asked); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            var tweens = DOTween.Live(target);
            foreach (var t in tweens) t.Kill(complete);
            return tweens.Count;
        }
    }
}
