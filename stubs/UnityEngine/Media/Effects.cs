// Unity engine stand-in: animators, particle systems, lights and colour gradients. They keep their state; nothing
// is animated, emitted or lit (an animator only calls the events of the clips it enters).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    /// <summary>An event of an animation clip: the method called on the animator's object when the clip has played
    /// so many seconds.</summary>
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName = "";
    }

    /// <summary>A state of the animator's controller as data: the trigger that enters it (empty: the state it starts
    /// in when its object becomes active) and the events of its clip.</summary>
    [Serializable]
    public class AnimatorState
    {
        public string trigger = "";
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    /// <summary>Keeps the parameters the scripts set; nothing is animated, but a state entered (by its trigger, or
    /// the first state when the object becomes active) calls its clip's events on time. A trigger no state takes
    /// stays set until reset.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public AnimatorUpdateMode updateMode;
        public List<AnimatorState> states = new List<AnimatorState>();

        public void SetTrigger(string name)
        {
            _parameters[name] = !Play(name);
        }

        public void ResetTrigger(string name)
        {
            _parameters[name] = false;
        }

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value;
        }

        internal bool Play(string trigger)
        {
            var state = states.FirstOrDefault(s => s.trigger == trigger);
            if (state == null || !isActiveAndEnabled) return false;
            foreach (var e in state.events)
            {
                foreach (var mb in gameObject.AllComponents.OfType<MonoBehaviour>().Where(m => Engine.FindMethod(m.GetType(), e.functionName) != null))
                {
                    Engine.AddInvoke(mb, e.functionName, e.time, 0f, updateMode == AnimatorUpdateMode.UnscaledTime);
                }
            }
            return true;
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] private bool _playing;

        public bool isPlaying
        {
            get { return _playing && gameObject.activeInHierarchy; }
        }

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) ps._playing = true;
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Systems(withChildren)) ps._playing = false;
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return transform.SelfAndDescendants().SelectMany(t => t.gameObject.GetComponents<ParticleSystem>()).ToList();
        }
    }

    public class Light : Behaviour
    {
        private float _intensity = 1f;

        public float intensity
        {
            get { return _intensity; }
            set { _intensity = value; }
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
    }

    /// <summary>A colour ramp over 0..1: colour and alpha each blend linearly between their keys (white if unset).</summary>
    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] _colorKeys =
        {
            new GradientColorKey { color = Color.white, time = 0f }, new GradientColorKey { color = Color.white, time = 1f }
        };

        private GradientAlphaKey[] _alphaKeys =
        {
            new GradientAlphaKey { alpha = 1f, time = 0f }, new GradientAlphaKey { alpha = 1f, time = 1f }
        };

        public GradientColorKey[] colorKeys
        {
            get { return _colorKeys; }
            set { _colorKeys = value.OrderBy(k => k.time).ToArray(); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return _alphaKeys; }
            set { _alphaKeys = value.OrderBy(k => k.time).ToArray(); }
        }

        public Color Evaluate(float time)
        {
            var c = Blend(_colorKeys.Select(k => new KeyValuePair<float, Color>(k.time, k.color)).ToList(), time);
            var a = Blend(_alphaKeys.Select(k => new KeyValuePair<float, Color>(k.time, new Color(k.alpha, 0f, 0f))).ToList(), time);
            return new Color(c.r, c.g, c.b, a.r);
        }

        private static Color Blend(List<KeyValuePair<float, Color>> keys, float time)
        {
            if (keys.Count == 0) return Color.white;
            if (time <= keys[0].Key) return keys[0].Value;
            for (var i = 1; i < keys.Count; i++)
            {
                if (time > keys[i].Key) continue;
                var a = keys[i - 1];
                var b = keys[i];
                var t = b.Key > a.Key ? (time - a.Key) / (b.Key - a.Key) : 1f;
                return a.Value * (1f - t) + b.Value * t;
            }
            return keys[keys.Count - 1].Value;
        }
    }
}
