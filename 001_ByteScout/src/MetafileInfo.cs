/// <summary>
/// Wraps a MetafileMeasurer built from a file path and exposes its canvas.
/// </summary>
internal class MetafileInfo
{
    private readonly MetafileMeasurer measurer;

    internal PageTemplate Canvas =>
        measurer.Canvas;

    public MetafileInfo(string path)
    {
        measurer = new MetafileMeasurer(path);
    }
}
