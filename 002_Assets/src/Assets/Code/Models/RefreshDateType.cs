/*
 * A refresh-date kind for daily tasks and a parameterless refresh callback.
 */
namespace Assets.Code.Models
{
    public enum RefreshDateType
    {
        DailyTaskDateType = 1,
    }

    public delegate void RefreshDateEventHandler();
}
