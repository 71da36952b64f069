/// <summary>
/// Circle test: each sector radius divided by half the width is checked with VectorMath.IsWithin
/// against 1 at tolerance 0.1, and a third failing sector rejects the blob.
/// </summary>
internal class RoundShapeDetector : ShapeDetectorBase
{
	public RoundShapeDetector()
	{
		MinFillRatio = 0.9f;
	}

	public override Token GetIterator()
	{
		return Token.Circle;
	}

	protected override bool MatchesShape(BlobRegion region, float[] radii)
	{
		float halfWidth = region.Width / 2f;
		int misses = 0;
		for (int i = 0; i < ShapeDetectorBase.SectorCount; i++)
		{
			if (VectorMath.IsWithin(radii[i] / halfWidth, 1f, 0.1f))
			{
				continue;
			}
			if (++misses > 2)
			{
				return false;
			}
		}
		return true;
	}
}
