namespace Assets.Code.Models.Task
{
    public enum TaskState
    {
        TaskRunning = 0,
        TaskGetPrize = 1,
        TaskFinish = 2,
    }

    public enum ConditionResult
    {
        NotConcern = 0,
        ConditionChanged = 1,
    }

    /// <summary>
    /// What a special achievement counts (the argument of SpecialAchieveEvent).
    /// </summary>
    public enum SpecialTaskConditionType
    {
        HitLogo = 1,
        Combo2 = 2,
        Combo5 = 3,
        Perfect = 4,
    }
}
