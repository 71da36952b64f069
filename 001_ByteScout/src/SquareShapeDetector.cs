/*
 * Square test over ShapeDetectorBase's sector radii, with MinFillRatio 0.3 and results tagged
 * Square. MatchesShape checks aspect ratio, short rays, a symmetry score, and axis and corner
 * sectors in that order, and returns false at the first failure.
 */
using System;

internal class SquareShapeDetector : ShapeDetectorBase
{
	public SquareShapeDetector()
	{
		MinFillRatio = 0.3f;
	}

	public override Token GetIterator()
	{
		return Token.Square;
	}

	protected override bool MatchesShape(BlobRegion region, float[] radii)
	{
		float halfWidth = region.Width / 2f;
		float halfHeight = region.Height / 2f;
		if (VectorMath.IsWithin(halfWidth / halfHeight, 1f, 0.15f))
		{
			return false;
		}
		int shortRays = 0;
		for (int i = 0; i < ShapeDetectorBase.SectorCount; i++)
		{
			// A third non-empty sector shorter than 0.8 of both half-sides rejects the blob.
			if (radii[i] != 0f && radii[i] / halfWidth < 0.8f && radii[i] / halfHeight < 0.8f)
			{
				if (++shortRays > 2)
				{
					return false;
				}
			}
		}
		// Sums squared differences between sector j and sectors 23 − j, 12 + j and 11 − j for j =
		// 0..5. These are its mirrors across both axes and its opposite, and a pair with an empty
		// sector adds nothing.
		float asymmetry = 0f;
		for (int j = 0; j < ShapeDetectorBase.SectorCount / 4; j++)
		{
			float ray = radii[j];
			float mirrorLeft = radii[ShapeDetectorBase.SectorCount / 2 - 1 - j];
			float opposite = radii[ShapeDetectorBase.SectorCount / 2 + j];
			float mirrorTop = radii[(ShapeDetectorBase.SectorCount - 1 - j) % ShapeDetectorBase.SectorCount];
			float diffTop = (ray != 0f && mirrorTop != 0f) ? (ray - mirrorTop) : 0f;
			float diffOpposite = (ray != 0f && opposite != 0f) ? (ray - opposite) : 0f;
			float diffLeft = (ray != 0f && mirrorLeft != 0f) ? (ray - mirrorLeft) : 0f;
			asymmetry += diffTop * diffTop + diffOpposite * diffOpposite + diffLeft * diffLeft;
		}
		// The negated form also rejects a NaN score.
		if (!(asymmetry < 15f))
		{
			return false;
		}
		float halfDiagonal = (float)Math.Sqrt((double)(halfWidth * halfWidth + halfHeight * halfHeight));
		// Each axis direction needs one of its two sectors (0/23, 6/5, 12/11 or 18/17) to pass
		// IsWithin against its half-side at 0.1. Corner sectors 3, 9, 15 and 21 must stay under
		// 0.9 of the half-diagonal.
		if ((!VectorMath.IsWithin(radii[0] / halfWidth, 1f, 0.1f) && !VectorMath.IsWithin(radii[ShapeDetectorBase.SectorCount - 1] / halfWidth, 1f, 0.1f)) || (!VectorMath.IsWithin(radii[ShapeDetectorBase.SectorCount / 4] / halfHeight, 1f, 0.1f) && !VectorMath.IsWithin(radii[ShapeDetectorBase.SectorCount / 4 - 1] / halfHeight, 1f, 0.1f)) || (!VectorMath.IsWithin(radii[ShapeDetectorBase.SectorCount / 2] / halfWidth, 1f, 0.1f) && !VectorMath.IsWithin(radii[ShapeDetectorBase.SectorCount / 2 - 1] / halfWidth, 1f, 0.1f)) || (!VectorMath.IsWithin(radii[3 * ShapeDetectorBase.SectorCount / 4] / halfHeight, 1f, 0.1f) && !VectorMath.IsWithin(radii[3 * ShapeDetectorBase.SectorCount / 4 - 1] / halfHeight, 1f, 0.1f)) || !(radii[ShapeDetectorBase.SectorCount / 8] / halfDiagonal < 0.9f) || !(radii[ShapeDetectorBase.SectorCount / 8 + ShapeDetectorBase.SectorCount / 4] / halfDiagonal < 0.9f) || !(radii[ShapeDetectorBase.SectorCount / 8 + ShapeDetectorBase.SectorCount / 2] / halfDiagonal < 0.9f) || !(radii[ShapeDetectorBase.SectorCount / 8 + 3 * ShapeDetectorBase.SectorCount / 4] / halfDiagonal < 0.9f))
		{
			return false;
		}
		return true;
	}
}
