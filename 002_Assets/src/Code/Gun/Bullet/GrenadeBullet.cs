/*
 * Turns each grenade hit into an area blast. HitBody works out the force and radius, then
 * ExplosiveDamage sphere-casts around the bullet's position. It damages each Item-tagged root
 * object once, then either pushes survivors or counts kills on the bullet.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

namespace Code.Gun.Bullet
{
	using Assets.Code.Gun;
	using Assets.Code.Utils;

	using Code.Gun;
	using Code.TemplateData;

	using UnityEngine.UI;

	public class GrenadeBullet : Bullet
	{
		public GrenadeBullet(BulletTemplateData data, GunController gun = null) : base(data, gun)
		{
		}

		protected override GameObject GetBulletPrefab()
		{
			return _grenadeBulletPrefab;
		}

		public override void HitBody(Rigidbody body, Vector3 hitPoint, out bool needDestroy)
		{
			needDestroy = true;
			// The set is cleared at the start of each blast, so objects hit by an earlier
			// explosion of this bullet can be hit again.
			_hittedObjectSet.Clear();
			// The fallback force of 10 applies only when the controller is not a
			// GrenadeBulletController.
			var explosiveForce = 10f;
			var grenadeController = BulletController as GrenadeBulletController;
			if (grenadeController != null)
			{
				explosiveForce = grenadeController.ExplosiveForce;
			}
			
			int finalDamage = CalculateDamage(hitPoint);
			// Range is divided by 100 to give the radius, so a Range of 250 gives a radius of 2.5.
			ExplosiveDamage(finalDamage, explosiveForce, BulletController.transform.position,
				Data.Attribute[BulletAttribute.Range]/100f, LayerMask.GetMask("Item", "Bomb"), _hittedObjectSet, this);
			InvokeNeedDestroyEvent();
		}

		public static void ExplosiveDamage(int damage, float explosiveForce, Vector3 position, float radius, int layerMask, HashSet<HittedController> hittedObjectSet, Bullet bullet)
		{
			// With zero cast distance, only colliders that touch the sphere at its starting
			// position are returned.
			var result = Physics.SphereCastAll(position, radius, Vector3.forward, 0, layerMask);

			foreach (var raycastHit in result)
			{
				// The root object is used, so an object hit through several colliders resolves to
				// one controller, and the set blocks the repeat hits.
				var hittedObj = raycastHit.transform.root.gameObject;
				Logger.LogFormat("castobject, name={0}, tag={1}", hittedObj.name, hittedObj.tag);
				if (!hittedObj.CompareTag("Item"))
				{
					continue;
				}
				var controller = hittedObj.GetComponent<HittedController>();
				Logger.LogFormat("castobject, controller={0}", controller);
				if (controller != null && !hittedObjectSet.Contains(controller))
				{
					if (controller.IsDestroy)
					{
						continue;
					}
					hittedObjectSet.Add(controller);
					var bombController = controller as BombItemController;
					// The bomb is disarmed before Damage is applied to it.
					if (bullet != null && bullet.CanDestroyBomb && bombController != null)
					{
						bombController.CurrentState = BombItemController.State.Disarmed;
					}
					controller.Damage(damage, raycastHit.point);
					if (controller.GetHp() > 0)
					{
						var rg = controller.GetComponent<Rigidbody>();
						if (rg != null)
						{
							rg.AddExplosionForce(explosiveForce, position, radius, 0.5f, ForceMode.Impulse);
						}
					}
					else if (bullet != null)
					{
						bullet.KillCount++;
						// A HitCount of 1 after a lethal hit counts as a one-shot kill.
						if (controller.HitCount == 1)
						{
							bullet.OneShotKill++;
						}
					}
				}
			}
		}
	}
}
