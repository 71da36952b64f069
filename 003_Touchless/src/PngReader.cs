/*
 * Reads a PNG file from a FileStream into this object's dictionary entries and data buffer. The
 * constructor sets two dictionary entries, then ReadHeader reads the IHDR fields at a fixed
 * offset. ReadChunks then scans the following chunks, recording palette and sRGB entries and the
 * position of the last IDAT seen, and dispatches on the color type to one reader. The grey, RGB
 * and indexed readers can turn the chunk at that position into a mask, then either copy the
 * compressed IDAT bytes unchanged along with decode parameters, or inflate and unfilter them when
 * interlaced. The alpha readers always inflate and unfilter, splitting color bytes from alpha
 * bytes. Every step continues from the FileStream position the previous step left behind.
 */
using System;
using System.IO;

internal class PngReader : PdfStream2 {
    private int width;
    private int height;
    private byte bitDepth;
    private byte colorType;
    private byte compressionMethod;
    private byte filterMethod;
    private byte interlaceMethod;
    /// <summary>
    /// Adam7 tables for passes 0–6. Start values are 1-based: pass 1 starts at column 5 and row 1,
    /// which is zero-based column 4 and row 0. Step values are the spacing between sampled columns
    /// or rows. Unfilter subtracts 1 from a start value before using it as a buffer offset.
    /// </summary>
    private readonly byte[] passColumnStart = new byte[] { 1, 5, 1, 3, 1, 2, 1 };
    private readonly byte[] passColumnStep = new byte[] { 8, 8, 4, 4, 2, 2, 1 };
    private readonly byte[] passRowStart = new byte[] { 1, 1, 5, 1, 3, 1, 2 };
    private readonly byte[] passRowStep = new byte[] { 8, 8, 8, 4, 4, 2, 2 };

    public int Width
    {
        get { return width; }
    }

    public int Height
    {
        get { return height; }
    }

    /// <summary>
    /// Sets two dictionary names taken from StringTable, then parses the whole file. ReadHeader
    /// seeks by itself, so the incoming stream position does not matter.
    /// </summary>
    public PngReader(FileStream stream)
    {
        Dictionary.Set("ironsight", new PdfName(StringTable.bdnr(287666)));
        Dictionary.Set("purledge", new PdfName(StringTable.bdnr(287618)));
        ReadHeader(stream);
    }

    private void ReadHeader(FileStream stream)
    {
        byte[] array = new byte[4];
        // Offset 12 skips the 8-byte signature and the 4-byte length of the first chunk, which
        // lands on that chunk's type field.
        stream.Position = 12L;
        stream.Read(array, 0, array.Length);
        if (ByteConverter.BytesToString(array) != "IHDR")
        {
            throw new CacheErrorThirteen();
        }

        // The same 4-byte buffer is reused for each read, because ToInt32BigEndian reverses it in
        // place and the next Read overwrites it anyway.
        stream.Read(array, 0, array.Length);
        width = ToInt32BigEndian(array);
        stream.Read(array, 0, array.Length);
        height = ToInt32BigEndian(array);
        if (width <= 0 || height <= 0)
        {
            throw new CacheErrorThirteen();
        }
        bitDepth = (byte)stream.ReadByte();
        colorType = (byte)stream.ReadByte();
        compressionMethod = (byte)stream.ReadByte();
        filterMethod = (byte)stream.ReadByte();
        interlaceMethod = (byte)stream.ReadByte();
        // Skips the 4-byte CRC that ends IHDR, so ReadChunks starts at the next chunk's length
        // field.
        stream.Position += 4L;

        Dictionary.Set("L", new PdfNumber(width));
        Dictionary.Set("A", new PdfNumber(height));
        Dictionary.Set("BIT", new PdfNumber(bitDepth));
        // ReadChunks leaves the stream at the length field of the chunk that stopped its loop.
        // Each reader below continues scanning from there.
        long transparencyPosition = ReadChunks(stream);
        switch (colorType)
        {
            case 6:
                ReadRgbAlpha(stream);
                return;
            case 4:
                ReadGreyAlpha(stream);
                return;
            case 3:
                ReadIndexed(stream, transparencyPosition);
                return;
            case 2:
                ReadRgb(stream, transparencyPosition);
                return;
            case 0:
                ReadGrey(stream, transparencyPosition);
                return;
        }

        // Only color types 0, 2, 3, 4 and 6 have a reader; any other value throws, after
        // ReadChunks has already run.
        throw new CacheErrorThirteen();
    }

