/*
 * On its first counted hit, the bullet fires three copies from the hit point, fanned around its
 * flight direction. The copies are marked as already split, so they never split again.
 */
using Assets.Code.Gun;
using Code.TemplateData;
using UnityEngine;

namespace Code.Gun.Bullet
{
	/// <summary>
	/// 分裂弹，第一次击中物品后分裂成几颗，散开继续往前飞
	/// </summary>
	public class SplitBullet : Bullet
	{
		private const int SplitCount = 3;
		private const float SplitAngle = 15;

		private bool _isSplit;

		public SplitBullet(BulletTemplateData data, GunController gun = null) : base(data, gun)
		{
		}

		public override void HitBody(Rigidbody body, Vector3 hitPoint, out bool needDestroy)
		{
			var hitCount = HitCount;
			base.HitBody(body, hitPoint, out needDestroy);
			// If the base call left HitCount unchanged, the hit did not count, so it causes no
			// split.
			if (_isSplit || HitCount == hitCount)
			{
				return;
			}

			_isSplit = true;
			var hitted = body.transform.root.GetComponent<HittedController>();
			for (int i = 0; i < SplitCount; i++)
			{
				var piece = new SplitBullet(Data, Gun);
				piece._isSplit = true;
				// Each piece starts with the struck object already in its hit set.
				piece._hittedObjectSet.Add(hitted);
				// The angles are centred on zero: with three pieces at 15 degrees, i = 0, 1 and 2
				// give yaws of -15, 0 and 15.
				var angle = SplitAngle * (i - (SplitCount - 1) / 2f);
				piece.Fire(hitPoint, Quaternion.Euler(0, angle, 0) * BulletController.Direction);
			}
		}
	}
}
