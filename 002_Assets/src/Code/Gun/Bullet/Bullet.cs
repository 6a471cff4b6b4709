using System.Collections.Generic;
using System;
using Assets.Code.Core;
using Assets.Code.Utils;
using Code.Gun;
using Code.TemplateData;
using CodeStage.AntiCheat.ObscuredTypes;
using PathologicalGames;
using UnityEngine;
using Random = UnityEngine.Random;
using Assets.Code.Gun;
using Assets.Code.Models;

namespace Code.Gun.Bullet
{
	/// <summary>
	/// Per-shot bullet logic, not a component. It tracks which items this shot has hit and its
	/// penetration tally, and spawns a pooled BaseBulletController for the visuals.
	/// </summary>
	public class Bullet
	{
		#region 属性
		public GunController Gun;

		public int KillCount;

		/// <summary>
		/// 击杀的目标只被击中了一次
		/// </summary>
		public int OneShotKill;

		protected int _currentPenetration;

		/// <summary>
		/// Static prefabs are shared by every bullet and loaded once, on the first construction
		/// that finds them null.
		/// </summary>
		protected static GameObject _bulletPrefab;
		protected static GameObject _grenadeBulletPrefab;
		protected static GameObject _rpgBulletPrefab;
		protected static GameObject _gravityGunBulletPrefab;
		private static GameObject _trailPrefab;

		public BaseBulletController BulletController;

		public int PenetrateExtraDamage;

		/// <summary>
		/// 子弹穿透几个物品后会爆炸
		/// </summary>
		public int ExplosivePenetrateCount;

		/// <summary>
		/// 爆炸的伤害
		/// </summary>
		public int ExplosiveDamage = 60;

		/// <summary>
		/// 爆炸的范围，单位是
		/// </summary>
		public int ExplosiveRange = 200;

		/// <summary>
		/// 爆炸的力
		/// </summary>
		public float ExplosiveForce = 15;

		public bool CanDestroyBomb;

		/// <summary>
		/// 伤害比例，比如：返回30，就是30%
		/// </summary>
		public int ExtraDamagePercent;

		private GlobalEventArgs _eventArgs = new GlobalEventArgs();

		/// <summary>
		/// Each HittedController is damaged at most once per shot. HitCount is the size of this
		/// set, not the number of Hit calls.
		/// </summary>
		protected HashSet<HittedController> _hittedObjectSet = new HashSet<HittedController>();

		/// <summary>
		/// 子弹的击中回调次数
		/// </summary>
		public int HitCount
		{
			get {
				return _hittedObjectSet.Count;
			}
		}

		public int CurrentPenetration
		{
			get
			{
				return _currentPenetration;
			}
			set
			{
				_currentPenetration = value;
			}
		}

		public BulletTemplateData Data;

		protected static SpawnPool _pool;
		#endregion

		#region 函数
		public Bullet(BulletTemplateData data, GunController gun = null)
		{
			Data = data;
			Gun = gun;
			if (_bulletPrefab == null)
			{
				_bulletPrefab = ResourceCache.Load<GameObject>("Prefabs/BulletPrefabs/BulletAntiField");
			}

			if (_grenadeBulletPrefab == null)
			{
				_grenadeBulletPrefab = ResourceCache.Load<GameObject>("Prefabs/BulletPrefabs/BulletGrenade");
			}

			if (_rpgBulletPrefab == null)
			{
				_rpgBulletPrefab = ResourceCache.Load<GameObject>("Prefabs/BulletPrefabs/RPGBullet");
			}

			if (_gravityGunBulletPrefab == null)
			{
				_gravityGunBulletPrefab = ResourceCache.Load<GameObject>("Prefabs/BulletPrefabs/GravityGunBullet");
			}

			if (_trailPrefab == null)
			{
				_trailPrefab = ResourceCache.Load<GameObject>("Prefabs/ItemPrefabs/ChunkTrail");
			}

			// Use-count events are sent only while the game is running, so bullets created in
			// other states are not counted.
			if(GameController.Instance != null && GameController.Instance.State == GameState.Running)
			{
				_eventArgs.Arg0 = 0;
				_eventArgs.Arg1 = (int) data.Type;
				GlobalNofitier.Instance.Send(GlobalEvent.BulletUseCountEvent, _eventArgs);
				if (gun != null)
				{
					gun.CheckEvent(GlobalEvent.BulletUseCountEvent, _eventArgs);
				}
			}
		}

		private const float MaxAngle = 30;
		private const float RandomAngle = 10;

		public event Action<Bullet> NeedDestroyEvent;