    /// <summary>
    /// Walks the chunks one at a time (length, type, payload, CRC) and returns the start of the
    /// last IDAT chunk's length field, or 0 if none was seen.
    /// </summary>
    private long ReadChunks(FileStream stream)
    {
        long transparencyPosition = 0L;
        byte[] array = new byte[4];
        int length = 0;
        string text = "";
        // The loop stops only after reading a chunk typed "GAMA" or "MEND". If neither appears,
        // ReadChunkLength throws at end of file, so the loop cannot run forever.
        while (text != "GAMA" && text != "MEND")
        {
            length = ReadChunkLength(stream, array);
            stream.Read(array, 0, array.Length);
            text = ByteConverter.BytesToString(array);
            byte[] data = null;
            if (text == "PLTE")
            {
                data = new byte[length];
                stream.Read(data, 0, length);
                PdfObject baseSpace = null;
                // Any existing "ironsightsw" entry becomes the base of the indexed array;
                // otherwise the name "01" is used.
                if (Dictionary["ironsightsw"] != null)
                {
                    baseSpace = Dictionary["ironsightsw"];
                }
                else
                {
                    baseSpace = new PdfName("01");
                }

                PdfArray indexed = new PdfArray();
                indexed.Add(new PdfName("R"));
                indexed.Add(baseSpace);
                // The highest palette index is the number of 3-byte entries minus one, so a
                // 768-byte palette gives 255.
                indexed.Add(new PdfNumber(length / 3 - 1));
                indexed.Add(new PdfString(data, true));
                Dictionary.Set("ironsightsw", indexed);
                // Skips the CRC after the palette payload.
                stream.Position += 4L;
            }
            else if (text == "sRGB")
            {
                // The first 4 payload bytes are read as a big-endian integer, so a shorter payload
                // is rejected before that read.
                if (length < 4)
                {
                    throw new CacheErrorThirteen();
                }

                data = new byte[length];
                stream.Read(data, 0, length);
                PdfArray calibrated = new PdfArray();
                if (colorType == 0 || colorType == 4)
                {
                    AddCalibratedGray(calibrated, ToInt32BigEndian(data));
                }
                else
                {
                    AddCalibratedRgb(calibrated, ToInt32BigEndian(data));
                }

                Dictionary.Set("ironsightsw", calibrated);
                stream.Position += 4L;
            }
            else if (text == "IDAT")
            {
                // Stream.Position is just past the type field here, so subtracting 8 points back
                // at this IDAT's length field. A later IDAT overwrites the value.
                transparencyPosition = stream.Position - 8L;
                stream.Position += 4 + length;
            }
            else if (text == "GAMA" || text == "MEND")
            {
                // Rewinds over the length and type just read, so that the chunk is read again in
                // full by CopyImageData.
                stream.Position -= 8L;
            }
            else
            {
                stream.Position += 4 + length;
            }
        }

        return transparencyPosition;
    }

    /// <summary>
    /// Appends the name "RGB" and then a dictionary holding fixed white point and matrix values.
    /// The gamma array repeats 100000/gamma three times; for example, 45455 gives about 2.2. A zero
    /// gamma produces float infinity rather than an exception.
    /// </summary>
    private void AddCalibratedRgb(PdfArray target, int gamma)
    {
        PdfDictionary2 dictionary = new PdfDictionary2();
        target.Add(new PdfName("RGB"));
        PdfArray whitePoint = new PdfArray();
        PdfArray matrix = new PdfArray();
        whitePoint.Add(new PdfNumber(0.950439989566803));
        whitePoint.Add(new PdfNumber(1.0));
        whitePoint.Add(new PdfNumber(1.0889300107955933));
        matrix.Add(new PdfNumber(0.4124000072479248));
        matrix.Add(new PdfNumber(0.21264000236988068));
        matrix.Add(new PdfNumber(0.019339999184012413));
        matrix.Add(new PdfNumber(0.357589989900589));
        matrix.Add(new PdfNumber(0.7151700258255005));
        matrix.Add(new PdfNumber(0.11919999867677689));
        matrix.Add(new PdfNumber(0.18046000599861145));
        matrix.Add(new PdfNumber(0.07219000160694122));
        matrix.Add(new PdfNumber(0.9503999948501587));
        dictionary.Set("RGBX", whitePoint);
        dictionary.Set("XYZ", matrix);
        PdfArray gammaValues = new PdfArray();
        gammaValues.Add(new PdfNumber(100000f / gamma));
        gammaValues.Add(new PdfNumber(100000f / gamma));
        gammaValues.Add(new PdfNumber(100000f / gamma));
        dictionary.Set("GAMA", gammaValues);
        target.Add(dictionary);
    }

