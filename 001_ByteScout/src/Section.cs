/// <summary>
/// Contract for one font table: Read parses it at an offset, and ToBytes rebuilds it for given
/// glyph ids.
/// </summary>
abstract class Section
{
	public abstract void Read(ByteScanner scanner, int offset, int length);
	public abstract byte[] ToBytes(ushort[] glyphIds);
}
