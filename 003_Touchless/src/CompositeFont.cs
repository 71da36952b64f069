/// <summary>
/// Wraps a font dictionary whose text uses two-byte codes. Characters become 16-bit glyph ids for
/// encoding and width measurement, and two-byte codes are turned back into text. Ids come from a
/// FontEncoding built from a stream entry, with a CidToGidMap from the first descendant dictionary
/// as the fallback; EnsureEncodings creates both lazily before any lookup. Widths come from a
/// cached table parsed from the descendant's width array, and ids missing from it get a default
/// width. Bounding box and height are read from descendant entries, and a missing or mistyped entry
/// yields zero rather than an exception.
/// </summary>
internal class CompositeFont : FontBase {
    private FontEncoding fontEncoding;
    private CidToGidMap cidToGidMap;
    private System.Collections.Generic.Dictionary<ushort, ushort> widths;

    internal override string Name {
        get {
            // The result is the name's value only when the entry is a PdfName. A missing entry or
            // an entry of any other type gives an empty string.
            PdfName name = this.avhz()[StringTable.bdnr(276001)] as PdfName;
            string result;
            if (name != null || this.avhz()[StringTable.bdnr(276001)] != null) {
                if (name != null) {
                    result = name.GetValue();
                } else {
                    result = "";
                }
            } else {
                result = "";
            }
            return result;
        }
    }

    internal override bool IsSymbolic {
        get {
            return false;
        }
    }

    internal override bool IsFixedWidth {
        get {
            return false;
        }
    }

    internal override System.Drawing.Rectangle BoundingBox {
        get {
            return this.GetDescendantBoundingBox();
        }
    }

    internal CompositeFont(PdfDictionary2 dictionary) : base(dictionary) {
        // Stores this wrapper in the Tag of avhz(), which links the dictionary object back to this
        // font.
        this.avhz().Tag = this;
    }

    internal override float GetCharWidth(char character, float fontSize) {
        ushort glyphId = this.GetGlyphId(character);
        // Widths are in thousandths of the font size. For example, a glyph width of 500 at size 12
        // gives 500 * 12 / 1000 = 6.
        return this.GetGlyphWidth(glyphId) * fontSize / 1000f;
    }

    internal override float GetScaledHeight(float fontSize) {
        System.Drawing.Rectangle rectangle = this.BoundingBox;
        float height = (float)rectangle.Height;
        // A zero height means the descendant bounding box was missing or unreadable. In that case
        // the height comes from a single number in the descendant's descriptor, which is itself 0
        // if absent.
        if (height == 0f) {
            height = this.GetDescendantHeight();
        }
        return height * fontSize / 1000f;
    }

    internal override float MeasureWidth(string text, float fontSize) {
        float result;
        if (string.IsNullOrEmpty(text)) {
            result = 0f;
        } else {
            float total = 0f;
            for (int i = 0; i < text.Length; i = 1 + i) {
                // GetCharWidth already applies the font size, so the sum needs no further scaling.
                total += this.GetCharWidth(text[i], fontSize);
            }
            result = total;
        }
        return result;
    }

    internal override float MeasureWidth(PdfString text, float fontSize) {
        byte[] codes = text.GetBytes();
        float total = 0f;
        // Each code is two bytes, high byte first. For example, bytes 0x01 0x2C give 256 + 44 =
        // 300. An odd trailing byte is ignored, because the loop stops at Length - 1.
        for (int i = 0; i < codes.Length - 1; i += 2) {
            ushort glyphId = (ushort)((int)codes[i] * 256 + (int)codes[i + 1]);
            total += (float)this.GetGlyphWidth(glyphId);
        }
        // The raw widths are summed first and scaled once at the end.
        return total * fontSize / 1000f;
    }

    internal override void SetEncodingName(string encodingName) {
    }

