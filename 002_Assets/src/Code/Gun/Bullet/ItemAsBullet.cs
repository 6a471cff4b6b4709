using Code.Gun.Bullet;
using UnityEngine;

namespace Code.Gun.Bullet
{
	using System.Collections.Generic;
	using System.Linq;

	using Assets.Code.Utils;

	using Code.TemplateData;

	using CodeStage.AntiCheat.ObscuredTypes;


	/// <summary>
	/// Turns a launched item into a projectile that damages items it touches and damages itself on
	/// every hit.
	/// </summary>
	public class ItemAsBullet : MonoBehaviour
	{
		private HittedController _controller;

		[HideInInspector]
		public BulletTemplateData BulletData;

		[HideInInspector]
		public Vector3 AngularVelocity;

		public Vector3 Torque;

		public float AngularDrag = 0.05f;

		private Rigidbody _body;

		private Vector3 _lastPosition;

		private Vector3 _velocity;

		private float _lastHitWallTime;

		private HittedController _lastHitController;

		private float _clearHitTime;

		protected HashSet<HittedController> _hittedObjectSet = new HashSet<HittedController>();

		public ItemAsBullet()
		{
		}

		/// <summary>
		/// The layer switch and the bomb state are applied once, when the component starts.
		/// </summary>
		private void Start()
		{
			_controller = GetComponent<HittedController>();
			MyUtils.SetLayerWithChildren(gameObject, LayerMask.NameToLayer("ItemBullet"));
			var bomb = _controller as BombItemController;
			if (bomb)
			{
				bomb.CurrentState = BombItemController.State.ExplodeForPlayer;
			}

			_body = GetComponent<Rigidbody>();
			_lastPosition = transform.position;
		}

		private void FixedUpdate()
		{
			// Rotation is integrated by hand only when physics isn't moving the body. Angular
			// velocity is in degrees per second.
			if ((_body == null || _body.isKinematic))
			{
				AngularVelocity = AngularVelocity + Torque * Time.deltaTime;
				float angularVelocity = AngularVelocity.magnitude / 360;
				if (angularVelocity > Mathf.Epsilon)
				{
					// Drag grows with the square of the speed in revolutions per second. For
					// example, 720°/s is 2 rev/s, which gives 4 * 0.05 * 0.02 = 0.004 at a 0.02
					// step.
					float angularDrag = angularVelocity * angularVelocity * AngularDrag * Time.fixedDeltaTime;
					// Slow down by AngularVelocity * AngularVelocity * AngularDrag

					// Stopping is special because we want exponential slowdown
					if (angularDrag > angularVelocity)
					{
						// The cap stops drag from pushing the rotation past zero into reverse.
						angularDrag = angularVelocity;
					}
					AngularVelocity = AngularVelocity + angularDrag * -AngularVelocity.normalized * 360;
				}
				transform.rotation = Quaternion.Euler(AngularVelocity * Time.fixedDeltaTime) * transform.rotation;

				// Speed is estimated from the position change, because the kinematic body reports
				// none. The collision push uses it.
				var offset = transform.position - _lastPosition;
				_velocity = offset/Time.fixedDeltaTime;
				_lastPosition = transform.position;
			}
			// Torque lasts for one physics step only.
			Torque = Vector3.zero;
		}

		private void Update()
		{
			// The last target is ignored until 0.5 s pass, so one contact does not deal damage
			// every frame.
			if (_lastHitController != null)
			{
				_clearHitTime -= Time.deltaTime;
				if (_clearHitTime < 0)
				{
					_lastHitController = null;
				}
			}

			// Hitting a wall costs self damage at most once every 0.5 s.
			if (_lastHitWallTime > 0)
			{
				_lastHitWallTime -= Time.deltaTime;
			}
		}

		private void OnCollisionEnter(Collision collision)
		{
			HitBody(collision.rigidbody, collision.contacts[0].point, collision.collider);
		}

		private void OnTriggerEnter(Collider collider)
		{
			// Triggers give no contact point, so the midpoint of the two transforms is used
			// instead.
			HitBody(collider.attachedRigidbody, ((transform.position ) + collider.transform.position)/2, collider);
		}

		private void HitBody(Rigidbody body, Vector3 hitPoint, Collider collider)
		{
			var attr = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.TotalAttribute;
			var damage = BulletData.Attribute[BulletAttribute.Damage] + Random.Range(0, BulletData.Attribute[BulletAttribute.DamageRandomRange]);
			// Unlike Bullet, there are no scene or extra percent bonuses, no penetration bonus and
			// no critical hits.
			var baseDamage = (int)(damage * (1 + attr.GetPercentValue(PlayerAttribute.BulletDamagePercent)));
			var selfDamage = baseDamage;
			if (collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
			{
				if (_lastHitWallTime <= 0)
				{
					DamageSelf(selfDamage, hitPoint);
					_lastHitWallTime = 0.5f;
				}
				return;
			}
			if (body == null)
			{
				return;
			}

			var target = body.GetComponent<HittedController>();
			var finalDamage = baseDamage;
			if (_controller != null)
			{
				// The item adds a third of its own max HP. For example, MaxHp 90 adds 30.
				finalDamage += (int)((_controller.MaxHp)/3);
			}
			if (target != null)
			{
				//先对击中的物品造成伤害，让击中的物品消失
				if (_lastHitController == target)
				{
					// Repeated contact with the same target is ignored while it is still recorded
					// as the last hit.
					return;
				}
				if (_body != null && _body.isKinematic)
				{
					var relVel = -body.velocity + _velocity;
					Logger.LogFormat("velocity={0}, hitbody.velocity={1}, relVel={2}", _velocity.magnitude, body.velocity.magnitude, relVel.magnitude);
					var dir = (body.position - _body.position).normalized;
					// The push impulse is the estimated speed clamped to 1–2, times this item's
					// mass.
					var addForce = Mathf.Clamp(_velocity.magnitude, 1, 2);
					var force = addForce*_body.mass * dir;
					body.AddForce(force, ForceMode.Impulse);
					body.AddTorque(force, ForceMode.Impulse);
				}
				_lastHitController = target;
				_clearHitTime = 0.5f;
				target.Damage(finalDamage, hitPoint);
				// Self damage is a tenth of the target's max HP, at least 10. MaxHp 250 gives 25,
				// and 50 gives 10.
				selfDamage = (int) Mathf.Max(target.MaxHp/10, 10);
				DamageSelf(selfDamage, hitPoint);

			}
		}

		private void DamageSelf(int hp, Vector3 hitPoint)
		{
			if(_controller != null)
			{
				_controller.Damage(hp, hitPoint);
			}
		}
	}
}