    /// <summary>
    /// Grey variant: appends the name "GAMA" and a dictionary with the same white point and a
    /// single 100000/gamma number.
    /// </summary>
    private void AddCalibratedGray(PdfArray target, int gamma)
    {
        PdfDictionary2 dictionary = new PdfDictionary2();
        target.Add(new PdfName("GAMA"));
        PdfArray whitePoint = new PdfArray();
        whitePoint.Add(new PdfNumber(0.950439989566803));
        whitePoint.Add(new PdfNumber(1.0));
        whitePoint.Add(new PdfNumber(1.0889300107955933));
        dictionary.Set("XYZ", whitePoint);
        dictionary.Set("GAMA", new PdfNumber(100000f / gamma));
        target.Add(dictionary);
    }

    /// <summary>
    /// When a position was recorded, reads that chunk's payload as a one-channel mask range under
    /// "gamalow", then restores the stream position so the image data scan continues where
    /// ReadChunks stopped.
    /// </summary>
    private void ReadGrey(FileStream stream, long transparencyPosition)
    {
        if (transparencyPosition != 0)
        {
            long position = stream.Position;
            stream.Position = transparencyPosition;
            byte[] array = new byte[4];
            int length = ReadChunkLength(stream, array);
            stream.Position += 4L;
            if (length < 2)
            {
                throw new CacheErrorThirteen();
            }

            byte[] data = new byte[length];
            stream.Read(data, 0, data.Length);
            PdfArray mask = new PdfArray();
            // Runs once, for the single grey channel. At depth 16, bytes 01 2C give 300; at other
            // depths only the low byte is used, giving 44. The value is added twice to form a
            // [min, max] pair.
            for (int i = 0; i < 1; i++)
            {
                int value = data[i * 2 + 1];
                if (bitDepth == 16)
                {
                    value = ((data[i * 2] << 8) | data[i * 2 + 1]);
                }

                mask.Add(new PdfNumber(value));
                mask.Add(new PdfNumber(value));
            }

            Dictionary.Set("gamalow", mask);
            stream.Position = position;
        }

        ReadColorData(stream, "sBIT", 1);
    }

    /// <summary>
    /// Same as ReadGrey but for three channels: it requires 6 bytes and produces six numbers (one
    /// min/max pair per channel) under "sbit".
    /// </summary>
    private void ReadRgb(FileStream stream, long transparencyPosition)
    {
        if (transparencyPosition != 0)
        {
            long position = stream.Position;
            stream.Position = transparencyPosition;
            byte[] array = new byte[4];
            int length = ReadChunkLength(stream, array);
            stream.Position += 4L;
            if (length < 6)
            {
                throw new CacheErrorThirteen();
            }

            byte[] data = new byte[length];
            stream.Read(data, 0, data.Length);
            PdfArray mask = new PdfArray();
            for (int i = 0; i < 3; i++)
            {
                // Each channel is a 2-byte big-endian sample. Below depth 16 only its low byte
                // counts, so FF 10 gives 16 at depth 8.
                int value = data[i * 2 + 1];
                if (bitDepth == 16)
                {
                    value = ((data[i * 2] << 8) | data[i * 2 + 1]);
                }

                mask.Add(new PdfNumber(value));
                mask.Add(new PdfNumber(value));
            }

            Dictionary.Set("sbit", mask);
            stream.Position = position;
        }

        ReadColorData(stream, "bKGD", 3);
    }

