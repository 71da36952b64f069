using System.Collections.Generic;

/// <summary>
/// The metrics of one standard font: glyph widths in thousandths of the em, by character code and
/// by glyph name (with its leading slash), and the pair adjustments in glyphCache, keyed by the
/// left and right glyph names joined ("/A/C").
/// </summary>
internal class GlyphMetrics
{
	internal Dictionary<string, int> glyphCache = new Dictionary<string, int>();

	private readonly Dictionary<int, int> widthsByCode = new Dictionary<int, int>();

	private readonly Dictionary<string, int> widthsByName = new Dictionary<string, int>();

	private readonly Dictionary<int, string> namesByCode = new Dictionary<int, string>();

	/// <summary>
	/// Adds a glyph. A code of -1 marks a glyph that has no place in the font's built-in encoding;
	/// it can be found by name only.
	/// </summary>
	public void Add(int width, int code, string name)
	{
		if (code != -1)
		{
			this.widthsByCode[code] = width;
			this.namesByCode[code] = name;
		}
		this.widthsByName[name] = width;
	}

	/// <summary>
	/// The width of the glyph the character's code selects in the font's built-in encoding, in
	/// thousandths of the em; 0 for a code the encoding leaves empty.
	/// </summary>
	public int GetWidth(char character)
	{
		int width;
		if (this.widthsByCode.TryGetValue(character, out width))
		{
			return width;
		}
		return 0;
	}

	/// <summary>
	/// The name (with its leading slash) of the glyph the code selects in the font's built-in
	/// encoding; null for a code the encoding leaves empty.
	/// </summary>
	public string GetName(int code)
	{
		string name;
		if (this.namesByCode.TryGetValue(code, out name))
		{
			return name;
		}
		return null;
	}

	/// <summary>
	/// The width of the named glyph (name with its leading slash) in thousandths of the em; -1 for
	/// a glyph the font does not have.
	/// </summary>
	public int GetWidth(string glyphName)
	{
		int width;
		if (this.widthsByName.TryGetValue(glyphName, out width))
		{
			return width;
		}
		return -1;
	}
}
