/// <summary>
/// Glyph widths of one of the standard fonts, by character, in units of 1/1000 of the font
/// size; ProviderRegistry hands out one shared table per font.
/// </summary>
internal abstract class LookupBase
{
	public abstract int GetCharWidth(char c);
}
