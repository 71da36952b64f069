/// <summary>
/// The text state of the content interpreter: the text render mode (ScaleX; Smooth when it is 0),
/// character spacing (ScaleY), word spacing (Offset), horizontal scaling in percent (Quality),
/// leading (Rotation), rise (Tolerance) and font size (ZoomX), with metrics of the current font
/// at that size (ZoomY, Width as the descent, Limit as the space width).
/// </summary>
internal class GradientOptions
{
    public bool Reversed;

    public bool Smooth = true;

    public double ScaleX;

    public double ScaleY;

    public double Offset;

    public double Quality = 100.0;

    public double Rotation;

    public double Tolerance;

    public double ZoomX = 1.0;

    public double ZoomY = 1.0;

    public double Width = 1.0;

    public int Steps;

    public double Limit = -1.0;

    /// <summary>
    /// Clone copies every field by value, so changing the copy never affects the original options
    /// object.
    /// </summary>
    public GradientOptions Clone()
    {
        return new GradientOptions
        {
            Reversed = Reversed,
            Smooth = Smooth,
            Width = Width * 1.0,
            ScaleX = ScaleX * 1.0,
            ScaleY = ScaleY * 1.0,
            Offset = Offset * 1.0,
            Quality = Quality * 1.0,
            Rotation = Rotation * 1.0,
            Tolerance = Tolerance * 1.0,
            ZoomX = ZoomX * 1.0,
            ZoomY = ZoomY * 1.0,
            Steps = Steps,
            Limit = Limit * 1.0
        };
    }
}