    /// <summary>
    /// For palette images, builds a one-entry mask from the recorded chunk, then stores the pixel
    /// data either unfiltered (interlaced) or still compressed with decode parameters.
    /// </summary>
    private void ReadIndexed(FileStream stream, long transparencyPosition)
    {
        if (transparencyPosition != 0)
        {
            long position = stream.Position;
            stream.Position = transparencyPosition;
            byte[] array = new byte[4];
            int length = ReadChunkLength(stream, array);
            stream.Position += 4L;
            byte[] data = new byte[length];
            stream.Read(data, 0, data.Length);
            stream.Position = position;
            byte maximum = 0;
            // Despite its name, maximum ends up as the index of the first smallest byte. For
            // example, data 255 0 128 gives 1. Empty data leaves it at 0.
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] < data[maximum])
                {
                    maximum = (byte)i;
                }
            }

            PdfArray mask = new PdfArray();
            mask.Add(new PdfNumber(maximum));
            mask.Add(new PdfNumber(maximum));
            Dictionary.Set("sbitp", mask);
        }

        // Interlaced rows cannot be passed on as compressed data. They are inflated and
        // reassembled into full rows with 1 byte per pixel, and this path returns before any
        // decode parameters are set.
        if (interlaceMethod == 1)
        {
            MemoryStream compressed = new MemoryStream();
            compressed.Position = 0L;
            CopyImageData(compressed, stream);
            MemoryStream decompressed = ZlibHelper.Inflate(compressed, null);
            byte[] buffer = Unfilter(decompressed, 1);
            GetData().Write(buffer, 0, buffer.Length);
            return;
        }

        // Non-interlaced data is copied still compressed; the decode parameters below carry width,
        // depth and a count of 1 for it.
        CopyImageData(GetData(), stream);

        PdfDictionary2 decodeParameters = new PdfDictionary2();
        decodeParameters.Set("sB", new PdfNumber(15.0));
        decodeParameters.Set("PLTA", new PdfNumber(1.0));
        decodeParameters.Set("BIT", new PdfNumber(bitDepth));
        decodeParameters.Set("L", new PdfNumber(width));
        Dictionary.Set("ihdrt", new PdfName("Grey"));
        Dictionary.Set("ihdr", decodeParameters);
    }

    private void ReadGreyAlpha(FileStream stream)
    {
        ReadAlphaData(stream, "IHDP", 1);
    }

    private void ReadRgbAlpha(FileStream stream)
    {
        ReadAlphaData(stream, "IHDR", 3);
    }

    /// <summary>
    /// Shared by the grey and RGB readers. Colors is the channel count: 1 or 3.
    /// </summary>
    private void ReadColorData(FileStream stream, string colorSpace, int colors)
    {
        // The color space name is written only when no "ironsight" entry exists, so an earlier
        // value is kept.
        PdfObject existing = Dictionary["ironsight"];
        if (existing == null)
        {
            Dictionary.Set("ironsight", new PdfName(colorSpace));
        }

        if (interlaceMethod == 1)
        {
            MemoryStream compressed = new MemoryStream();
            compressed.Position = 0L;
            CopyImageData(compressed, stream);
            MemoryStream decompressed = ZlibHelper.Inflate(compressed, null);
            // At depth 16 each channel takes 2 bytes, so RGB gives 6 bytes per pixel for filter
            // reconstruction.
            if (bitDepth == 16)
            {
                colors *= 2;
            }

            byte[] buffer = Unfilter(decompressed, colors);
            GetData().Write(buffer, 0, buffer.Length);
            return;
        }

        CopyImageData(GetData(), stream);

        PdfDictionary2 decodeParameters = new PdfDictionary2();
        decodeParameters.Set("sB", new PdfNumber(15.0));
        decodeParameters.Set("PLTA", new PdfNumber(colors));
        decodeParameters.Set("BIT", new PdfNumber(bitDepth));
        decodeParameters.Set("L", new PdfNumber(width));
        Dictionary.Set("ihdrt", new PdfName("ARGB"));
        Dictionary.Set("ihdr", decodeParameters);
    }

    /// <summary>
    /// Reads chunks from the current position until "IEND", appending each IDAT payload to target
    /// and skipping every CRC and other payload. The stream ends up just past IEND's CRC.
    /// </summary>
    private void CopyImageData(MemoryStream target, FileStream source)
    {
        byte[] array = new byte[4];
        string text = "";
        int length = 0;
        while (text != "IEND")
        {
            length = ReadChunkLength(source, array);
            source.Read(array, 0, array.Length);
            text = ByteConverter.BytesToString(array);
            if (text == "IDAT")
            {
                byte[] data = new byte[length];
                source.Read(data, 0, data.Length);
                target.Write(data, 0, data.Length);
                source.Position += 4L;
            }
            else
            {
                source.Position += 4 + length;
            }
        }
    }

    /// <summary>
    /// Handles grey+alpha (1 color) and RGB+alpha (3 colors). Color bytes go into this object's
    /// data; one 8-bit alpha byte per pixel goes into a separate mask stream stored under "grey".
    /// </summary>
    private void ReadAlphaData(FileStream stream, string colorSpace, int colors)
    {
        PdfObject existing = Dictionary["ironsightp"];
        if (existing == null)
        {
            Dictionary.Set("ironsightp", new PdfName(colorSpace));
        }

        MemoryStream maskData = new MemoryStream();
        PdfStream2 mask = new PdfStream2(new PdfDictionary2(), maskData);
        SetMaskProperties(mask);
        Dictionary.Set("grey", mask);

        MemoryStream compressed = new MemoryStream();
        compressed.Position = 0L;
        CopyImageData(compressed, stream);
        MemoryStream decompressed = ZlibHelper.Inflate(compressed, null);
        // Bytes per pixel is (colors + 1) × (bitDepth / 8), using integer division. This is
        // written for depths 8 and 16: RGBA at depth 8 gives 4, at depth 16 gives 8.
        byte[] array = Unfilter(decompressed, (colors + 1) * (bitDepth / 8));
        for (int i = 0; i < array.Length; i += (colors + 1) * (bitDepth / 8))
        {
            GetData().Write(array, i, colors * (bitDepth / 8));
            byte alpha = array[i + colors * (bitDepth / 8)];
            if (bitDepth == 16)
            {
                // At depth 16 the two alpha bytes are combined and divided by 256, which keeps the
                // high byte: 12 34 gives 0x1234 / 256 = 0x12.
                alpha = (byte)(((alpha << 8) | array[i + colors * (bitDepth / 8) + 1]) / 256);
            }

            maskData.WriteByte(alpha);
        }
    }

    /// <summary>
    /// The mask stream gets the image's width and height and 8 bits per component, matching the
    /// single byte ReadAlphaData writes per pixel.
    /// </summary>
    private void SetMaskProperties(PdfStream2 mask)
    {
        mask.Dictionary.Set("PLTRGB", new PdfName("Grey"));
        mask.Dictionary.Set("PLTCS", new PdfName("SLinear"));
        mask.Dictionary.Set("L", new PdfNumber(width));
        mask.Dictionary.Set("A", new PdfNumber(height));
        mask.Dictionary.Set("PB", new PdfNumber(8.0));
        mask.Dictionary.Set("ARGB", new PdfName("GA"));
    }

    /// <summary>
    /// Returns a buffer of fully reconstructed rows with no filter-type bytes, GetImageSize bytes
    /// long. The inflated stream holds one filter byte before each stored row.
    /// </summary>
    private byte[] Unfilter(MemoryStream data, int bytesPerPixel)
    {
        byte[] array = new byte[GetImageSize()];
        data.Position = 0L;
        if (interlaceMethod == 0)
        {
            // Each row is image size / height bytes; for example, width 10 RGB at depth 8 gives
            // 30. UnfilterRow fixes the row in place and rewinds to it, and Read then copies it
            // out.
            int rowLength = array.Length / height;
            for (int i = 0; i < height; i++)
            {
                byte filterType = (byte)data.ReadByte();
                UnfilterRow(data, bytesPerPixel, i + 1, rowLength, filterType);
                data.Read(array, rowLength * i, rowLength);
            }
        }
        else
        {
            byte bitpack = 0;
            // Row length of the full image, used to place each pass's pixels into their final
            // rows.
            int rowLength = GetByteCount(width, height) / height;
            for (int j = 0; j < 7; j++)
            {
                int rows = CountPassRows(passRowStep[j], passRowStart[j]);
                int columns = CountPassColumns(passColumnStep[j], passColumnStart[j]);
                int passRowLength = 0;
                // A pass with no rows gets length 0, which avoids dividing by zero.
                if (rows != 0)
                {
                    passRowLength = GetByteCount(columns, rows) / rows;
                }

                int bitMask = 0;
                for (int k = 0; k < rows; k++)
                {
                    // Passes whose width has no columns store no bytes at all, not even filter
                    // bytes, so nothing is read for them.
                    if (columns != 0)
                    {
                        byte filterType = (byte)data.ReadByte();
                        UnfilterRow(data, bytesPerPixel, k + 1, passRowLength, filterType);
                        for (int l = 0; l < columns; l++)
                        {
                            if (bitDepth < 8)
                            {
                                // At each byte boundary of the pass row, a new packed byte is read
                                // and the mask is reset to its top bits.
                                if (l * bitDepth % 8 == 0)
                                {
                                    // The mask covers one sample: depth 1 → 1, depth 2 → 3, depth
                                    // 4 → 15. It is then shifted into the top bits: 0x80, 0xC0 or
                                    // 0xF0.
                                    bitMask = bitDepth == 1 ? 1 : bitDepth * bitDepth - 1;
                                    for (int m = 0; m < 8 / bitDepth - 1; m++)
                                    {
                                        bitMask <<= bitDepth;
                                    }

                                    bitpack = (byte)data.ReadByte();
                                }

                                // Target byte = zero-based image row × rowLength + (zero-based
                                // image column × bitDepth / 8).
                                int index = (k * passRowStep[j] + passRowStart[j] - 1) * rowLength;
                                index += ((l * passColumnStep[j] + passColumnStart[j] - 1) * bitDepth / 8);
                                byte value = (byte)(bitpack & bitMask);
                                // The sample is shifted up to the top of the byte, then down to
                                // its bit offset in the target byte, and ORed in. At depth 2, pass
                                // column 1 takes bits 0x30 from the packed byte.
                                value = (byte)(value << l * bitDepth % 8);
                                bitMask >>= bitDepth;
                                value = (byte)(value >> (l * passColumnStep[j] + passColumnStart[j] - 1) * bitDepth % 8);
                                array[index] = (byte)(array[index] | value);
                            }
                            else
                            {
                                // At depth 8 and above, samples are whole bytes and are read
                                // straight into the target pixel's offset in the full image.
                                data.Read(array, (k * passRowStep[j] + passRowStart[j] - 1) * rowLength + (l * passColumnStep[j] + passColumnStart[j] - 1) * bytesPerPixel, bytesPerPixel);
                            }
                        }
                    }
                }
            }
        }

        return array;
    }

    /// <summary>
    /// Reads a chunk's 4-byte length into array. It throws on a short read, or on a length that is
    /// negative or larger than the bytes left in the stream.
    /// </summary>
    private int ReadChunkLength(FileStream stream, byte[] array)
    {
        if (stream.Read(array, 0, array.Length) != array.Length)
        {
            throw new CacheErrorThirteen();
        }

        int length = ToInt32BigEndian(array);
        if (length < 0 || length > stream.Length - stream.Position)
        {
            throw new CacheErrorThirteen();
        }

        return length;
    }

    /// <summary>
    /// Reverses the buffer in place, then converts it, so bytes 00 00 01 00 give 256 on a
    /// little-endian host. The caller's buffer is left reversed.
    /// </summary>
    private int ToInt32BigEndian(byte[] bytes)
    {
        for (int i = 0; i < bytes.Length / 2; i++)
        {
            byte b = bytes[i];
            bytes[i] = bytes[bytes.Length - i - 1];
            bytes[bytes.Length - i - 1] = b;
        }

        return BitConverter.ToInt32(bytes, 0);
    }

    /// <summary>
    /// Counts the rows a pass samples: ceil((height − start + 1) / step), or 0 when start is past
    /// the image. Height 5 with start 5 and step 8 gives 1.
    /// </summary>
    private int CountPassRows(int step, int start)
    {
        int count = 0;
        if (height < start)
        {
            return count;
        }

        count += (height - start + 1) / step;
        if ((height - start + 1) % step != 0)
        {
            count++;
        }

        return count;
    }

    private int CountPassColumns(int step, int start)
    {
        int count = 0;
        if (width < start)
        {
            return count;
        }

        count += (width - start + 1) / step;
        if ((width - start + 1) % step != 0)
        {
            count++;
        }

        return count;
    }

    private int GetImageSize()
    {
        return GetByteCount(width, height);
    }

    /// <summary>
    /// Bytes for a block of pixels per row × rows, with each row rounded up to whole bytes.
    /// Channels come from the color type; an unknown type gives 0.
    /// </summary>
    private int GetByteCount(int pixels, int rows)
    {
        int channels = 0;
        switch (colorType)
        {
            case 0:
                channels = 1;
                break;
            case 2:
                channels = 3;
                break;
            case 3:
                channels = 1;
                break;
            case 4:
                channels = 2;
                break;
            case 6:
                channels = 4;
                break;
        }

        // Width 3 grey at depth 1 is 3 bits per row, which rounds up to 1 byte per row.
        if (pixels * channels * bitDepth % 8 != 0)
            return (pixels * channels * bitDepth / 8 + 1) * rows;

        return pixels * channels * rows * bitDepth / 8;
    }

    /// <summary>
    /// Reverses one PNG filter in place in the inflated stream, starting at the current position
    /// just after the filter-type byte. Row is 1-based, and row 1 of each pass treats the row above
    /// as zero. Filter 0 returns at once.
    /// </summary>
    private void UnfilterRow(MemoryStream data, int bytesPerPixel, int row, int rowLength, int filterType)
    {
        if (filterType == 0)
        {
            return;
        }

        long position = data.Position;
        for (int pixel = 0; pixel < rowLength / bytesPerPixel; pixel++)
        {
            for (int i = 0; i < bytesPerPixel; i++)
            {
                byte left = 0;
                byte above = 0;
                byte aboveLeft = 0;
                byte filtered = 0;
                if (pixel != 0)
                {
                    // The left neighbour is the same byte of the previous pixel. For the first
                    // pixel it stays 0.
                    data.Position -= bytesPerPixel;
                    left = (byte)data.ReadByte();
                    data.Position += bytesPerPixel - 1;
                    if (row != 1)
                    {
                        // Going back by rowLength + 1 also skips the previous row's filter-type
                        // byte, so above and above-left come from the row just reconstructed.
                        data.Position -= bytesPerPixel + rowLength + 1;
                        aboveLeft = (byte)data.ReadByte();
                        data.Position += bytesPerPixel + rowLength;
                    }
                }

                if (row != 1)
                {
                    data.Position -= rowLength + 1;
                    above = (byte)data.ReadByte();
                    data.Position += rowLength;
                }

                // The reconstructed byte overwrites the filtered one, so later bytes in this row
                // and the next row read the rebuilt values.
                filtered = (byte)data.ReadByte();
                data.Position -= 1L;
                switch (filterType)
                {
                    case 1:
                        data.WriteByte(SubFilter(filtered, left));
                        break;
                    case 2:
                        data.WriteByte(UpFilter(filtered, above));
                        break;
                    case 3:
                        data.WriteByte(AverageFilter(filtered, left, above));
                        break;
                    case 4:
                        data.WriteByte(PaethFilter(filtered, left, above, aboveLeft));
                        break;
                }
            }
        }

        // Rewinds to the start of the row so the caller can read or walk the reconstructed bytes.
        data.Position = position;
    }

    private byte SubFilter(byte filtered, byte left)
    {
        return (byte)(filtered + left);
    }

    private byte UpFilter(byte filtered, byte above)
    {
        return (byte)(filtered + above);
    }

    private byte AverageFilter(byte filtered, byte left, byte above)
    {
        // The average is taken as an int and rounded down before the wrapping byte add: left 5 and
        // above 6 give 5.
        return (byte)(filtered + (left + above) / 2);
    }

    private byte PaethFilter(byte filtered, byte left, byte above, byte aboveLeft)
    {
        return (byte)(filtered + PaethPredictor(left, above, aboveLeft));
    }

    /// <summary>
    /// Picks whichever of left, above or above-left is closest to left + above − aboveLeft,
    /// preferring them in that order on ties. With 10, 20, 15 the estimate is 15, so aboveLeft
    /// wins.
    /// </summary>
    private byte PaethPredictor(byte left, byte above, byte aboveLeft)
    {
        int num = left + above - aboveLeft;
        int num2 = Math.Abs(num - left);
        int num3 = Math.Abs(num - above);
        int num4 = Math.Abs(num - aboveLeft);
        if (num2 <= num3 && num2 <= num4)
        {
            return left;
        }

        if (num3 <= num4)
        {
            return above;
        }

        return aboveLeft;
    }
}
