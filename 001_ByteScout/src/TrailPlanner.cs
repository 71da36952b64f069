using System;
using System.Collections.Generic;

/// <summary>
/// Lays out a MaxiCode symbol around a bull's-eye found on a scan row. The bull's-eye is checked
/// again across the column and the two diagonals through its centre, which also gives its
/// diameter and so the module size; the symbol's outline is then the smallest rectangle around
/// the dark pixels within reach of the centre. Plan returns that rectangle in its four turns, the
/// one closest to upright first, since the square-like outline alone does not tell which side is
/// the top: the caller keeps the first turn whose codewords pass the error correction.
/// </summary>
internal class TrailPlanner
{
	/// <summary>
	/// The bull's-eye across its centre: three dark rings round a light centre, which is about one
	/// and a half times as wide as a ring.
	/// </summary>
	public static readonly int[][] Weights = new int[][] { new int[] { 2, 2, 2, 2, 2, 3, 2, 2, 2, 2, 2 } };

	/// <summary>
	/// The bull's-eye's outer diameter in modules (centre-to-centre distance of two modules on a row).
	/// </summary>
	private const float BullseyeModules = 8.93f;

	/// <summary>
	/// The farthest symbol corner lies 21.1 modules from the bull's-eye centre; pixels up to this
	/// distance count towards the outline.
	/// </summary>
	private const float ReachModules = 22f;

	/// <summary>
	/// The outline is 30 modules wide and about 29 high (33 rows at 0.866 of a module, plus the
	/// overhang of the first and last rows); each side may be off by this share.
	/// </summary>
	private const float SideTolerance = 0.2f;

	private const float SideModules = 30f;

	private const float DiameterTolerance = 0.25f;

	private BitmapAnalyzer analyzer;
	private IDrawTarget searcher;
	private PathTracker firstTracker;
	private PathTracker secondTracker;

	public TrailPlanner(BitmapAnalyzer analyzer, IDrawTarget searcher, PathTracker firstTracker, PathTracker secondTracker)
	{
		this.analyzer = analyzer;
		this.searcher = searcher;
		this.firstTracker = firstTracker;
		this.secondTracker = secondTracker;
	}

	/// <summary>
	/// left and right are the outer edges of the bull's-eye on a scan row, middle the point between
	/// them. Returns the candidate outlines, or null when no bull's-eye stands there.
	/// </summary>
	public Quad[] Plan(GridPoint left, GridPoint right, GridPoint middle)
	{
		float width = right.X - left.X;
		if (width < Weights[0].Length)
			return null;
		int reach = (int)width;

		// Across the column: the same rings must stand there, about as wide.
		int top;
		int bottom;
		if (!FindRings(analyzer.GetColumn(middle.X), middle.Y - reach, middle.Y + reach, middle.Y, analyzer.Height, out top, out bottom))
			return null;
		float height = bottom - top;
		if (!VectorMath.IsWithin(height / width, 1f, DiameterTolerance))
			return null;
		int centerY = (top + bottom - 1) / 2;

		// Along the row through the centre found on the column.
		int first;
		int last;
		if (!FindRings(analyzer.GetRow(centerY), middle.X - reach, middle.X + reach, middle.X, analyzer.Width, out first, out last))
			return null;
		width = last - first;
		FloatPoint center = new FloatPoint((first + last - 1) / 2f, (top + bottom - 1) / 2f);

		// Along both diagonals.
		float diameter = width + height;
		int count = 2;
		float diagonal;
		if (!MeasureDiagonal(firstTracker, center, new Direction2(0.70710677f, 0.70710677f), reach, out diagonal))
			return null;
		diameter += diagonal;
		count++;
		if (!MeasureDiagonal(secondTracker, center, new Direction2(0.70710677f, -0.70710677f), reach, out diagonal))
			return null;
		diameter += diagonal;
		count++;
		diameter /= count;
		float module = diameter / BullseyeModules;

		FloatPoint[] corners = FindOutline(center, module * ReachModules);
		if (corners == null)
			return null;

		// The four turns of the rectangle, the one whose top edge is closest to level first.
		List<Quad> quads = new List<Quad>();
		for (int turn = 0; turn < 4; turn++)
		{
			FloatPoint topLeft = corners[turn];
			FloatPoint topRight = corners[(turn + 1) % 4];
			FloatPoint bottomRight = corners[(turn + 2) % 4];
			FloatPoint bottomLeft = corners[(turn + 3) % 4];
			float across = (topRight - topLeft).Length / module;
			float down = (bottomLeft - topLeft).Length / module;
			if (!VectorMath.IsWithin(across / SideModules, 1f, SideTolerance) || !VectorMath.IsWithin(down / SideModules, 1f, SideTolerance))
				continue;
			quads.Add(new Quad(topLeft, topRight, bottomRight, bottomLeft));
		}
		if (quads.Count == 0)
			return null;
		quads.Sort(delegate (Quad a, Quad b) { return Math.Abs((a.TopRight - a.TopLeft).Angle).CompareTo(Math.Abs((b.TopRight - b.TopLeft).Angle)); });
		return quads.ToArray();
	}