		/// <summary>
		/// 计算伤害，返回的伤害值为最后的伤害值
		/// </summary>
		/// <param name="hitPoint"></param>
		/// <returns></returns>
		public int CalculateDamage(Vector3 hitPoint)
		{
			ObscuredIntAttribute<PlayerAttribute> attr = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.TotalAttribute;
			int damage = Data.Attribute[BulletAttribute.Damage] + Random.Range(0, Data.Attribute[BulletAttribute.DamageRandomRange]);
			int extraPercent = 0;
			if(BackgroundSceneController.Current != null && BackgroundSceneController.Current.IsSpecialGun)
			{
				extraPercent += BackgroundSceneController.Current.ExtraDamagePercent;
			}
			// The percent bonuses are added together, not multiplied. For example, damage 100 with
			// scene extra 30 and ExtraDamagePercent 20 gives 100 * (1 + 0.3 + 0.2) = 150, plus the
			// player attribute. The cast truncates.
			int finalDamage = (int) (damage * (1 + attr.GetPercentValue(PlayerAttribute.BulletDamagePercent) + extraPercent / 100f + ExtraDamagePercent / 100f));
			// The current target is added to the set only after Damage, so this bonus starts from
			// the second item. For example, 150 with PenetrateExtraDamage 50 gives 225.
			if (_hittedObjectSet.Count >= 1 && PenetrateExtraDamage > 0)
			{
				finalDamage = (int) (finalDamage*(1 + PenetrateExtraDamage/100f));
			}
			// Critical hits double the damage after every other bonus has been applied.
			if (MyUtils.IsHappen(attr.GetPercentValue(PlayerAttribute.CriticalHitExtraPercent)))
			{
				if (GameController.Instance.MyGameViewer != null)
				{
					GameController.Instance.MyGameViewer.OnCriticalShot(hitPoint);
				}
				finalDamage *= 2;
			}
			return finalDamage;
		}

		/// <summary>
		/// 物品受到伤害
		/// </summary>
		/// <param name="controller"></param>
		/// <param name="hitPoint"></param>
		/// <returns></returns>
		public virtual int Damage(HittedController controller, Vector3 hitPoint)
		{
			int finalDamage = CalculateDamage(hitPoint);
			controller.Damage(finalDamage, hitPoint);
			//以下是统计击杀数
			if (controller.GetHp() <= 0)
			{
				//kill this items
				KillCount++;
				// This counts as a one-shot kill only when the controller's own hit count is 1
				// after this hit.
				if (controller.HitCount == 1)
				{
					OneShotKill++;
				}
			}
			return finalDamage;
		}

		/// <summary>
		/// 产生子弹
		/// </summary>
		/// <param name="bornPosition">产生子弹的世界坐标</param>
		/// <param name="direction">发射方向</param>
		public virtual void Fire(Vector3 bornPosition, Vector3 direction)
		{
			if (_pool == null)
			{
				_pool = PoolManager.Pools["BulletShell"];
			}
			GameObject prefab = GetBulletPrefab();
			// Spawned instances are reused by the pool, so every field below is reset here,
			// including clearing the trail.
			Transform bulletTrans = _pool.Spawn(prefab, bornPosition, Quaternion.identity);
			BaseBulletController bulletController= bulletTrans.GetComponent<BaseBulletController>();
			if (!String.IsNullOrEmpty(Data.BulletTrailName))
			{
				bulletController.TrailPrefab = ResourceCache.Load<GameObject>("Prefabs/EffectPrefabs/" + Data.BulletTrailName);
			}
			else
			{
				bulletController.TrailPrefab = null;
			}
			bulletController.BulletData = this;
			bulletController.LifeTime = 2;
			bulletController.Direction = direction.normalized;
			bulletController.NeedHit = false;
			bulletController.InitForSpawn();
			BulletController = bulletController;
		}

		protected virtual GameObject GetBulletPrefab()
		{
			return _bulletPrefab;
		}

		public virtual void Hit(Vector3 worldPos)
		{
			// The ray starts at the gun with z flattened to 0, and its length is MaxAngle's value,
			// 30. RaycastAll results come in no guaranteed order.
			var startPos = new Vector3(Gun.transform.position.x,Gun.transform.position.y,0);
			var dir = worldPos - startPos;
			var result = Physics.RaycastAll(startPos, dir, MaxAngle);
			// Clearing the set means each Hit call can damage items that an earlier call already
			// hit.
			_hittedObjectSet.Clear();
			foreach (var raycastHit in result)
			{
				//hitted objects has physics system
				if (raycastHit.rigidbody == null)
				{
					continue;
				}
				bool needDestroy;
				HitBody(raycastHit.rigidbody, raycastHit.point, out needDestroy);
				if (needDestroy)
				{
					return;
				}
			}
			return;
		}

