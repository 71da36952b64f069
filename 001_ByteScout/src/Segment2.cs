/// <summary>
/// Grows a straight line segment from a start point by accepting only points whose slope from the
/// start stays consistent. Add computes each new point's slope from the start, and GetErrorForM
/// folds it into a running mean and variance of those slopes; the point is kept only if the
/// variance stays within the threshold. When hasY is false, x and y are swapped on entry and
/// swapped back by every getter, so the fit runs along the other axis. Angle is cached and cleared
/// by Add, and CreateReversed builds a copy running the other way with its angle preset. CompareTo
/// orders segments by errorResult, and SegmentComparer orders them by Length.
/// </summary>
internal class Segment2 : System.IComparable
{
    public Segment2(int xs, int ys, bool hasX, bool hasY,
             float thresh, int hash)
    {
        hashVal = hash;
        rangesHasX = hasX;
        rangesHasY = hasY;
        rangesThresh = thresh;
        // symmetric horizontal
        if (!rangesHasY)
        {
            int foo = xs;
            xs = ys;
            ys = foo;
        }
        // Start and end begin at the same point with no accepted slopes, so the first accepted Add
        // has zero error.
        rangesX = rangesX0 = xs;
        rangesY = rangesY0 = ys;
        rangesM = rangesError = 0.0f;
        rangesHowMany = 0;
        hasAngle = false;
    }

    /// <summary>
    /// Leaves every field at its default; CreateReversed fills in the rest.
    /// </summary>
    protected Segment2(int hash)
    {
        hashVal = hash;
    }

    int hashVal;
    float errorResult;
    bool rangesHasX, rangesHasY;
    int rangesX, rangesY, rangesX0, rangesY0;
    int rangesHowMany;
    float rangesM, rangesError;
    float rangesThresh;
    const float PI = 3.1415927f;

    /// <summary>
    /// Copies the swapped endpoints, rangesHasY, error and threshold. The angle is set to Angle
    /// plus π with hasAngle set, so it is not recomputed from the swapped points.
    /// </summary>
    public Segment2 CreateReversed(int newHash)
    {
        // clone with new hashcode, running the other way
        Segment2 result = new Segment2(newHash);
        result.rangesX0 = rangesX;
        result.rangesY0 = rangesY;
        result.rangesX = rangesX0;
        result.rangesY = rangesY0;
        result.rangesHasY = rangesHasY;
        result.rangesError = rangesError;
        result.radians = Angle + PI;
        result.hasAngle = true;
        result.rangesThresh = rangesThresh;
        return result;
    }

    public override int GetHashCode()
    {
        return hashVal;
    }

    public bool Add(int x, int y)
    {
        int foo;
        // if symmetric horizontal, swap x & y
        if (!rangesHasY)
        {
            foo = x;
            x = y;
            y = foo;
        }

        // A point sharing the end's x is refused. On the first call the end equals the start, so
        // this also keeps the slope denominator below from being zero.
        if (x == rangesX) return false;

        // now we want to grow, and check for error
        // linear regression
        float newM = (y - rangesY0) / (float)(x - rangesX0);

        float newM2, newError;

        // error test
        GetErrorForM(newM, out newM2, out newError);

        // check threshold
        if (newError > rangesThresh)
        {
            return false;
        }

        // On success the new slope mean and variance replace the stored ones, the end moves to the
        // new point, and the cached angle is invalidated.
        rangesM = newM2;
        rangesError = newError;
        rangesX = x;
        rangesY = y;
        rangesHowMany++;
        hasAngle = false;
        return true;
    }

    /// <summary>
    /// Updates the population variance of the slopes step by step. With n slopes of mean m and
    /// variance v, adding s gives the mean (n·m+s)/(n+1) and the variance n·v/(n+1) + (s−m)²/(n+1)
    /// − (new mean − m)². Example: n=1, m=0.5, v=0 and s=1.0 give a mean of 0.75 and a variance of
    /// 0 + 0.125 − 0.0625 = 0.0625.
    /// </summary>
    void GetErrorForM(float newM, out float newM2, out float newError)
    {
        // With no slopes yet, the first slope becomes the mean with zero variance.
        if (rangesHowMany == 0)
        {
            newM2 = newM;
            newError = 0f;
            return;
        }

        float how = rangesHowMany;

        // compute new m
        newM2 = (rangesM * how + newM) / (how + 1.0f);

        float term1 = how * rangesError / (how + 1.0f);
        float term2 = (float)System.Math.Pow(newM - rangesM, 2) / (how + 1.0f);
        float term3 = (float)System.Math.Pow(newM2 - rangesM, 2);

        // now based on the original error, compute incremental error
        float newErr = term1 + term2 - term3;
        newError = newErr;
    }

