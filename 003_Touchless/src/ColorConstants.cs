/// <summary>
/// Groups shared numeric constants: a low and a high threshold, a default and a maximum size, and a
/// unit scale.
/// </summary>
internal class ColorConstants
{
    public const double LowThreshold = 20d;
    public const double HighThreshold = 30d;
    public const int DefaultSize = 49;
    public const int MaxSize = 50;
    public const double UnitScale = 1d;
}
