/// <summary>
/// Builds a GridCell from a BitmapAnalyzer and four corner points, and reports the X and Y scales,
/// a quality number and an enabled flag.
/// </summary>
internal interface IFactory
{
	GridCell CreateRenderer(BitmapAnalyzer analyzer, FloatPoint topLeft, FloatPoint topRight, FloatPoint bottomLeft, FloatPoint bottomRight);

	float GetScaleX();

	float GetScaleY();

	int GetQuality();

	bool IsEnabled();
}
