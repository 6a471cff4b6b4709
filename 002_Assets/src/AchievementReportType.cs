/// <summary>
/// How an achievement shows before it is reached: plainly, or as a secret ("???" on a black icon).
/// </summary>
public enum AchievementReportType
{
    NormalReport,
    SecrectReport,
}
