// Stand-in for DOTween (DG.Tweening): the tween list and the hidden updater that advances it every frame
// (scaled time, or unscaled time for tweens with SetUpdate(true)).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tweener> Tweens = new List<Tweener>();
        private static DOTweenUpdater _updater;

        /// <summary>A tween that runs a setter from startValue to endValue.</summary>
        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration)
        {
            return new Tweener(null, duration, () => e => setter(startValue + (endValue - startValue) * e));
        }

        internal static void Add(Tweener tween)
        {
            if (_updater == null)
            {
                // A new engine run (or the first tween): tweens of an earlier run are gone with their objects.
                Tweens.Clear();
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                _updater = go.AddComponent<DOTweenUpdater>();
            }
            Tweens.Add(tween);
        }

        internal static List<Tweener> Live(Object target)
        {
            return Tweens.FindAll(t => !t.Killed && t.HasTarget && ReferenceEquals(t.Target, target));
        }

        internal static void Update(float scaledDt, float unscaledDt)
        {
            foreach (var t in Tweens.ToArray())
            {
                if (t.Killed) continue;
                if (t.TargetLost) t.Kill();
                else t.Advance(t.Unscaled ? unscaledDt : scaledDt);
            }
            Tweens.RemoveAll(t => t.Killed);
        }
    }

    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
