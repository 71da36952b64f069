/// <summary>
/// Builds a 7-module pattern from four corners and accepts it only if the rings around its center
/// read as expected. Rows -3 and 3 must not be below threshold, and rows -2 and 2 must be, checked
/// for columns -2 to 2. Up to three mismatches out of these 20 probes are tolerated.
/// </summary>
internal class SevenModuleSpec : IFactory
{
    public float GetScaleX() {
        return 0.75f;
    }

    public float GetScaleY() {
        return 1.0f / GetQuality();
    }

    public int GetQuality() {
        return 7;
    }

    public bool IsEnabled() {
        return false;
    }

    public GridCell CreateRenderer(BitmapAnalyzer analyzer, FloatPoint first, FloatPoint second, FloatPoint third, FloatPoint fourth) {
        ModulePattern pattern = new ModulePattern(first, second, third, fourth, 7);
        // One module step on each axis is the pattern's average side length divided by 7.
        Direction2 stepX = pattern.UnitX * pattern.AverageWidth / 7;
        Direction2 stepY = pattern.UnitY * pattern.AverageHeight / 7;
        Curve curve = new Curve(pattern.GetCenter(), stepX, stepY);
        int mismatches = 0;
        for (int x = -2; x <= 2; x++) {
            if (analyzer.IsBelowThreshold(curve.PointAt(x, -3), 0f)) {
                mismatches++;
            }

            if (!analyzer.IsBelowThreshold(curve.PointAt(x, -2), 0f)) {
                mismatches++;
            }

            if (!analyzer.IsBelowThreshold(curve.PointAt(x, 2), 0f)) {
                mismatches++;
            }

            if (analyzer.IsBelowThreshold(curve.PointAt(x, 3), 0f)) {
                mismatches++;
            }
        }

        // For example, four mismatched probes reject the pattern and return null.
        if (mismatches > 3) {
            return null;
        }

        return pattern;
    }
}
