internal class ModulePattern : GridCell
{
    public ModulePattern(FloatPoint first, FloatPoint second, FloatPoint third, FloatPoint fourth, int size) : base(first, second, third, fourth, size) {
    }

    public ModulePattern(ModulePattern other) : base(other) {
    }

    public static readonly int[][] FinderPattern = new int[][] {
        new int[] {1, 1, 1, 1, 1, 1, 1}
    };
}
