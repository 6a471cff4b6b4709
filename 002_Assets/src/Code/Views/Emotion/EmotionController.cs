using UnityEngine;

namespace Code.Views.Emotion
{
    /// <summary>
    /// Shows the player's emotion (an image of each type) for a while during a battle.
    /// </summary>
    public class EmotionController : MonoBehaviour
    {
        public enum EmotionType
        {
            Good,
            Bad,
            Great,
            NoBullet,
        }

        public static EmotionController Instance { get; private set; }

        /// <summary>
        /// The image of each emotion, in the order of EmotionType.
        /// </summary>
        public GameObject[] Emotions;

        private float _leftTime;

        private void Awake()
        {
            Instance = this;
            Hide();
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Shows the emotion for some seconds; an emotion still showing is only replaced when forced.
        /// </summary>
        public void Play(EmotionType type, float duration, bool force = false)
        {
            if (_leftTime > 0 && !force)
            {
                return;
            }

            Hide();
            Emotions[(int)type].SetActive(true);
            _leftTime = duration;
        }

        private void Update()
        {
            if (_leftTime <= 0)
            {
                return;
            }

            _leftTime -= Time.unscaledDeltaTime;
            if (_leftTime <= 0)
            {
                Hide();
            }
        }

        private void Hide()
        {
            foreach (var emotion in Emotions)
            {
                emotion.SetActive(false);
            }
        }
    }
}
