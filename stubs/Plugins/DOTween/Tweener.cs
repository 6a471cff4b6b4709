// Stand-in for DOTween (DG.Tweening): a tween moves one value from its start to its end over its duration on the
// engine's clock, with an ease curve, a delay, loops and a completion callback.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    /// <summary>
    /// Only some of DOTween's eases exist here, at the library's own numbers. The Cubic, Quart,
    /// Quint, Circ, Elastic, Back and Bounce eases are missing.
    /// </summary>
    public enum Ease
    {
        Linear = 1,
        InSine = 2,
        OutSine = 3,
        InOutSine = 4,
        InQuad = 5,
        OutQuad = 6,
        InOutQuad = 7,
        InExpo = 17,
        OutExpo = 18,
        InOutExpo = 19
    }

    /// <summary>
    /// DOTween also has Incremental loops, which this stub lacks.
    /// </summary>
    public enum LoopType
    {
        Restart = 0,
        Yoyo = 1
    }

    /// <summary>
    /// DOTween's other rotate modes (FastBeyond360 and the axis-add ones) are missing here.
    /// </summary>
    public enum RotateMode
    {
        Fast = 0
    }

    public class Tweener
    {
        // Called when the tween starts (after its delay): reads the start value and returns the setter of the
        // eased position (0 = start, 1 = end).
        private readonly Func<Action<float>> _begin;
        private Action<float> _apply;
        private Action _onComplete;
        private float _delayElapsed;
        private float _time;
        private int _loopsDone;

        internal readonly Object Target;
        internal readonly bool HasTarget;
        internal float Duration;
        internal float Delay;
        internal int Loops = 1;
        internal LoopType LoopKind = LoopType.Restart;
        internal Ease EaseType = Ease.OutQuad;
        internal bool Unscaled;
        internal bool AutoKill = true;
        internal bool Playing = true;
        internal bool Finished;
        internal bool Killed;

        internal Tweener(Object target, float duration, Func<Action<float>> begin)
        {
            Target = target;
            HasTarget = !ReferenceEquals(target, null);
            Duration = duration;
            _begin = begin;
            DOTween.Add(this);
        }

        public Tweener SetUpdate(bool isIndependentUpdate)
        {
            Unscaled = isIndependentUpdate;
            return this;
        }

        public Tweener SetEase(Ease ease)
        {
            EaseType = ease;
            return this;
        }

        public Tweener SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            Loops = loops == 0 ? 1 : loops;
            LoopKind = loopType;
            return this;
        }

        public Tweener SetDelay(float delay)
        {
            Delay = delay;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            _onComplete = action;
            return this;
        }

        /// <summary>Stops the tween for good; with complete, it first jumps to its end and fires OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (Killed) return;
            if (complete) Complete();
            Killed = true;
        }

        /// <summary>Jumps to the end and fires OnComplete (no effect on infinite loops).</summary>
        internal void Complete()
        {
            if (Killed || Finished || Loops < 0) return;
            Begin();
            _loopsDone = Loops;
            Finish();
        }

        internal void Restart()
        {
            if (Killed) return;
            _delayElapsed = 0f;
            _time = 0f;
            _loopsDone = 0;
            Finished = false;
            Playing = true;
            if (_apply != null) _apply(EaseValue(0f));
        }

        internal bool TargetLost
        {
            get { return HasTarget && Target == null; }
        }

        internal void Advance(float dt)
        {
            if (Killed || Finished || !Playing) return;
            if (_delayElapsed < Delay)
            {
                _delayElapsed += dt;
                if (_delayElapsed < Delay) return;
                dt = _delayElapsed - Delay;
                _delayElapsed = Delay;
            }
            Begin();
            _time += dt;
            while (_time >= Duration)
            {
                _loopsDone++;
                if (Loops >= 0 && _loopsDone >= Loops)
                {
                    Finish();
                    return;
                }
                if (Duration <= 0f) break;
                _time -= Duration;
            }
            var p = Duration <= 0f ? 1f : _time / Duration;
            var backwards = LoopKind == LoopType.Yoyo && _loopsDone % 2 == 1;
            _apply(EaseValue(backwards ? 1f - p : p));
        }

        private void Begin()
        {
            if (_apply == null) _apply = _begin();
        }

        private void Finish()
        {
            var backwards = LoopKind == LoopType.Yoyo && (Loops - 1) % 2 == 1;
            _apply(EaseValue(backwards ? 0f : 1f));
            Finished = true;
            if (AutoKill) Killed = true;
            if (_onComplete != null) _onComplete();
        }

        private float EaseValue(float t)
        {
            const float halfPi = Mathf.PI / 2f;
            switch (EaseType)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - Mathf.Cos(t * halfPi);
                case Ease.OutSine:
                    return Mathf.Sin(t * halfPi);
                case Ease.InOutSine:
                    return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
                case Ease.InQuad:
                    return t * t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
                case Ease.InExpo:
                    return t <= 0f ? 0f : (float)Math.Pow(2, 10f * t - 10f);
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10f * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return t < 0.5f ? (float)Math.Pow(2, 20f * t - 10f) / 2f : (2f - (float)Math.Pow(2, -20f * t + 10f)) / 2f;
                default:
                    return t * (2f - t);
            }
        }
    }
}
