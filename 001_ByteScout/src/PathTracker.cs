/*
 * PathTracker walks a LineStepper across a BitGrid and looks for runs of cells whose relative
 * lengths match one of several integer profiles. Initialize precomputes each profile's sums of
 * adjacent entries and its total; GetHeighestProfile scales a tracker's run lengths to each
 * profile's total and picks the closest fit. BeginAt must run before Next: it positions the
 * stepper and creates the SegmentTracker set, after which each Next call returns the index of the
 * next matching profile, or -1 when the walk is over. The Current properties and ComputeCenter
 * read the tracker behind the last match, so they depend on Next having returned a value other
 * than -1.
 */
using System.Collections.Generic;
using System;

class PathTracker
{
    private BitGrid mGrid;
    private int[][] mProfiles;
    private bool mInvert;
    private int mTrackerCount;
    private int mMaxTrackers;
    private int[][] mPairSums;
    private int mProfileLength;
    private int mPairCount;
    private int[] mProfileTotals;
    private LineStepper mStepper;
    private bool RecursiveStrokeExpansionOnLowest;
    private SegmentTracker[] mTrackers;
    private int mCurrent;
    private int mRow;
    private BitRow mRowBits;
    private int mBrushWidth;

    private void Initialize(BitGrid aStrokeProcessor, int[][] aProfiles, bool aBlackWhite, int aBrushWidth, Dictionary<int[], object> aIgnoreStrokes)
    {
        mGrid = aStrokeProcessor;
        mProfiles = aProfiles;
        mInvert = aBlackWhite;
        mMaxTrackers = aBrushWidth;
        // Every profile is taken to have the length of the first, so each must have at least that
        // many entries.
        mProfileLength = aProfiles[0].Length;
        mPairCount = aProfiles[0].Length - 1;
        mPairSums = new int[aProfiles.Length][];
        mProfileTotals = new int[aProfiles.Length];
        for (int iprofileindex = 0; iprofileindex < aProfiles.Length; iprofileindex++)
        {
            int total = 0;
            int[] nowprofile = aProfiles[iprofileindex];

            // Example: profile {1,1,3,1,1} yields pair sums {2,4,4,2} and total 7.
            int[] subprofile = mPairSums[iprofileindex] = new int[mPairCount];

            for (int pairIndex = 0; pairIndex < mPairCount; pairIndex++)
            {
                subprofile[pairIndex] = nowprofile[pairIndex] + nowprofile[pairIndex + 1];
                total += nowprofile[pairIndex];
            }
            mProfileTotals[iprofileindex] = total + nowprofile[mPairCount];
        }
        // mMaxTrackers comes from the brush width argument and sets how many trackers the array
        // can hold.
        mTrackers = new SegmentTracker[mMaxTrackers];
    }

    public PathTracker(BitGrid aPro, int[] aProfiles, bool aBlackWhite, int aBrushWidth)
    {
        Initialize(aPro, new int[][] { aProfiles }, aBlackWhite, aBrushWidth, new Dictionary<int[], object>(1000));
    }

    public PathTracker(BitGrid aPro, int[] aProfiles, bool aBlackWhite, int aBrushWidth, Dictionary<int[], object> aIgnoreStrokes)
    {
        Initialize(aPro, new int[][] { aProfiles }, aBlackWhite, aBrushWidth, aIgnoreStrokes);
    }

    public PathTracker(BitGrid aPro, int[][] aProfiles, bool aBlackWhite, int aBrushWidth)
    {
        Initialize(aPro, aProfiles, aBlackWhite, aBrushWidth, new Dictionary<int[], object>(1000));
    }

    public PathTracker(BitGrid aPro, int[][] aProfiles, bool aBlackWhite, int aBrushWidth, Dictionary<int[], object> aIgnoreStrokes)
    {
        Initialize(aPro, aProfiles, aBlackWhite, aBrushWidth, aIgnoreStrokes);
    }

    public PathTracker Clone()
    {
        // The clone shares the same profile arrays and recomputes the sums; trackers and walk
        // position are not carried over.
        return new PathTracker(mGrid, mProfiles, mInvert, mMaxTrackers);
    }

    private bool NotLowRight()
    {
        // Returns true when the walk should stop: the stepper is finished (checked only when
        // aRecurseOnLowest was set) or its current point lies outside the grid.
        if (RecursiveStrokeExpansionOnLowest && mStepper.IsDone())
        {
            return true;
        }
        return !mGrid.ContainsCell(mStepper.Current.X, mStepper.Current.Y);
    }

    public void Begin(LineStepper aTrace)
    {
        BeginAt(aTrace, true, -1);
    }

    public void BeginAt(LineStepper aTrace, bool aRecurseOnLowest, int aBrushWidth)
    {
        mStepper = aTrace;
        RecursiveStrokeExpansionOnLowest = aRecurseOnLowest;
        mBrushWidth = aBrushWidth;
        // First move the stepper onto the grid, then skip cells whose bit, flipped when mInvert is
        // set, is true, so tracking starts on the first cell where that test is false.
        while (!aTrace.IsDone() && !mGrid.ContainsCell(aTrace.Current.X, aTrace.Current.Y))
        {
            aTrace.Advance();
        }
        // -1 is never a valid row, which forces the first row fetch.
        mRow = -1;
        bool found = false;

        while (!NotLowRight() && !found)
        {
            if (aTrace.Current.Y != mRow)
            {
                mRowBits = mGrid.GetColumn(mRow = aTrace.Current.Y);
            }
            if (mRowBits[aTrace.Current.X] ^ mInvert)
            {
                aTrace.Advance();
            }
            else
            {
                found = true;
            }
        }

        // A positive brush width creates a single tracker of that width; otherwise one tracker is
        // created for each index from 0 to mMaxTrackers - 1.
        if (aBrushWidth > 0)
        {
            mTrackerCount = 1;
            mTrackers[0] = new SegmentTracker(aBrushWidth, mProfileLength, aTrace.Current, mInvert);
        }
        else
        {
            mTrackerCount = mMaxTrackers;
            for (int ibrushindex = 0; ibrushindex < mTrackerCount; ibrushindex++)
            {
                mTrackers[ibrushindex] = new SegmentTracker(ibrushindex, mProfileLength, aTrace.Current, mInvert);

            }
        }
        // -1 means no tracker has matched yet at the current point.
        mCurrent = -1;
    }

