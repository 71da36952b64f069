/*
 * GridSampler maps integer grid coordinates to image points inside a quadrilateral spanned by
 * three reference cells: an origin, a neighbour along one axis and a neighbour along the other.
 * Sample blends along the edges with Lambda, which places the outer mLayers positions using the
 * measured reference cell sizes and spreads the remaining positions evenly. Fill walks every grid
 * position, calls Sample, and chooses a threshold test or an overlap test depending on how many
 * pixels one step spans.
 */
using System;


class GridSampler
{
    private GridCell mOrigin;
    private GridCell mCellX;
    private GridCell mCellY;
    private int mHeight;
    private int mWidth;
    private int mLayers;

    private float mRangeX;
    private float mRangeY;
    private float mStep;

    private FloatPoint mTopLeft;
    private FloatPoint mTopRight;
    private FloatPoint mBottomLeft;
    private FloatPoint mBottomRight;

    public GridSampler(int height, int width, int layers, GridCell v0, GridCell vx, GridCell vy)
    {
        mHeight = height;
        mWidth = width;
        mLayers = layers;

        mOrigin = v0;
        mCellX = vx;
        mCellY = vy;

        // Distances from the origin's top-left corner to the far corners give the pixel extent
        // along each axis; mStep is the pixel height of one sample row.
        mRangeY = (v0.TopLeft - vy.BottomLeft).Length;
        mRangeX = (v0.TopLeft - vx.TopRight).Length;

        mStep = mRangeY / height;

        mTopLeft = v0.TopLeft;
        mTopRight = vx.TopRight;
        mBottomLeft = vy.BottomLeft;
        // The fourth corner is not measured directly: it is mTopRight moved by the offset from the
        // origin cell's top-right to the other neighbour's bottom-right.
        mBottomRight = mTopRight + (vy.BottomRight - v0.TopRight);
    }

    public GridPoint Sample(int aIx, int aIy)
    {
        // Adding 0.5 samples the middle of each cell instead of its corner.
        float x = aIx + 0.5f;
        float y = aIy + 0.5f;
        // lambda1 and mue1 are fractional positions along the bottom and top edges; cell widths
        // interpolated at those fractions become the end sizes for the cross-axis Lambda, and
        // alpha then mixes the top point with the bottom point.
        float lambda1 = Lambda(mRangeX, mWidth, mCellY.AverageHeight, mCellX.AverageHeight, mLayers, y);
        float mue1 = Lambda(mRangeX, mWidth, mOrigin.AverageHeight, mCellX.AverageHeight, mLayers, y);
        float mue = MyLambda(mOrigin.AverageWidth, mCellX.AverageWidth, mue1);
        float kappa = MyLambda(mCellY.AverageWidth, mCellX.AverageWidth, lambda1);
        float alpha = Lambda(mRangeY, mHeight, mue, kappa, mLayers, x);
        FloatPoint up = MyLambda(mTopLeft, mTopRight, mue1);
        FloatPoint down = MyLambda(mBottomLeft, mBottomRight, lambda1);

        return (GridPoint)MyLambda(up, down, alpha);
    }

    float MyLambda(float left, float right, float position)
    {
        return left * (1 - position) + right * position;
    }

    FloatPoint MyLambda(FloatPoint left, FloatPoint right, float position)
    {
        return left * (1 - position) + right * position;
    }

    // Left * (1-x) + Right * (x)
    float Lambda(float aRange, int aCount, float aRight, float aLeft, int aOffset, float aPosition)
    {
        // Maps aPosition in 0..aCount to a fraction 0..1 in three linear pieces that meet
        // continuously: the first aOffset positions cover 0 to aRight/aRange, the last aOffset
        // cover (aRange - aLeft)/aRange to 1, and the middle interpolates between those. Example:
        // aRange 100, aCount 10, aRight 20, aLeft 20, aOffset 2: position 1 gives 0.1 and position
        // 5 gives 0.1 + 0.4 = 0.5.
        if (aPosition <= aOffset)
        {
            return aRight / aRange * (float)(aPosition) / aOffset;
        }

        if (aPosition >= aCount - aOffset)
        {
            return (aRange - aLeft) / aRange * (float)(aCount - aPosition) / aOffset + (aPosition - (aCount - aOffset)) / aOffset;
        }
        // When aCount is at most 2 * aOffset the two earlier branches cover every position, so
        // innerCount here is not zero.
        float innerCount = aCount - 2 * aOffset;
        return (aRight / aRange * (float)(aCount - aOffset - aPosition) / innerCount + (aRange - aLeft) / aRange * (float)(aPosition - aOffset) / innerCount);
    }

    public void Fill(BitmapAnalyzer aGlyph, bool[][] aBuffer)
    {
        // Rows of aBuffer are indexed by iy up to mWidth and columns by ix up to mHeight, so the
        // buffer must be at least that large in each dimension.
        for (int iy = 0; iy < mWidth; iy++)
        {
            for (int ix = 0; ix < mHeight; ix++)
            {
                FloatPoint point = (FloatPoint)Sample(ix, iy);
                bool data;
                // Below 4 pixels per step the sub-pixel point is tested against the analyzer's
                // threshold; larger steps use Overlaps on the point converted back to a GridPoint.
                if (mStep < 4f)
                {
                    data = aGlyph.IsBelowThreshold(point, 0f);
                }
                else
                {
                    data = aGlyph.Overlaps((GridPoint)point);
                }
                aBuffer[iy][ix] = data;
            }
        }
    }
}
