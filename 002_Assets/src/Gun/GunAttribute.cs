namespace Assets.Code.Gun {
    /// <summary>
    /// 枪械属性
    /// </summary>
    public enum GunAttribute
    {
        /// <summary>
        /// 射速 枪械每分钟射击的子弹数量
        /// </summary>
        RoundPerMin,
        /// <summary>
        /// 弹匣容量
        /// </summary>
        ClipSize,
        /// <summary>
        /// 换弹时间
        /// </summary>
        ReloadTime,
        /// <summary>
        /// 独立装填子弹
        /// </summary>
        ReloadTimeNextBullet,
        /// <summary>
        /// 穿透
        /// </summary>
        Penetration,
        /// <summary>
        /// 后坐力
        /// </summary>
        Recoil,
        /// <summary>
        /// 垂直后坐力
        /// </summary>
        RecoilV,
        /// <summary>
        /// 水平后坐力
        /// </summary>
        RecoilH,
        /// <summary>
        /// 散布 射击间隔的枪口偏移范围
        /// </summary>
        Spread,
        /// <summary>
        /// 静止精度
        /// </summary>
        SpreadStand,
        /// <summary>
        /// 散布冷却时间
        /// </summary>
        SpreadCoolDownTime,
        /// <summary>
        /// 全自动射击
        /// </summary>
        AutoShoot,
        BowFullTimeMs,
        BowMaxDrawLength,
        BowMinDrawLength,
        BowIBOSpeed,
        BowPeakDrawWeight
    }
}
