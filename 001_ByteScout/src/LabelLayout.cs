/*
 * Reads label text along rows of dots in a bit image. Blobs are found and sorted, each dot's
 * bounds go to the text provider, and gaps between widely spaced dots are filled by probing
 * fixed-width fields at grid-step offsets, each shrunk first by trimming blank edge columns and
 * rows. LayoutLabels stores the image in mImage, which TryPlaceLabel and the trim helpers read, so
 * it must run before them. The result is null unless more than mDistance dots read and some run
 * holds at least three close dots.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

class LabelLayout
{
    /// <summary>
    /// Horizontal nudges tried in order: the probe field is read at its offset, then 2 pixels left,
    /// then 2 right.
    /// </summary>
    private readonly static int[] CheckIndent = new int[] { 0, -2, 2 };

    private int mDistance;
    private string mDotMask;
    private string mEmptyMask;
    private BlobDetector mDotDetector;
    private LabelTextProvider mOCR;
    private BitGrid mImage;

    public LabelLayout(BlobDetector aDotDetector, LabelTextProvider aOCR, int aDistance, string aDotMask, string aEmptyMask)
    {
        mDotDetector = aDotDetector;
        mOCR = aOCR;
        mDistance = aDistance;
        mDotMask = aDotMask;
        mEmptyMask = aEmptyMask;
    }

    public string SortAndLayout(BitGrid aImage, float aGridStep)
    {
        ArrayList MarginalDots = mDotDetector.DetectBlobs(aImage);
        BlobRegion[] Dots = new BlobRegion[MarginalDots.Count];
        int i = 0;
        foreach (BlobRegion Dot in MarginalDots)
        {
            BlobRegion XRecord = Dot;
            // Scores each blob by its negated left edge before sorting; the order that results
            // depends on how BlobRegion compares.
            XRecord.Score = -XRecord.Left;
            Dots[i++] = XRecord;
        }
        Array.Sort(Dots);
        return LayoutLabels(aImage, Dots, aGridStep);
    }
  
    public string LayoutLabels(BitGrid aImage, BlobRegion[] aDots, float aGridStep)
    {
        const float RIGHT_SPACE_TOLERANCE = 1.2f;

        mImage = aImage;
        int TextLength = aDots.Length;
        string[] Texts = new string[TextLength];
        ArrayList ValidDots = new ArrayList();
        for (int i = 0; i < aDots.Length; i++)
        {
            Rectangle DotRect = aDots[i].GetBounds();
            string S = mOCR.ReadPageText(aImage, ref DotRect);
            // Writes at the count of dots read so far, so a null result is overwritten by the next
            // dot and Texts stays aligned with ValidDots.
            Texts[ValidDots.Count] = S;
            if (S != null)
            {
                ValidDots.Add(aDots[i]);
            }
        }
        string Res = null;
        if (ValidDots.Count > mDistance)
        {
            bool inverted;
            BlobRegion FirstDot = (BlobRegion) ValidDots[0];
            // Probes one and a half grid steps left of the first dot for a leading label, which
            // starts the result.
            Res = TryPlaceLabel(FirstDot, -aGridStep * 1.5f, aGridStep, out inverted);
            BlobRegion PrevDot = null;
            int CountInRow = 1;
            int MaxCountInRow = 1;
            for (int i = 0; i < ValidDots.Count; i++)
            {
                BlobRegion Dot = (BlobRegion) ValidDots[i];
                if (PrevDot != null)
                {
                    float DotSpacing = Dot.DistanceTo(PrevDot);
                    // A gap wider than 1.2 steps holds missing cells. Example: step 10 and spacing
                    // 35 probe offsets 5 and 15 from the previous dot, stopping before 25.
                    if (DotSpacing > aGridStep * RIGHT_SPACE_TOLERANCE)
                    {
                        for (float j = aGridStep * 0.5f; j < DotSpacing - aGridStep; j += aGridStep)
                        {
                            string Str = TryPlaceLabel(PrevDot, j, aGridStep, out inverted);

                            if (Str == null)
                                Str = inverted ? mDotMask : mEmptyMask;

                            Res = Res + Str;
                        }
                        CountInRow = 1;
                    }
                    else
                    {
                        CountInRow++;
                        if (MaxCountInRow < CountInRow)
                            MaxCountInRow = CountInRow;
                    }
                }
                else
                    CountInRow = 1;
                Res = Res + Texts[i];
                PrevDot = Dot;
            }
            if (MaxCountInRow < CountInRow)
                MaxCountInRow = CountInRow;
            // The layout is kept only if some run of close dots reached three; a trailing probe
            // half a step right of the last dot is then appended.
            if (MaxCountInRow >= 3)
                Res = Res + TryPlaceLabel(PrevDot, aGridStep * 0.5f, aGridStep, out inverted);
            else
                Res = null;
        }
        return Res;
    }

    public string TryPlaceLabel(BlobRegion aStartDot, float aXOffset, float aGridStep, out bool aInverted)
    {
        // Stays true unless a failed probe leaves a trimmed field wider than half a step; a field
        // with no content columns trims to a negative width and keeps it true.
        aInverted = true;
        for (int i = 0; i < CheckIndent.Length; i++)
        {
            int X = aStartDot.Center.X + CheckIndent[i] + (int)aXOffset;
            // The field is one pixel narrower than the step, truncated, and spans the start dot's
            // height from its top.
            Rectangle Field = new Rectangle(X, aStartDot.TopLeft.Y, (int)(aGridStep - 1f), aStartDot.Height);
            TrimRectangle(ref Field);
            string Str = mOCR.ReadPageText(mImage, ref Field);
            if (Str != null)
                return Str;
            else
                if (Field.Width > (int)aGridStep / 2)
                aInverted = false;
        }
        return null;
    }

    /// <summary>
    /// Moves the left and right sides inward past columns, then the top and bottom past rows, that
    /// IsDotColumn or IsDotRow accept; rows are scanned only across the narrowed width.
    /// </summary>
    public void TrimRectangle(ref Rectangle aRect)
    {
        int DotWidth = aRect.Width;
        int DotHeight = aRect.Height;
        int CenterXUp = aRect.X;
        int CenterYUp = aRect.Y;
        int CenterXDown = CenterXUp + aRect.Width - 1;
        int CenterYDown = CenterYUp + aRect.Height - 1;
        int Skip;
        for (Skip = 0; Skip < DotWidth; Skip++)
        {
            if (!IsDotColumn(CenterXUp, CenterYUp, DotHeight))
                break;
            CenterXUp++;
        }
        for (Skip = 0; Skip < DotWidth; Skip++)
        {
            if (!IsDotColumn(CenterXDown, CenterYUp, DotHeight))
                break;
            CenterXDown--;
        }
        DotWidth = CenterXDown - CenterXUp + 1;
        for (Skip = 0; Skip < DotHeight; ++Skip)
        {
            if (!IsDotRow(CenterXUp, CenterYUp, DotWidth))
                break;
            CenterYUp++;
        }
        for (Skip = 0; Skip < DotHeight; ++Skip)
        {
            if (!IsDotRow(CenterXUp, CenterYDown, DotWidth))
                break;
            CenterYDown--;
        }
        aRect.X = CenterXUp;
        aRect.Y = CenterYUp;
        aRect.Width = CenterXDown - CenterXUp + 1;
        aRect.Height = CenterYDown - CenterYUp + 1;
    }

    private bool IsDotColumn(int x, int y, int YLength)
    {
        // Columns outside the image count as trimmable.
        if (x < 0 || x >= mImage.Width)
            return true;
        int SkipDots = 2;
        // CountDots reaches zero only on two consecutive set pixels, which marks the column as
        // content and stops the trim.
        int CountDots = SkipDots;
        BitRow Line = mImage.GetOutputColumn(x);
        for (int i = 0; i < YLength; ++i)
        {
            if (Line[y])
            {
                if (--CountDots == 0)
                    return false;
            }
            else
                CountDots = SkipDots;
            ++y;
        }
        return true;
    }

    private bool IsDotRow(int x, int y, int XLength)
    {
        if (y < 0 || y >= mImage.Height)
            return true;
        int SkipDots = 2;
        int CountDots = SkipDots;
        BitRow Line = mImage.GetColumn(y);
        for (int i = 0; i < XLength; ++i)
        {
            if (Line[x])
            {
                if (--CountDots == 0)
                    return false;
            }
            else
                CountDots = SkipDots;
            ++x;
        }
        return true;
    }
}
