/*
 * Runs a timed level: LeftTime is loaded from the configured play time on the Start state and
 * counts down each frame while running. At zero the countdown stops and OnLevelFinishEvent is
 * raised. Game state changes forward start, reborn and finish calls to the level model and turn on
 * unlimited ammo. The countdown freezes while the model's ice effect is on, and combo count
 * changes from the model drive a sound's playback and volume.
 */
using System;
using Code.Models;
using Code.Settings;
using UnityEngine;

namespace Code.Controllers
{
    public class TimeModeLevelController : LevelController
    {
        public event Action<TimeModeLevelController> OnLevelFinishEvent;

        [NonSerialized]
        [HideInInspector]
        public float LeftTime;

        private AudioSource _audioSource;
        private bool _isRuning;
        private TimeLevelModel _levelMode;

        private float _prevTime;

        public override void Awake()
        {
            base.Awake();

            _audioSource = GetComponent<AudioSource>();

            // CurrentLevel must be a TimeLevelModel once base.Awake returns; otherwise the cast
            // yields null and the subscription below throws.
            _levelMode = CurrentLevel as TimeLevelModel;
            _levelMode.OnCombosComboCountChangeEvent += LevelModeOnCombosComboCountChangeEvent;
        }

        /// <summary>
        /// A count of 0 stops the sound and 1 or 2 leave it unchanged. From 3 up it plays at
        /// count/20 clamped to 0.1–1: 3 gives 0.15, and 20 or more gives full volume.
        /// </summary>
        private void LevelModeOnCombosComboCountChangeEvent(int i)
        {
            if (i == 0)
            {
                _audioSource.Stop();
            }
            else if (i >= 3)
            {
                if (!_audioSource.isPlaying)
                    _audioSource.Play();
                _audioSource.volume = Mathf.Clamp(i/20f, 0.1f, 1);
            }
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Update()
        {
            if (_isRuning)
            {
                // The model updates before the ice check, so it keeps running while the countdown
                // is frozen.
                CurrentLevel.Update();

                if (_levelMode.IceEffect.IsOn)
                {
                    return;
                }

                LeftTime -= Time.deltaTime;

                // Listeners are notified about once per elapsed second rather than every frame.
                // _prevTime starts at 0, so with 60 s of play time the first running frame already
                // notifies.
                if (Mathf.Abs(_prevTime - LeftTime) >= 1.0f)
                {
                    _prevTime = LeftTime;
                    InvokeLevelDataChangeEvent();
                }

                if (LeftTime <= 0)
                {
                    // Clamped so listeners never see a negative time. _isRuning is cleared before
                    // notifying, so the finish is raised once.
                    LeftTime = 0;
                    Logger.LogFormat("time mode end");
                    _isRuning = false;
                    InvokeLevelDataChangeEvent();
                    InvokeLevelFinish();
                }
            }
        }

        protected override void OnGameStateChanged(GameState state)
        {
            switch (state)
            {
                // Only these states let the countdown tick. Start sets LeftTime but does not set
                // _isRuning itself.
                case GameState.Prepare:
                case GameState.Running:
                    GameConfig.Instance.UnlimitedAmmo = true;
                    _isRuning = true;
                    break;
                case GameState.Start:
                    LeftTime = GameConfig.Instance.TimeModeConfig.PlayTimeS;
                    Logger.LogFormat("time mode start, left time={0}s", LeftTime);
                    CurrentLevel.StartGame();
                    break;
                case GameState.Reborn:
                    CurrentLevel.Reborn();
                    break;
                case GameState.Finishing:
                case GameState.Finish:
                    CurrentLevel.FinishGame();
                    break;
            }
        }

        private void InvokeLevelFinish()
        {
            if (OnLevelFinishEvent != null)
            {
                OnLevelFinishEvent(this);
            }
        }
    }
}
