/// <summary>
/// Abstract base that GrayColor, RgbColor and CmykColor derive from.
/// </summary>
abstract class ColorModel : ColorBase
{
	

	protected ColorModel()
	{
	}
}
