/*
 * Builds a PDF image XObject from a GIF file. The constructor marks the dictionary as an image and
 * calls ReadFrame. ReadFrame reads the screen size, the global colour table and an optional local
 * colour table from the GIF bytes, and records them as dictionary entries. GDI+ then decodes the
 * same stream into ARGB pixels. The colour bytes go to this stream's content, and the alpha bytes
 * go to a second stream that SetImageEntries describes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;

class GifFrameReader : PdfStream
{
    private Int32 width;

    public Int32 Width
    {
        get { return this.width; }
    }

    private Int32 height;

    public Int32 Height
    {
        get { return this.height; }
    }

    public GifFrameReader(FileStream stream)
    {
        this.Dictionary.Set("Type", new PdfName("XObject"));
        this.Dictionary.Set("Subtype", new PdfName("Image"));
        this.ReadFrame(stream);

    }


    private void ReadFrame(FileStream cake)
    {
        FileStream stream = cake;
        // Offset 6 skips the GIF signature and version and lands on the logical screen width.
        Int64 offset = 6;
        stream.Position = offset;

        byte[] temp = new byte[2];
        cake.Read(temp, 0, temp.Length);
        this.width = BitConverter.ToInt16(temp, 0);//width
        cake.Read(temp, 0, temp.Length);
        this.height = BitConverter.ToInt16(temp, 0);//height
        byte b = (byte)cake.ReadByte();
        // The low three bits hold the table size exponent minus one, so a packed byte of 0xF7
        // gives 8 bits and 256 entries.
        int BitsPerColor = (b & 0x07) + 1;

        this.Dictionary.Set("BitsPerComponent", new PdfNumber(8d));
        this.Dictionary.Set("Width", new PdfNumber(this.Width));
        this.Dictionary.Set("Height", new PdfNumber(this.Height));

        // Skips the background colour index and pixel aspect ratio bytes.
        cake.Position += 2;

        // The table holds 2^BitsPerColor RGB triples, so 8 bits gives 256 * 3 = 768 bytes.
        temp = new byte[(1 << BitsPerColor) * 3];
        cake.Read(temp, 0, temp.Length);

        //write Colorspace to the PDF Dictionary itself
        PdfArray colorSpace = new PdfArray();
        colorSpace.Add(new PdfName("Indexed"));
        colorSpace.Add(new PdfName("DeviceRGB"));
        // Indexed takes the highest valid index, which is one less than the entry count, so 256
        // entries gives 255.
        colorSpace.Add(new PdfNumber((1 << BitsPerColor) - 1));
        colorSpace.Add(new PdfString(temp, true));

        this.Dictionary.Set("ColorSpace", colorSpace);

        b = (byte)cake.ReadByte();
        if (AsciiHelper.ToAsciiString(new byte[] { b }) == "\x21")//An '!' starts a comment, continue until that ends.
        {
            while (AsciiHelper.ToAsciiString(new byte[] { b }) != "\r")
            {
                int next = cake.ReadByte();
                // ReadByte returns -1 at end of stream, so the loop stops there instead of casting
                // it to 255.
                if (next < 0)
                {
                    break;
                }
                b = (byte)next;
            }
        }
        // These four reads only move the position past four 16-bit fields, and their values are
        // discarded.
        temp = new byte[2];
        cake.Read(temp, 0, temp.Length);
        BitConverter.ToInt16(temp, 0);
        cake.Read(temp, 0, temp.Length);
        BitConverter.ToInt16(temp, 0);
        cake.Read(temp, 0, temp.Length);
        BitConverter.ToInt16(temp, 0);
        cake.Read(temp, 0, temp.Length);
        BitConverter.ToInt16(temp, 0);

        b = (byte)cake.ReadByte();
        // Bit 0x80 flags a local colour table, whose palette replaces the ColorSpace entry.
        if ((b & 0x80) != 0)
        {
            BitsPerColor = (b & 0x07) + 1;

            temp = new byte[(1 << BitsPerColor) * 3];
            cake.Read(temp, 0, temp.Length);

            colorSpace = new PdfArray();
            colorSpace.Add(new PdfName("Indexed"));
            colorSpace.Add(new PdfName("DeviceRGB"));
            colorSpace.Add(new PdfNumber((1 << BitsPerColor) - 1));
            colorSpace.Add(new PdfString(temp, true));

            this.Dictionary.Set("ColorSpace", colorSpace);
        }

        // The alpha channel is gathered here, one byte per pixel, in its own stream with matching
        // image entries.
        MemoryStream memoryStream = new MemoryStream();
        PdfStream deflateStream = new PdfStream(
                      new PdfDictionary2(),
                      memoryStream);
        this.SetImageEntries(deflateStream);

        this.Dictionary.Set("Length", deflateStream);
        // The pixel bytes written below are full RGB, so DeviceRGB replaces the indexed palette
        // set earlier.
        this.Dictionary.Set("ColorSpace", new PdfName("DeviceRGB"));

        Bitmap imageObject = new Bitmap(cake);
        // Format32bppArgb lays each pixel out in memory as B, G, R, A, which is why the loop below
        // reorders the bytes.
        BitmapData bitmapData = imageObject.LockBits(new Rectangle(0, 0, this.Width, this.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        // At 32 bits per pixel the stride is width * 4, so the buffer has no row padding.
        temp = new byte[bitmapData.Stride * bitmapData.Height];
        System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, temp, 0, temp.Length);
        imageObject.UnlockBits(bitmapData);
        // A 10 by 2 image gives 80 bytes, which split into 60 RGB bytes for the content and 20
        // alpha bytes for memoryStream.
        for (int idx = 0; idx < temp.Length; idx += 4)
        {
            this.GetContentStream().WriteByte(temp[idx + 2]);//R
            this.GetContentStream().WriteByte(temp[idx + 1]);//G
            this.GetContentStream().WriteByte(temp[idx + 0]);//B
            memoryStream.WriteByte(temp[idx + 3]);//A
        }
    }



    /// <summary>
    /// Describes a stream as an 8-bit, Flate-filtered image the same size as this one.
    /// </summary>
    private void SetImageEntries(PdfStream cake)
    {

        cake.Dictionary.Set("Type", new PdfName("XObject"));
        cake.Dictionary.Set("Subtype", new PdfName("Image"));
        cake.Dictionary.Set("Width", new PdfNumber(this.Width));
        cake.Dictionary.Set("Height", new PdfNumber(this.Height));
        cake.Dictionary.Set("BitsPerComponent", new PdfNumber(8d));
        cake.Dictionary.Set("Filter", new PdfName("FlateDecode"));
    }

}
