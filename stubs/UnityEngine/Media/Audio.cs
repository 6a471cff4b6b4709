// Unity engine stand-in: audio clips, sources and the mixer. Nothing is heard: a source knows what it plays and
// for how long (in real time), the mixer keeps its exposed parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Placeholder clips (the game's sounds are not shipped) last one second.</summary>
        internal float Length = 1f;

        internal AudioClip()
        {
        }

        public float length
        {
            get { return Length; }
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip _clip;
        private float _volume = 1f;
        private bool _loop;
        private bool _mute;
        private AudioMixerGroup _outputAudioMixerGroup;
        [NonSerialized] private bool _playing;
        [NonSerialized] private bool _paused;
        [NonSerialized] private float _startedAt;
        [NonSerialized] private float _oneShotsUntil = -1f;

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool mute
        {
            get { return _mute; }
            set { _mute = value; }
        }

        public AudioMixerGroup outputAudioMixerGroup
        {
            get { return _outputAudioMixerGroup; }
            set { _outputAudioMixerGroup = value; }
        }

        /// <summary>True while the clip (or a one-shot) is playing: until its length has passed, for ever if looping.</summary>
        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled) return false;
                if (Now < _oneShotsUntil) return true;
                if (!_playing || _paused || _clip == null) return false;
                return _loop || Now - _startedAt < _clip.length;
            }
        }

        private static float Now
        {
            get { return Time.unscaledTime; }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            _playing = true;
            _paused = false;
            _startedAt = Now;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _oneShotsUntil = -1f;
        }

        public void Pause()
        {
            _paused = _playing;
        }

        /// <summary>Plays the clip once over whatever plays, without changing the source's clip.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null || !isActiveAndEnabled) return;
            _oneShotsUntil = Mathf.Max(_oneShotsUntil, Now + clip.length);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup()
        {
        }
    }

    /// <summary>A mixer asset: its exposed parameters as set, and its groups by path ("Master/SoundEffect/GunSfx").
    /// The group tree is not in the game's data, so a path asked for is a group of the mixer from then on.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
        private readonly Dictionary<string, AudioMixerGroup> _groups = new Dictionary<string, AudioMixerGroup>();

        internal AudioMixer()
        {
        }

        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        /// <summary>False for a parameter that was never set.</summary>
        public bool GetFloat(string name, out float value)
        {
            return _parameters.TryGetValue(name, out value);
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var found = _groups.Where(g => g.Key.Contains(subPath)).Select(g => g.Value).ToArray();
            if (found.Length > 0) return found;
            var group = new AudioMixerGroup { name = subPath.Split('/').Last() };
            _groups[subPath] = group;
            return new[] { group };
        }
    }

    /// <summary>A mixer snapshot (a set of mixer values): TransitionTo makes it the mixer's current one.</summary>
    public class AudioMixerSnapshot : Object
    {
        internal static AudioMixerSnapshot Current;

        internal AudioMixerSnapshot()
        {
        }

        public void TransitionTo(float timeToReach)
        {
            Current = this;
        }
    }
}