    // two points, can be in any order
    public System.Drawing.Point[] GetEndpoints()
    {
        // In both orientations, the X of each returned point is one less than the stored
        // coordinate.
        if (rangesHasY)
            return new System.Drawing.Point[]
                {
                    new System.Drawing.Point(rangesX0-1, rangesY0),
                    new System.Drawing.Point(rangesX-1, rangesY)
                };
        else
            return new System.Drawing.Point[]
                {
                    new System.Drawing.Point(rangesY0-1, rangesX0),
                    new System.Drawing.Point(rangesY-1, rangesX)
                };
    }

    public System.Drawing.Rectangle GetBounds()
    {
        // Width and height count both ends, so a single point gives a 1×1 rectangle.
        if (rangesHasY)
            return new System.Drawing.Rectangle(rangesX0, rangesY0,
                                         rangesX - rangesX0 + 1, rangesY - rangesY0 + 1);
        else
            return new System.Drawing.Rectangle(rangesY0, rangesX0,
                                         rangesY - rangesY0 + 1, rangesX - rangesX0 + 1);
    }

    public float Length
    {
        get
        {
            // Swapping x and y does not change the Euclidean length, so no orientation branch is
            // needed.
            float dx = rangesX - rangesX0, dy = rangesY - rangesY0;
            float len = (float)System.Math.Sqrt(dx * dx + dy * dy);
            return len;
        }
    }

    public bool IsHorizontal
    {
        get
        {
            // Returns the hasX flag, while the coordinate swapping depends on hasY.
            return rangesHasX;
        }
    }

    public System.Drawing.Point Midpoint
    {
        // Integer division truncates the midpoint coordinates.
        get
        {
            // either orientation
            if (rangesHasY)
                return new System.Drawing.Point((rangesX0 + rangesX) / 2,
                                   (rangesY0 + rangesY) / 2);
            else
                return new System.Drawing.Point((rangesY0 + rangesY) / 2,
                                   (rangesX0 + rangesX) / 2);
        }
    }

    public System.Drawing.Point Start
    {
        get
        {
            // both orientations
            if (rangesHasY)
                return new System.Drawing.Point(rangesX0, rangesY0);
            else
                return new System.Drawing.Point(rangesY0, rangesX0);

        }
    }

    public System.Drawing.Point End
    {
        get
        {
            if (rangesHasY)
                return new System.Drawing.Point(rangesX, rangesY);
            else
                return new System.Drawing.Point(rangesY, rangesX);
        }
    }


    float radians;
    bool hasAngle;
    public float Angle
    {
        get
        {
            // Computed from End minus Start through GridPoint and Offset, then kept until Add
            // clears hasAngle.
            if (!hasAngle)
            {
                GridPoint from0 = (GridPoint)Start;
                GridPoint to0 = (GridPoint)End;
                Offset diff = to0 - from0;
                radians = diff.Angle;
                hasAngle = true;
            }

            return radians;
        }
    }

    public override string ToString()
    {
        return ((rangesHasY) ?
            "<" + rangesX0.ToString() + "," + rangesY0.ToString() + " / " + rangesX.ToString() + "," + rangesY.ToString() + ">" :
            "<" + rangesY0.ToString() + "," + rangesX0.ToString() + " / " + rangesY.ToString() + "," + rangesX.ToString() + ">")
                         + " this line is " + rangesError.ToString();
    }

    /// <summary>
    /// Orders by descending errorResult. The difference is scaled by 10 and truncated, so values
    /// closer than 0.1 compare as equal.
    /// </summary>
    public int CompareTo(object o)
    {
        return (int)((((Segment2)o).errorResult - errorResult) * 10f);
    }

    public float Variance
    {
        get
        {
            return rangesError;
        }
    }

    // weight the segments are sorted by (see CompareTo)
    public float Weight
    {
        get
        {
            return errorResult;
        }
    }
}

/// <summary>
/// Sorts ascending by Length and recomputes the square root on each call; equal lengths return 0.
/// </summary>
class SegmentComparer : System.Collections.IComparer
{ // these should all be about the same, so only compare lengths.
    public int Compare(object a, object b)
    {
        Segment2 ar = (Segment2)a, br = (Segment2)b;
        if (ar.Length > br.Length)
        {
            return 1;
        }
        else if (ar.Length == br.Length)
        {
            // don't bother sorting by Ys
            return 0;
        }
        return -1;
    }
}
