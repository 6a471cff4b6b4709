/*
 * A bullet that behaves exactly like the base Bullet and only changes the prefab it spawns, which
 * it loads through ResourceCache by its resource path.
 */
using Assets.Code.Gun;
using Assets.Code.Utils;
using Code.TemplateData;
using UnityEngine;

namespace Code.Gun.Bullet
{
	/// <summary>
	/// 狙击枪子弹
	/// </summary>
	public class SniperBullet : Bullet
	{
		public SniperBullet(BulletTemplateData data, GunController gun = null) : base(data, gun)
		{
		}

		protected override GameObject GetBulletPrefab()
		{
			return ResourceCache.Load<GameObject>("Prefabs/BulletPrefabs/SniperBullet");
		}
	}
}
