using System;
using System.Reflection;

/// <summary>
/// Reads the modules of a MaxiCode symbol inside its outline and gives its 144 codewords. The grid
/// is 33 rows of 30 modules, every odd row set half a module to the right, spread evenly over the
/// outline as the ZXing.Net package (Apache-2.0) does for an upright symbol. Which module holds
/// which codeword bit is the standard's fixed table; it is not in this library, so the sampled
/// modules are handed on to ZXing.Net's MaxiCode bit matrix parser, which holds it.
/// </summary>
internal static class ShapeRenderer
{
	private const int Columns = 30;
	private const int Rows = 33;

	private static readonly Type ParserType = typeof(ZXing.Maxicode.MaxiCodeReader).Assembly.GetType("ZXing.Maxicode.Internal.BitMatrixParser", true);
	private static readonly ConstructorInfo ParserConstructor = ParserType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(ZXing.Common.BitMatrix) }, null);
	private static readonly MethodInfo ReadCodewords = ParserType.GetMethod("readCodewords", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

	/// <summary>
	/// The codewords of the symbol whose outline is the quad (top left corner first, clockwise).
	/// </summary>
	public static byte[] GetCodewords(BitmapAnalyzer analyzer, Quad quad)
	{
		ZXing.Common.BitMatrix modules = new ZXing.Common.BitMatrix(Columns, Rows);
		Direction2 across = quad.TopRight - quad.TopLeft;
		Direction2 down = quad.BottomLeft - quad.TopLeft;
		// What the outline bends by from a parallelogram; zero for a true rectangle.
		Direction2 bend = (quad.BottomRight - quad.TopRight) - down;
		float size = across.Length / Columns / 2f;
		for (int y = 0; y < Rows; y++)
		{
			float v = (y + 0.5f) / Rows;
			for (int x = 0; x < Columns; x++)
			{
				float u = (x + 0.5f + 0.5f * (y & 1)) / Columns;
				FloatPoint point = quad.TopLeft + across * u + down * v + bend * (u * v);
				if (analyzer.ComputeAverageSample(point, size) >= 0.5f)
					modules[x, y] = true;
			}
		}
		return (byte[])ReadCodewords.Invoke(ParserConstructor.Invoke(new object[] { modules }), null);
	}
}