	/// <summary>
	/// Looks for the rings on one line of pixels between from and to (clipped to the line) in a
	/// stretch that holds the given index; start and end are its first pixel and the one past its
	/// last.
	/// </summary>
	private bool FindRings(BitRow line, int from, int to, int inside, int length, out int start, out int end)
	{
		start = 0;
		end = 0;
		from = Math.Max(from, 0);
		to = Math.Min(to, length);
		if (to <= from)
			return false;
		searcher.Start(line, from, to, 1, 0);
		while (searcher.GetCanvas() != null)
		{
			if (searcher.StartIndex <= inside && searcher.EndIndex > inside)
			{
				start = searcher.StartIndex;
				end = searcher.EndIndex;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs the tracker along the diagonal through the centre and gives the length of the rings it
	/// finds there, if their middle lies within a ring's width of the centre.
	/// </summary>
	private bool MeasureDiagonal(PathTracker tracker, FloatPoint center, Direction2 direction, int reach, out float length)
	{
		length = 0f;
		GridPoint from = (GridPoint)(center - direction * reach);
		GridPoint to = (GridPoint)(center + direction * reach);
		tracker.Begin(new LineStepper(from, to));
		float ring = reach / (float)Weights[0].Length;
		while (tracker.Next() != -1)
		{
			FloatPoint start = (FloatPoint)tracker.CurrentStart;
			FloatPoint end = (FloatPoint)tracker.CurrentEnd;
			FloatPoint mid = (start + end) / 2f;
			if ((mid - center).Length <= ring)
			{
				length = (end - start).Length;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The smallest rectangle round the dark pixels within radius of the centre, as its corners in
	/// clockwise order on the image (top left, top right, bottom right, bottom left for an upright
	/// rectangle), each pixel counted as its whole square. Null when no pixel is dark.
	/// </summary>
	private FloatPoint[] FindOutline(FloatPoint center, float radius)
	{
		List<FloatPoint> points = new List<FloatPoint>();
		int minY = Math.Max(0, (int)Math.Floor(center.Y - radius));
		int maxY = Math.Min(analyzer.Height - 1, (int)Math.Ceiling(center.Y + radius));
		for (int y = minY; y <= maxY; y++)
		{
			float dy = y - center.Y;
			float chord = radius * radius - dy * dy;
			if (chord < 0f)
				continue;
			chord = (float)Math.Sqrt(chord);
			int minX = Math.Max(0, (int)Math.Floor(center.X - chord));
			int maxX = Math.Min(analyzer.Width - 1, (int)Math.Ceiling(center.X + chord));
			int x = minX;
			while (x <= maxX && !analyzer.IsSet(x, y))
				x++;
			if (x > maxX)
				continue;
			points.Add(new FloatPoint(x - 0.5f, y - 0.5f));
			points.Add(new FloatPoint(x - 0.5f, y + 0.5f));
			x = maxX;
			while (!analyzer.IsSet(x, y))
				x--;
			points.Add(new FloatPoint(x + 0.5f, y - 0.5f));
			points.Add(new FloatPoint(x + 0.5f, y + 0.5f));
		}
		if (points.Count == 0)
			return null;
		List<FloatPoint> hull = ConvexHull(points);

		float bestArea = float.MaxValue;
		FloatPoint[] best = null;
		for (int i = 0; i < hull.Count; i++)
		{
			Direction2 edge = hull[(i + 1) % hull.Count] - hull[i];
			if (edge.IsZero())
				continue;
			Direction2 u = edge.Normalized;
			Direction2 v = new Direction2(-u.Y, u.X);
			float minU = float.MaxValue;
			float maxU = float.MinValue;
			float minV = float.MaxValue;
			float maxV = float.MinValue;
			foreach (FloatPoint point in hull)
			{
				Direction2 offset = point - FloatPoint.Zero;
				float pu = offset * u;
				float pv = offset * v;
				minU = Math.Min(minU, pu);
				maxU = Math.Max(maxU, pu);
				minV = Math.Min(minV, pv);
				maxV = Math.Max(maxV, pv);
			}
			float area = (maxU - minU) * (maxV - minV);
			if (area < bestArea)
			{
				bestArea = area;
				best = new FloatPoint[]
				{
					FloatPoint.Zero + u * minU + v * minV,
					FloatPoint.Zero + u * maxU + v * minV,
					FloatPoint.Zero + u * maxU + v * maxV,
					FloatPoint.Zero + u * minU + v * maxV
				};
			}
		}
		return best;
	}

	/// <summary>
	/// The convex hull of the points (monotone chain), without repeated or collinear points, in the
	/// turning order of the chain.
	/// </summary>
	private static List<FloatPoint> ConvexHull(List<FloatPoint> points)
	{
		points.Sort(delegate (FloatPoint a, FloatPoint b) { return a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y); });
		FloatPoint[] hull = new FloatPoint[points.Count * 2];
		int k = 0;
		for (int i = 0; i < points.Count; i++)
		{
			while (k >= 2 && Cross(hull[k - 2], hull[k - 1], points[i]) <= 0f)
				k--;
			hull[k++] = points[i];
		}
		for (int i = points.Count - 2, lower = k + 1; i >= 0; i--)
		{
			while (k >= lower && Cross(hull[k - 2], hull[k - 1], points[i]) <= 0f)
				k--;
			hull[k++] = points[i];
		}
		List<FloatPoint> result = new List<FloatPoint>();
		for (int i = 0; i < k - 1; i++)
			result.Add(hull[i]);
		return result;
	}

	private static float Cross(FloatPoint origin, FloatPoint a, FloatPoint b)
	{
		return (a.X - origin.X) * (b.Y - origin.Y) - (a.Y - origin.Y) * (b.X - origin.X);
	}
}
