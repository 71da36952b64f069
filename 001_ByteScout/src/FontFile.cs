using System.Collections.Generic;

/// <summary>
/// The characters an embedded font has been used for, each with the glyph that draws it, and the
/// extra glyphs those glyphs are built from. It decides what a font subset keeps, and turns text
/// into two-byte glyph codes (Identity encoding) and back.
/// </summary>
internal class FontFile
{
	private readonly List<char> characters = new List<char>();

	private readonly Dictionary<char, ushort> glyphsByCharacter = new Dictionary<char, ushort>();

	private readonly Dictionary<ushort, char> charactersByGlyph = new Dictionary<ushort, char>();

	private readonly List<ushort> extraGlyphs = new List<ushort>();

	/// <summary>
	/// The used characters in the order they were added. Building a cmap sorts this list.
	/// </summary>
	public List<char> CharacterList
	{
		get
		{
			return this.characters;
		}
	}

	/// <summary>
	/// Records that the character is drawn by the glyph. A character added before keeps its first
	/// glyph.
	/// </summary>
	public void Add(char character, ushort glyph)
	{
		if (this.glyphsByCharacter.ContainsKey(character))
		{
			return;
		}
		this.characters.Add(character);
		this.glyphsByCharacter[character] = glyph;
		if (!this.charactersByGlyph.ContainsKey(glyph))
		{
			this.charactersByGlyph[glyph] = character;
		}
	}

	/// <summary>
	/// Records a glyph the subset needs without a character of its own, such as a component of a
	/// composite glyph.
	/// </summary>
	public void AddGlyph(ushort glyph)
	{
		if (!this.extraGlyphs.Contains(glyph))
		{
			this.extraGlyphs.Add(glyph);
		}
	}

	public bool Contains(char character)
	{
		return this.glyphsByCharacter.ContainsKey(character);
	}

	/// <summary>
	/// The glyph of a used character; 0 (the missing-glyph glyph) for any other character.
	/// </summary>
	public ushort GetGlyphIndex(char character)
	{
		ushort glyph;
		if (this.glyphsByCharacter.TryGetValue(character, out glyph))
		{
			return glyph;
		}
		return 0;
	}

	/// <summary>
	/// Every glyph the subset keeps, in ascending order: glyph 0, the glyphs of the used characters
	/// and the extra glyphs.
	/// </summary>
	public ushort[] GetGlyphIndexArray()
	{
		SortedSet<ushort> glyphs = new SortedSet<ushort>();
		glyphs.Add(0);
		foreach (ushort glyph in this.glyphsByCharacter.Values)
		{
			glyphs.Add(glyph);
		}
		foreach (ushort glyph in this.extraGlyphs)
		{
			glyphs.Add(glyph);
		}
		ushort[] result = new ushort[glyphs.Count];
		glyphs.CopyTo(result);
		return result;
	}

	/// <summary>
	/// The text as a string of two-byte glyph codes, high byte first, written in hex.
	/// </summary>
	public PdfString GetGlyphString(string text)
	{
		byte[] bytes = new byte[text.Length * 2];
		for (int i = 0; i < text.Length; i++)
		{
			ushort glyph = this.GetGlyphIndex(text[i]);
			bytes[i * 2] = (byte)(glyph >> 8);
			bytes[i * 2 + 1] = (byte)glyph;
		}
		return new PdfString(bytes, true);
	}

	/// <summary>
	/// The text of a string of two-byte glyph codes. Codes of glyphs no used character has are
	/// left out, as is a last odd byte.
	/// </summary>
	public string GetString(PdfString glyphCodes)
	{
		byte[] bytes = glyphCodes.GetBytes();
		System.Text.StringBuilder text = new System.Text.StringBuilder(bytes.Length / 2);
		for (int i = 0; i + 1 < bytes.Length; i += 2)
		{
			char character;
			if (this.charactersByGlyph.TryGetValue((ushort)(bytes[i] << 8 | bytes[i + 1]), out character))
			{
				text.Append(character);
			}
		}
		return text.ToString();
	}
}
