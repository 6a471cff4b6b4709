using Code.TemplateData;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Code.Gun.Bullet
{
	using Assets.Code.Utils;

	using PathologicalGames;

	public class GravityGunBullet : Bullet
	{
		public static GameObject GravityGunBulletPrefab;
		public static GameObject DarkEnergyGravityGunBulletPrefab;
		public bool IsAdvancedGravityGun;
		public GravityGunBullet(BulletTemplateData data, Assets.Code.Gun.GunController gun = null) : base(data, gun)
		{
			if (GravityGunBulletPrefab == null)
			{
				GravityGunBulletPrefab = ResourceCache.Load<GameObject>("Prefabs/BulletPrefabs/GravityGunBullet");
				DarkEnergyGravityGunBulletPrefab = ResourceCache.Load<GameObject>("Prefabs/BulletPrefabs/DarkEnergyGravityGunBullet");
			}
		}

		/// <summary>
		/// Only GravityGunBullet gets the plain prefab. Every other type gets the dark-energy
		/// prefab.
		/// </summary>
		protected override GameObject GetBulletPrefab()
		{
			if (Data.Type == BulletType.GravityGunBullet)
			{
				return GravityGunBulletPrefab;
			}
			return DarkEnergyGravityGunBulletPrefab;
		}

		public override int Damage(HittedController controller, Vector3 hitPoint)
		{
			return base.Damage(controller, hitPoint);
		}

		protected override void ApplyForce(Vector3 worldPos, Rigidbody body)
		{
			// Existing motion is cut to 20% so the push below decides where the item goes.
			body.velocity *= 0.2f;
			// The basic gun leaves bombs alone. The lookup is on the body itself, not its root.
			if (!IsAdvancedGravityGun)
			{
				//when basic gravity gun, not effect bomb
				var controller = body.GetComponent<HittedController>();
				if (controller != null && controller.TemplateData != null &&
					controller.TemplateData.Type == HitItemTemplate.HitItemType.Bomb)
				{
					return;
				}
			}

			// Unlike the base class, this force is not scaled by mass, so heavier items move less.
			var maxForce = Data.Attribute.GetPercentValue(BulletAttribute.ObjectGainSpeed);
			// The bullet's position is used as the origin only when there is no gun.
			var v = (body.position - BulletController.transform.position).normalized;
			if (Gun != null)
			{
				v = (body.position - Gun.transform.position).normalized;
			}
			
			body.AddForce(v * maxForce, ForceMode.Impulse);
			body.AddTorque(Random.insideUnitSphere * maxForce, ForceMode.Impulse);
			// The pushed item becomes a projectile. The component is added once, and an existing
			// one keeps its data.
			var compent = body.GetComponent<ItemAsBullet>();
			if (compent == null)
			{
				var itemBullet = body.gameObject.AddComponent<ItemAsBullet>();
			    itemBullet.BulletData = Data;
			}
		}
	}
}
