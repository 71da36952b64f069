/*
 * Builds a replacement image XObject stream from a bitmap given at construction.
 * BuildRenderedImage draws that bitmap onto a new 24-bit canvas sized to the original PDF image's
 * width and height, either stretched, fitted with its aspect kept, or centered unscaled, and can
 * overlay centered watermark text. It then saves the canvas as BMP bytes and hands them to
 * EncodeImageData. Before drawing, both build methods read the original stream's dictionary and
 * the parser's stream list to set hasMask, isMask and the filter field, and they copy selected
 * keys into the output dictionary. The private helpers turn 24 bpp padded rows into packed
 * grayscale, 1-bit or swapped-channel buffers with the row order reversed. The add dictionary, the
 * width and height fields and the mask flags are set by the build methods and then read during
 * encoding.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;


    partial class PdfImageEncoder : IDisposable
    {
        public enum ImageFilter { NONE, LZW, FLATE, DCT, CCITT, Jpeg, JPXDECODE, RLE, ASCII85 };


        /// <summary>
        /// Set by the constructor, but the build methods may overwrite it from the original
        /// stream's filter name, so read it only after a build call.
        /// </summary>
        public ImageFilter filter;
        StreamObject originalObject;
        PdfDocument pdf;

        Bitmap image;
        int width;
        int height;

        private bool isMask = false;
        private bool hasMask = false;
        /// <summary>
        /// Defaults to 75 and is changed only by the three-argument constructor.
        /// </summary>
        public int jpegQuality = 75;

        /// <summary>
        /// Starts with /Type and /Subtype from the constructor; the build methods add copied keys
        /// and the final /Height and /Width to it and pass it to the returned StreamObject. Nothing
        /// here clears it, so entries from every build call made on one instance collect in this
        /// same dictionary.
        /// </summary>
        PdfDictionary add = new PdfDictionary("<<>>");

        /// <summary>
        /// When false, BuildRenderedImage centers the bitmap at its own size and ignores
        /// PreserveAspect.
        /// </summary>
        public bool Scaled { get { return sized; } set { sized = value; } }
        /// <summary>
        /// Only used when Scaled is true: true fits the bitmap inside the canvas with its aspect
        /// ratio kept, false stretches it to fill the canvas.
        /// </summary>
        public bool PreserveAspect { get { return framed; } set { framed = value; } }
        public Color BackgroundColor { get { return background; } set { background = value; } }

        bool framed = true;
        bool sized = true;
        Color background = Color.White;
        string text = "";




        /// <summary>
        /// Stores the bitmap and the requested filter and seeds the output dictionary with the two
        /// keys that every built stream carries.
        /// </summary>
        public PdfImageEncoder(Bitmap t, ImageFilter f)
        {
            image = t;
            filter = f;

            add.Add("/Type", "/XObject");
            add.Add("/Subtype", "/Image");
        }

        /// <summary>
        /// Runs the two-argument constructor first, so the dictionary is seeded before the quality
        /// is set.
        /// </summary>
        public PdfImageEncoder(Bitmap t, ImageFilter f, int q)
            : this(t, f)
        {
            jpegQuality = q;
        }




        /// <summary>
        /// An empty string, the default, means no text is drawn; any other value is drawn centered
        /// over the whole canvas.
        /// </summary>
        public string Watermark { get { return text; } set { text = value; } }

        public bool IsImageMask { get { return isMask; } }
        public bool HasSoftMask { get { return hasMask; } }


        /// <summary>
        /// Takes the canvas size from the original image's dictionary rather than from the bitmap,
        /// so the result replaces the original at the same pixel dimensions. new Bitmap throws if
        /// either value is zero or negative.
        /// </summary>
        public StreamObject BuildRenderedImage(StreamObject pdfobject, PdfDocument pdfParser)
        {
            width = pdfParser.GetImageWidth(pdfobject.Dictionary);
            height = pdfParser.GetImageHeight(pdfobject.Dictionary);
            originalObject = pdfobject;
            pdf = pdfParser;

            //attempt to locate mask
            foreach (StreamObject o in pdfParser.Streams)
            {
                // Scans every stream the parser holds and stops at the first one whose /SMask
                // value matches the test below; if none matches, hasMask stays false and the
                // filter is unchanged.
                if (o.Dictionary["/SMask"] != null)
                {
                    // The match needs the /SMask value to begin with this stream's Generation
                    // number and a space and to end with 'R', the shape of an indirect reference
                    // such as "0 0 R".
                    if (o.Dictionary["/SMask"].StartsWith(pdfobject.Generation.ToString() + " ") == true &&
                        PdfUtil.EndsWith(o.Dictionary["/SMask"], 'R') == true)
                    {
                        hasMask = true;

                        // Once a match is found, the filter is always replaced, whatever it was,
                        // using the original stream's own filter name.
                        string pp = pdfParser.GetFilterName(pdfobject.Dictionary);

                        if (pp == null)
                        {
                            filter = ImageFilter.NONE;
                            break;
                        }

                        // Checks are substring tests run in this order, and the first hit wins, so
                        // a name holding both RunLength and Flate maps to RLE. CCITTFax isn't
                        // tested in this branch.
                        if (pp.IndexOf("RunLength") > -1)
                        {
                            filter = ImageFilter.RLE;
                            break;
                        }
                        if (pp.IndexOf("LZW") > -1)
                        {
                            filter = ImageFilter.LZW;
                            break;
                        }
                        if (pp.IndexOf("Flate") > -1)
                        {
                            filter = ImageFilter.FLATE;
                            break;
                        }

                        if (pp.IndexOf("ASCII85") > -1)
                        {
                            filter = ImageFilter.ASCII85;
                            break;
                        }

                        // Any other filter name, for example a DCT one, falls back to FLATE here.
                        filter = ImageFilter.FLATE;
                        break;
                    }
                }
            }// end of foreach


            //if mask is not none
            if (pdfobject.Dictionary["/Mask"] != null)
            {
                // Only an array-form /Mask, one starting with '[', is considered; a /Mask holding
                // a reference leaves the filter alone.
                if (PdfUtil.StartsWithChar(pdfobject.Dictionary["/Mask"], '[') == true)
                {
                    // Unlike the soft-mask branch, the filter is replaced only when it is still
                    // DCT, so a lossless choice made earlier or by the caller is kept.
                    if (filter == ImageFilter.DCT)
                    {
                        string pp = pdfParser.GetFilterName(pdfobject.Dictionary);

                        if (pp == null)
                        {
                            filter = ImageFilter.NONE;
                        }
                        else
                        {

                            if (pp.IndexOf("CCITTFax") > -1)
                            {
                                filter = ImageFilter.CCITT;
                            }
                            else if (pp.IndexOf("RunLength") > -1)
                            {
                                filter = ImageFilter.RLE;
                            }
                            else if (pp.IndexOf("LZW") > -1)
                            {
                                filter = ImageFilter.LZW;
                            }
                            else if (pp.IndexOf("Flate") > -1)
                            {
                                filter = ImageFilter.FLATE;
                            }
                            else if (pp.IndexOf("ASCII85") > -1)
                            {
                                filter = ImageFilter.ASCII85;
                            }
                            else
                            {
                                filter = ImageFilter.FLATE;
                            }
                        }
                    }
                }
            }


            // A /ImageMask value starting with "true" marks the image as a stencil mask; that flag
            // later selects white watermark text.
            if (pdfobject.Dictionary["/ImageMask"] != null)
            {
                if (PdfUtil.StartsWithText(pdfobject.Dictionary["/ImageMask"], "true") == true)
                {
                    isMask = true;

                    // Same DCT-only remapping as for /Mask, this time with CCITTFax checked first.
                    if (filter == ImageFilter.DCT)
                    {
                        string pp = pdfParser.GetFilterName(pdfobject.Dictionary);

                        if (pp == null)
                        {
                            filter = ImageFilter.NONE;
                        }
                        else
                        {

                            if (pp.IndexOf("CCITTFax") > -1)
                            {
                                filter = ImageFilter.CCITT;
                            }
                            else if (pp.IndexOf("RunLength") > -1)
                            {
                                filter = ImageFilter.RLE;
                            }
                            else if (pp.IndexOf("LZW") > -1)
                            {
                                filter = ImageFilter.LZW;
                            }
                            else if (pp.IndexOf("Flate") > -1)
                            {
                                filter = ImageFilter.FLATE;
                            }
                            else if (pp.IndexOf("ASCII85") > -1)
                            {
                                filter = ImageFilter.ASCII85;
                            }
                            else
                            {
                                filter = ImageFilter.FLATE;
                            }
                        }
                    }
                }
            }


            // Receives the BMP bytes of the canvas and is passed by reference to EncodeImageData.
            MemoryStream memory = new MemoryStream();

            //create bitmap
            Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // The canvas is cleared to BackgroundColor first, so any area the bitmap doesn't
            // cover, such as the bars left by an aspect fit, shows that color.
            using (Graphics g = Graphics.FromImage(bmp))
            {
                //fill in background color
                g.Clear(background);

                //set to draw gridlines if it is a mask type
                BlockLayout.ApplyRenderingHints(g, WriteMode.HighQuality, WriteMode.HighQuality, WriteMode.HighQuality);

                //draw unscaled, centered
                if (sized == false)
                {
                    // Centers the bitmap; if it is wider or taller than the canvas the offset
                    // would go negative, so it is clamped to 0 and the overflow is cut at the
                    // right or bottom edge.
                    int x = (width - image.Width) / 2;
                    x = x < 0 ? 0 : x;
                    int y = (height - image.Height) / 2;
                    y = y < 0 ? 0 : y;

                    g.DrawImageUnscaled(image, x, y, bmp.Width, bmp.Height);
                }
                else if (framed == false)
                {
                    g.DrawImage(image, 0, 0, bmp.Width, bmp.Height);
                }
                else if (image != null)
                {
                    // Takes the smaller of the two ratios so the whole bitmap fits. Example:
                    // canvas 200x100, bitmap 400x100 gives ratios 1.0 and 0.5, scale 0.5, drawn
                    // size 200x50.
                    double scale = Math.Min((double)height / image.Height,
                        (double)width / image.Width);

                    int scalewidth = (int)(image.Width * scale);
                    int scaleheight = (int)(image.Height * scale);

                    // Centers the fitted bitmap; in the example above shiftx = 0 and shifty = (100
                    // - 50) / 2 = 25.
                    int shiftx = (bmp.Width - scalewidth) / 2;
                    int shifty = (bmp.Height - scaleheight) / 2;

                    g.DrawImage(image, shiftx, shifty, scalewidth, scaleheight);
                }

                // If image is null while Scaled and PreserveAspect are both true, none of the
                // branches above draws, and the canvas holds only the background and this text.
                if (text != "")
                {
                    StringFormat format = new StringFormat();
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;

                    // The font height is one twentieth of the canvas width but never under 16
                    // pixels: a 200-pixel canvas gets 16, an 800-pixel canvas gets 40.
                    if (isMask == true)
                    {
                        g.DrawString(text, new Font("Microsoft Sans Serif",
                            Math.Max(bmp.Width / (float)20, 16), GraphicsUnit.Pixel), Brushes.White,
                            new RectangleF(0, 0, bmp.Width, bmp.Height), format);
                    }
                    else
                    {
                        g.DrawString(text, new Font("Microsoft Sans Serif",
                            Math.Max(bmp.Width / (float)20, 16), GraphicsUnit.Pixel), Brushes.Red,
                            new RectangleF(0, 0, bmp.Width, bmp.Height), format);
                    }
                }
            }


            //add in the new stream data
            bmp.Save(memory, ImageFormat.Bmp);

            // Copies only these keys from the original dictionary, each when present; other keys,
            // such as the filter and color space, are not carried over.
            if (pdfobject.Dictionary["/Name"] != null) add.Add("/Name", pdfobject.Dictionary["/Name"]);
            if (pdfobject.Dictionary["/ImageMask"] != null) add.Add("/ImageMask", pdfobject.Dictionary["/ImageMask"]);
            if (pdfobject.Dictionary["/Mask"] != null) add.Add("/Mask", pdfobject.Dictionary["/Mask"]);
            if (pdfobject.Dictionary["/SMask"] != null) add.Add("/SMask", pdfobject.Dictionary["/SMask"]);
            if (pdfobject.Dictionary["/Intent"] != null) add.Add("/Intent", pdfobject.Dictionary["/Intent"]);
            if (pdfobject.Dictionary["/Interpolate"] != null) add.Add("/Interpolate", pdfobject.Dictionary["/Interpolate"]);
            if (pdfobject.Dictionary["/Alternates"] != null) add.Add("/Alternates", pdfobject.Dictionary["/Alternates"]);
            if (pdfobject.Dictionary["/StructParent"] != null) add.Add("/StructParent", pdfobject.Dictionary["/StructParent"]);
            if (pdfobject.Dictionary["/ID"] != null) add.Add("/ID", pdfobject.Dictionary["/ID"]);
            if (pdfobject.Dictionary["/OPI"] != null) add.Add("/OPI", pdfobject.Dictionary["/OPI"]);
            if (pdfobject.Dictionary["/OC"] != null) add.Add("/OC", pdfobject.Dictionary["/OC"]);
            if (pdfobject.Dictionary["/Metadata"] != null) add.Add("/Metadata", pdfobject.Dictionary["/Metadata"]);
            if (pdfobject.Dictionary["/Matte"] != null) add.Add("/Matte", pdfobject.Dictionary["/Matte"]);
            //if decode only apply to flatedecode
            if (pdfobject.Dictionary["/Decode"] != null && filter == ImageFilter.FLATE)
                add.Add("/Decode", pdfobject.Dictionary["/Decode"]);


            // The BMP bytes and the canvas size go to EncodeImageData, which returns the stream
            // data for the new object; its result can depend on filter, isMask, hasMask and
            // jpegQuality as set above.
            byte[] uu = EncodeImageData(ref memory, bmp.Width, bmp.Height);

            // Width and height are taken from the canvas, which equals the size read from the
            // original dictionary.
            add.Add("/Height", bmp.Height.ToString());
            add.Add("/Width", bmp.Width.ToString());

            // The canvas is released only after its size has been read for the dictionary entries
            // above.
            PdfUtil.DisposeBitmap(ref bmp);

            // The new StreamObject is built with 0 for both numeric arguments, and add serves as
            // its dictionary.
            return new StreamObject(0, 0, add, uu);
        }


        /// <summary>
        /// Runs the same mask and filter detection as BuildRenderedImage, but the stream data comes
        /// from a new w by h canvas, so the /Width and /Height written are w and h rather than the
        /// original dimensions.
        /// </summary>
        public StreamObject BuildFromRawPixels(StreamObject pdfobject, PdfDocument pdfParser, int w, int h)
        {
            // These fields are read from the original dictionary and stored, but the canvas below
            // is sized by w and h.
            width = pdfParser.GetImageWidth(pdfobject.Dictionary);
            height = pdfParser.GetImageHeight(pdfobject.Dictionary);
            originalObject = pdfobject;
            pdf = pdfParser;

            //attempt to locate mask
            foreach (StreamObject o in pdfParser.Streams)
            {
                // Same first-match soft-mask scan as in BuildRenderedImage, with the same order of
                // substring checks and the same FLATE fallback.
                if (o.Dictionary["/SMask"] != null)
                {
                    if (o.Dictionary["/SMask"].StartsWith(pdfobject.Generation.ToString() + " ") == true &&
                        PdfUtil.EndsWith(o.Dictionary["/SMask"], 'R') == true)
                    {
                        hasMask = true;

                        string pp = pdfParser.GetFilterName(pdfobject.Dictionary);

                        if (pp == null)
                        {
                            filter = ImageFilter.NONE;
                            break;
                        }

                        if (pp.IndexOf("RunLength") > -1)
                        {
                            filter = ImageFilter.RLE;
                            break;
                        }
                        if (pp.IndexOf("LZW") > -1)
                        {
                            filter = ImageFilter.LZW;
                            break;
                        }
                        if (pp.IndexOf("Flate") > -1)
                        {
                            filter = ImageFilter.FLATE;
                            break;
                        }
                        if (pp.IndexOf("ASCII85") > -1)
                        {
                            filter = ImageFilter.ASCII85;
                            break;
                        }

                        filter = ImageFilter.FLATE;
                        break;
                    }
                }
            }// end of foreach


            //if mask is not none
            if (pdfobject.Dictionary["/Mask"] != null)
            {
                // An array-form /Mask remaps only a DCT filter, checking CCITTFax before the other
                // names.
                if (PdfUtil.StartsWithChar(pdfobject.Dictionary["/Mask"], '[') == true)
                {
                    if (filter == ImageFilter.DCT)
                    {
                        string pp = pdfParser.GetFilterName(pdfobject.Dictionary);

                        if (pp == null)
                        {
                            filter = ImageFilter.NONE;
                        }
                        else if (pp.IndexOf("CCITTFax") > -1)
                        {
                            filter = ImageFilter.CCITT;
                        }
                        else if (pp.IndexOf("RunLength") > -1)
                        {
                            filter = ImageFilter.RLE;
                        }
                        else if (pp.IndexOf("LZW") > -1)
                        {
                            filter = ImageFilter.LZW;
                        }
                        else if (pp.IndexOf("Flate") > -1)
                        {
                            filter = ImageFilter.FLATE;
                        }
                        else if (pp.IndexOf("ASCII85") > -1)
                        {
                            filter = ImageFilter.ASCII85;
                        }
                        else
                        {
                            filter = ImageFilter.FLATE;
                        }
                    }
                }
            }


            // Sets isMask when /ImageMask starts with "true" and remaps a DCT filter the same way.
            if (pdfobject.Dictionary["/ImageMask"] != null)
            {
                if (PdfUtil.StartsWithText(pdfobject.Dictionary["/ImageMask"], "true") == true)
                {
                    isMask = true;

                    if (filter == ImageFilter.DCT)
                    {
                        string pp = pdfParser.GetFilterName(pdfobject.Dictionary);

                        if (pp == null)
                        {
                            filter = ImageFilter.NONE;
                        }
                        else if (pp.IndexOf("CCITTFax") > -1)
                        {
                            filter = ImageFilter.CCITT;
                        }
                        else if (pp.IndexOf("RunLength") > -1)
                        {
                            filter = ImageFilter.RLE;
                        }
                        else if (pp.IndexOf("LZW") > -1)
                        {
                            filter = ImageFilter.LZW;
                        }
                        else if (pp.IndexOf("Flate") > -1)
                        {
                            filter = ImageFilter.FLATE;
                        }
                        else if (pp.IndexOf("ASCII85") > -1)
                        {
                            filter = ImageFilter.ASCII85;
                        }
                        else
                        {
                            filter = ImageFilter.FLATE;
                        }
                    }
                }
            }


            MemoryStream memory = new MemoryStream();

            // A blank 24-bit canvas of the given size; nothing is drawn on it before it is saved,
            // and the constructor's bitmap isn't used in this method.
            Bitmap newbmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb);


            // Saves the canvas as BMP, so EncodeImageData gets the same kind of input as in
            // BuildRenderedImage.
            newbmp.Save(memory, ImageFormat.Bmp);


            if (pdfobject.Dictionary["/Name"] != null) add.Add("/Name", pdfobject.Dictionary["/Name"]);
            if (pdfobject.Dictionary["/ImageMask"] != null) add.Add("/ImageMask", pdfobject.Dictionary["/ImageMask"]);
            if (pdfobject.Dictionary["/Mask"] != null) add.Add("/Mask", pdfobject.Dictionary["/Mask"]);
            if (pdfobject.Dictionary["/SMask"] != null) add.Add("/SMask", pdfobject.Dictionary["/SMask"]);
            if (pdfobject.Dictionary["/Intent"] != null) add.Add("/Intent", pdfobject.Dictionary["/Intent"]);
            if (pdfobject.Dictionary["/Interpolate"] != null) add.Add("/Interpolate", pdfobject.Dictionary["/Interpolate"]);
            if (pdfobject.Dictionary["/Alternates"] != null) add.Add("/Alternates", pdfobject.Dictionary["/Alternates"]);
            if (pdfobject.Dictionary["/StructParent"] != null) add.Add("/StructParent", pdfobject.Dictionary["/StructParent"]);
            if (pdfobject.Dictionary["/ID"] != null) add.Add("/ID", pdfobject.Dictionary["/ID"]);
            if (pdfobject.Dictionary["/OPI"] != null) add.Add("/OPI", pdfobject.Dictionary["/OPI"]);
            if (pdfobject.Dictionary["/OC"] != null) add.Add("/OC", pdfobject.Dictionary["/OC"]);
            if (pdfobject.Dictionary["/Metadata"] != null) add.Add("/Metadata", pdfobject.Dictionary["/Metadata"]);
            if (pdfobject.Dictionary["/Matte"] != null) add.Add("/Matte", pdfobject.Dictionary["/Matte"]);
            // Here /Decode is copied whatever the filter is, whereas BuildRenderedImage copies it
            // only for FLATE.
            if (pdfobject.Dictionary["/Decode"] != null) add.Add("/Decode", pdfobject.Dictionary["/Decode"]);


            // The dimensions passed are w and h, the same values written to /Height and /Width
            // below.
            byte[] uu = EncodeImageData(ref memory, newbmp.Width, newbmp.Height);

            add.Add("/Height", newbmp.Height.ToString());
            add.Add("/Width", newbmp.Width.ToString());

            PdfUtil.DisposeBitmap(ref newbmp);

            return new StreamObject(0, 0, add, uu);
        }


        //receives PixelFormat.Format24bppRgb std image data
        //converts to 8 bit grayscale, bottom row first
        private byte[] ToGrayscale(byte[] imgdata, int w, int h)
        {
            //original data width with bmp padding
            int bmpw = (w * 24 % 32 != 0) ? 32 - ((w * 24) % 32) : 0;
            // Bytes per input row including padding to a 4-byte boundary. Example: w = 5 gives 120
            // bits, 24 bits of padding are added to reach 128 bits, so the stride is 16 bytes, of
            // which 15 hold pixels.
            int stride = (w * 24 + bmpw) / 8;

            int linesize = w;

            // One byte per pixel with no row padding, so the output is exactly w * h bytes.
            byte[] imgbuffer = new byte[linesize * h];

            int inpos = 0;
            // Writing starts at the last output row and moves up, so the first input row ends up
            // last and the row order is reversed.
            int outpos = imgbuffer.Length - linesize;
            int linelength = w * 3;

            for (int j = 0; j < h; j++)
            {
                int k = 0;

                for (int max = inpos; max < inpos + linelength; max += 3)
                {
                    // Bytes are read in blue, green, red order, the layout of 24 bpp GDI+ data,
                    // and weighted 0.114, 0.587 and 0.299. Example: pure green (0, 255, 0) gives
                    // 149.685, truncated to 149.
                    imgbuffer[outpos + k] = (byte)(int)((0.114 * imgdata[max]) + (0.587 * imgdata[max + 1]) + (0.299 * imgdata[max + 2]));
                    k++;
                }

                // Input moves on by the padded stride while output moves back one unpadded row,
                // which drops the padding bytes.
                inpos += stride;
                outpos -= linesize;
            }

            return imgbuffer;
        }

        //receives 24 bit std pm data
        //converts to 1 bit, bottom row first
        private byte[] ToMonochrome(byte[] imgdata, int w, int h)
        {
            int bmpw = (w * 24 % 32 != 0) ? 32 - ((w * 24) % 32) : 0;
            int stride = (w * 24 + bmpw) / 8;
            // Pads the pixel count up to a multiple of 8 so each output row fills whole bytes: w =
            // 10 gives 6 pad bits and 16 bits, so linesize is 2 bytes.
            int imgw = (w % 8 != 0) ? 8 - (w % 8) : 0;
            int linesize = (w + imgw) / 8;

            //final image data
            byte[] imgbuffer = new byte[linesize * h];

            // The row buffer is cleared for each row because bits are only ever set with OR and
            // never cleared.
            byte[] buffer = new byte[linesize];

            int inpos = 0;
            int outpos = imgbuffer.Length - linesize;

            int linelength = w * 3;

            for (int i = 0; i < h; i++)
            {
                Array.Clear(buffer, 0, buffer.Length);
                int hpos = 0;
                int bufferpos = 0;

                for (int max = inpos; max < inpos + linelength; max += 3)
                {
                    // A gray level of 128 or more counts as white and sets its bit to 1; darker
                    // pixels leave it 0.
                    if ((int)((0.114 * imgdata[max]) + (0.587 * imgdata[max + 1]) + (0.299 * imgdata[max + 2])) > 127)
                    {
                        // The first pixel of each group of eight goes into the most significant
                        // bit: pixel 0 sets 0x80 and pixel 7 sets 0x01.
                        buffer[bufferpos] |= (byte)(1 << (7 - hpos));
                    }

                    hpos++;

                    // After eight pixels the bit position wraps and writing moves to the next
                    // byte; unused trailing bits in the last byte stay 0.
                    if (hpos == 8)
                    {
                        hpos = 0;
                        bufferpos += 1;
                    }
                }

                // The whole row buffer, padding bits included, is written at the current reversed
                // output row.
                Array.Copy(buffer, 0, imgbuffer, outpos, linesize);

                inpos += stride;
                outpos -= linesize;
            }

            return imgbuffer;
        }

        //receives 24 bit std pm data
        //converts to 1 bit, bottom row first
        //inverses the black and white colors
        private byte[] ToInvertedMonochrome(byte[] imgdata, int w, int h)
        {
            int bmpw = (w * 24 % 32 != 0) ? 32 - ((w * 24) % 32) : 0;
            int stride = (w * 24 + bmpw) / 8;
            int imgw = (w % 8 != 0) ? 8 - (w % 8) : 0;
            int linesize = (w + imgw) / 8;

            //final image data
            byte[] imgbuffer = new byte[linesize * h];

            byte[] buffer = new byte[linesize];

            int inpos = 0;
            int outpos = imgbuffer.Length - linesize;

            int linelength = w * 3;

            for (int i = 0; i < h; i++)
            {
                Array.Clear(buffer, 0, buffer.Length);
                int hpos = 0;
                int bufferpos = 0;

                for (int max = inpos; max < inpos + linelength; max += 3)
                {
                    // The test is reversed compared with ToMonochrome: gray levels below 128 set
                    // the bit, so dark pixels become 1 and light ones 0.
                    if ((int)((0.114 * imgdata[max]) + (0.587 * imgdata[max + 1]) + (0.299 * imgdata[max + 2])) < 128)
                    {
                        buffer[bufferpos] |= (byte)(1 << (7 - hpos));
                    }

                    hpos++;

                    if (hpos == 8)
                    {
                        hpos = 0;
                        bufferpos += 1;
                    }
                }

                Array.Copy(buffer, 0, imgbuffer, outpos, linesize);

                inpos += stride;
                outpos -= linesize;
            }

            return imgbuffer;
        }


        //receives PixelFormat.Format24bppRgb data
        //swaps red and blue, bottom row first, drops the row padding
        private byte[] SwapRedBlue(byte[] imgdata, int w, int h)
        {
            int bmpw = (w * 24 % 32 != 0) ? 32 - ((w * 24) % 32) : 0;
            int stride = (w * 24 + bmpw) / 8;
            // Three bytes per pixel with no padding, so a 5-pixel row takes 15 bytes instead of
            // the 16 of the stride.
            int linesize = w * 3;

            //final image data
            byte[] imgbuffer = new byte[linesize * h];

            int inpos = 0;
            int outpos = imgbuffer.Length - linesize;

            byte xor;

            for (int i = 0; i < h; i++)
            {
                // Only the pixel bytes of each row are copied, into the reversed output row, and
                // then swapped in place.
                Array.Copy(imgdata, inpos, imgbuffer, outpos, linesize);

                // Swaps the first and third byte of each pixel, turning blue, green, red order
                // into red, green, blue; the green byte stays where it is.
                for (int max = outpos; max < outpos + linesize; max += 3)
                {
                    xor = imgbuffer[max];
                    imgbuffer[max] = imgbuffer[max + 2];
                    imgbuffer[max + 2] = xor;
                }

                inpos += stride;
                outpos -= linesize;
            }

            return imgbuffer;
        }

        /// <summary>
        /// Finds the image encoder for the given format
        /// </summary>
        private static ImageCodecInfo FindEncoder(ImageFormat format)
        {
            // Asks GDI+ for its installed image encoders and returns the first whose FormatID
            // equals the format's Guid, or null when there is none.
            ImageCodecInfo[] imgEncoders = ImageCodecInfo.GetImageEncoders();

            foreach (ImageCodecInfo ici in imgEncoders)
            {
                if (ici.FormatID == format.Guid)
                {
                    return ici;
                }
            }

            return null;
        }


        public void Dispose()
        {
            // Passes the bitmap taken in the constructor, not the canvases made by the build
            // methods, to PdfUtil.DisposeBitmap; the build methods release their own canvases.
            PdfUtil.DisposeBitmap(ref image);
        }
    }
