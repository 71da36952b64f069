/// <summary>
/// Samples a four-cornered, possibly skewed patch of modules from a bitmap into a boolean grid. The
/// constructor turns each edge's start and end module sizes into fractions along that edge, one per
/// module. InterpolatePoint places each module where a column line and a row line built from those
/// fractions cross. Rasterize samples every module at that point and writes the result into the
/// caller's grid at an offset.
/// </summary>
internal class PatchRasterizer
{
    private int rowCount;

    private int columnCount;

    private FloatPoint topLeft;

    private FloatPoint bottomLeft;

    private FloatPoint topRight;

    private FloatPoint bottomRight;

    /// <summary>
    /// These arrays hold fractions from 0 to 1 along each edge, one per column for top and bottom
    /// and one per row for left and right.
    /// </summary>
    private float[] topCenters;

    private float[] bottomCenters;

    private float[] leftCenters;

    private float[] rightCenters;

    private float moduleSize;

    public PatchRasterizer(int columns, int rows, FloatPoint topLeftCorner, FloatPoint bottomLeftCorner, FloatPoint topRightCorner, FloatPoint bottomRightCorner, float topStartSize, float bottomStartSize, float topEndSize, float bottomEndSize, float leftStartSize, float leftEndSize, float rightStartSize, float rightEndSize)
    {
        this.rowCount = rows;
        this.columnCount = columns;
        this.topLeft = topLeftCorner;
        this.bottomLeft = bottomLeftCorner;
        this.topRight = topRightCorner;
        this.bottomRight = bottomRightCorner;
        this.topCenters = this.ComputeModuleCenters(topStartSize, topEndSize, (topLeftCorner - topRightCorner).Length, columns);
        this.bottomCenters = this.ComputeModuleCenters(bottomStartSize, bottomEndSize, (bottomLeftCorner - bottomRightCorner).Length, columns);
        this.leftCenters = this.ComputeModuleCenters(leftStartSize, leftEndSize, (topLeftCorner - bottomLeftCorner).Length, rows);
        this.rightCenters = this.ComputeModuleCenters(rightStartSize, rightEndSize, (topRightCorner - bottomRightCorner).Length, rows);
        // The sampling size comes from the top edge alone: a 100-pixel top edge over 20 columns
        // gives 5.
        this.moduleSize = (topLeftCorner - topRightCorner).Length / this.columnCount;
    }

    public FloatPoint InterpolatePoint(int column, int row)
    {
        // Top and bottom fractions depend only on the column, and left and right fractions only on
        // the row.
        float topT = this.topCenters[column];
        FloatPoint top = this.topLeft * (1f - topT) + this.topRight * topT;
        float bottomT = this.bottomCenters[column];
        FloatPoint bottom = this.bottomLeft * (1f - bottomT) + this.bottomRight * bottomT;
        float leftT = this.leftCenters[row];
        FloatPoint left = this.topLeft * (1f - leftT) + this.bottomLeft * leftT;
        float rightT = this.rightCenters[row];
        FloatPoint right = this.topRight * (1f - rightT) + this.bottomRight * rightT;
        // This is the two-line intersection by determinants; the denominator is zero only when the
        // column line and the row line are parallel.
        float denominator = (top.X - bottom.X) * (left.Y - right.Y) - (top.Y - bottom.Y) * (left.X - right.X);
        float x = ((top.X * bottom.Y - top.Y * bottom.X) * (left.X - right.X) - (top.X - bottom.X) * (left.X * right.Y - left.Y * right.X)) / denominator;
        float y = ((top.X * bottom.Y - top.Y * bottom.X) * (left.Y - right.Y) - (top.Y - bottom.Y) * (left.X * right.Y - left.Y * right.X)) / denominator;
        return new FloatPoint(x, y);
    }

    public void Rasterize(BitmapAnalyzer analyzer, bool[][] modules, GridPoint origin)
    {
        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0; j < columnCount; j++)
            {
                // InterpolatePoint takes the column first, but modules is indexed row first, with
                // origin.Y offsetting rows and origin.X offsetting columns.
                FloatPoint point = InterpolatePoint(j, i);
                modules[origin.Y + i][origin.X + j] = analyzer.IsBelowThreshold(point, moduleSize);
            }
        }
    }

    private float[] ComputeModuleCenters(float startSize, float endSize, float length, int count)
    {
        // Module size is fitted as a quadratic over x = 1..count, where size at x = 0 is
        // startSize, size at x = count+1 is endSize, and the count sizes sum to length.
        float n = count;
        float m00 = 0f;
        float m01 = 0f;
        float m02 = 1f;
        float m10 = (n + 1f) * (n + 1f);
        float m11 = n + 1f;
        float m12 = 1f;
        float m20 = n * (n + 1f) * (2f * n + 1f) / 6f;
        float m21 = n * (n + 1f) / 2f;
        float m22 = n;
        // The determinant works out to n(n+1)²(n+2)/6, for example 2 for a count of 1, so among
        // non-negative counts only 0 gives null.
        float determinant = m00 * m11 * m22 + m01 * m12 * m20 + m02 * m10 * m21 - m20 * m11 * m02 - m21 * m12 * m00 - m22 * m10 * m01;
        if (VectorMath.IsWithin(determinant, 0f, 1E-4f))
        {
            return null;
        }
        // These cofactors carry no signs; the inverse below applies the signs and the transpose,
        // and it is then multiplied by (startSize, endSize, length).
        float c00 = m11 * m22 - m21 * m12;
        float c01 = m10 * m22 - m20 * m12;
        float c02 = m10 * m21 - m20 * m11;
        float c10 = m01 * m22 - m21 * m02;
        float c11 = m00 * m22 - m20 * m02;
        float c12 = m00 * m21 - m20 * m01;
        float c20 = m01 * m12 - m11 * m02;
        float c21 = m00 * m12 - m10 * m02;
        float c22 = m00 * m11 - m10 * m01;
        float i00 = c00 / determinant;
        float i01 = -c10 / determinant;
        float i02 = c20 / determinant;
        float i10 = -c01 / determinant;
        float i11 = c11 / determinant;
        float i12 = -c21 / determinant;
        float i20 = c02 / determinant;
        float i21 = -c12 / determinant;
        float i22 = c22 / determinant;
        float quadratic = i00 * startSize + i01 * endSize + i02 * length;
        float linear = i10 * startSize + i11 * endSize + i12 * length;
        float constant = i20 * startSize + i21 * endSize + i22 * length;
        float[] centers = new float[count];
        // With equal end sizes s and a length of 10·s over 10 modules, every size is s and the
        // centers run from 0.05 to 0.95.
        float offset = 0f;
        for (int i = 1; i <= count; i++)
        {
            float x = i;
            float size = quadratic * x * x + linear * x + constant;
            centers[i - 1] = (offset + size / 2f) / length;
            offset += size;
        }
        return centers;
    }
}
