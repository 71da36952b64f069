/// <summary>
/// Reads three bytes as an opaque RGB color, and writes a color as R, G, B plus a zero fourth byte,
/// which drops alpha.
/// </summary>
internal class ColorPacker
{
	public static System.Drawing.Color ReadColor(byte[] data, int offset)
	{
		byte r = data[offset];
		byte g = data[offset + 1];
		byte b = data[offset + 2];
		return System.Drawing.Color.FromArgb(r, g, b);
	}

	public static void WriteColor(byte[] data, int offset, System.Drawing.Color color)
	{
		data[offset] = color.R;
		data[offset + 1] = color.G;
		data[offset + 2] = color.B;
		data[offset + 3] = 0;
	}
}