    internal override PdfString EncodeText(string text) {
        PdfString result;
        if (string.IsNullOrEmpty(text)) {
            result = new PdfString(new byte[0], false);
        } else {
            byte[] codes = new byte[text.Length * 2];
            for (int i = 0; i < text.Length; i = 1 + i) {
                ushort glyphId = this.GetGlyphId(text[i]);
                // Splits the id into a high byte and a low byte. For example, glyph 300 becomes 1
                // and 44. A character with no mapping gets id 0 and is written as two zero bytes.
                codes[i * 2] = (byte)((int)glyphId / 256);
                codes[i * 2 + 1] = (byte)((int)glyphId - (int)codes[i * 2] * 256);
            }
            result = new PdfString(codes, false);
        }
        return result;
    }

    internal override bool CanEncode(char character) {
        // Id 0 is treated as "no glyph" throughout this class, so any character that maps to 0
        // counts as not encodable.
        return (0 != this.GetGlyphId(character));
    }

    internal override string DecodeText(PdfString text) {
        string result;
        if (text != null) {
            this.EnsureEncodings();
            byte[] codes = text.GetBytes();
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(codes.Length / 2 + 1);
            for (int i = 0; i < codes.Length - 1; i += 2) {
                ushort glyphId = (ushort)((int)codes[i] * 256 + (int)codes[i + 1]);
                // Three lookups are tried in turn: a single character from the font encoding, then
                // a mapped string from it, then a character from the CID map. A code that none of
                // them resolve is dropped from the output.
                char c = this.fontEncoding.avko(glyphId);
                if ((int)c != 0) {
                    stringBuilder.Append(c);
                } else {
                    string mapped = this.fontEncoding.avkp(glyphId);
                    if (mapped != null) {
                        stringBuilder.Append(mapped);
                    } else {
                        c = this.cidToGidMap.avkd(glyphId);
                        if ((int)c != 0) {
                            stringBuilder.Append(c);
                        }
                    }
                }
            }
            result = stringBuilder.ToString();
        } else {
            result = "";
        }
        return result;
    }

    internal override void Reset() {
    }

    private float GetDescendantHeight() {
        try {
            // Any missing entry, a wrong type or an empty array throws inside the try, and the
            // catch turns that into a height of 0.
            PdfDictionary2 descendant = (this.avhz()[StringTable.bdnr(276026)] as PdfArray)[0] as PdfDictionary2;
            PdfDictionary2 descriptor = descendant[StringTable.bdnr(275978)] as PdfDictionary2;
            return (float)(descriptor[StringTable.bdnr(275993)] as PdfNumber).GetValue();
        } catch {
            return 0f;
        }
    }

    /// <summary>
    /// Reads four numbers from the descendant's nested dictionary into X, Y, Width and Height,
    /// truncating each to int. Any failure along the way returns an empty rectangle instead.
    /// </summary>
    private System.Drawing.Rectangle GetDescendantBoundingBox() {
        try {
            PdfDictionary2 descendant = (this.avhz()[StringTable.bdnr(275987)] as PdfArray)[0] as PdfDictionary2;
            PdfArray bbox = (descendant[StringTable.bdnr(276067)] as PdfDictionary2)[StringTable.bdnr(276082)] as PdfArray;
            System.Drawing.Rectangle rectangle = default(System.Drawing.Rectangle);
            rectangle.X = (int)(bbox[0] as PdfNumber).GetValue();
            rectangle.Y = (int)(bbox[1] as PdfNumber).GetValue();
            rectangle.Width = (int)(bbox[2] as PdfNumber).GetValue();
            rectangle.Height = (int)(bbox[3] as PdfNumber).GetValue();
            return rectangle;
        } catch {
        }
        return default(System.Drawing.Rectangle);
    }

