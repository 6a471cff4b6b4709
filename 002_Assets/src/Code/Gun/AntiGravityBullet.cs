using Gun;
using UnityEngine;

namespace Code.Gun
{
    public class AntiGravityBullet : global::Gun.Bullet
    {
        private static GameObject BulletPrefab;
        private static GameObject FieldPrefab;

        static AntiGravityBullet()
        {}
        
        public AntiGravityBullet(Code.TemplateData.BulletTemplateData data, GunController gun = null) : base(data, gun)
        {
            // The prefabs are static, so only the first construction loads them and every later
            // bullet reuses the same references.
            if (BulletPrefab == null)
            {
                BulletPrefab = Resources.Load<GameObject>("Prefabs/BulletPrefabs/BulletAntiField");
                FieldPrefab = Resources.Load<GameObject>("Prefabs/BulletPrefabs/AntiGravityField");
            }
        }

        public override void Fire(Vector3 bornPosition, Vector3 destination)
        {
            var go = Object.Instantiate(BulletPrefab, bornPosition, Quaternion.identity);
            var controller = go.GetComponent<BaseBulletController>();
            controller.BulletData = this;
            controller.LifeTime = 5f;
            controller.Destination = destination;
            controller.Direction = destination.normalized;
            controller.InitForSpawn();
        }

        public override void Hit(Vector3 worldPos)
        {
            // The field spawns at the impact point before the base hit handling runs.
            var field = Object.Instantiate(FieldPrefab, worldPos, Quaternion.identity);
            var controller = field.GetComponent<AntiGravityFieldController>();
            // The attribute is in milliseconds and LifeTime takes seconds, so 2500 becomes 2.5
            // seconds.
            controller.LifeTime = Data.Attribute[BulletAttribute.DurationMs] / 1000f;

            base.Hit(worldPos);
        }
    }
}
