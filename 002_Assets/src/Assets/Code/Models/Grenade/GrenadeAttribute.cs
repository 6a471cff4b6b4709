namespace Assets.Code.Models.Grenade
{
    /// <summary>
    /// 手雷属性, 含义由功能决定:
    /// 普通手雷: 伤害, 半径; 冰冻手雷: 时间缩放x1000, 持续毫秒; 反重力手雷: 间隔毫秒, 每次伤害
    /// </summary>
    public enum GrenadeAttribute
    {
        Attr1,
        Attr2,
    }

    public enum GrenadeFunctionType
    {
        NormalBomb = 1,
        IceBomb = 2,
        AntiGravityBomb = 3,
    }
}
