using System.Collections.Generic;

/// <summary>
/// Metrics of a Type 1 font in units of 1/1000 of the font size: the advance width of each
/// glyph, found by glyph name (with its leading slash) or by character code, and the kerning
/// pairs keyed by the two glyph names joined, as in "/A/C".
/// </summary>
internal class FontMetrics
{
	private readonly Dictionary<string, int> widthsByName = new Dictionary<string, int>();

	private readonly Dictionary<int, int> widthsByCode = new Dictionary<int, int>();

	private readonly Dictionary<string, int> kerningPairs = new Dictionary<string, int>();

	public Dictionary<string, int> KerningPairs
	{
		get
		{
			return this.kerningPairs;
		}
	}

	/// <summary>
	/// A code of -1 marks a glyph that the font's built-in encoding does not reach; it is found by
	/// name only. A later entry for the same name or code replaces the earlier one.
	/// </summary>
	public void Add(int width, int code, string name)
	{
		this.widthsByName[name] = width;
		if (code >= 0)
		{
			this.widthsByCode[code] = width;
		}
	}
}
