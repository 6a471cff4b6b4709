/*
 * Bouncing bullet type that loads its own prefab and flattens the firing direction onto the XY
 * plane during normal running play. It sets the spawned controller's lifetime from the template
 * duration, and on an item hit it slows bombs and shakes other items.
 */
using Assets.Code.Gun;
using Code.Gun.Bullet;
using Code.Settings;
using Code.TemplateData;
using UnityEngine;

public class BounceBullet : Bullet
{

    public BounceBullet(BulletTemplateData data, GunController gun = null) : base(data, gun)
    {

    }

    protected override GameObject GetBulletPrefab()
    {
        return Assets.Code.Utils.ResourceCache.Load<GameObject>("Prefabs/BulletPrefabs/BulletBounce");
    }


    public override void Fire(Vector3 bornPosition, Vector3 direction)
    {
        //反弹弹头Z轴固定
        if (GameController.Instance.State==GameState.Running && GameController.Instance.LevelType!=PlayLevelType.SkeetLevel)
        {
            // Example: (3,4,5) becomes (3,4,0) and then (0.6,0.8,0); the length check skips
            // normalizing a zero vector.
            direction.Set(direction.x,direction.y,0);
            if (direction.sqrMagnitude > 0) direction.Normalize();    
        }
        
        
        base.Fire(bornPosition,direction);
        // Set after base.Fire so it replaces any lifetime given there; a DurationMs of 2500 gives
        // 2.5 seconds.
        BulletController.LifeTime = Data.Attribute[BulletAttribute.DurationMs] / 1000f;
    }

    protected override void WhenItemHit(HittedController controller, Vector3 hitPoint)
    {
        if (controller is BombItemController)
        {
            controller.Body.velocity *= 0.5f;
        }
        else
        {
            controller.Shake();
        }
    }
}
