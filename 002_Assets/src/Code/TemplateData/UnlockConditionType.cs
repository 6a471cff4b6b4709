namespace Code.TemplateData
{
    public enum UnlockConditionType
    {
        /// <summary>
        /// 没有条件
        /// </summary>
        None = 0,
        /// <summary>
        /// 拥有物品(武器, 手雷, 场景), 值为物品id
        /// </summary>
        OwnItem = 1,
    }
}
