/// <summary>
/// One table of a TrueType font: read from the font data at its directory offset, and written
/// back (for a subset font) as the bytes that cover the given glyphs.
/// </summary>
internal abstract class FontTable
{
	public abstract void Read(BigEndianReader reader, int offset, int length);

	public abstract byte[] GetGlyphData(ushort[] glyphIds);
}
