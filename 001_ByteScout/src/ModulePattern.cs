internal class ModulePattern : GridCell
{
    public ModulePattern(FloatPoint first, FloatPoint second, FloatPoint third, FloatPoint fourth, int size) : base(first, second, third, fourth, size) {
    }

    public ModulePattern(ModulePattern other) : base(other) {
    }

    /// <summary>
    /// Turns the mark a quarter turn: the new X axis is the old −Y and the new Y axis the old X,
    /// so the sample grid's first corner moves to the old −X +Y corner (TopLeft).
    /// </summary>
    public void Rotate() {
        Direction2 axis = UnitX;
        UnitX = -UnitY;
        UnitY = axis;
        float length = AverageWidth;
        AverageWidth = AverageHeight;
        AverageHeight = length;
        FloatPoint corner = BottomRight;
        BottomRight = TopLeft;
        TopLeft = TopRight;
        TopRight = BottomLeft;
        BottomLeft = corner;
    }

    public static readonly int[][] FinderPattern = new int[][] {
        new int[] {1, 1, 1, 1, 1, 1, 1}
    };
}
