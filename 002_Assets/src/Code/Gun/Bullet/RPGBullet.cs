/*
 * A rocket that keeps all of GrenadeBullet's behaviour and only swaps in the inherited
 * _rpgBulletPrefab field as the prefab it spawns.
 */
using Assets.Code.Gun;
using Code.TemplateData;
using UnityEngine;

namespace Code.Gun.Bullet
{
	/// <summary>
	/// 火箭弹，击中后像手雷一样爆炸
	/// </summary>
	public class RPGBullet : GrenadeBullet
	{
		public RPGBullet(BulletTemplateData data, GunController gun = null) : base(data, gun)
		{
		}

		protected override GameObject GetBulletPrefab()
		{
			return _rpgBulletPrefab;
		}
	}
}
