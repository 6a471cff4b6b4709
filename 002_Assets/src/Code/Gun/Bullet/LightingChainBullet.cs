using Code.TemplateData;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Code.Gun.Bullet
{
	using Assets.Code.Gun;
	using Assets.Code.Models;
	using Assets.Code.Utils;

	/// <summary>
	/// A chain of lightning that jumps from the muzzle to the nearest item with a body.
	/// </summary>
	public class LightingChainBullet : Bullet
	{
		private LightingChainController _chainGun;

		private int _mask;

		public LightingChainBullet(BulletTemplateData data, GunController gun = null) : base(data, gun)
		{
			// A non-null gun of any other type throws here. Fire also dereferences Gun, so the gun
			// must be set.
			_chainGun = (LightingChainController) Gun;
			_mask = LayerMask.GetMask("Item", "Bomb", "Wall");
		}

		protected override GameObject GetBulletPrefab()
		{
			// Loaded on every Fire rather than cached in a static field.
			return ResourceCache.Load<GameObject>("Prefabs/BulletPrefabs/BulletLightingChain");
		}

		public override void Fire(Vector3 bornPosition, Vector3 direction)
		{
			base.Fire(bornPosition, direction);
			// The prefab spawned by base.Fire must carry a LightingChainBulletController.
			var ch = (LightingChainBulletController) BulletController;
            // The reach is 50 while running and 12 otherwise.
            float distance = 50;
		    if (GameController.Instance.State != GameState.Running)
		    {
		        distance = 12;
            }

			var r = Physics.RaycastAll(bornPosition, direction, distance, _mask);
			// RaycastAll is unordered, so hits are sorted nearest-first.
			System.Array.Sort(r, (a, b) => a.distance.CompareTo(b.distance));
            if (r.Length == 0)
		    {
		        ch.SetStartChain(Gun.GunViewer.MuzzleFlashPosition.gameObject);
                var p = bornPosition + direction.normalized*distance;
                ch.ChainToPoint(p);
                Debug.DrawLine(bornPosition, p, Color.blue);
            }
			else
			{
				ch.SetStartChain(Gun.GunViewer.MuzzleFlashPosition.gameObject);
				RaycastHit? hit = null;
				var wallLayer = LayerMask.NameToLayer("Wall");
				bool found = false;
				// The nearest non-wall hit with a rigidbody is the target. If there is none, hit
				// holds the farthest hit and the chain ends at its point.
				foreach (var raycastHit in r)
				{
					hit = raycastHit;
					if (raycastHit.transform.gameObject.layer != wallLayer && raycastHit.rigidbody != null)
					{
						found = true;
						break;
					}
				}

                if (found)
                {
                    // The jump budget is bullet plus player penetration, the same limit
                    // PenetrateExceed uses.
                    ch.ChainNextObject(hit.Value.rigidbody, hit.Value.point, Data.Attribute[BulletAttribute.Penetration] +
                                                (int)GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.TotalAttribute[PlayerAttribute.Penetration]);
                }
                else
                {
                    ch.ChainToPoint(hit.Value.point, ()=>
                    {
                        ch.SetEnd();
                    });
                }

                Debug.DrawLine(bornPosition, hit.Value.point, Color.red);
			}
		}

		protected override void ApplyForce(Vector3 worldPos, Rigidbody body)
		{
			float maxForce = body.mass * Data.Attribute.GetPercentValue(BulletAttribute.ObjectGainSpeed);
			// The int overload excludes the max, so the angle is -60 to 59°. The gun's direction
			// is ignored.
			var angle = Random.Range(-60, 60);
			var velocityV2 = Vector2.up.Rotate(angle);

			body.AddForce(velocityV2 * maxForce, ForceMode.Impulse);
			body.AddTorque(Random.insideUnitSphere * maxForce, ForceMode.Impulse);
		}

		public override void HitBody(Rigidbody body, Vector3 hitPoint, out bool needDestroy)
		{
			base.HitBody(body, hitPoint, out needDestroy);
			// During fever, bombs are disarmed whatever CanDestroyBomb says. This runs even when
			// base skipped the item.
			if (LevelController.Instance && LevelController.Instance.CurrentLevel != null && LevelController.Instance.CurrentLevel.IsInFeverState())
			{
				var hittedObj = body.transform.root.gameObject;
				if (!hittedObj.CompareTag("Item"))
				{
					return;
				}
				var controller = hittedObj.GetComponent<BombItemController>();
				if (controller != null)
				{
					controller.CurrentState = BombItemController.State.Disarmed;					
				}
			}

		}
	}
}
