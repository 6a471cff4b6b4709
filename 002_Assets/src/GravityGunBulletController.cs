/*
 * Bullet controller that keeps the base behaviour, except that its CreateTrail override does
 * nothing.
 */
using Code.Gun.Bullet;
using UnityEngine;

public class GravityGunBulletController : BaseBulletController
{
	public GravityGunBulletController() 
	{

	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void CreateTrail()
	{
	}
}
