namespace Code.Gun.Bullet
{
	public enum BulletType
	{
		BasicBullet, //基础子弹
		ExplosiveBullet, //爆炸子弹
		MultiBullet, //子弹碎片
		AntiGravityBullet, //抗重力
		GrenadeBullet = 4,
		RPGBullet,
		SniperBullet,
		GravityGunBullet,
		DarkEnergyGravityGunBullet,
		NtwBullet,
		BounceBullet,
		SplitBullet,
		LightingChainBullet,
	}

	//属性
	public enum BulletAttribute
	{
		Mass, //质量 单位g
		ObjectGainSpeed, //每单位摄入的动量 冲量
		Damage, //伤害值
		AmmunitionCost, //武器弹药消耗
		Penetration, //穿透
		Speed, //速度
		Range, //射程
		DurationMs,
		TrailWidth,
		TrailTimeMs,
		DamageRandomRange,
		RicochetProbability,
	}
}
