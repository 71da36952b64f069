/// <summary>
/// Wraps a font dictionary whose text uses one-byte codes. Characters are encoded through a
/// FontEncoding and then a StandardEncoding, and bytes are decoded through a three-step fallback.
/// Widths come from the dictionary's width array, indexed by code minus a first-code number. When
/// that array is absent, widths come from built-in metrics for a standard font recognised by
/// substrings of the lowercase name. The slant offset is computed once in the constructor and added
/// only to per-character widths taken from the width array.
/// </summary>
internal class StandardFont : FontBase {
    /// <summary>
    /// Extra width per unit of font size, added in GetCharWidth. It is zero when the descriptor or
    /// either of its two numbers is missing.
    /// </summary>
    private float slantOffset;
    private StandardEncoding standardEncoding;
    private FontEncoding fontEncoding;

    internal StandardFont(PdfDictionary2 dictionary) : base(dictionary) {
        // Stores this wrapper in the Tag of avhz(), as the composite font does.
        avhz().Tag = this;
        this.slantOffset = this.ComputeSlantOffset();
    }

    private float ComputeSlantOffset() {
        float result;
        if (this.avhz()[StringTable.bdnr(274808)] is PdfDictionary2 || this.avhz()[StringTable.bdnr(274808)] != null) {
            PdfDictionary2 descriptor = this.avhz()[StringTable.bdnr(274808)] as PdfDictionary2;
            PdfNumber angle = descriptor[StringTable.bdnr(274767)] as PdfNumber;
            PdfNumber size = descriptor[StringTable.bdnr(274755)] as PdfNumber;
            if (angle != null && size != null) {
                // Computes |size / 1000 * tan(angle in radians / 6)|. For example, a size of 600
                // and an angle of -12 give |0.6 * tan(-2 degrees)|, which is about 0.021.
                result = (float)System.Math.Abs(size.GetValue() / 1000.0 * System.Math.Tan(angle.GetValue() * 3.141592653589793 / 180.0 / 6.0));
            } else {
                result = 0f;
            }
        } else {
            result = 0f;
        }
        return result;
    }

