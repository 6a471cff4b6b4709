/*
 * Keeps a set of this gun's live bullets, adding each on spawn and removing it before despawn.
 * Clicking the special button detonates every tracked bounce bullet, empties the set and starts a
 * cooldown. When the button is assigned, it is shown and its icon is replaced.
 */
using System.Collections.Generic;
using Assets.Code.Utils;
using Code.Gun;
using Code.Gun.Bullet;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Gun
{
    public class BounceGunController : GunController
    {
        private HashSet<BaseBulletController> _aliveBulletSet = new HashSet<BaseBulletController>();

        public override void OnBulletSpawned(BaseBulletController bulletController)
        {
            this._aliveBulletSet.Add(bulletController);
        }

        public override void OnBulletBeforeDespawned(BaseBulletController bulletController)
        {
            this._aliveBulletSet.Remove(bulletController);
        }

        public override void OnSpecialButtonClick()
        {
            this.ClearAllBullet();
        }

        public void ClearAllBullet()
        {
            foreach (var bulletController in this._aliveBulletSet)
            {
                var bounceBulletController = bulletController as BounceBulletController;
                // Bullets of other controller types are skipped here but are still dropped from
                // the set by the clear below.
                if (bounceBulletController == null) continue;
                
                // Each bullet gets its own random delay between 0.1 and 0.5, so the explosions are
                // staggered rather than simultaneous.
                bounceBulletController.StartExplode(Random.Range(0.1f,0.5f));
            }

            this._aliveBulletSet.Clear();
            this.SpecialButtonStartCd(5000);
        }

        protected override void OnSpecialButtonSet(Button button) {
            this.SetSpecialButtonActive(true);
            // The icon is changed only when a child named GunSwitchIcon with an Image exists.
            var iconTrans = SpecialButton.transform.Find("GunSwitchIcon");
            if (iconTrans != null)
            {
                var icon = iconTrans.GetComponent<Image>();
                if (icon)
                {
                    icon.sprite = ResourceCache.Load<Sprite>("Image/GunImage/img_clear_ballbullet");
                }
            }
          
        }
    }
}
