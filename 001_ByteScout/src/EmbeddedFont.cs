/*
 * Wraps a parsed font for PDF output. The constructor picks a FontSubsetter or TrueTypeFont parser
 * from the raw bytes and starts an empty FontFile that records which characters and glyphs are in
 * use. RegisterText must run over text before ToGlyphs, HasGlyph or Reset, because only registered
 * characters get glyph indices. Reset then fills the context dictionary with a descendant font
 * array, a descriptor holding the subset font stream and a ToUnicode CMap, all built from that
 * same recorded set. The width methods divide the parser's advance widths by 1000 and multiply by
 * the font size.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;

internal class EmbeddedFont : FontBackend {
    /// <summary>
    /// Parser for the font bytes. It stays null if FontFormatDetector accepts neither format, and
    /// every member that reads it would then throw NullReferenceException.
    /// </summary>
    readonly FontSubsetter _font;
    /// <summary>
    /// Holds the characters registered so far with their glyph indices, plus extra component
    /// glyphs; the CMap, the width array and the subset all read from it.
    /// </summary>
    readonly FontFile _usedCharacters;

    internal override string Name {
        get { return _font.FamilyName; }
    }

    internal override Rectangle BoundingBox {
        get { return _font.Bounds; }
    }

    internal override bool IsEmbeddable {
        get { return _font.IsBold; }
    }

    internal override bool IsSubsettable {
        get { return _font.MinX != 0; }
    }

    public EmbeddedFont(byte[] fontData, bool embed, bool compress, uint fontIndex) {
        if (FontFormatDetector.IsTrueTypeData(fontData)) {
            _font = new FontSubsetter(fontData, fontIndex);
        } else {
            if (FontFormatDetector.IsOpenTypeData(fontData)) {
                _font = new TrueTypeFont(fontData);
            }
        }
        _usedCharacters = new FontFile();

        // Stores this backend as the Tag of the dictionary that GetContext returns.
        GetContext().Tag = this;
    }

    /// <summary>
    /// Builds a CMap stream that maps each used glyph index back to its character, so text shown
    /// with ToGlyphs output can be extracted as Unicode.
    /// </summary>
    PdfObject GenerateToUnicode() {
        StringBuilder toUnicode = new StringBuilder(
            @"/CIDInit /ProcSet findresource begin
                12 dict begin
                begincmap
                /CIDSystemInfo
                << /Registry (Adobe)
                    /Ordering (UCS2)
                    /Supplement 0
                >> def
                /CMapName /Adobe-Identity-UCS2 def
                /CMapType 2 def
                1 begincodespacerange
                <0000><FFFF>
                endcodespacerange
                1 beginbfrange
                <0000><0000><0020>
                endloaded
                "
            );

        // The bfchar count and the loop below both use CharacterList.Count, so the declared count
        // matches the entries written; an empty list writes a count of 0 with no entries.
        toUnicode.Append(_usedCharacters.CharacterList.Count.ToString() + @" beginbfchar
            ");

        for (int i = 0; i < _usedCharacters.CharacterList.Count; i++) {
            toUnicode.Append('<');
            // The source code is the glyph index recorded for the character, matching the two-byte
            // glyph codes that MeasureString(PdfString) reads.
            toUnicode.Append(DataFormatting.FormatWordBytes(_usedCharacters.GetGlyphIndex(_usedCharacters.CharacterList[i])));
            toUnicode.Append(">");

            toUnicode.Append('<');
            // The destination is the character's own UTF-16 code unit.
            toUnicode.Append(DataFormatting.FormatWordBytes(_usedCharacters.CharacterList[i]));
            toUnicode.Append(@">
            ");
        }

        toUnicode.Append(@"endbfchar
            endcmap
            CMapName currentdict /CMap defineresource pop
            end
            end
            ");

        MemoryStream cmapStream = new MemoryStream();
        // ASCII encoding is enough here because the template and the numbers appended to it are
        // plain ASCII text.
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(toUnicode.ToString());
        cmapStream.Write(bytes, 0, bytes.Length);

        return new PdfStream(new PdfDictionary2(), cmapStream);
    }

    internal override PdfString ToGlyphs(string s) {
        return _usedCharacters.GetGlyphString(s);
    }

    internal override string ToText(PdfString arr) {
        return _usedCharacters.GetString(arr);
    }

    internal override float GetLineHeight(float p) {
        // Only the ascender is used; for example, an ascender of 900 at size 12 gives 900 * 12 /
        // 1000 = 10.8.
        return _font.Ascender * p / 1000;
    }

    /// <summary>
    /// Sums advance widths in font units and scales once at the end; for example, widths 500 and
    /// 250 at size 10 give 750 * 10 / 1000 = 7.5.
    /// </summary>
    internal override float MeasureString(string text, float fontSize) {
        float width = 0;
        int i = 0;
        while (i < text.Length) {
            width += _font.CharAdvanceWidth(text[i]);
            i++;
        }
        return width * fontSize / 1000;
    }

    /// <summary>
    /// Expects an even byte count of big-endian 16-bit glyph indices; an odd count throws
    /// IndexOutOfRangeException when reading arr[i + 1].
    /// </summary>
    internal override float MeasureString(PdfString text, float fontSize) {
        float width = 0;
        byte[] arr = text.GetBytes();
        int i = 0;
        while (i < arr.Length) {
            // For example, the bytes 0x01 and 0x2C give 1 * 256 + 44 = glyph 300.
            ushort v = (ushort)(arr[i] * 256 + arr[i + 1]);
            width += _font.GlyphAdvanceWidth(v);
            i += 2;
        }
        return width * fontSize / 1000;
    }

    internal override float GetCharWidth(char ch, float fontSize) {
        return _font.CharAdvanceWidth(ch) * fontSize / 1000;
    }

    /// <summary>
    /// Returns true only for characters that RegisterText has already recorded, not for every
    /// character the font covers.
    /// </summary>
    internal override bool HasGlyph(char ch) {
        return _usedCharacters.Contains(ch);
    }

    /// <summary>
    /// The descendant fonts and the ToUnicode map are built from the used set as it stands now, so
    /// Reset must follow every RegisterText call whose characters should reach the output.
    /// </summary>
    internal override void Reset() {
        PdfDictionary2 def = GetContext();

        def.Set("FontName", new PdfName(_font.FamilyName));
        // These are fixed values and are not read from the font.
        def.Set("FontFamily", new PdfName("Arial"));
        def.Set("FontWeight", new PdfName("400"));
        def.Set("FontStretch", new PdfName("Normal"));

        def.Set("FontData", GenerateDescendantFonts());
        def.Set("ToUnicode", GenerateToUnicode());
    }

    /// <summary>
    /// For each new character, looks up its glyph components. It stores the first component as the
    /// character's glyph and adds the rest as extra glyphs so the subset keeps them too. When the
    /// lookup returns null, nothing is recorded and HasGlyph stays false for that character.
    /// </summary>
    internal override void RegisterText(string text) {
        int i = 0;
        while (i < text.Length) {
            // Duplicate characters are skipped, so a character is looked up and stored only once.
            bool isRegistered = _usedCharacters.Contains(text[i]);
            if (!isRegistered) {
                ushort[] glyphIndices = _font.GetGlyphComponents(text[i]);
                if (glyphIndices != null) {
                    _usedCharacters.Add(text[i], glyphIndices[0]);
                    for (int j = 1; j < glyphIndices.Length; j++) {
                        _usedCharacters.AddGlyph(glyphIndices[j]);
                    }
                }
            }
            i++;
        }
    }

    /// <summary>
    /// Emits one pair for each used character: the glyph index, then a one-element array holding
    /// that glyph's advance width. For example, glyph 36 with width 667 adds 36 [667].
    /// </summary>
    PdfObject GenerateFontData() {
        PdfArray firstArray = new PdfArray();

        int i = 0;
        while (i < _usedCharacters.CharacterList.Count) {
            char ch = _usedCharacters.CharacterList[i];
            int glyphIndex = _usedCharacters.GetGlyphIndex(ch);

            firstArray.Add(new PdfNumber(glyphIndex));

            PdfArray widthArray = new PdfArray();
            widthArray.Add(new PdfNumber(_font.GlyphAdvanceWidth(glyphIndex)));

            firstArray.Add(widthArray);
            i++;
        }

        return firstArray;
    }

    /// <summary>
    /// Returns a one-element array holding a single font dictionary. That dictionary carries the
    /// family name, a sub-dictionary of two strings and a zero, the default advance, the descriptor
    /// and the per-glyph widths from GenerateFontData.
    /// </summary>
    PdfObject GenerateDescendantFonts() {
        PdfDictionary2 font = new PdfDictionary2();
        font.Set(ResourceStrings.Decode("", 62045), new PdfName(_font.FamilyName));

        PdfDictionary2 subDictionary = new PdfDictionary2();
        subDictionary.Set(ResourceStrings.Decode("", 58013), new PdfString(Encoding.ASCII.GetBytes(ResourceStrings.Decode("", 63498)), false));
        subDictionary.Set(ResourceStrings.Decode("", 62214), new PdfString(Encoding.ASCII.GetBytes(ResourceStrings.Decode("", 60314)), false));
        subDictionary.Set(ResourceStrings.Decode("", 61462), new PdfNumber(0d));
        font.Set(ResourceStrings.Decode("", 62485), subDictionary);

        // Reuses the decoded text from the sub-dictionary's first string, here written as a name
        // instead of a byte string.
        font.Set(ResourceStrings.Decode("", 62443), new PdfName(ResourceStrings.Decode("", 63498)));
        font.Set(ResourceStrings.Decode("", 61270), new PdfNumber(_font.DefaultAdvance));
        font.Set(ResourceStrings.Decode("", 61934), GenerateFontDescriptor());
        font.Set(ResourceStrings.Decode("", 58358), new PdfName(ResourceStrings.Decode("", 58958)));
        font.Set(ResourceStrings.Decode("", 58708), new PdfName(ResourceStrings.Decode("", 58538)));
        font.Set(ResourceStrings.Decode("", 61226), GenerateFontData());

        PdfArray fonts = new PdfArray();
        fonts.Add(font);
        return fonts;
    }

    /// <summary>
    /// Fills the metrics from the parser, then writes the font subset for the recorded glyph
    /// indices and characters, and embeds it as a stream.
    /// </summary>
    PdfDictionary2 GenerateFontDescriptor() {
        PdfDictionary2 fontDescriptor = new PdfDictionary2();

        fontDescriptor.Set("Ascent", new PdfNumber(_font.Ascender));
        fontDescriptor.Set("Descent", new PdfNumber(_font.Descender));
        fontDescriptor.Set("ItalicAngle", new PdfNumber(0d));
        fontDescriptor.Set("CapHeigh", new PdfNumber(32d));
        fontDescriptor.Set("FontName", new PdfName(_font.FamilyName));
        fontDescriptor.Set("Flags", new PdfNumber(_font.MinX));
        fontDescriptor.Set("FontWeight", new PdfNumber(_font.DefaultAdvance));
        fontDescriptor.Set("FontBBox", new PdfNumber(0d));
        fontDescriptor.Set("ToUnicode", new PdfName("Identity-H"));

        PdfArray fontArray = new PdfArray();
        // The bounds are written in the order X, Y, Width, Height.
        Rectangle fontBox = _font.Bounds;
        fontArray.Add(new PdfNumber(fontBox.X));
        fontArray.Add(new PdfNumber(fontBox.Y));
        fontArray.Add(new PdfNumber(fontBox.Width));
        fontArray.Add(new PdfNumber(fontBox.Height));

        fontDescriptor.Set("FontArray", fontArray);

        PdfDictionary2 controls = new PdfDictionary2();
        MemoryStream minimumFontStream = new MemoryStream();
        _font.WriteFontSubset(minimumFontStream, _usedCharacters.GetGlyphIndexArray(), _usedCharacters);
        // Length1 is taken from the stream's Length, which counts every byte written whatever the
        // current position is.
        controls.Set("Length1", new PdfNumber(minimumFontStream.Length));

        fontDescriptor.Set("FontDescriptor", new PdfStream(controls, minimumFontStream));

        return fontDescriptor;
    }
}