    internal override string Name {
        get {
            PdfName name = this.avhz()[StringTable.bdnr(274779)] as PdfName;
            string result;
            // Only a PdfName entry yields a name. Any other type, or a missing entry, gives an
            // empty string, which matches no standard font in TryGetStandardFont.
            if (name != null || this.avhz()[StringTable.bdnr(274779)] != null) {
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
            return this.GetBoundingBox();
        }
    }

    internal override void SetEncodingName(string encodingName) {
    }

    internal override PdfString EncodeText(string text) {
        PdfString result;
        if (string.IsNullOrEmpty(text)) {
            result = new PdfString(new byte[0], false);
        } else {
            // Writes one byte per character. A character with no code in either encoding is
            // written as 0.
            byte[] codes = new byte[text.Length];
            for (int i = 0; i < text.Length; i = 1 + i) {
                codes[i] = this.GetCharCode(text[i]);
            }
            result = new PdfString(codes, false);
        }
        return result;
    }

    internal override bool CanEncode(char character) {
        // A code of 0 is treated as "cannot encode", the same test EncodeText would otherwise
        // silently write as 0.
        return ((int)this.GetCharCode(character) != 0);
    }

    internal override string DecodeText(PdfString text) {
        string result;
        if (text != null) {
            // Encodings are created lazily, so decoding works even when nothing has been encoded
            // before.
            this.EnsureEncodings();
            byte[] codes = text.GetBytes();
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(codes.Length);
            for (int i = 0; i < codes.Length; i = 1 + i) {
                // Each byte is resolved on its own: first a single character from the font
                // encoding, then a mapped string from it, then a character from the standard
                // encoding. A byte that none of them resolve is dropped.
                char c = this.fontEncoding.avko(codes[i]);
                if ((int)c != 0) {
                    stringBuilder.Append(c);
                } else {
                    string mapped = this.fontEncoding.avkp(codes[i]);
                    if (mapped != null) {
                        stringBuilder.Append(mapped);
                    } else {
                        char c2 = this.standardEncoding.avkf(codes[i]);
                        if ((int)c2 != 0) {
                            stringBuilder.Append(c2);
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

    internal override float GetScaledHeight(float fontSize) {
        // Heights are in thousandths of the font size. For example, a bounding-box height of 1000
        // at size 10 gives 10.
        return (float)this.BoundingBox.Height * fontSize / 1000f;
    }

    internal override float MeasureWidth(string text, float fontSize) {
        float result;
        if (string.IsNullOrEmpty(text)) {
            result = 0f;
        } else {
            float total = 0f;
            for (int i = 0; i < text.Length; i = 1 + i) {
                total += this.GetCharWidth(text[i], fontSize);
            }
            result = total;
        }
        return result;
    }

    internal override float MeasureWidth(PdfString text, float fontSize) {
        // With a width array, each byte indexes it at code minus first code. For example, a first
        // code of 32 and byte 65 read entry 33. The first code defaults to 0 when its entry is
        // missing, and entries that are not numbers add nothing.
        PdfArray widths = this.avhz()[StringTable.bdnr(276140)] as PdfArray;
        byte[] codes = text.GetBytes();
        float result;
        if (widths != null) {
            float total = 0f;
            PdfNumber firstChar = this.avhz()[StringTable.bdnr(276139)] as PdfNumber;
            int firstCode = 0;
            if (firstChar != null) {
                firstCode = (int)firstChar.GetValue();
            }
            for (int i = 0; i < codes.Length; i = 1 + i) {
                PdfNumber width = widths[codes[i] - firstCode] as PdfNumber;
                if (width != null) {
                    total += (float)width.GetValue();
                }
            }
            // Unlike GetCharWidth, this path does not add the slant offset.
            result = total * fontSize / 1000f;
        } else {
            Bytescout.PDF.StandardFonts standardFont;
            if (this.TryGetStandardFont(out standardFont)) {
                LookupBase metrics = this.GetMetrics(standardFont);
                float total = 0f;
                // Without a width array, the bytes are decoded back to characters and measured
                // with the built-in metrics. The result is 0 if the name matches no standard font.
                string decoded = this.DecodeText(text);
                for (int j = 0; j < decoded.Length; j = 1 + j) {
                    total += metrics.GetCharWidth(decoded[j]);
                }
                result = total * fontSize / 1000f;
            } else {
                result = 0f;
            }
        }
        return result;
    }

    internal override float GetCharWidth(char character, float fontSize) {
        PdfArray widths = this.avhz()[StringTable.bdnr(276157)] as PdfArray;
        float result;
        if (widths != null) {
            PdfNumber firstChar = this.avhz()[StringTable.bdnr(276148)] as PdfNumber;
            int firstCode = 0;
            if (firstChar != null) {
                firstCode = (int)firstChar.GetValue();
            }
            // GetCharCode gives the byte code, which indexes the width array after subtracting the
            // first code.
            PdfNumber width = widths[this.GetCharCode(character) - firstCode] as PdfNumber;
            if (width != null) {
                // For example, width 600 at size 10 with a slant offset of 0.02 gives 600 * 10 /
                // 1000 + 0.02 * 10 = 6.2.
                result = (float)(width.GetValue() * fontSize / 1000.0 + this.slantOffset * fontSize);
            } else {
                result = 0f;
            }
        } else {
            Bytescout.PDF.StandardFonts standardFont;
            if (this.TryGetStandardFont(out standardFont)) {
                // Built-in metrics are also in thousandths of the font size, and no slant offset
                // is added on this path.
                result = this.GetMetrics(standardFont).__n9ca7a85dd23d949e5b91322b(character) * fontSize / 1000f;
            } else {
                result = 0f;
            }
        }
        return result;
    }

    /// <summary>
    /// Tries three sources in turn: the descriptor's four-number array, the built-in bounds for a
    /// recognised standard font, and an empty rectangle.
    /// </summary>
    private System.Drawing.Rectangle GetBoundingBox() {
        PdfDictionary2 descriptor = this.avhz()[StringTable.bdnr(276110)] as PdfDictionary2;
        if (descriptor != null) {
            PdfArray bbox = descriptor[StringTable.bdnr(276125)] as PdfArray;
            if (bbox != null) {
                System.Drawing.Rectangle rectangle = default(System.Drawing.Rectangle);
                // If an element is missing or not a number, the fields set before the failure keep
                // their values, the rest stay 0, and that partial rectangle is still returned.
                try {
                    rectangle.X = (int)(bbox[0] as PdfNumber).GetValue();
                    rectangle.Y = (int)(bbox[1] as PdfNumber).GetValue();
                    rectangle.Width = (int)(bbox[2] as PdfNumber).GetValue();
                    rectangle.Height = (int)(bbox[3] as PdfNumber).GetValue();
                } catch {
                }
                return rectangle;
            }
        }
        Bytescout.PDF.StandardFonts standardFont;
        if (this.TryGetStandardFont(out standardFont)) {
            return StandardFontBoundsTable.aurk(standardFont);
        }
        return default(System.Drawing.Rectangle);
    }

    private bool TryGetStandardFont(out Bytescout.PDF.StandardFonts standardFont) {
        // Matching is by substring of the lowercase name, and the first match wins. The first two
        // keys return their font regardless of any style words.
        string text = this.Name.ToLower();
        if (text.Contains(StringTable.bdnr(276118))) {
            standardFont = Bytescout.PDF.StandardFonts.Symbol;
            return true;
        }
        if (text.Contains(StringTable.bdnr(276205))) {
            standardFont = Bytescout.PDF.StandardFonts.ZapfDingbats;
            return true;
        }
        // Bold is set by one key, and italic by either of two keys. Both flags are applied only
        // within the family found afterwards.
        bool isBold = text.Contains(StringTable.bdnr(276194));
        bool isItalic = false;
        if (text.Contains(StringTable.bdnr(276223)) || text.Contains(StringTable.bdnr(276215))) {
            isItalic = true;
        }
        // Families are tried in a fixed order (Courier, then Helvetica, then Times). A name
        // containing more than one family key resolves to the earliest in that order.
        if (text.Contains(StringTable.bdnr(276174))) {
            if (isBold && isItalic) {
                standardFont = Bytescout.PDF.StandardFonts.CourierBoldOblique;
                return true;
            }
            if (isBold) {
                standardFont = Bytescout.PDF.StandardFonts.CourierBold;
                return true;
            }
            if (isItalic) {
                standardFont = Bytescout.PDF.StandardFonts.CourierOblique;
            } else {
                standardFont = Bytescout.PDF.StandardFonts.Courier;
            }
            return true;
        }
        if (text.Contains(StringTable.bdnr(276166))) {
            if (isBold && isItalic) {
                standardFont = Bytescout.PDF.StandardFonts.HelveticaBoldOblique;
                return true;
            }
            if (isBold) {
                standardFont = Bytescout.PDF.StandardFonts.HelveticaBold;
                return true;
            }
            if (isItalic) {
                standardFont = Bytescout.PDF.StandardFonts.HelveticaOblique;
            } else {
                standardFont = Bytescout.PDF.StandardFonts.Helvetica;
            }
            return true;
        }
        if (!text.Contains(StringTable.bdnr(276184))) {
            // No family matched. The out value is Helvetica, but false tells callers not to use
            // it, and the width and bounds paths then return 0 or an empty rectangle.
            standardFont = Bytescout.PDF.StandardFonts.Helvetica;
            return false;
        }
        if (isBold && isItalic) {
            standardFont = Bytescout.PDF.StandardFonts.TimesBoldItalic;
            return true;
        }
        if (isBold) {
            standardFont = Bytescout.PDF.StandardFonts.TimesBold;
            return true;
        }
        if (isItalic) {
            standardFont = Bytescout.PDF.StandardFonts.TimesItalic;
        } else {
            standardFont = Bytescout.PDF.StandardFonts.Times;
        }
        return true;
    }

    private LookupBase GetMetrics(Bytescout.PDF.StandardFonts standardFont) {
        // Each of the thirteen listed fonts has its own provider. ZapfDingbats, which has no case
        // here, falls to the default and gets the same provider as Helvetica.
        switch (standardFont) {
            case Bytescout.PDF.StandardFonts.Courier: {
                return ProviderRegistry.FirstProvider;
            }
            case Bytescout.PDF.StandardFonts.CourierBold: {
                return ProviderRegistry.SecondProvider;
            }
            case Bytescout.PDF.StandardFonts.CourierBoldOblique: {
                return ProviderRegistry.ThirdProvider;
            }
            case Bytescout.PDF.StandardFonts.CourierOblique: {
                return ProviderRegistry.FourthProvider;
            }
            case Bytescout.PDF.StandardFonts.Helvetica: {
                return ProviderRegistry.FifthProvider;
            }
            case Bytescout.PDF.StandardFonts.HelveticaBold: {
                return ProviderRegistry.SixthProvider;
            }
            case Bytescout.PDF.StandardFonts.HelveticaBoldOblique: {
                return ProviderRegistry.SeventhProvider;
            }
            case Bytescout.PDF.StandardFonts.HelveticaOblique: {
                return ProviderRegistry.EighthProvider;
            }
            case Bytescout.PDF.StandardFonts.Symbol: {
                return ProviderRegistry.NinthProvider;
            }
            case Bytescout.PDF.StandardFonts.Times: {
                return ProviderRegistry.TenthProvider;
            }
            case Bytescout.PDF.StandardFonts.TimesBold: {
                return ProviderRegistry.EleventhProvider;
            }
            case Bytescout.PDF.StandardFonts.TimesBoldItalic: {
                return ProviderRegistry.TwelfthProvider;
            }
            case Bytescout.PDF.StandardFonts.TimesItalic: {
                return ProviderRegistry.ThirteenthProvider;
            }
            default: {
                return ProviderRegistry.FifthProvider;
            }
        }
    }

    private void EnsureEncodings() {
        // Both encodings are created together under one check, so after the first call neither
        // field is null for the lookups in GetCharCode and DecodeText.
        if (this.standardEncoding == null) {
            this.standardEncoding = new StandardEncoding(this.avhz()[StringTable.bdnr(276182)]);
            this.fontEncoding = new FontEncoding(this.avhz()[StringTable.bdnr(276015)] as PdfStream2);
        }
    }

    private byte GetCharCode(char character) {
        this.EnsureEncodings();
        // A result of 0 from the font encoding is taken as a miss, and the standard encoding is
        // tried. The final cast keeps only the low 8 bits; for example, 0x141 becomes 0x41.
        ushort code = this.fontEncoding.avkn(character);
        if (code == 0) {
            code = this.standardEncoding.avkg(character);
        }
        return (byte)code;
    }
}