		/// <summary>
		/// Only root objects tagged "Item" count. Duplicates and destroyed items are skipped.
		/// WhenItemHit, then Damage, then adding to the set must stay in this order for the
		/// penetration bonus to work.
		/// </summary>
		public virtual void HitBody(Rigidbody body, Vector3 hitPoint, out bool needDestroy)
		{
			needDestroy = false;
			var hittedObj = body.transform.root.gameObject;
			if (!hittedObj.CompareTag("Item"))
			{
				return;
			}
			var controller = hittedObj.GetComponent<HittedController>();
			if (controller != null && !_hittedObjectSet.Contains(controller))
			{
				if (controller.IsDestroy)
				{
					return;
				}
				//handle hit event by sub class
				WhenItemHit(controller, hitPoint);
				//damage it
				Damage(controller, hitPoint);
				_hittedObjectSet.Add(controller);
				_currentPenetration += controller.PenetrationCost;
				var splitController = controller as HitSplitItemController;
				if (splitController != null)
				{
					var newObject = splitController.ShowHole(splitController.gameObject);
					if (newObject != null)
					{
						// The position returned by ShowHole is treated as an offset from the hit
						// point.
						newObject.transform.position = hitPoint + newObject.transform.position;
					}
				}

				if (body)
				{
					ApplyForce(hitPoint, body);
				}
				//爆炸
				if (CanDestroyBomb)
				{
					Logger.LogFormat("can destroy bomb");
					var bombController = controller as BombItemController;
					if (bombController != null)
					{
						Logger.LogFormat("can destroy bomb 2");
						bombController.CurrentState = BombItemController.State.Disarmed;
					}
				}

				// The explosion fires once, when the count reaches ExplosivePenetrateCount
				// exactly. Range is the larger of ExplosiveRange and the bullet Range, divided by
				// 100, so 200 becomes 2 units.
				if (ExplosivePenetrateCount > 0 && _hittedObjectSet.Count == ExplosivePenetrateCount)
				{
					//爆炸
					var explosiveRange = Mathf.Max(ExplosiveRange, Data.Attribute[BulletAttribute.Range]);

					Logger.LogFormat("bullet explode, penerate={0}", ExplosivePenetrateCount);
					var set = new HashSet<HittedController>();
					GrenadeBullet.ExplosiveDamage(ExplosiveDamage, ExplosiveForce, body.position, explosiveRange/100f, LayerMask.GetMask("Item", "Bomb"), set, this);
					BulletController.PlayExposiveFx(body.position, 1);
					Gun.CheckEvent(GlobalEvent.BulletPenetrateExplode, GlobalEventArgs.DefaultNothing);
				}

				// The cost totals must exceed the limit strictly. With a limit of 2 and a cost of
				// 1 per item, the third item ends the shot.
				needDestroy = PenetrateExceed();
				// The destroy event is also raised when the game stops running, even though
				// needDestroy then stays false.
				if (needDestroy || GameController.Instance.State != GameState.Running)
				{
					InvokeNeedDestroyEvent();
				}
			}
		}

		public bool PenetrateExceed()
		{
			return _currentPenetration > Data.Attribute[BulletAttribute.Penetration] + (int)GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.TotalAttribute[PlayerAttribute.Penetration];
		}

		protected virtual void WhenItemHit(HittedController controller, Vector3 hitPoint)
		{
			controller.Shake();
		}

		protected virtual void ApplyForce(Vector3 worldPos, Rigidbody body)
		{
			// The impulse is scaled by mass, so the speed change does not depend on the item's
			// weight.
			float maxForce = body.mass * Data.Attribute.GetPercentValue(BulletAttribute.ObjectGainSpeed);
			var velocityV2 = Vector2.up;
			if (Gun != null)
			{
				velocityV2 = (body.position - Gun.transform.position).normalized;
				// The launch angle is measured from straight up, jittered by ±10° and clamped to
				// ±30°. For example, 25 + 8 = 33 is clamped to 30.
				var angle = MyUtils.SignAngleBetweenVector2(Vector2.up, velocityV2) + Random.Range(-RandomAngle, RandomAngle);
				if(angle < -MaxAngle || angle > MaxAngle)
				{
					angle = Mathf.Clamp(angle, -MaxAngle, MaxAngle);
				}
				velocityV2 =Vector2.up.Rotate(-angle);
			}
			body.AddForce(velocityV2 * maxForce, ForceMode.Impulse);
			body.AddTorque(Random.insideUnitSphere * maxForce, ForceMode.Impulse);
		}

		#endregion

		/// <summary>
		/// BasicBullet and MultiBullet share the base class. Any unlisted type returns null.
		/// </summary>
		public static Bullet CreateBullet(BulletTemplateData data, GunController gun = null)
		{
			switch (data.Type)
			{
				case BulletType.BasicBullet:
				case BulletType.MultiBullet:
					return new Bullet(data, gun);
				case BulletType.AntiGravityBullet:
					return new AntiGravityBullet(data, gun);
				case BulletType.GrenadeBullet:
					return new GrenadeBullet(data, gun);
				case BulletType.RPGBullet:
					return new RPGBullet(data, gun);
				case BulletType.SniperBullet:
					return new SniperBullet(data, gun);
				case BulletType.GravityGunBullet:
				case BulletType.DarkEnergyGravityGunBullet:
					return new GravityGunBullet(data, gun);
				case BulletType.NtwBullet:
					return new NtwBullet(data, gun);
				case BulletType.BounceBullet:
					return new BounceBullet(data, gun);
				case BulletType.SplitBullet:
					return new SplitBullet(data, gun);
				case BulletType.LightingChainBullet:
					return new LightingChainBullet(data, gun);
			}
			return null;
		}

		protected void InvokeNeedDestroyEvent()
		{
			if (NeedDestroyEvent != null)
			{
				NeedDestroyEvent(this);
			}
		}
	}
}
