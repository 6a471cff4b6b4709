using UnityEngine;
using Code.Gun.Bullet;
using System.Collections.Generic;
using UnityEngine.UI;
using Assets.Code.Models;
using Code.Settings;
using Code.Models;
using Assets.Code.Core;

namespace Code.Gun

{
    public class MultiBulletGunController : Assets.Code.Gun.GunController
    {
        private List<GameObject> _realPositionGameObjects = new List<GameObject>();

        protected override Vector3 FireBullet(Vector3 bestPos, Rigidbody target=null)
        {
            if (RealShotPosition != null)
            {
                // Grows the indicator pool to one per ammunition unit and never shrinks it. For
                // example, a cost of 3 with 1 pooled creates 2 more.
                var count = BulletTemplateData.Attribute[Code.Gun.Bullet.BulletAttribute.AmmunitionCost] - _realPositionGameObjects.Count;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        var obj = GameObject.Instantiate(RealShotPosition) as GameObject;
                        _realPositionGameObjects.Add(obj);
                    }
                }
            }
            DisableIndicators();
            // One base shot per ammunition unit; shot i places indicator i.
            for (int i = 0; i < BulletTemplateData.Attribute[Code.Gun.Bullet.BulletAttribute.AmmunitionCost]; i++)
            {
                var aimPos = base.FireBullet(bestPos, target);
                if (RealShotPosition == null) continue;
                
                var indicator = _realPositionGameObjects[i];
                indicator.SetActive(true);
                indicator.transform.position = aimPos;
            }
            
            // Restarts the timer so indicators hide 2 seconds after the latest volley.
            CancelInvoke("DisableIndicators");
            Invoke("DisableIndicators", 2f);
            
            // Returns the requested aim point, not any single shot's position.
            return bestPos;
        }

        void DisableIndicators()
        {
            foreach (var indicator in _realPositionGameObjects)
            {
                indicator.SetActive(false);
            }
        }
    }
}
