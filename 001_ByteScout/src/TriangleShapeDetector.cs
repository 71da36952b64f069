/*
 * Triangle test over ShapeDetectorBase's sector radii, with MinFillRatio 1, maxRatio 1.2 and
 * minSize 1 handed to the blob detector. MatchesShape stops at the first failing step: a symmetry
 * score, radius checks on the axis and corner sectors, then HasNoFullRows and HasNoFullColumns.
 * The last two read pixels through the analyzer built in BuildShapes.
 */
using System;

internal class TriangleShapeDetector : ShapeDetectorBase
{
	public TriangleShapeDetector()
	{
		MinFillRatio = 1f;
		maxRatio = 1.2f;
		minSize = 1;
	}

	public override Token GetIterator()
	{
		return Token.Triangle;
	}

	protected override bool MatchesShape(BlobRegion region, float[] radii)
	{
		float asymmetry = 0f;
		// Uses the same sector pairs as the square test, but empty sectors are not skipped and a
		// score of exactly 15 still passes.
		for (int i = 0; i < ShapeDetectorBase.SectorCount / 4; i++)
		{
			float diffTop = radii[i] - radii[ShapeDetectorBase.SectorCount - 1 - i];
            float diffOpposite = radii[i] - radii[ShapeDetectorBase.SectorCount / 2 + i];
			float diffLeft = radii[i] - radii[ShapeDetectorBase.SectorCount / 2 - 1 - i];
			asymmetry += diffTop * diffTop + diffOpposite * diffOpposite + diffLeft * diffLeft;
		}
		if (asymmetry > 15f)
		{
			return false;
		}
		float halfWidth = region.Width / 2f;
		float halfHeight = region.Height / 2f;
		float halfDiagonal = (float)Math.Sqrt((double)(halfWidth * halfWidth + halfHeight * halfHeight));
		// Sectors 0, 6, 12 and 18 are checked against half-width or half-height at 0.1, and corner
		// sectors 3, 9, 15 and 21 against the half-diagonal at 0.15.
		if (!VectorMath.IsWithin(radii[0] / halfWidth, 1f, 0.1f) || !VectorMath.IsWithin(radii[ShapeDetectorBase.SectorCount / 4] / halfHeight, 1f, 0.1f) || !VectorMath.IsWithin(radii[ShapeDetectorBase.SectorCount / 2] / halfWidth, 1f, 0.1f) || !VectorMath.IsWithin(radii[3 * ShapeDetectorBase.SectorCount / 4] / halfHeight, 1f, 0.1f) || !VectorMath.IsWithin(radii[ShapeDetectorBase.SectorCount / 8] / halfDiagonal, 1f, 0.15f) || !VectorMath.IsWithin(radii[ShapeDetectorBase.SectorCount / 8 + ShapeDetectorBase.SectorCount / 4] / halfDiagonal, 1f, 0.15f) || !VectorMath.IsWithin(radii[ShapeDetectorBase.SectorCount / 8 + ShapeDetectorBase.SectorCount / 2] / halfDiagonal, 1f, 0.15f) || !VectorMath.IsWithin(radii[ShapeDetectorBase.SectorCount / 8 + 3 * ShapeDetectorBase.SectorCount / 4] / halfDiagonal, 1f, 0.15f))
		{
			return false;
		}
		if (!this.HasNoFullRows(region))
		{
			return false;
		}
		if (!this.HasNoFullColumns(region))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Counts rows of the box, inset by Height / 10 on every side, whose set-pixel count passes
	/// IsWithinInt against Width − 2·margin with tolerance Width / 4. A 40 × 40 box gives margin 4,
	/// expected 32 and tolerance 10, and a single such row fails the test.
	/// </summary>
	private bool HasNoFullRows(BlobRegion region)
	{
		int margin = region.Height / 10;
		int fullRows = 0;
		for (int y = region.TopLeft.Y + margin; y < region.BottomLeft.Y - margin; y++)
		{
			int count = 0;
			for (int x = region.TopLeft.X + margin; x < region.TopRight.X - margin; x++)
			{
				if (this.analyzer.IsSet(x, y))
				{
					count++;
				}
			}
			if (VectorMath.IsWithinInt(count, region.Width - 2 * margin, region.Width / 4))
			{
				fullRows++;
			}
		}
		return fullRows == 0;
	}

	/// <summary>
	/// Mirrors the row check with margin Width / 10, an expected count of Height − 2·margin and a
	/// tolerance of Height / 4.
	/// </summary>
	private bool HasNoFullColumns(BlobRegion region)
	{
		int margin = region.Width / 10;
		int fullColumns = 0;
		for (int x = region.TopLeft.X + margin; x < region.TopRight.X - margin; x++)
		{
			int count = 0;
			for (int y = region.TopLeft.Y + margin; y < region.BottomLeft.Y - margin; y++)
			{
				if (this.analyzer.IsSet(x, y))
				{
					count++;
				}
			}
			if (VectorMath.IsWithinInt(count, region.Height - 2 * margin, region.Height / 4))
			{
				fullColumns++;
			}
		}
		return fullColumns == 0;
	}
}
