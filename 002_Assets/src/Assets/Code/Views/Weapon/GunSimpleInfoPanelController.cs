using UnityEngine;

namespace Assets.Code.Views.Weapon {
    /// <summary>
    /// Two guns side by side: the gun a board line was made with and the player's own main gun (hidden when there is none).
    /// </summary>
    public class GunSimpleInfoPanelController : MonoBehaviour {
        public WeaponSimpleInfoController TargetGunInfo;
        public WeaponSimpleInfoController SelfGunInfo;

        public void ShowWeapons(WeaponSimpleInfoContext target, WeaponSimpleInfoContext self) {
            TargetGunInfo.UpdateContext(target);
            SelfGunInfo.gameObject.SetActive(self != null);
            if (self != null) {
                SelfGunInfo.UpdateContext(self);
            }
        }
    }
}
