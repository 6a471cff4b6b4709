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
	/// NTW反器材步枪的大口径子弹
	/// </summary>
	public class NtwBullet : Bullet
	{
		public NtwBullet(BulletTemplateData data, GunController gun = null) : base(data, gun)
		{
		}

		protected override GameObject GetBulletPrefab()
		{
			return ResourceCache.Load<GameObject>("Prefabs/BulletPrefabs/NtwBullet");
		}
	}
}
