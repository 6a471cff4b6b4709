/*
 * Shows or hides NewText each frame according to whether the player's record data reports anything
 * new, touching the GameObject only when that answer flips.
 */
using Code.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Views
{
    public class AchievementNewChecker : MonoBehaviour
    {
        public Text NewText;

        /// <summary>
        /// Starting true makes the first frame with nothing new hide the label; while something is
        /// new, the label keeps its initial active state.
        /// </summary>
        private bool _isShown = true;
        
        private void Update()
        {
            if (GameSettings.Instance.PlayerSaveData.MyRecordData.CheckContainNew())
            {
                if (!_isShown)
                {
                    _isShown = true;
                    NewText.gameObject.SetActive(true);
                }
            }
            else
            {
                if (_isShown)
                {
                    _isShown = false;
                    NewText.gameObject.SetActive(false);
                }
            }
        }
    }
}
