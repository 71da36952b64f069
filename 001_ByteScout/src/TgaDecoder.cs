/*
 * Decodes uncompressed and run-length encoded TGA images of 8, 16, 24 and 32 bits per pixel into
 * 32-bit pixels, placed either in a GDI+ Bitmap or in a ChannelBuffer of separate channels.
 * TgaHeader.Read takes in the fixed header and then skips the image ID and any colour map, leaving
 * the reader at the pixel data. Each ReadXxx method picks a PixelMasks for its depth and passes it
 * to the raw or the run-length row reader. That reader fills a row buffer and hands it to
 * ReadArgbLine, which packs each pixel through GetLineComponent and writes the row into
 * BitmapData, flipped when the image has a bottom origin.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

// A basic TGA image parser that handles 8, 16, 24 and 32 bit images,
// along with their RLE counterparts.
internal class TgaDecoder
{
    // Color map specification
    internal struct ColorMapSpec
    {
        /// <summary>
        /// A colour map of cmap_length entries of cmap_size bits each; here it is only used to know
        /// how many bytes to skip.
        /// </summary>
        public ushort cmap_index, cmap_length;
        public byte cmap_size;
        public void Read(BinaryReader br)
        {
            cmap_index = br.ReadUInt16();
            cmap_length = br.ReadUInt16();
            cmap_size = br.ReadByte();
        }
    };

    // Image Attributes
    internal struct ImageSpec
    {
        /// <summary>
        /// Fields are read in file order, each ushort little-endian as BinaryReader reads it.
        /// </summary>
        public ushort x_origin, y_origin, width, height;
        public byte pixel_depth;
        public byte image_descriptor;
        public void Read(BinaryReader br)
        {
            x_origin = br.ReadUInt16();
            y_origin = br.ReadUInt16();
            width = br.ReadUInt16();
            height = br.ReadUInt16();
            pixel_depth = br.ReadByte();
            image_descriptor = br.ReadByte();
        }
        public byte AlphaBits
        {
            // alphabits are 0-3
            get
            {
                // The low four bits of the descriptor give alpha bits per pixel, so values up to
                // 15 can appear; both loaders reject any above 8.
                return (byte)(image_descriptor & 0xF);
            }
            set
            {
                // Keeps the high nibble, including the origin bit, and replaces only the low four
                // bits.
                image_descriptor = (byte)((image_descriptor & 0xF0) | (value & 0xF));
            }
        }
        public bool IsTopOrigin
        {
            get
            {
                // Bit 5 set means rows are stored top to bottom; clear means the first row in the
                // file is the bottom row of the image.
                return (image_descriptor & 0x20) == 0x20;
            }
            set
            {
                image_descriptor = (byte)((image_descriptor & ~0x20) | (value ? 0x20 : 0));
            }
        }
    };
    // TGA file header
    internal struct TgaHeader
    {
        public byte idLength;
        public byte ColorMapType;
        public byte imageType;
        public ColorMapSpec header;
        public ImageSpec attributes;
        public void Read(BinaryReader br)
        {
            idLength = br.ReadByte();
            ColorMapType = br.ReadByte();
            imageType = br.ReadByte();
            header = new ColorMapSpec();
            header.Read(br);
            attributes = new ImageSpec();
            attributes.Read(br);
            // Skipping the ID field and the colour map leaves the reader on the first pixel byte.
            // Colour map entries round up to whole bytes, so 256 entries of 15 bits skip 512
            // bytes.
            br.ReadBytes(idLength);
            if (ColorMapType != 0)
                br.ReadBytes(header.cmap_length * ((header.cmap_size + 7) / 8));
        }

        public bool IsRunLength
        {
            get
            {
                // Image types 9 and above are treated as run-length encoded; lower types are read
                // raw.
                return imageType >= 9;
            }
        }
    };
    /// <summary>
    /// Describes how one packed pixel becomes a 32-bit ARGB word: each channel is rotated left by
    /// its Rotation and masked, and FillBits is ORed in. SwapRedBlue means the raw bytes already
    /// have the bitmap's byte order and are copied unchanged.
    /// </summary>
    internal struct PixelMasks
    {
        public uint FirstMask;
        public uint SecondMask;
        public uint ThirdMask;
        public uint AlphaMask;
        public byte FirstRotation;
        public byte SecondRotation;
        public byte ThirdRotation;
        public byte AlphaRotation;
        public uint FillBits;
        public bool SwapRedBlue;
    };

    /// <summary>
    /// Reads run-length packets until a full row is buffered. A packet may cross the end of a row,
    /// so the buffer has 128 pixels of slack, and bytes past the row are carried into the next one.
    /// </summary>
    internal static void ReadArgbNaturalWithPadding(BitmapData data, int bytesPerPixel, PixelMasks description, BinaryReader reader, bool topOrigin)
    {
        // A truncated stream stops decoding; rows not yet reached are not written.
        try
        {
            int row_length = data.Width;
            byte[] bytes = new byte[(row_length + 128) * bytesPerPixel];      // Buffer a little over one row
            int bufferBytesRequired = row_length * bytesPerPixel;
            int bufferIndex = 0;     // stores current index in buffer
            // Read each row
            for (int row = 0; row < data.Height; ++row)
            {
                for (; bufferIndex < bufferBytesRequired; )                        // while not got entire row
                {
                    byte packetInfo = reader.ReadByte(); 
                    int packetCount, litCount;
                    if (packetInfo >= 128)                         // Compressed pixels
                    {
                        packetCount = bytesPerPixel;
                        // A header of 128 + n reads one pixel and adds n copies, so 0x83 gives
                        // four equal pixels.
                        litCount = bytesPerPixel * (packetInfo - 128);
                    }
                    else                                        // Literal pixels
                    {
                        // A header below 128 is followed by header + 1 literal pixels, read whole.
                        packetCount = bytesPerPixel * (packetInfo + 1);
                        litCount = 0;
                    }

                    reader.Read(bytes, bufferIndex, packetCount);
                    bufferIndex += packetCount;
                    for (int i = 0; i != litCount; ++i)
                        bytes[bufferIndex + i] = bytes[bufferIndex + i - packetCount];
                    bufferIndex += litCount;
                }

                // Now bitblit that buffer to image.
                if (!topOrigin)
                {
                    // For bottom-origin images the first row decoded goes to the last row of the
                    // bitmap.
                    ReadArgbLine(data, data.Height - row - 1, bytesPerPixel, bytes, ref description);
                }
                else
                {
                    ReadArgbLine(data, row, bytesPerPixel, bytes, ref description);
                }

                // If we've completed a row and have more to read, bump the remaining buffer bytes down to the start.
                if (bufferIndex > bufferBytesRequired)
                {
                    // Moves bytes from a packet that ran past the row end to the buffer start, so
                    // the next row begins with them.
                    Array.Copy(bytes, bufferBytesRequired, bytes, 0, bufferIndex - bufferBytesRequired);
                    bufferIndex -= bufferBytesRequired;
                }
                else
                    bufferIndex = 0;
            }
        }
        catch (EndOfStreamException)
        {
            // If we get an error assume it's the end of the stream
        }
    }
    /// <summary>
    /// Raw reader: each pixel row is exactly width * bytesPerPixel bytes, so one row of buffer is
    /// enough.
    /// </summary>
    internal static void ReadArgbNatural(BitmapData data, int bytesPerPixel, PixelMasks description, BinaryReader reader, bool topOrigin)
    {
        int row_length = data.Width;
        byte[] bytes = new byte[row_length * bytesPerPixel];      // Buffer ONE row
        // Read each row
        for (int row = 0; row < data.Height; ++row)
        {
            int bytesRead = reader.Read(bytes, 0, row_length * bytesPerPixel);

            if (!topOrigin)
            {
                ReadArgbLine(data, data.Height - row - 1, bytesPerPixel, bytes, ref description);
            }
            else
            {
                ReadArgbLine(data, row, bytesPerPixel, bytes, ref description);
            }
        }
    }
    internal static void ReadArgb32A(BitmapData data, TgaHeader attr, BinaryReader reader)
    {
        // 32-bit TGA pixels are stored B, G, R, A, which is the in-memory byte order of 32bpp
        // ARGB, so SwapRedBlue copies rows without masking.
        PixelMasks masks = new PixelMasks()
        {
            FirstMask = 0xff0000,
            SecondMask = 0xff00,
            ThirdMask = 0xff,
            AlphaMask = 0xff000000,
            FirstRotation = 0,
            SecondRotation = 0,
            ThirdRotation = 0,
            AlphaRotation = 0,
            FillBits = 0,
            SwapRedBlue = true
        };
        if (attr.IsRunLength)
            ReadArgbNaturalWithPadding(data, 4, masks, reader, attr.attributes.IsTopOrigin);
        else
            ReadArgbNatural(data, 4, masks, reader, attr.attributes.IsTopOrigin);
    }
    internal static void ReadArgb16As(BitmapData data, TgaHeader attr, BinaryReader reader)
    {
        // Traced for pixel bits: alpha is pixel << 16 masked to the top nibble, red is pixel << 12
        // masked to 0xf00000, and so on; each channel keeps only four bits.
        PixelMasks masks = new PixelMasks()
        {
            FirstMask = 0xf00000,
            SecondMask = 0xf000,
            ThirdMask = 0xf0,
            AlphaMask = 0xf0000000,
            FirstRotation = 12,
            SecondRotation = 8,
            ThirdRotation = 4,
            AlphaRotation = 16,
            FillBits = 0
        };
        if (attr.IsRunLength)
            ReadArgbNaturalWithPadding(data, 2, masks, reader, attr.attributes.IsTopOrigin);
        else
            ReadArgbNatural(data, 2, masks, reader, attr.attributes.IsTopOrigin);
    }
    internal static void ReadArgb16(BitmapData data, TgaHeader attr, BinaryReader reader)
    {
        // Red takes pixel bits 11-15 into 19-23, green bits 5-10 into 10-15, blue bits 0-4 into
        // 3-7, and FillBits makes alpha 0xFF.
        PixelMasks masks = new PixelMasks()
        {
            FirstMask = 0xf80000,
            SecondMask = 0xfc00,
            ThirdMask = 0xf8,
            AlphaMask = 0,
            FirstRotation = 8,
            SecondRotation = 5,
            ThirdRotation = 3,
            AlphaRotation = 0,
            FillBits = 0xff000000
        };
        if (attr.IsRunLength)
            ReadArgbNaturalWithPadding(data, 2, masks, reader, attr.attributes.IsTopOrigin);
        else
            ReadArgbNatural(data, 2, masks, reader, attr.attributes.IsTopOrigin);
    }
    internal static void ReadArgb24(BitmapData data, TgaHeader attr, BinaryReader reader)
    {
        // Bytes B, G, R assemble to R << 16 | G << 8 | B, already in ARGB place, so zero rotations
        // and byte masks leave them as they are while FillBits makes alpha opaque.
        PixelMasks masks = new PixelMasks()
        {
            FirstMask = 0xff0000,
            SecondMask = 0xff00,
            ThirdMask = 0xff,
            AlphaMask = 0,
            FirstRotation = 0,
            SecondRotation = 0,
            ThirdRotation = 0,
            AlphaRotation = 0,
            FillBits = 0xff000000
        };
        if (attr.IsRunLength)
            ReadArgbNaturalWithPadding(data, 3, masks, reader, attr.attributes.IsTopOrigin);
        else
            ReadArgbNatural(data, 3, masks, reader, attr.attributes.IsTopOrigin);
    }
    internal static void ReadArgb24A(BitmapData data, TgaHeader attr, BinaryReader reader)
    {
        // Uses the same red, green and blue bit picks as ReadArgb16, and alpha is pixel << 8
        // masked to the top byte, which takes pixel bits 16-23.
        PixelMasks masks = new PixelMasks()
        {
            FirstMask = 0xf80000,
            SecondMask = 0xfc00,
            ThirdMask = 0xf8,
            AlphaMask = 0xff000000,
            FirstRotation = 8,
            SecondRotation = 5,
            ThirdRotation = 3,
            AlphaRotation = 8,
            FillBits = 0
        };
        if (attr.IsRunLength)
            ReadArgbNaturalWithPadding(data, 3, masks, reader, attr.attributes.IsTopOrigin);
        else
            ReadArgbNatural(data, 3, masks, reader, attr.attributes.IsTopOrigin);
    }

    // 8-bit greyscale or color-mapped image. This is placed on the alpha channel.
    internal static void ReadAlpha8(BitmapData data, TgaHeader attr, BinaryReader reader)
    {
        // All three colour masks being 0xFF sends every pixel down the GetLineComponent shortcut
        // that moves the byte into alpha.
        PixelMasks masks = new PixelMasks()
        {
            FirstMask = 0xff,
            SecondMask = 0xff,
            ThirdMask = 0xff,
            AlphaMask = 0xff,
            FirstRotation = 0,
            SecondRotation = 0,
            ThirdRotation = 0,
            AlphaRotation = 0,
            FillBits = 0
        };
        if (attr.IsRunLength)
            ReadArgbNaturalWithPadding(data, 1, masks, reader, attr.attributes.IsTopOrigin);
        else
            ReadArgbNatural(data, 1, masks, reader, attr.attributes.IsTopOrigin);
    }    

    internal static void ReadArgbLine(BitmapData data, int lineStart, int bytesPerPixel, byte[] bytes, ref PixelMasks description)
    {
        int width = data.Width;

        // Only ReadArgb32A sets SwapRedBlue, so the row buffer then holds exactly width * 4 bytes
        // in bitmap order.
        if (description.SwapRedBlue)
        {
            // The pixels already have the bitmap's byte order
            Marshal.Copy(bytes, 0, new IntPtr(data.Scan0.ToInt64() + (lineStart * data.Stride)), width * 4);
            return;
        }

        int index = 0;
        int i=0;

        // One output row of 4 bytes per pixel, filled before the single copy into the bitmap
        // memory.
        byte[] argbValues = new byte[data.Width * 4];
        while (i < width)
        {
            uint pixel = 0;

            // Bytes assemble little-endian, first byte lowest: bytes 0x10, 0x20, 0x30 give
            // 0x302010.
            for (int shifting = 0; shifting < bytesPerPixel; shifting++)
            {
                pixel |= (uint)(bytes[index]) << (shifting << 3);
                index++;
            }
            // BitConverter.GetBytes uses machine byte order; on little-endian hardware the word's
            // bytes come out B, G, R, A, matching the 32bpp layout.
            Array.Copy(BitConverter.GetBytes(GetLineComponent(pixel, ref description)), 0, argbValues, i * 4, 4);

            i++;
        }

        // The row is placed lineStart * Stride bytes past Scan0, so the orientation flip chosen by
        // the caller happens here.
        Marshal.Copy(argbValues, 0, new IntPtr(data.Scan0.ToInt64() + (lineStart * data.Stride)), argbValues.Length);
    }

    // Determines the uint value for a pixel given the bitmap description.
    private static uint GetLineComponent(uint pixel, ref PixelMasks desc)
    {
        // Greyscale shortcut: the byte goes to the top of the word, so 0x80 becomes 0x80000000
        // with colour bits zero.
        if (desc.FirstMask == 0xFF && desc.SecondMask == 0xFF && desc.ThirdMask == 0xFF)
            return pixel << 24;

        // A rotation of 0 shifts right by 32, which C# masks to 0 for uint, so the term is just
        // pixel and the channel is unchanged.
        uint red = (pixel << desc.FirstRotation) | (pixel >> (32 - desc.FirstRotation));
        uint green = (pixel << desc.SecondRotation) | (pixel >> (32 - desc.SecondRotation));
        uint blue = (pixel << desc.ThirdRotation) | (pixel >> (32 - desc.ThirdRotation));
        uint alpha = (pixel << desc.AlphaRotation) | (pixel >> (32 - desc.AlphaRotation));
        return (red & desc.FirstMask) | (green & desc.SecondMask) | (blue & desc.ThirdMask) | (alpha & desc.AlphaMask) | desc.FillBits;
    }
    /// <summary>
    /// Reads only the header, so the pixel data is never decoded.
    /// </summary>
    public static Size GetTgaSize(string filename)
    {
        using (BinaryReader br = new BinaryReader(File.OpenRead(filename)))
        {
            TgaHeader attr = new TgaHeader();
            attr.Read(br);

            return new Size(attr.attributes.width, attr.attributes.height);
        }
    }
    public static Bitmap LoadTgaBitmap(Stream stream)
    {
        // The whole stream is copied into memory and decoded from a MemoryStream.
        byte[] bytes = new byte[stream.Length];

        stream.Read(bytes, 0, bytes.Length);

        using (BinaryReader br = new BinaryReader(new MemoryStream(bytes)))
        {
            TgaHeader attr = new TgaHeader();
            attr.Read(br);

            if (attr.attributes.pixel_depth != 8 && attr.attributes.pixel_depth != 16 && attr.attributes.pixel_depth != 24 && attr.attributes.pixel_depth != 32)
            {
                throw new System.ArgumentException("Not a supported tga file.");
            }

            if (attr.attributes.AlphaBits > 8)
            {
                throw new System.ArgumentException("Not a supported tga file.");
            }

            Bitmap bitmap;
            BitmapData data;
            // Alpha-bearing, 8-bit and 32-bit images get an ARGB bitmap; others get RGB. Either is
            // locked as 32 bits per pixel, so ReadArgbLine writes 4 bytes per pixel.
            if (attr.attributes.AlphaBits > 0 || attr.attributes.pixel_depth == 8 || attr.attributes.pixel_depth == 32)
            {
                // If alpha channel is present make 32bit argb
                bitmap = new Bitmap(attr.attributes.width, attr.attributes.height, PixelFormat.Format32bppArgb);
                data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
            }
            else
            {
                // If no alpha channel present make 32bit rgb
                bitmap = new Bitmap(attr.attributes.width, attr.attributes.height, PixelFormat.Format32bppRgb);
                data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
            }

            switch (attr.attributes.pixel_depth)
            {
                // 8-bit greyscale or color-mapped image. This is placed on the alpha channel.
                case 8:
                    ReadAlpha8(data, attr, br);
                    break;
                case 16:
                    if (attr.attributes.AlphaBits > 0)
                    {
                        ReadArgb16As(data, attr, br);
                    }
                    else
                    {
                        ReadArgb16(data, attr, br);
                    }
                    break;
                case 24:
                    if (attr.attributes.AlphaBits > 0)
                    {
                        ReadArgb24A(data, attr, br);
                    }
                    else
                    {
                        ReadArgb24(data, attr, br);
                    }
                    break;
                case 32:
                    ReadArgb32A(data, attr, br);
                    break;
                default:
                    bitmap.UnlockBits(data);
                    bitmap.Dispose();
                    return null;
            }
            // Unlocking commits the written pixels to the bitmap.
            bitmap.UnlockBits(data);

            return bitmap;
        }
    }
    /// <summary>
    /// Always produces a full ARGB raster, even for 8-bit images.
    /// </summary>
    public static ChannelBuffer ReadTgaImage(Stream stream)
    {
        return ReadTgaImageConverted(stream, false);
    }
    public static ChannelBuffer ReadTgaImageConverted(Stream stream, bool requireExpandedAlpha)
    {
        byte[] bytes = new byte[stream.Length];

        stream.Read(bytes, 0, bytes.Length);

        using (BinaryReader br = new BinaryReader(new MemoryStream(bytes)))
        {
            TgaHeader attr = new TgaHeader();
            attr.Read(br);

            if (attr.attributes.pixel_depth != 8 && attr.attributes.pixel_depth != 16 && attr.attributes.pixel_depth != 24 && attr.attributes.pixel_depth != 32)
            {
                throw new System.ArgumentException("Not a supported tga file.");
            }

            if (attr.attributes.AlphaBits > 8)
            {
                throw new System.ArgumentException("Not a supported tga file.");
            }

            // The size cap bounds the pixel buffer at 4096 * 4096 * 4 = 67,108,864 bytes.
            if (attr.attributes.width > 4096 || attr.attributes.height > 4096)
            {
                throw new System.ArgumentException("Image too large.");
            }

            byte[] memBytes = new byte[attr.attributes.width * attr.attributes.height * 4];
            // A BitmapData made by hand points at unmanaged memory with a tight stride of width *
            // 4, so the same row readers can write into it without a Bitmap.
            BitmapData data = new BitmapData();

            IntPtr p = Marshal.AllocHGlobal(memBytes.Length);
            data.Width = attr.attributes.width;
            data.Height = attr.attributes.height;
            data.PixelFormat = PixelFormat.Format32bppPArgb;
            data.Stride = attr.attributes.width * 4;
            data.Scan0 = p;

            switch (attr.attributes.pixel_depth)
            {
                case 8:
                    ReadAlpha8(data, attr, br);
                    break;
                case 16:
                    if (attr.attributes.AlphaBits > 0)
                    {
                        ReadArgb16As(data, attr, br);
                    }
                    else
                    {
                        ReadArgb16(data, attr, br);
                    }
                    break;
                case 24:
                    if (attr.attributes.AlphaBits > 0)
                    {
                        ReadArgb24A(data, attr, br);
                    }
                    else
                    {
                        ReadArgb24(data, attr, br);
                    }
                    break;
                case 32:
                    ReadArgb32A(data, attr, br);
                    break;
                default:
                    return null;
            }

            // Pixels are copied out to managed memory before the unmanaged block is freed.
            Marshal.Copy(p, memBytes, 0, memBytes.Length);
            Marshal.FreeHGlobal(p);

            ChannelBuffer raster;
            int pixels = attr.attributes.width * attr.attributes.height;

            // 8-bit alpha only: copy just the alpha bytes
            if (requireExpandedAlpha && attr.attributes.AlphaBits == 0 && attr.attributes.pixel_depth == 8)
            {
                raster = new ChannelBuffer(attr.attributes.width, attr.attributes.height, ChannelBuffer.PixelFlags.Alpha);
                // In each 4-byte pixel the alpha byte is byte 3, so the loop reads every fourth
                // byte starting from index 3.
                int memBytePos = 3;     // first byte to read from is alpha at position 3
                for (int i = 0; i < pixels; i++)
                {
                    raster.AlphaChannel[i] = memBytes[memBytePos];
                    memBytePos += 4;
                }
            }
            else
            {
                raster = new ChannelBuffer(attr.attributes.width, attr.attributes.height, ChannelBuffer.PixelFlags.Argb);
                int memBytePos = 0;     // bytes are stored as blue, green, red, alpha
                int rasterIndex = 0;

                while (rasterIndex < pixels)
                {
                    raster.BlueChannel[rasterIndex] = memBytes[memBytePos++];
                    raster.GreenChannel[rasterIndex] = memBytes[memBytePos++];
                    raster.RedChannel[rasterIndex] = memBytes[memBytePos++];
                    raster.AlphaChannel[rasterIndex] = memBytes[memBytePos++];
                    rasterIndex++;
                }
            }

            br.Close();
            return raster;
        }
    }
    /// <summary>
    /// A missing file or folder gives null; other errors, such as an unsupported header, are passed
    /// on to the caller.
    /// </summary>
    public static Bitmap LoadTgaFromFile(string filename)
    {
        try
        {
            using (FileStream stream = File.OpenRead(filename))
            {
                return LoadTgaBitmap(stream);
            }
        }
        catch (DirectoryNotFoundException)
        {
            return null;
        }
        catch (FileNotFoundException)
        {
            return null;
        }
    }

}
