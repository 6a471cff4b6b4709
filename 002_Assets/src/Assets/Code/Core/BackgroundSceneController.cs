using Code.Settings;
using UnityEngine;

namespace Assets.Code.Core
{
    /// <summary>
    /// Placed in each background scene: which scene of the scene map it is, and the extra damage that the
    /// scene's own guns (GameConfig's SceneConfig) do in it.
    /// </summary>
    public class BackgroundSceneController : MonoBehaviour
    {
        public static BackgroundSceneController Current { get; private set; }

        public int SceneId;
        public int ExtraDamagePercent;

        /// <summary>
        /// The player's current gun is one of this scene's guns.
        /// </summary>
        public bool IsSpecialGun
        {
            get
            {
                var sceneGuns = GameConfig.Instance.SceneConfig.Get(SceneId);
                return sceneGuns != null
                    && sceneGuns.GunIdList.Contains(GameController.Instance.ViewWrapper.MyGameModel.CurrentGun);
            }
        }

        private void Awake()
        {
            Current = this;
        }

        private void OnDestroy()
        {
            if (Current == this)
            {
                Current = null;
            }
        }
    }
}
