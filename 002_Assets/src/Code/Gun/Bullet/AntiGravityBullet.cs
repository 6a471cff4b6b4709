/*
 * Anti-gravity bullet that spawns its own projectile from a prefab and, on a hit, leaves a field
 * object at the hit point. Both prefabs are static and are loaded on the first construction, so
 * every instance shares them.
 */
using Assets.Code.Gun;
using Code.TemplateData;
using UnityEngine;

namespace Code.Gun.Bullet
{
    public class AntiGravityBullet : Bullet
    {
        private static GameObject BulletPrefab;

        private static GameObject FieldPrefab;

        static AntiGravityBullet()
        {
            
        }
        
        public AntiGravityBullet(BulletTemplateData data,GunController gun=null) : base(data,gun)
        {
            // Only BulletPrefab is checked, because both prefabs are loaded together.
            if (BulletPrefab==null)
            {
                BulletPrefab = Resources.Load<GameObject>("Prefabs/BulletPrefabs/BulletAntiField");
                FieldPrefab = Resources.Load<GameObject>("Prefabs/BulletPrefabs/AntiGravityField");
            }
        }

        public override void Fire(Vector3 bornPosition,Vector3 destination)
        {
            var bulletObj = Object.Instantiate(BulletPrefab, bornPosition, Quaternion.identity);
            var bulletController = bulletObj.GetComponent<BaseBulletController>();
            bulletController.BulletData = this;
            // Lifetime is fixed at 5 seconds here, and Direction is the destination vector itself,
            // normalized.
            bulletController.LifeTime = 5;
            bulletController.Destination = destination;
            bulletController.Direction = destination.normalized;
            bulletController.InitForSpawn();
        }

        public override void Hit(Vector3 worldPos)
        {
            var fieldObj = Object.Instantiate(FieldPrefab, worldPos, Quaternion.identity);
            var fieldController = fieldObj.GetComponent<AntiGravityFieldController>();
            // Field lifetime comes from the template duration in milliseconds, so 3000 gives 3
            // seconds, and it is set before the base hit handling runs.
            fieldController.LifeTime=Data.Attribute[BulletAttribute.DurationMs]/1000f;
            base.Hit(worldPos);
        }
    }
}
