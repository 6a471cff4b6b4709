/*
 * Plays UI sounds, cached per sound type after their first load, random picks from clip arrays,
 * and a looping fever sound faded by an unscaled-time tween. Awake adds two AudioSources to its
 * object, one for one-shot effects and one for the fever loop, and routes them and the music
 * source to the mixer's Master/Music and Master/SoundEffect groups. Instance is cleared only by
 * the object it points to.
 */
using System.Collections.Generic;
using Assets.Code.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays the game's music, sound effects and fever sound through the master mixer (scene Game).
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; private set; }

    public AudioMixer MasterAudioMixer;
    public AudioMixerSnapshot AudioNormal;
    public AudioMixerSnapshot AudioFever;
    public AudioSource MusicAudioSource;

    private AudioSource _sfxAudioSource;
    private AudioSource _feverAudioSource;
    private Tweener _feverFadeTweener;
    private readonly Dictionary<SoundType, AudioClip> _clips = new Dictionary<SoundType, AudioClip>();

    void Awake()
    {
        Instance = this;

        _sfxAudioSource = gameObject.AddComponent<AudioSource>();
        _feverAudioSource = gameObject.AddComponent<AudioSource>();
        _feverAudioSource.loop = true;
        _feverAudioSource.volume = 0;

        // The first matching group is used; with none, the source keeps the output it already had.
        var musicGroups = MasterAudioMixer.FindMatchingGroups("Master/Music");
        if (musicGroups.Length > 0)
        {
            MusicAudioSource.outputAudioMixerGroup = musicGroups[0];
        }
        var sfxGroups = MasterAudioMixer.FindMatchingGroups("Master/SoundEffect");
        if (sfxGroups.Length > 0)
        {
            _sfxAudioSource.outputAudioMixerGroup = sfxGroups[0];
            _feverAudioSource.outputAudioMixerGroup = sfxGroups[0];
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void PlaySingleSfxOneShot(SoundType type)
    {
        AudioClip clip;
        // A null load result is cached too, so that type is not loaded again and plays nothing.
        if (!_clips.TryGetValue(type, out clip))
        {
            // For example, PurchaseSound loads UI/PurchaseSound.
            clip = MyUtils.LoadClip("UI/" + type);
            _clips[type] = clip;
        }
        PlaySingleSfxOneShot(clip);
    }

    public void PlaySingleSfxOneShot(AudioClip clip, float volume = 1f)
    {
        if (clip == null)
        {
            return;
        }
        _sfxAudioSource.PlayOneShot(clip, volume);
    }

    public void PlayRandomSfxOneShot(AudioClip[] clips)
    {
        if (clips == null || clips.Length == 0)
        {
            return;
        }
        PlaySingleSfxOneShot(clips.RandomOne());
    }

    /// <summary>
    /// Starts one of the fever sounds, looping and silent until faded in.
    /// </summary>
    public void PlayFeverSfx(AudioClip[] clips)
    {
        if (clips == null || clips.Length == 0)
        {
            return;
        }
        _feverAudioSource.clip = clips.RandomOne();
        // Resetting here matters when an earlier fade left the source loud.
        _feverAudioSource.volume = 0;
        _feverAudioSource.Play();
    }

    /// <summary>
    /// Fades the fever sound to the volume in real seconds; faded out, it stops.
    /// </summary>
    public void FadeFeverSfx(float volume, float seconds)
    {
        // A killed fade skips its OnComplete, so it cannot stop a sound that a newer fade is
        // raising.
        if (_feverFadeTweener != null)
        {
            _feverFadeTweener.Kill();
        }
        // The fade starts from the present volume: going from 0.8 to 0 over 2 s drops 0.4 per
        // second, then Stop runs.
        _feverFadeTweener = DOTween.To(x =>
        {
            _feverAudioSource.volume = x;
        }, _feverAudioSource.volume, volume, seconds).SetUpdate(true).OnComplete(() =>
        {
            _feverFadeTweener = null;
            if (volume <= 0)
            {
                _feverAudioSource.Stop();
            }
        });
    }
}
