/*
 * Hides the visible rocket object as soon as a shot is fired and shows it again after the reload
 * interval. The base controller still performs the actual firing and returns its result.
 */
using UnityEngine;
using Code.Settings;
using Code.Models;
using Assets.Code.Models;
using Code.Gun;
using Assets.Code.Utils;
using Assets.Code.Core;
using Code.Gun.Bullet;
using Code.Core;

namespace Assets.Code.Gun
{
    public class RPGGunController : GunController
    {
        [Header("RPG controller Properties")]
        public GameObject RPGBulletObject;

        protected override Vector3 FireBullet(Vector3 bestPos, Rigidbody target=null)
        {
            RPGBulletObject.SetActive(false);

            StartCoroutine(MyUtils.DelayTask(_reloadInterval, () =>
            {
                RPGBulletObject.SetActive(true);
            }));

            return base.FireBullet(bestPos,target);
        }
    }
}
