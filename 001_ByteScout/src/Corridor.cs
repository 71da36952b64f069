/// <summary>
/// A QR corner mark, seven modules wide.
/// </summary>
internal class Corridor : GridCell
{
    /// <summary>
    /// Run-length ratios across a corner mark: dark, light, dark core three times as wide, light,
    /// dark.
    /// </summary>
    public static readonly int[][] FinderPattern = { new int[] { 1, 1, 3, 1, 1 } };

    /// <summary>
    /// The mark seen from inside its outer ring: light, dark core, light.
    /// </summary>
    public static readonly int[][] CorePattern = { new int[] { 1, 3, 1 } };

    /// <summary>
    /// The trailing 7 passes the mark's width in modules to the base class.
    /// </summary>
    public Corridor(FloatPoint topLeft, FloatPoint topRight, FloatPoint bottomLeft, FloatPoint bottomRight)
        : base(topLeft, topRight, bottomLeft, bottomRight, 7)
    {
    }

    public Corridor(Corridor other)
        : base(other)
    {
    }
}
