using Code.TemplateData;

/// <summary>
/// A wave to throw: its template (burst sizes, interval, spawn points) and how many items it really has.
/// </summary>
public class WaveGenerateInfo
{
    public int TotalCount;
    public WaveTemplateData Data;
}
