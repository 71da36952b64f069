/// <summary>
/// Triangle detection with blob-detector limits MinFillRatio 1.1, maxRatio 5 and minSize 1.
/// </summary>
internal class LargeTriangleDetector : TriangleShapeDetector
{
	public LargeTriangleDetector()
	{
		MinFillRatio = 1.1f;
		maxRatio = 5f;
		minSize = 1;
	}
}
