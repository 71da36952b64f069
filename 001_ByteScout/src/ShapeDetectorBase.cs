/*
 * Finds blobs in BitMatrix and keeps those whose outline a subclass accepts. BuildShapes creates
 * the BitmapAnalyzer and BlobDetector. ClassifyRegions then sends each non-null blob through
 * MatchesOutline, which reduces it to 24 sector radii for the subclass's MatchesShape, and through
 * HasClearMargins. Matches go to accepted and become DecodeResults, and the rest go to rejected.
 * With DetectSimilar set, FindSimilarShapes uses the accepted blob with the fewest points as a
 * template and passes rejected blobs to SearchContext.TryAddCandidate. The analyzer, results and
 * both lists are rebuilt on each BuildShapes call, so the helpers rely on it running first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

internal abstract class ShapeDetectorBase : ShapeProvider
{
    /// <summary>
    /// Built over BitMatrix in BuildShapes and read by HasDenseInterior, HasClearMargins and the
    /// subclass pixel checks.
    /// </summary>
    protected BitmapAnalyzer analyzer;

    private BlobDetector blobDetector;

    /// <summary>
    /// TryAddCandidate calls may append to this list at once, so those appends hold
    /// SearchContext.syncRoot.
    /// </summary>
    private System.Collections.ArrayList results;

    public bool DetectSimilar;

    /// <summary>
    /// Subclasses locate edge-midpoint and corner sectors by multiples of SectorCount / 8, which is
    /// 3.
    /// </summary>
    protected const int SectorCount = 24;

	/// <summary>
	/// This limit and the next four are only handed to the BlobDetector constructor, and subclass
	/// constructors change them before BuildShapes runs.
	/// </summary>
	protected int minNeighbors = 5;

	protected int maxCandidates = 300;
    protected int minSize = 2;

    protected float MinFillRatio = 0.5f;

    protected float maxRatio = float.MaxValue;

	/// <summary>
	/// The number of columns HasClearMargins scans beyond each side. A value of -1 skips that test,
	/// and 0 lets it pass without scanning.
	/// </summary>
	protected int AngleSteps = 5;

    protected float pi = (float)Math.PI;

    /// <summary>
    /// Both lists are cleared on each BuildShapes call, and rejected supplies the candidates for
    /// FindSimilarShapes.
    /// </summary>
    private System.Collections.Generic.List<BlobRegion> accepted = new System.Collections.Generic.List<BlobRegion>();
    private System.Collections.Generic.List<BlobRegion> rejected = new System.Collections.Generic.List<BlobRegion>();

    /// <summary>
    /// radii[i] is the largest distance from the blob centre to a pixel centre in sector i, or 0 if
    /// no pixel fell in that sector.
    /// </summary>
    protected abstract bool MatchesShape(BlobRegion region, float[] radii);

    protected override DecodeResult[] BuildShapes()
	{
		analyzer = new BitmapAnalyzer(this.BitMatrix);
		blobDetector = new BlobDetector(minSize, minNeighbors, maxCandidates, 45000, MinFillRatio, maxRatio, true);
		results = new System.Collections.ArrayList();
		accepted.Clear();
		rejected.Clear();
		ArrayList regions = blobDetector.DetectBlobs(this.BitMatrix);
		ClassifyRegions(regions);
		if (DetectSimilar)
			FindSimilarShapes();
		return (DecodeResult[])results.ToArray(typeof(DecodeResult));
	}

	private void ClassifyRegions(ArrayList regions)
    {
        foreach (BlobRegion region in regions)
        {
            if (region == null)
                continue;
            if (MatchesOutline(region) && HasClearMargins(region))
            {
                accepted.Add(region);
                AddResult(region);
            }
            else
            {
                rejected.Add(region);
            }
        }
    }

    /// <summary>
    /// Kind follows the runtime type. A LargeTriangleDetector lands in the TriangleShapeDetector
    /// branch, and a type matching none of the tests leaves Kind at its default.
    /// </summary>
    private void AddResult(BlobRegion region)
    {
        DecodeResult result = new DecodeResult();
		if (this is PassThroughFilter)
        {
			result.Kind = Token.Blob;
        }
		else if (this is RoundShapeDetector)
        {
			result.Kind = Token.Circle;
        }
		else if (this is SquareShapeDetector)
        {
			result.Kind = Token.Square;
        }
		else if (this is TriangleShapeDetector)
        {
            result.Kind = Token.Triangle;
        }
        result.Color = System.Drawing.Color.Orange;
        result.Points = region.GetOutline();
        result.Bounds = region.GetBounds();
        result.Text = HasDenseInterior(region) ? ResourceStrings.DecodeString("", 61664) : ResourceStrings.DecodeString("", 61179);
        results.Add(result);
    }

    /// <summary>
    /// Splits the turn around CenterF into 24 sectors whose boundaries sit on the bounding-box
    /// diagonals: 3 sectors from angle 0 to cornerAngle, 6 across each of the four middle spans,
    /// and 3 up to 2π. Each sector keeps its farthest pixel. For a square blob cornerAngle is π/4,
    /// so angle π/2 gives 3 + trunc((π/4)·6/(π/2)) = 6, which is the SectorCount / 4 midpoint.
    /// </summary>
    private bool MatchesOutline(BlobRegion region)
    {
        FloatPoint center = region.CenterF;
        float halfWidth = region.Width / 2f;
        float halfHeight = region.Height / 2f;
        float[] radii = new float[SectorCount];
        for (int i = 0; i < radii.Length; i++)
        {
			radii[i] = 0f;
        }
        // Width 20 and height 10 give atan2(5, 10) ≈ 0.464 rad.
        float cornerAngle = (float)Math.Atan2(halfHeight, halfWidth);
        foreach (GridPoint point in region.Points)
        {
            FloatPoint cell = (FloatPoint)point;
            FloatPoint pixelCenter = new FloatPoint(cell.X + 0.5f, cell.Y + 0.5f);
            float angle = (pixelCenter - center).Angle;
            // Negative angles are moved into 0..2π so the branches below cover the whole turn.
            if (angle < 0)
            {
				angle += (float)Math.PI * 2;
            }
            float distance = (pixelCenter - center).Length;
			int sector = 0;
            if (angle < cornerAngle)
            {
                sector = (int)Math.Truncate(angle * (SectorCount / 8) / cornerAngle);
            }
            else if (angle < (pi - cornerAngle))
            {
                sector = SectorCount / 8 + (int)Math.Truncate((angle - cornerAngle) * (SectorCount / 4) / (pi - 2f * cornerAngle));
            }
            else if (angle < (pi + cornerAngle))
            {
                sector = 3 * SectorCount / 8 + (int)Math.Truncate((angle - (pi - cornerAngle)) * (SectorCount / 4) / (2f * cornerAngle));
            }
            else if (angle < 2f * pi - cornerAngle)
            {
                sector = 5 * SectorCount / 8 + (int)Math.Truncate((angle - (pi + cornerAngle)) * (SectorCount / 4) / (pi - 2f * cornerAngle));
            }
            else
            {
                sector = 7 * SectorCount / 8 + (int)Math.Truncate((angle - (2f * pi - cornerAngle)) * (SectorCount / 8) / cornerAngle);
            }
            if (distance > radii[sector])
            {
                radii[sector] = distance;
            }
        }
        return MatchesShape(region, radii);
    }

    /// <summary>
    /// Samples a disc of radius 0.6 × the smaller half-side, one LineStepper row per dy. It reports
    /// dense when more than 10% of the stepped points overlap. For example, width 20 and height 30
    /// give a radius of trunc(10 × 0.6) = 6. If no point is stepped, filled / total is NaN and the
    /// result is false.
    /// </summary>
    protected virtual bool HasDenseInterior(BlobRegion region)
    {
        FloatPoint center = region.CenterF;
        float halfWidth = region.Width / 2f;
        float halfHeight = region.Height / 2f;
        int radius = (int)Math.Truncate((halfWidth < halfHeight ? halfWidth : halfHeight) * 0.6f);
        int total = 0;
        int filled = 0;
        for (int dy = -radius; dy <= radius; ++dy)
        {
            int span = (int)Math.Truncate(Math.Sqrt(radius * radius - dy * dy));
            LineStepper line = new LineStepper((GridPoint)new FloatPoint(center.X - span, center.Y + dy), (GridPoint)new FloatPoint(center.X + span, center.Y + dy));
            while (!line.IsDone())
            {
                if (analyzer.Overlaps(line.Current))
                    ++filled;
                ++total;
                line.Advance();
            }
        }
        return ((float)filled / total > 0.1f);
    }

    /// <summary>
    /// Scans up to AngleSteps vertical lines of the box height just left of the left edge (x−1,
    /// x−2, …), then right of the right edge. The first set pixel stops both scans and makes the
    /// result false.
    /// </summary>
    private bool HasClearMargins(BlobRegion region)
    {
        if (AngleSteps == -1)
            return true;
        bool clear = true;
        LineStepper line = new LineStepper((GridPoint)region.TopLeft, (GridPoint)region.BottomLeft);
        GridPoint start = (GridPoint)region.TopLeft;
        start.X--;
        for (int step = 0; step < AngleSteps && clear; step++)
        {
            line.Reset(start);
            while (clear && !line.IsDone())
            {
                if (analyzer.Overlaps(line.Current))
                {
                    clear = false;
                }
                else
                {
                    line.Advance();
                }
            }
            start.X--;
        }
        line = new LineStepper((GridPoint)region.TopRight, (GridPoint)region.BottomRight);
        start = (GridPoint)region.TopRight;
        start.X++;
        int count = 0;
        while (count < AngleSteps && clear)
        {
            line.Reset(start);
            while (clear && !line.IsDone())
            {
                if (analyzer.Overlaps(line.Current))
                {
                    clear = false;
                }
                else
                {
                    line.Advance();
                }
            }
            start.X++;
            count++;
        }
        return clear;
    }

    public int MinNeighbors
	{
		get
		{
			return minNeighbors;
		}
		set
		{
			minNeighbors = value;
		}
	}

	public int MaxCandidates
	{
		get
		{
			return maxCandidates;
		}
		set
		{
			maxCandidates = value;
		}
	}

	public int MinSize
	{
		get
		{
			return minSize;
		}
		set
		{
			minSize = value;
		}
	}

	public int RayCount
	{
		get
		{
			return AngleSteps;
		}
		set
		{
			AngleSteps = value;
		}
	}

	/// <summary>
	/// Needs at least one accepted and one rejected blob, and the first blob wins ties for fewest
	/// points. outlineMask holds the template points relative to its Center, plus their four
	/// neighbours. expandedMask holds each point pushed grow cells farther from the centre on both
	/// axes.
	/// </summary>
	private void FindSimilarShapes()
	{
        ShapeDetectorBase.SearchContext context = new ShapeDetectorBase.SearchContext();
        context.owner = this;
        if (accepted.Count == 0)
                return;
        if (rejected.Count == 0)
            return;
        context.syncRoot = new object();
        context.best = null;
		int fewestPoints = int.MaxValue;
		foreach (BlobRegion region in accepted)
        {
            if (region.PointCount < fewestPoints)
            {
                context.best = region;
				fewestPoints = region.PointCount;
            }
        }
		context.outlineMask = new System.Collections.Generic.Dictionary<GridPoint, byte>();
		context.expandedMask = new System.Collections.Generic.Dictionary<GridPoint, byte>();
		foreach (GridPoint point in context.best.Points)
        {
            GridPoint offset = new GridPoint(point.X - context.best.Center.X, point.Y - context.best.Center.Y);
            context.outlineMask[offset] = 1;
            context.outlineMask[new GridPoint(offset.X + 1, offset.Y)] = 1;
            context.outlineMask[new GridPoint(offset.X - 1, offset.Y)] = 1;
            context.outlineMask[new GridPoint(offset.X, offset.Y + 1)] = 1;
            context.outlineMask[new GridPoint(offset.X, offset.Y - 1)] = 1;
        }
		// Width 40 gives round(3) = 3, while width 30 gives round(2.5) = 2 because Math.Round
		// rounds halves to even.
		int grow = (int)Math.Round(1f + context.best.Width / 20f);
		foreach (GridPoint point in context.best.Points)
        {
            // Points on the centre row or column go to the positive side because the test is
            // strict.
            int dx = (point.X < context.best.Center.X) ? (-grow) : grow;
            int dy = (point.Y < context.best.Center.Y) ? (-grow) : grow;
			GridPoint shifted = new GridPoint(point.X - context.best.Center.X + dx, point.Y - context.best.Center.Y + dy);
            context.expandedMask[shifted] = 1;
        }
        ParallelRunner.For(0, rejected.Count, context.TryAddCandidate);
	}

    private sealed class SearchContext
    {
		public ShapeDetectorBase owner;
        public BlobRegion best;
        public System.Collections.Generic.Dictionary<GridPoint, byte> outlineMask;
        public System.Collections.Generic.Dictionary<GridPoint, byte> expandedMask;
        public object syncRoot;

        /// <summary>
        /// The candidate must have at least 0.9× the template's point count and between 0.9× and
        /// 2.5× its width and height. It is then centred on its own Center and shifted by up to 20%
        /// of the template width and 25% of its height. A shift passes with 90%-of-count
        /// outlineMask hits and at most 20%-of-count expandedMask hits. For a 100-point template of
        /// 20 × 16, shifts run ±4 each way and need 90 hits and no more than 20 expanded hits.
        /// </summary>
        internal void TryAddCandidate(int index)
		{
			BlobRegion candidate = this.owner.rejected[index];
			if (candidate.PointCount >= this.best.PointCount * 0.9f && candidate.Width >= this.best.Width * 0.9f && candidate.Height >= this.best.Height * 0.9f && candidate.Width <= this.best.Width * 2.5f && candidate.Height <= this.best.Height * 2.5f)
			{
				int rangeX = (int)(best.Width * 0.2f);
				int rangeY = (int)(best.Height * 0.25f);
				Point center = candidate.Center;
				int bestScore = 0;
				for (int dx = -rangeX; dx <= rangeX && bestScore == 0; dx++)
				{
					for (int dy = -rangeY; dy <= rangeY; dy++)
					{
						int hits = 0;
						int remaining = this.best.PointCount;
						GridPoint offset = new GridPoint(dx - center.X, dy - center.Y);
						foreach (GridPoint point in candidate.Points)
						{
							GridPoint key = new GridPoint(point.X + offset.X, point.Y + offset.Y);
							if (this.outlineMask.ContainsKey(key))
							{
								hits++;
							}
							if (this.expandedMask.ContainsKey(key))
							{
								remaining--;
							}
						}
						if (hits >= this.best.PointCount * 0.9f && remaining >= this.best.PointCount * 0.8f && remaining > bestScore)
						{
							bestScore = remaining;
							// The first passing shift ends the inner loop, and a nonzero bestScore
							// ends the outer one.
							break;
						}
					}
				}
				if (bestScore != 0)
				{
					// AddResult appends to the shared results list, so calls made at once are
					// serialized here.
					object lockObject = this.syncRoot;
					Monitor.Enter(lockObject);
					try
					{
						this.owner.AddResult(candidate);
					}
					finally
					{
						Monitor.Exit(lockObject);
					}
				}
			}
		}
	}
}
