/*
 * Wraps an embedded Type 1 font program as a font object. The constructor hands the raw bytes to
 * Type1FontParser and fills the dictionary returned by avhz with name, encoding, width and
 * descriptor entries. It then builds a char-to-code map and stores the raw bytes in a stream
 * attached to that dictionary. Measuring and encoding go through charCodes and the width array
 * written during construction, and widths are in thousandths of the font size. Decoding goes the
 * other way, through a StandardEncoding built on first use.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

internal class Type1Font : FontBase
{
    /// <summary>
    /// Maps each character to the single-byte code it is written with. When two codes yield the
    /// same character, the first one added is kept.
    /// </summary>
    private readonly Dictionary<char, byte> charCodes = new Dictionary<char, byte>();

    /// <summary>
    /// Created by DecodeText on its first call and reused after that.
    /// </summary>
    private StandardEncoding standardEncoding;

    internal override string Name => (avhz()[StringTable.bdnr(277014u)] as PdfName).GetValue();

    internal override bool IsVertical => false;

    /// <summary>
    /// True when the numeric entry inside that sub-dictionary is anything but zero.
    /// </summary>
    internal override bool HasCustomSpacing => !(((avhz()[StringTable.bdnr(277103u)] as PdfDictionary2)[StringTable.bdnr(277118u)] as PdfNumber).GetValue() == 0.0);

    internal override Rectangle BoundingBox {
        get {
            // The four values are read as x, y, width and height, the order WriteFontDescriptor
            // writes the parser's FontBox, and each is truncated to int.
            var box = (avhz()[StringTable.bdnr(277106u)] as PdfDictionary2)[StringTable.bdnr(277057u)] as PdfArray;
            var x = (int)(box[0] as PdfNumber).GetValue();
            var y = (int)(box[1] as PdfNumber).GetValue();
            var width = (int)(box[2] as PdfNumber).GetValue();
            var height = (int)(box[3] as PdfNumber).GetValue();
            return new Rectangle(x, y, width, height);
        }
    }

    internal Type1Font(byte[] fontData)
    {
        // The parser throws CacheErrorNine on malformed data, so a bad font fails here before
        // anything is written to the dictionary.
        var parser = new Type1FontParser(new BigEndianReader(fontData));
        InitDictionary(parser);
        // BuildCharMap reads the same encoding entries that WriteWidths used, which keeps codes in
        // charCodes aligned with the width slots.
        BuildCharMap(parser);
        var stream = new PdfStream2();
        // The first numeric entry records the full byte length of the font program; the other two
        // are set to zero.
        stream.Dictionary.Set(StringTable.bdnr(277082u), new PdfNumber(fontData.Length));
        stream.Dictionary.Set(StringTable.bdnr(277074u), new PdfNumber(0.0));
        stream.Dictionary.Set(StringTable.bdnr(277418u), new PdfNumber(0.0));
        MemoryStream memoryStream = stream.GetData();
        // Writing starts at offset 0, so the stream holds exactly the font bytes as given.
        memoryStream.Position = 0L;
        memoryStream.Write(fontData, 0, fontData.Length);
        ((PdfDictionary2)avhz()[StringTable.bdnr(277410u)]).Set(StringTable.bdnr(277425u), stream);
        // Tag links the dictionary back to this font object.
        avhz().Tag = this;
    }

    /// <summary>
    /// Renaming is ignored; Name always comes from the dictionary entry written during
    /// construction.
    /// </summary>
    internal override void ApplyFontName(string name)
    {
    }

    internal override bool HasGlyph(char c)
    {
        // Only characters placed in charCodes by BuildCharMap count as having glyphs.
        return charCodes.ContainsKey(c);
    }

    internal override float GetCharWidth(char c, float fontSize)
    {
        // Example: for code 66 with firstChar 32 and a stored width of 600, fontSize 10 reads slot
        // 34 and returns 600 × 10 / 1000 = 6. A character missing from charCodes, or whose slot is
        // not a number, returns 0.
        byte code = 0;
        if (charCodes.TryGetValue(c, out code))
        {
            var firstChar = (int)(avhz()[StringTable.bdnr(277386u)] as PdfNumber).GetValue();
            var width = (avhz()[StringTable.bdnr(277404u)] as PdfArray)[code - firstChar] as PdfNumber;
            if (width != null)
            {
                return (float)(width.GetValue() * fontSize / 1000.0);
            }
        }
        return 0f;
    }

    internal override float ScaleFromGlyphSpace(float value)
    {
        // Uses the bounding box height as the scale: a height of 1000 leaves the value unchanged,
        // and a height of 500 halves it.
        return BoundingBox.Height * value / 1000f;
    }

    internal override float MeasureString(string text, float fontSize)
    {
        // Unmapped characters add nothing, so an empty string measures 0.
        float total = 0f;
        for (var i = 0; i < text.Length; i++)
        {
            total += GetCharWidth(text[i], fontSize);
        }
        return total;
    }

    internal override float MeasureBytes(PdfString text, float fontSize)
    {
        // The bytes are already encoded, so each byte is used as a code directly instead of going
        // through charCodes.
        var widths = avhz()[StringTable.bdnr(277403u)] as PdfArray;
        var firstCharNumber = avhz()[StringTable.bdnr(277394u)] as PdfNumber;
        // Without this entry, codes index the width array from zero.
        var firstChar = 0;
        if (firstCharNumber != null)
        {
            firstChar = (int)firstCharNumber.GetValue();
        }
        var bytes = text.GetBytes();
        float total = 0f;
        for (var i = 0; i < bytes.Length; i++)
        {
            // Slots that are not numbers add nothing to the total.
            var width = widths[bytes[i] - firstChar] as PdfNumber;
            if (width != null)
            {
                total += (float)(width.GetValue() * fontSize / 1000.0);
            }
        }
        return total;
    }

    internal override PdfString EncodeText(string text)
    {
        // Null and empty text both give an empty byte string.
        if (string.IsNullOrEmpty(text))
        {
            return new PdfString(new byte[0], false);
        }
        // One byte per character; characters with no code keep the array's default of 0.
        var bytes = new byte[text.Length];
        for (var i = 0; i < text.Length; i++)
        {
            byte code = 0;
            if (charCodes.TryGetValue(text[i], out code))
            {
                bytes[i] = code;
            }
        }
        return new PdfString(bytes, false);
    }

    internal override string DecodeText(PdfString text)
    {
        if (text != null)
        {
            if (standardEncoding == null)
            {
                standardEncoding = new StandardEncoding(avhz()[StringTable.bdnr(277476u)]);
            }
            var stringBuilder = new StringBuilder();
            var bytes = text.GetBytes();
            for (var i = 0; i < bytes.Length; i++)
            {
                // Each byte is decoded on its own, so the output has one decoded piece per byte.
                stringBuilder.Append(standardEncoding.avkf(bytes[i]));
            }
            return stringBuilder.ToString();
        }
        // Null text yields an empty string instead of throwing.
        return "";
    }

    internal override void Reset()
    {
    }

    private void InitDictionary(Type1FontParser parser)
    {
        var dictionary = avhz();
        // Two fixed names and the parser's family name come first; the helpers below then add the
        // encoding, width and descriptor entries.
        dictionary.Set(StringTable.bdnr(277501u), new PdfName(StringTable.bdnr(277498u)));
        dictionary.Set(StringTable.bdnr(277495u), new PdfName(StringTable.bdnr(277455u)));
        dictionary.Set(StringTable.bdnr(277445u), new PdfName(parser.FontFamily));
        WriteEncoding(parser);
        WriteWidths(parser);
        WriteFontDescriptor(parser);
    }

    private void WriteFontDescriptor(Type1FontParser parser)
    {
        var descriptor = new PdfDictionary2();
        // The descriptor takes the height and Y of the parsed font box, fixed values 0 and 32, the
        // family name and the parsed leading as separate entries.
        descriptor.Set(StringTable.bdnr(277470u), new PdfNumber(parser.FontBox.Height));
        descriptor.Set(StringTable.bdnr(277461u), new PdfNumber(parser.FontBox.Y));
        descriptor.Set(StringTable.bdnr(277293u), new PdfNumber(0.0));
        descriptor.Set(StringTable.bdnr(277287u), new PdfNumber(32.0));
        descriptor.Set(StringTable.bdnr(277309u), new PdfName(parser.FontFamily));
        descriptor.Set(StringTable.bdnr(277302u), new PdfNumber(parser.Leading));
        descriptor.Set(StringTable.bdnr(277258u), new PdfNumber(0.0));
        descriptor.Set(StringTable.bdnr(277248u), new PdfName(StringTable.bdnr(277277u)));
        // The box array order is X, Y, Width, Height, which is the order BoundingBox reads back.
        var boxArray = new PdfArray();
        Rectangle fontBox = parser.FontBox;
        boxArray.Add(new PdfNumber(fontBox.X));
        boxArray.Add(new PdfNumber(fontBox.Y));
        boxArray.Add(new PdfNumber(fontBox.Width));
        boxArray.Add(new PdfNumber(fontBox.Height));
        descriptor.Set(StringTable.bdnr(277356u), boxArray);
        avhz().Set(StringTable.bdnr(277277u), descriptor);
    }

    private void WriteWidths(Type1FontParser parser)
    {
        var list = parser.GetEncodingEntries();
        var dictionary = parser.GetCharStringIndexes();
        var widths = new PdfArray();
        if (list != null)
        {
            // A first entry with code 0 gets no slot, matching WriteEncoding, which then takes
            // firstChar from the second entry. Example: entries (0,a), (65,A), (66,B) give two
            // slots, for A and B, with firstChar 65.
            var start = 0;
            if (list[0].Key == 0)
            {
                start++;
            }
            var value = 0;
            for (var i = start; i < list.Count; i++)
            {
                // Glyph names absent from the charstring table get width 0.
                if (!dictionary.TryGetValue(list[i].Value, out value))
                {
                    widths.Add(new PdfNumber(0.0));
                }
                else
                {
                    widths.Add(new PdfNumber(value));
                }
            }
        }
        else
        {
            // Without an encoding list, widths are looked up by glyph name for codes 32 through
            // 254. That gives 223 slots, starting at the firstChar of 32 that WriteEncoding
            // writes.
            var width = 0;
            for (byte code = 32; code < 255; code++)
            {
                var name = CharNameMap.GetName(ByteConverter.ByteToChar(code));
                if (!dictionary.TryGetValue(name, out width))
                {
                    widths.Add(new PdfNumber(0.0));
                }
                else
                {
                    widths.Add(new PdfNumber(width));
                }
            }
        }
        avhz().Set(StringTable.bdnr(277349u), widths);
    }

    private void WriteEncoding(Type1FontParser parser)
    {
        var list = parser.GetEncodingEntries();
        // A null list means the parser found a non-numeric encoding value; its token became
        // FontName and is stored as a plain name entry.
        if (list == null)
        {
            avhz().Set(StringTable.bdnr(277372u), new PdfName(parser.FontName));
        }
        else
        {
            var encoding = new PdfDictionary2();
            encoding.Set(StringTable.bdnr(277365u), new PdfName(StringTable.bdnr(277372u)));
            var differences = new PdfArray();
            // Example: entries (65, "A") and (66, "B") produce the array 65 /A 66 /B, one
            // number-name pair per entry in list order.
            for (var i = 0; i < list.Count; i++)
            {
                differences.Add(new PdfNumber(list[i].Key));
                differences.Add(new PdfName(list[i].Value));
            }
            encoding.Set(StringTable.bdnr(277362u), differences);
            avhz().Set(StringTable.bdnr(277372u), encoding);
        }
        if (list != null)
        {
            // firstChar skips a leading code-0 entry, matching the slot skipped in WriteWidths;
            // lastChar is the code of the final entry.
            int firstChar = list[0].Key;
            if (firstChar == 0)
            {
                firstChar = list[1].Key;
            }
            avhz().Set(StringTable.bdnr(277318u), new PdfNumber(firstChar));
            var dictionary = avhz();
            var lastCharKey = StringTable.bdnr(277336u);
            dictionary.Set(lastCharKey, new PdfNumber(list[list.Count - 1].Key));
            return;
        }
        // Without a list, the range defaults to 32 through 255.
        avhz().Set(StringTable.bdnr(277318u), new PdfNumber(32.0));
        avhz().Set(StringTable.bdnr(277336u), new PdfNumber(255.0));
    }

    private void BuildCharMap(Type1FontParser parser)
    {
        var list = parser.GetEncodingEntries();
        if (list != null)
        {
            for (var i = 0; i < list.Count; i++)
            {
                var value = list[i].Value;
                // Glyph names become characters through CharNameMap. If two codes name the same
                // character, the earlier code wins because later duplicates are skipped.
                var c = CharNameMap.GetChar(value);
                if (!charCodes.ContainsKey(c))
                {
                    charCodes.Add(c, (byte)list[i].Key);
                }
            }
        }
        else
        {
            // The loop stops before 255; each byte from 32 to 254 maps to the character
            // ByteConverter gives it.
            for (byte b = 32; b < 255; b = (byte)(b + 1))
            {
                var c2 = ByteConverter.ByteToChar(b);
                if (!charCodes.ContainsKey(c2))
                {
                    charCodes.Add(c2, b);
                }
            }
        }
    }
}
