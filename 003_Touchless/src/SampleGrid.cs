/// <summary>
/// Maps grid indices to image positions, either as an origin plus column and row step vectors or by
/// blending the left and right side steps of a four-corner quadrilateral. It fills bool matrices by
/// asking an EdgeSearcher whether each mapped point is below its threshold.
/// </summary>
class SampleGrid {
    int columns;
    int rows;
    FloatPoint topLeft;
    FloatPoint topRight;
    FloatPoint gridOrigin;
    FloatPoint bottomRight;
    FloatVector leftStep;
    FloatVector rightStep;
    FloatVector columnStep;
    float topLength;
    float leftLength;
    float rightLength;
    float sampleSpacing;
    bool centered;

    /// <summary>
    /// The first corner is the origin both PointAt and InterpolatePoint use.
    /// Row steps are side length over rowCount; the column step is top length over columnCount.
    /// </summary>
    public SampleGrid(int columnCount, int rowCount, FloatPoint first, FloatPoint second, FloatPoint third, FloatPoint fourth, bool centerSamples) {
        columns = columnCount;
        rows = rowCount;
        topLeft = first;
        gridOrigin = first;
        topRight = third;
        bottomRight = fourth;
        // The left side runs from first to second, the right side from third to fourth, and the
        // top from first to third.
        FloatVector left = second - first;
        leftLength = left.Length;
        leftStep = left.Normalized * (leftLength / rowCount);
        FloatVector right = fourth - third;
        rightLength = right.Length;
        rightStep = right.Normalized * (rightLength / rowCount);
        FloatVector top = third - first;
        topLength = top.Length;
        columnStep = top.Normalized * (topLength / columnCount);
        centered = centerSamples;
        // Centred samples sit in cell middles, so spacing is top length over columnCount;
        // otherwise samples sit on both edges with columnCount - 1 gaps. Length 100 with 10
        // columns gives 10 or about 11.1.
        if (centerSamples) {
            sampleSpacing = topLength / columnCount;
        } else {
            sampleSpacing = topLength / (columnCount - 1);
        }
    }

    /// <summary>
    /// Only PointAt uses what this sets; sampleSpacing stays 0, so CopySamples passes 0 to the
    /// searcher.
    /// </summary>
    public SampleGrid(FloatPoint origin, FloatVector columnVector, FloatVector rowVector) {
        gridOrigin = origin;
        leftStep = rowVector;
        columnStep = columnVector;
    }
    
    /// <summary>
    /// Uses only the left side step, so every column shares one row direction.
    /// </summary>
    public FloatPoint PointAt(int column, int row) {
        return gridOrigin + leftStep * row + columnStep * column;
    }

    public FloatPoint PointAt(float column, float row) {
        return gridOrigin + leftStep * row + columnStep * column;
    }

    public FloatPoint InterpolatePoint(int column, int row) {
        // blend is the cell centre's fraction across the top; column 1 of 4 gives 0.375. It mixes
        // the left and right row steps linearly so rows follow a non-parallel right side, and
        // centred mode adds half a cell on both axes.
        float blend = (column + 0.5f) / columns;
        FloatVector rowStep = leftStep * (1 - blend) + rightStep * blend;
        return (topLeft + columnStep * (column + (centered ? 0.5f : 0)))
            + rowStep * (row + (centered ? 0.5f : 0));
    }

    public FloatPoint InterpolatePoint(float column, float row) {
        // Same blend, without the half-cell centre offset.
        float blend = column / columns;
        FloatVector rowStep = leftStep * (1 - blend) + rightStep * blend;
        return (topLeft + columnStep * column) + rowStep * row;
    }

    /// <summary>
    /// Fills a width by height block of target, indexed row first; source offsets the grid position
    /// and destination the matrix position.
    /// </summary>
    public void CopySamples(EdgeSearcher searcher, bool[][] target, OptionalPoint source, OptionalPoint destination, int width, int height) {
        for (int row = 0; row < height; row++) {
            for (int column = 0; column < width; column++) {
                FloatPoint point = PointAt(source.X + column, source.Y + row);
                bool below = searcher.IsBelowThreshold(point, sampleSpacing);
                target[destination.Y + row][destination.X + column] = below;
            }
        }
    }
    
    /// <summary>
    /// Same block fill, with positions from InterpolatePoint.
    /// </summary>
    public void CopyInterpolatedSamples(EdgeSearcher searcher, bool[][] target, OptionalPoint source, OptionalPoint destination, int width, int height) {
        for (int row = 0; row < height; row++) {
            for (int column = 0; column < width; column++) {
                FloatPoint point = InterpolatePoint(source.X + column, source.Y + row);
                bool below = searcher.IsBelowThreshold(point, sampleSpacing);
                target[destination.Y + row][destination.X + column] = below;
            }
        }
    }
}