    public int Next()
    {
        if (mCurrent != -1)
        {
            // The tracker behind the previous match merges its tail before the search resumes.
            SegmentTracker active = mTrackers[mCurrent];
            active.MergeTail();
        }
        int port2 = -1;
        while (!NotLowRight())
        {
            if (mStepper.Current.Y != mRow)
            {
                mRowBits = mGrid.GetColumn(mRow = mStepper.Current.Y);
            }
            // Trying only the trackers after mCurrent lets repeated calls at one point report
            // several matches before the stepper moves on.
            port2 = ValidateStroke(mStepper.Current, mRowBits[mStepper.Current.X], mCurrent + 1);
            if (port2 != -1)
            {
                return port2;
            }
            mStepper.Advance();
            // After advancing, every tracker is eligible again at the new point.
            mCurrent = -1;
        }
        // Once the walk ends, the remaining trackers are pushed the final point so runs still open
        // can complete.
        port2 = FindFurther(mCurrent, mStepper.Current);
        if (port2 != -1)
        {
            return port2;
        }
        return -1;
    }

    private int ValidateStroke(GridPoint aPoint, bool aWhiteBlack, int aIteration)
    {
        int index = aIteration;
        while (index < mTrackerCount)
        {
            if (mTrackers[index].TryExtend(aPoint, aWhiteBlack))
            {
                int ret = GetHeighestProfile(index);
                if (ret != -1)
                {
                    mCurrent = index;
                    return ret;
                }
                // A completed run that fits no profile has its tail merged so the tracker can keep
                // going.
                mTrackers[index].MergeTail();
            }
            index++;
        }
        return -1;
    }

    private int FindFurther(int aBrush, GridPoint aPoint)
    {
        int index = aBrush + 1;
        while (index < mTrackerCount)
        {
            if (mTrackers[index].TryPush(aPoint))
            {
                int ret = GetHeighestProfile(index);
                if (ret != -1)
                {
                    mCurrent = index;
                    return ret;
                }
            }
            index++;
        }
        return -1;
    }

    private int GetHeighestProfile(int aIndex)
    {
        // Scales the tracker's first mProfileLength run lengths so they total each profile's
        // total, then compares adjacent pair sums; any pair off by more than 1 rejects that
        // profile. The lowest sum of squared deviations wins and becomes Score, while -1 with
        // Score -1 means none fit. Example: runs {2,2,6,2,2}, total 14, against {1,1,3,1,1}: each
        // pair scaled by 7/14 gives {2,4,4,2}, error 0.
        int[] runLengths = mTrackers[aIndex].runLengths;
        int total = 0;
        for (int iFrom = 0; iFrom < mProfileLength; iFrom++)
        {
            total += runLengths[iFrom];
        }

        // Compute best combination
        int best = -1;
        float bestError = float.MaxValue;
        mTrackers[aIndex].Score = -1;

        for (int iprofile = 0; iprofile < mPairSums.Length; iprofile++)
        {
            int[] pairSums = mPairSums[iprofile];
            bool fits = true;
            float error = 0;
            for (int iFrom = 0; iFrom < mPairCount & fits; iFrom++)
            {
                float delta = (runLengths[iFrom] + runLengths[iFrom + 1]) * (float)mProfileTotals[iprofile] / total - pairSums[iFrom];
                error += delta * delta;
                if (delta > 1 || delta < -1)
                {
                    fits = false;
                }
            }
            if (fits && error < bestError)
            {
                best = iprofile;
                bestError = error;
                mTrackers[aIndex].Score = error;
            }
        }
        return best;
    }

    public GridPoint CurrentStart
    {
        get
        {
            // nodes[0] and nodes[mProfileLength] bound the whole match; mCurrent must not be -1
            // here.
            return mTrackers[mCurrent].nodes[0];
        }
    }

    public GridPoint CurrentEnd
    {
        get
        {
            return mTrackers[mCurrent].nodes[mProfileLength];
        }
    }

    public int CurrentIndex
    {
        get
        {
            return mTrackers[mCurrent].capacity;
        }
    }

    public float CurrentError
    {
        get
        {
            return mTrackers[mCurrent].Score;
        }
    }

    public void ComputeCenter(BitmapAnalyzer aGlyph)
    {
        // Scans the start row from CurrentStart up to just before CurrentEnd, taking the lowest
        // cost among overlapping pixels and the highest among the rest, and sets the threshold
        // midway. Example: lowest inside 0.6 and highest outside 0.2 give 0.4; with no overlapping
        // pixels the starting 1.0 stays in the average.
        GridPoint point = CurrentStart;
        float maxOutside = 0.0f;
        float minInside = 1.0f;
        for (int x = CurrentStart.X; x < CurrentEnd.X; x++)
        {
            point.X = x;
            float cost = aGlyph.GetCost(point);
            if (aGlyph.Overlaps(point) && cost < minInside)
            {
                minInside = cost;
            }
            else
            {
                if (!aGlyph.Overlaps(point) && cost > maxOutside)
                {
                    maxOutside = cost;
                }
            }
        }
        aGlyph.Threshold = (maxOutside + minInside) / 2.0f;
    }
}