    private System.Collections.Generic.Dictionary<ushort, ushort> GetWidths() {
        // Once built, the table is reused. A null result is not cached, so a missing array is
        // looked up again on the next call.
        if (this.widths != null) {
            return this.widths;
        }
        PdfArray descendants = this.avhz()[StringTable.bdnr(276043)] as PdfArray;
        if (descendants == null) {
            return null;
        }
        PdfDictionary2 descendant = descendants[0] as PdfDictionary2;
        if (descendant == null) {
            return null;
        }
        PdfArray entries = descendant[StringTable.bdnr(276059)] as PdfArray;
        if (entries == null) {
            return null;
        }
        this.widths = new System.Collections.Generic.Dictionary<ushort, ushort>();
        for (int i = 0; i < entries.Count; i = 1 + i) {
            PdfNumber first = entries[i] as PdfNumber;
            if (first != null) {
                // Two entry forms are accepted. "first last width" gives every id from first to
                // last inclusive the same width; for example, 10 12 500 sets ids 10, 11 and 12 to
                // 500. "first [w0 w1 ...]" gives consecutive ids their own widths; for example, 20
                // [300 400] sets 20 to 300 and 21 to 400.
                PdfObject next = entries[i + 1];
                if (next is PdfNumber) {
                    PdfNumber width = entries[i + 2] as PdfNumber;
                    if (width != null) {
                        ushort value = (ushort)width.GetValue();
                        for (ushort cid = (ushort)first.GetValue(); (int)cid <= (int)((ushort)(next as PdfNumber).GetValue()); cid += 1) {
                            this.widths.Add(cid, value);
                        }
                    }
                    // Skips the last id and the width of the range form; the loop's own increment
                    // then moves past the first id.
                    i += 2;
                } else {
                    if (next is PdfArray) {
                        ushort start = (ushort)first.GetValue();
                        PdfArray list = next as PdfArray;
                        for (ushort j = 0; j < (ushort)list.Count; j += 1) {
                            PdfNumber width = list[(int)j] as PdfNumber;
                            if (width != null) {
                                this.widths.Add((ushort)((int)start + (int)j), (ushort)width.GetValue());
                            }
                        }
                        // Skips the inner array. An entry whose follower is neither a number nor
                        // an array advances only by the loop increment.
                        i++;
                    }
                }
            }
        }
        return this.widths;
    }

    private int GetDefaultWidth() {
        PdfNumber defaultWidth = this.avhz()[StringTable.bdnr(276053)] as PdfNumber;
        int result;
        if (defaultWidth != null) {
            result = (int)defaultWidth.GetValue();
        } else {
            // Used when the default-width entry is missing or is not a number.
            result = 1000;
        }
        return result;
    }

    private int GetGlyphWidth(ushort glyphId) {
        System.Collections.Generic.Dictionary<ushort, ushort> dictionary = this.GetWidths();
        int result;
        // Falls back to the default width both when no table could be built and when the id has no
        // entry in it.
        if (dictionary != null) {
            if (dictionary.ContainsKey(glyphId)) {
                result = (int)dictionary[glyphId];
            } else {
                result = this.GetDefaultWidth();
            }
        } else {
            result = this.GetDefaultWidth();
        }
        return result;
    }

    private void EnsureEncodings() {
        if (this.fontEncoding == null) {
            // The font encoding is built once. The stream passed in may be null when that entry is
            // absent or is not a PdfStream2.
            this.fontEncoding = new FontEncoding(this.avhz()[StringTable.bdnr(276048)] as PdfStream2);
            PdfArray descendants = this.avhz()[StringTable.bdnr(276394)] as PdfArray;
            if (descendants != null) {
                PdfDictionary2 descendant = descendants[0] as PdfDictionary2;
                if (descendant != null) {
                    this.cidToGidMap = new CidToGidMap(descendant[StringTable.bdnr(276410)]);
                }
            }
        }
        // Outside the first check, so that if no descendant map was created, a map built from null
        // is still supplied. Later lookups can therefore rely on cidToGidMap being set.
        if (this.cidToGidMap == null) {
            this.cidToGidMap = new CidToGidMap(null);
        }
    }

    private ushort GetGlyphId(char character) {
        this.EnsureEncodings();
        ushort glyphId = this.fontEncoding.avkn(character);
        // A result of 0 from the font encoding is taken as a miss, and the CID map is consulted
        // instead.
        if (glyphId == 0) {
            glyphId = this.cidToGidMap.avkc(character);
        }
        return glyphId;
    }
}
