using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

    partial class PdfImageEncoder
    {
        /// <summary>
        /// Turns the BMP file in the stream into the image stream's data for the filter, and adds the
        /// colour space, bits per component, filter, decode parameters and length to the dictionary;
        /// /Mask and /Decode are rewritten for the new samples (8-bit RGB or gray, or 1-bit for masks
        /// and CCITT). CCITT means Group 4.
        /// </summary>
        private byte[] EncodeImageData(ref MemoryStream stream, int pixelWidth, int pixelHeight)
        {
            byte[] buffer;
            byte[] header = new byte[4];
            // A BMP file header keeps the four-byte little-endian offset of the pixel data at byte
            // 10. That offset is read here, before the switch, for the branches that copy raw
            // pixels.
            stream.Seek(10L, SeekOrigin.Begin);
            stream.Read(header, 0, 4);
            switch (filter)
            {
                case ImageFilter.RLE:
                case ImageFilter.ASCII85:
                case ImageFilter.NONE:
                case ImageFilter.FLATE:
                case ImageFilter.LZW:
                {
                    int pixelOffset = BitConverter.ToInt32(header, 0);
                    // Everything from the pixel offset to the end of the stream is taken as pixel
                    // data. This assumes the offset lies within the stream.
                    buffer = new byte[stream.Length - pixelOffset];
                    stream.Position = pixelOffset;
                    stream.Read(buffer, 0, buffer.Length);
                    // The stream is passed by ref, and the caller's stream ends up closed on every
                    // path.
                    stream.Close();
                    // Masks become 1-bit gray, and images that carry a mask become 8-bit gray. All
                    // others stay 8-bit RGB, with the blue-green-red byte order of BMP swapped to
                    // RGB.
                    if (isMask)
                    {
                        add.Add("/ColorSpace", "/DeviceGray");
                        add.Add("/BitsPerComponent", "1");
                        buffer = ToMonochrome(buffer, pixelWidth, pixelHeight);
                    }
                    else if (hasMask)
                    {
                        add.Add("/ColorSpace", "/DeviceGray");
                        add.Add("/BitsPerComponent", "8");
                        buffer = ToGrayscale(buffer, pixelWidth, pixelHeight);
                    }
                    else
                    {
                        add.Add("/ColorSpace", "/DeviceRGB");
                        add.Add("/BitsPerComponent", "8");
                        buffer = SwapRedBlue(buffer, pixelWidth, pixelHeight);
                    }
                    // Only one of these blocks runs because filter holds a single value. NONE
                    // falls through all of them and is written unfiltered.
                    if (filter == ImageFilter.RLE)
                    {
                        add.Add("/Filter", "/RunLengthDecode");
                        buffer = RunLengthCodec.EncodeRunLength(buffer);
                    }
                    if (filter == ImageFilter.ASCII85)
                    {
                        add.Add("/Filter", "/ASCII85Decode");
                        buffer = Ascii85Filter.Encode(buffer);
                    }
                    if (filter == ImageFilter.FLATE)
                    {
                        add.Add("/Filter", "/FlateDecode");
                        // The ref parameter is pointed at a new stream here, so the caller's
                        // variable ends up holding this compressed stream, closed, instead of the
                        // BMP stream.
                        stream = new MemoryStream();
                        ZlibCompressor deflateWriter = new ZlibCompressor(stream, 5);
                        deflateWriter.Write(buffer, 0, buffer.Length);
                        deflateWriter.Finish();
                        // MemoryStream.ToArray still returns the data after Close, but reading
                        // before closing keeps the order independent of that.
                        buffer = stream.ToArray();
                        stream.Close();
                    }
                    if (filter == ImageFilter.LZW)
                    {
                        buffer = LzwCodec.Encode(buffer);
                        add.Add("/Filter", "/LZWDecode");
                        // Any existing /DecodeParms entry is dropped first, so the dictionary ends
                        // up with exactly one entry. EarlyChange 0 tells a PDF reader to widen LZW
                        // codes as late as possible instead of one code early, which is the
                        // default of 1.
                        if (add["/DecodeParms"] != null)
                        {
                            add.Remove("/DecodeParms");
                        }
                        add.Add("/DecodeParms", "<</EarlyChange 0>>");
                    }
                    // /Length is set only after the filter runs, so it counts the encoded bytes
                    // that go into the PDF stream.
                    add.Add("/Length", buffer.Length.ToString());
                    if (add["/Mask"] != null && PdfUtil.StartsWithChar(add["/Mask"], '['))
                    {
                        string maskText = add["/Mask"];
                        maskText = maskText.Substring(1, maskText.Length - 2).Trim();
                        // Runs of spaces are collapsed so that Split yields no empty parts. An
                        // empty part would make double.Parse throw.
                        while (maskText.IndexOf("  ") > -1)
                        {
                            maskText = maskText.Replace("  ", " ");
                        }
                        List<double> maskValues = new List<double>();
                        foreach (string part in maskText.Split(' '))
                        {
                            // AllowDecimalPoint alone accepts no sign, exponent or surrounding
                            // spaces, so a negative or exponent value throws FormatException.
                            maskValues.Add(double.Parse(part, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo));
                        }
                        if (maskValues.Count == 2)
                        {
                            // A two-value key [0 0] or [1 1] is widened to the matching extreme
                            // for all three output components.
                            if (maskValues[0] == 0.0 && maskValues[1] == 0.0)
                            {
                                add["/Mask"] = "[0 0 0 0 0 0]";
                            }
                            else if (maskValues[0] == 1.0 && maskValues[1] == 1.0)
                            {
                                add["/Mask"] = "[255 255 255 255 255 255]";
                            }
                            else if (maskValues[0] > 0.0 && maskValues[1] > 0.0 && maskValues[0] <= 255.0 && maskValues[1] <= 255.0)
                            {
                                string low = maskValues[0].ToString();
                                string high = maskValues[1].ToString();
                                add["/Mask"] = "[" + low + " " + low + " " + low + " " + high + " " + high + " " + high + "]";
                            }
                            else if (originalObject.Dictionary.ColorSpace.IndexOf("/G") > -1 || originalObject.Dictionary.ColorSpace.IndexOf("/DeviceGray") > -1)
                            {
                                // Sample values are multiplied by 8 / BitsPerComponent using
                                // integer division: 1 bit gives 8, 2 gives 4, 4 gives 2 and 8
                                // gives 1. For example, a 4-bit key [3 5] becomes [6 10 6 10 6
                                // 10]. At 16 bits the factor is 0, and at 0 bits the division
                                // throws DivideByZeroException.
                                int scale = 8 / originalObject.Dictionary.BitsPerComponent;
                                string low = (maskValues[0] * scale).ToString(CultureInfo.InvariantCulture);
                                string high = (maskValues[1] * scale).ToString(CultureInfo.InvariantCulture);
                                add["/Mask"] = "[" + low + " " + high + " " + low + " " + high + " " + low + " " + high + "]";
                            }
                            else
                            {
                                string palette = originalObject.Dictionary.ColorSpace;
                                int components = 0;
                                // The base colour space of the indexed source decides how many
                                // bytes each palette entry holds. Anything other than gray or CMYK
                                // is read as three components.
                                if (palette.IndexOf("/DeviceGray") > -1)
                                {
                                    components = 1;
                                }
                                else if (palette.IndexOf("/DeviceCMYK") > -1)
                                {
                                    components = 4;
                                }
                                else
                                {
                                    components = 3;
                                }
                                // Only the hex lookup string between the first '<' and the next
                                // '>' is kept. With no '>' the second Substring gets length -1 and
                                // throws.
                                palette = palette.Substring(palette.IndexOf("<") + 1);
                                palette = palette.Substring(0, palette.IndexOf(">"));
                                // A palette entry takes two hex digits per component, so its
                                // offset is index * 2 * components. For example, RGB index 3
                                // starts at character 18 and spans 6 characters. An index past the
                                // table makes Substring throw ArgumentOutOfRangeException.
                                int entryOffset = (int)(maskValues[0] * 2.0 * components);
                                string entry = palette.Substring(entryOffset, components * 2);
                                int redLow = 0;
                                int greenLow = 0;
                                int blueLow = 0;
                                int redHigh = 0;
                                int greenHigh = 0;
                                int blueHigh = 0;
                                if (components == 4)
                                {
                                    int cyan = int.Parse(entry.Substring(0, 2), NumberStyles.AllowHexSpecifier);
                                    int magenta = int.Parse(entry.Substring(2, 2), NumberStyles.AllowHexSpecifier);
                                    int yellow = int.Parse(entry.Substring(4, 2), NumberStyles.AllowHexSpecifier);
                                    int black = int.Parse(entry.Substring(6, 2), NumberStyles.AllowHexSpecifier);
                                    int lightness = 255 - black;
                                    // CMYK maps to RGB as (255 - K) * (255 - C) / 255 in integer
                                    // arithmetic. For example, C = 0x40 and K = 0x80 give 127 *
                                    // 191 / 255 = 95.
                                    redLow = lightness * (255 - cyan) / 255;
                                    greenLow = lightness * (255 - magenta) / 255;
                                    blueLow = lightness * (255 - yellow) / 255;
                                }
                                else if (components == 1)
                                {
                                    int gray = int.Parse(entry, NumberStyles.AllowHexSpecifier);
                                    blueLow = gray;
                                    greenLow = gray;
                                    redLow = gray;
                                }
                                else
                                {
                                    redLow = int.Parse(entry.Substring(0, 2), NumberStyles.AllowHexSpecifier);
                                    greenLow = int.Parse(entry.Substring(2, 2), NumberStyles.AllowHexSpecifier);
                                    blueLow = int.Parse(entry.Substring(4, 2), NumberStyles.AllowHexSpecifier);
                                }
                                entryOffset = (int)(maskValues[1] * 2.0 * components);
                                entry = palette.Substring(entryOffset, components * 2);
                                if (components == 4)
                                {
                                    int cyan = int.Parse(entry.Substring(0, 2), NumberStyles.AllowHexSpecifier);
                                    int magenta = int.Parse(entry.Substring(2, 2), NumberStyles.AllowHexSpecifier);
                                    int yellow = int.Parse(entry.Substring(4, 2), NumberStyles.AllowHexSpecifier);
                                    int black = int.Parse(entry.Substring(6, 2), NumberStyles.AllowHexSpecifier);
                                    int lightness = 255 - black;
                                    redHigh = lightness * (255 - cyan) / 255;
                                    greenHigh = lightness * (255 - magenta) / 255;
                                    blueHigh = lightness * (255 - yellow) / 255;
                                }
                                else if (components == 1)
                                {
                                    int gray = int.Parse(entry, NumberStyles.AllowHexSpecifier);
                                    blueHigh = gray;
                                    greenHigh = gray;
                                    redHigh = gray;
                                }
                                else
                                {
                                    redHigh = int.Parse(entry.Substring(0, 2), NumberStyles.AllowHexSpecifier);
                                    greenHigh = int.Parse(entry.Substring(2, 2), NumberStyles.AllowHexSpecifier);
                                    blueHigh = int.Parse(entry.Substring(4, 2), NumberStyles.AllowHexSpecifier);
                                }
                                add["/Mask"] = "[" + redLow.ToString() + " " + redHigh.ToString() + " " + greenLow.ToString() + " " + greenHigh.ToString() + " " + blueLow.ToString() + " " + blueHigh.ToString() + "]";
                            }
                        }
                        else if (maskValues.Count == 8)
                        {
                            // An eight-value key is read as CMYK min/max pairs: even indices are
                            // the lows and odd indices the highs. Each bound is converted to RGB
                            // with the same lightness formula as the palette entries.
                            int scale = 8 / originalObject.Dictionary.BitsPerComponent;
                            int lowLightness = (int)(255.0 - (maskValues[6] * scale));
                            int redLow = (int)((lowLightness * (255.0 - (maskValues[0] * scale))) / 255.0);
                            int greenLow = (int)((lowLightness * (255.0 - (maskValues[2] * scale))) / 255.0);
                            int blueLow = (int)((lowLightness * (255.0 - (maskValues[4] * scale))) / 255.0);
                            int highLightness = 255 - (int)maskValues[7] * scale;
                            int redHigh = (int)((highLightness * (255.0 - (maskValues[1] * scale))) / 255.0);
                            int greenHigh = (int)((highLightness * (255.0 - (maskValues[3] * scale))) / 255.0);
                            int blueHigh = (int)((highLightness * (255.0 - (maskValues[5] * scale))) / 255.0);
                            add["/Mask"] = "[" + redLow.ToString() + " " + redHigh.ToString() + " " + greenLow.ToString() + " " + greenHigh.ToString() + " " + blueLow.ToString() + " " + blueHigh.ToString() + "]";
                        }
                        else
                        {
                            // Only the first six values are scaled and written, so a key with
                            // fewer than six throws ArgumentOutOfRangeException. Any values past
                            // the sixth are dropped.
                            int scale = 8 / originalObject.Dictionary.BitsPerComponent;
                            add["/Mask"] = "["
                                + (maskValues[0] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (maskValues[1] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (maskValues[2] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (maskValues[3] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (maskValues[4] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (maskValues[5] * scale).ToString(CultureInfo.InvariantCulture) + "]";
                        }
                    }
                    if (add["/Decode"] != null)
                    {
                        string decodeText = add["/Decode"];
                        decodeText = decodeText.Substring(1, decodeText.Length - 2).Trim();
                        while (decodeText.IndexOf("  ") > -1)
                        {
                            decodeText = decodeText.Replace("  ", " ");
                        }
                        List<double> decodeValues = new List<double>();
                        foreach (string part in decodeText.Split(' '))
                        {
                            decodeValues.Add(double.Parse(part, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo));
                        }
                        if (isMask || hasMask)
                        {
                            // Even positions are summed into the first slot and odd positions into
                            // the second, then both are divided by the pair count, which collapses
                            // a multi-component Decode into one pair. For example, [1 0 1 0 1 0]
                            // sums to 3 and 0 and divides to [1 0]. At least two values are
                            // needed, or index 1 throws.
                            for (int index = 2; index < decodeValues.Count; index++)
                            {
                                if ((index % 2) == 0)
                                {
                                    decodeValues[0] = decodeValues[0] + decodeValues[index];
                                }
                                else
                                {
                                    decodeValues[1] = decodeValues[1] + decodeValues[index];
                                }
                            }
                            decodeValues[0] = decodeValues[0] / (decodeValues.Count / 2);
                            decodeValues[1] = decodeValues[1] / (decodeValues.Count / 2);
                            // A mask keeps only the direction of the averaged pair: low to high
                            // stays [0 1], and anything else is inverted.
                            if (isMask)
                            {
                                if (decodeValues[0] <= decodeValues[1])
                                {
                                    add["/Decode"] = "[0.0 1.0]";
                                }
                                else
                                {
                                    add["/Decode"] = "[1.0 0.0]";
                                }
                            }
                            else if (decodeValues[0] == 0.0 && decodeValues[1] == 1.0)
                            {
                                add["/Decode"] = "[0.0 255.0]";
                            }
                            else if (decodeValues[0] == 1.0 && decodeValues[1] == 0.0)
                            {
                                add["/Decode"] = "[255.0 0.0]";
                            }
                            else
                            {
                                add["/Decode"] = "[" + decodeValues[0].ToString(CultureInfo.InvariantCulture) + " " + decodeValues[1].ToString(CultureInfo.InvariantCulture) + "]";
                            }
                        }
                        else
                        {
                            int scale = 8 / originalObject.Dictionary.BitsPerComponent;
                            if (decodeValues.Count == 8)
                            {
                                int lowLightness = (int)(255.0 - (decodeValues[3] * scale));
                                int redLow = (int)((lowLightness * (255.0 - (decodeValues[0] * scale))) / 255.0);
                                int greenLow = (int)((lowLightness * (255.0 - (decodeValues[1] * scale))) / 255.0);
                                int blueLow = (int)((lowLightness * (255.0 - (decodeValues[2] * scale))) / 255.0);
                                int highLightness = (int)(255.0 - (decodeValues[7] * scale));
                                int redHigh = (int)((highLightness * (255.0 - (decodeValues[4] * scale))) / 255.0);
                                int greenHigh = (int)((highLightness * (255.0 - (decodeValues[5] * scale))) / 255.0);
                                int blueHigh = (int)((highLightness * (255.0 - (decodeValues[6] * scale))) / 255.0);
                                add["/Mask"] = "[" + redLow.ToString() + " " + greenLow.ToString() + " " + blueLow.ToString() + " " + redHigh.ToString() + " " + greenHigh.ToString() + " " + blueHigh.ToString() + "]";
                            }
                            else if (decodeValues.Count == 6)
                            {
                                add["/Decode"] = "["
                                    + (decodeValues[0] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                    + (decodeValues[1] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                    + (decodeValues[2] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                    + (decodeValues[3] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                    + (decodeValues[4] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                    + (decodeValues[5] * scale).ToString(CultureInfo.InvariantCulture) + "]";
                            }
                            else if (decodeValues[0] < decodeValues[1])
                            {
                                add["/Decode"] = "[0 1 0 1 0 1]";
                            }
                            else
                            {
                                add["/Decode"] = "[1 0 1 0 1 0]";
                            }
                        }
                    }
                    break;
                }
                case ImageFilter.DCT:
                case ImageFilter.Jpeg:
                {
                    add.Add("/Filter", "/DCTDecode");
                    add.Add("/ColorSpace", "/DeviceRGB");
                    add.Add("/BitsPerComponent", "8");
                    // The header read above moved the position, so the BMP is rewound before GDI+
                    // decodes it. The whole image is then re-encoded as JPEG at jpegQuality.
                    stream.Seek(0L, SeekOrigin.Begin);
                    Image bitmapImage = Image.FromStream(stream);
                    MemoryStream jpegStream = new MemoryStream();
                    ImageCodecInfo encoder = FindEncoder(ImageFormat.Jpeg);
                    EncoderParameters parameters = new EncoderParameters(1);
                    parameters.Param[0] = new EncoderParameter(Encoder.Quality, jpegQuality);
                    bitmapImage.Save(jpegStream, encoder, parameters);
                    // GDI+ requires the source stream to stay open for as long as an Image made by
                    // Image.FromStream is alive, so the image is disposed before the stream is
                    // closed.
                    bitmapImage.Dispose();
                    stream.Close();
                    buffer = jpegStream.ToArray();
                    jpegStream.Close();
                    add.Add("/Length", buffer.Length.ToString());
                    if (add["/Decode"] != null)
                    {
                        string decodeText = add["/Decode"];
                        string[] parts = decodeText.Substring(1, decodeText.Length - 2).Split(' ');
                        List<double> decodeValues = new List<double>();
                        foreach (string part in parts)
                        {
                            // Empty parts come from repeated spaces. Values that fail to parse are
                            // dropped silently, which shifts the positions of the later values.
                            if (part != "")
                            {
                                try
                                {
                                    decodeValues.Add(double.Parse(part, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo));
                                }
                                catch
                                {
                                }
                            }
                        }
                        int scale = 8 / originalObject.Dictionary.BitsPerComponent;
                        if (decodeValues.Count == 8)
                        {
                            int lowLightness = (int)(255.0 - (decodeValues[3] * scale));
                            int redLow = (int)((lowLightness * (255.0 - (decodeValues[0] * scale))) / 255.0);
                            int greenLow = (int)((lowLightness * (255.0 - (decodeValues[1] * scale))) / 255.0);
                            int blueLow = (int)((lowLightness * (255.0 - (decodeValues[2] * scale))) / 255.0);
                            int highLightness = (int)(255.0 - (decodeValues[7] * scale));
                            int redHigh = (int)((highLightness * (255.0 - (decodeValues[4] * scale))) / 255.0);
                            int greenHigh = (int)((highLightness * (255.0 - (decodeValues[5] * scale))) / 255.0);
                            int blueHigh = (int)((highLightness * (255.0 - (decodeValues[6] * scale))) / 255.0);
                            add["/Mask"] = "[" + redLow.ToString() + " " + greenLow.ToString() + " " + blueLow.ToString() + " " + redHigh.ToString() + " " + greenHigh.ToString() + " " + blueHigh.ToString() + "]";
                        }
                        // This test is not chained to the eight-value case above. Any count other
                        // than six, eight included, ends in one of the two fixed Decode forms
                        // below.
                        if (decodeValues.Count == 6)
                        {
                            add["/Decode"] = "["
                                + (decodeValues[0] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (decodeValues[1] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (decodeValues[2] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (decodeValues[3] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (decodeValues[4] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (decodeValues[5] * scale).ToString(CultureInfo.InvariantCulture) + "]";
                        }
                        else if (decodeValues[0] < decodeValues[1])
                        {
                            add["/Decode"] = "[0 1 0 1 0 1]";
                        }
                        else
                        {
                            add["/Decode"] = "[1 0 1 0 1 0]";
                        }
                    }
                    break;
                }
                default:
                {
                    int pixelOffset = BitConverter.ToInt32(header, 0);
                    buffer = new byte[stream.Length - pixelOffset];
                    stream.Position = pixelOffset;
                    stream.Read(buffer, 0, buffer.Length);
                    stream.Close();
                    // The pixels are converted to inverted 1-bit before the CCITT entries are
                    // written. The filter, colour space and bit depth are set for every filter
                    // that reaches this branch.
                    buffer = ToInvertedMonochrome(buffer, pixelWidth, pixelHeight);
                    add.Add("/Filter", "/CCITTFaxDecode");
                    add.Add("/ColorSpace", "/DeviceGray");
                    add.Add("/BitsPerComponent", "1");
                    if (filter == ImageFilter.CCITT)
                    {
                        if (add["/DecodeParms"] != null)
                        {
                            add.Remove("/DecodeParms");
                        }
                        // K -1 selects pure two-dimensional Group 4 coding. Columns and Rows must
                        // equal the size passed to EncodeGroup4, or a reader decodes the wrong
                        // number of lines.
                        add.Add("/DecodeParms", "<</K -1/Columns " + pixelWidth.ToString() + "/Rows " + pixelHeight.ToString() + "/EndOfLine false/EncodedByteAlign false/EndOfBlock false>>");
                        buffer = CcittFaxEncoder.EncodeGroup4(buffer, pixelWidth, pixelHeight);
                    }
                    add.Add("/Length", buffer.Length.ToString());
                    // Only an array mask is checked here. A mask that references another object is
                    // left untouched.
                    if (add["/Mask"] != null && PdfUtil.StartsWithChar(add["/Mask"], '['))
                    {
                        string maskText = add["/Mask"];
                        maskText = maskText.Substring(1, maskText.Length - 2).Trim();
                        bool hasColorValues = false;
                        foreach (string part in maskText.Split(' '))
                        {
                            if (part != "")
                            {
                                double value = double.Parse(part, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                // A 1-bit image can only be keyed on 0 or 1. Any other value in
                                // the colour key removes /Mask entirely instead of keeping a key
                                // that cannot match.
                                if (value != 1.0 && value != 0.0)
                                {
                                    hasColorValues = true;
                                    break;
                                }
                            }
                        }
                        if (hasColorValues)
                        {
                            add.Remove("/Mask");
                        }
                    }
                    if (add["/Decode"] != null)
                    {
                        string decodeText = add["/Decode"];
                        string[] parts = decodeText.Substring(1, decodeText.Length - 2).Split(' ');
                        List<double> decodeValues = new List<double>();
                        foreach (string part in parts)
                        {
                            if (part != "")
                            {
                                try
                                {
                                    decodeValues.Add(double.Parse(part, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo));
                                }
                                catch
                                {
                                }
                            }
                        }
                        // The sums are not divided here because only the comparison below matters.
                        // For example, [1 0 1 0 1 0] gives 3 against 0 and becomes [1 0]. An empty
                        // or fully unparseable array throws ArgumentOutOfRangeException on index
                        // 0.
                        for (int index = 2; index < decodeValues.Count; index++)
                        {
                            if ((index % 2) == 0)
                            {
                                decodeValues[0] = decodeValues[0] + decodeValues[index];
                            }
                            else
                            {
                                decodeValues[1] = decodeValues[1] + decodeValues[index];
                            }
                        }
                        if (decodeValues[0] <= decodeValues[1])
                        {
                            add["/Decode"] = "[0 1]";
                        }
                        else
                        {
                            add["/Decode"] = "[1 0]";
                        }
                    }
                    break;
                }
            }
            return buffer;
        }
    }
