/*
 * Turns a GDI+ bitmap into a PDF image XObject: a dictionary of image keys plus encoded pixel
 * bytes, wrapped in a new PdfStream. ConvertImageObject and ConvertRawImage read size and keys
 * from an existing source stream and pick the output filter. They then render a 24-bit bitmap and
 * save it as BMP in memory. EncodeImageData strips the BMP header and reshapes the pixel rows with
 * ToRgb, ToGrayscale, ToMonochrome or ToBilevel. It then compresses them and rewrites /Mask and
 * /Decode to suit the new colour space. The dictionary and the mask flags are instance state, so
 * one PdfImage yields one converted stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// Holds the replacement bitmap, layout options and the output dictionary across one conversion
/// call; each call adds keys to the same dictionary, so a second call on the same instance would
/// find keys already present.
/// </summary>
internal class PdfImage : IDisposable
{
    // Fields
    public ImageFilter Filter;
    /// <summary>
    /// Set by the conversion methods and never read by the shown code.
    /// </summary>
    private PdfDocument document;
    /// <summary>
    /// Kept so EncodeImageData can read the source's bhvy.bhtw and bhvy.bhty values when it
    /// rescales /Mask and /Decode entries.
    /// </summary>
    private PdfStream sourceStream;
    public int JpegQuality;
    /// <summary>
    /// Output image dictionary; starts empty, gets /Type and /Subtype in the constructor, copied
    /// source keys during conversion and encoding keys in EncodeImageData.
    /// </summary>
    private PdfDictionary dictionary;
    /// <summary>
    /// Bitmap drawn into the output; it is passed to PdfHelpers.aeyr on Dispose.
    /// </summary>
    private Bitmap image;
    /// <summary>
    /// Target pixel size taken from the source stream through document.aeog and document.aeoh; used
    /// only by ConvertImageObject to size the canvas.
    /// </summary>
    private int height;
    private int width;
    /// <summary>
    /// True when the source has /ImageMask true; EncodeImageData then writes a 1-bit /DeviceGray
    /// image and the caption is drawn in white.
    /// </summary>
    private bool isImageMask;
    /// <summary>
    /// True when another stream in the document names this source in its /SMask; EncodeImageData
    /// then writes an 8-bit /DeviceGray image.
    /// </summary>
    private bool hasSoftMask;
    /// <summary>
    /// Default true, which selects scaling; false draws the bitmap unscaled at a centred offset
    /// (see ConvertImageObject).
    /// </summary>
    private bool centerImage;
    private bool keepAspectRatio;
    /// <summary>
    /// Fill colour for the canvas before the bitmap is drawn, so it shows in any area the bitmap
    /// does not cover.
    /// </summary>
    private Color backgroundColor;
    /// <summary>
    /// Empty means no caption; any other text is drawn centred over the image.
    /// </summary>
    private string caption;

    // Methods
    public PdfImage(Bitmap bitmap, ImageFilter filter)
    {
        // 0x4b is 75; passed to the JPEG encoder as Encoder.Quality when Filter is Jpeg.
        this.JpegQuality = 0x4b;
        // The dictionary is built from the literal "<<>>", so it starts with no entries.
        this.dictionary = new PdfDictionary("<<>>");
        this.centerImage = true;
        this.keepAspectRatio = true;
        this.backgroundColor = Color.White;
        this.caption = "";
        this.image = bitmap;
        this.Filter = filter;
        // These two keys come first; every later key is added through Add, and keys that must
        // change later are rewritten through the indexer.
        this.dictionary.Add("/Type", "/XObject");
        this.dictionary.Add("/Subtype", "/Image");
    }

    /// <summary>
    /// Same as the two-argument constructor, but replaces the default JPEG quality of 75 with the
    /// given value.
    /// </summary>
    public PdfImage(Bitmap bitmap, ImageFilter filter, int quality)
        : this(bitmap, filter)
    {
        this.JpegQuality = quality;
    }

    /// <summary>
    /// Builds the replacement image for source: it takes width and height from document, may reset
    /// Filter from the source's own filter name, and draws the stored bitmap onto a canvas of that
    /// size. It copies the source's image keys, then encodes. For example, a source whose filter
    /// name contains "LZW" and which is the soft mask of another stream ends with Filter Lzw, an
    /// 8-bit gray, LZW-encoded pixel stream and /Filter /LZWDecode.
    /// </summary>
    public PdfStream ConvertImageObject(PdfStream source, PdfDocument document)
    {
        // Canvas size always comes from the source dictionary, not from the bitmap, so the bitmap
        // is fitted into the original image's pixel grid.
        this.width = document.aeoh(source.bhvy);
        this.height = document.aeog(source.bhvy);
        this.sourceStream = source;
        this.document = document;
        // Searches all streams of document.bhvq for one whose /SMask value starts with this
        // source's bhvx followed by a space and passes PdfHelpers.afbu with 'R'; the first match
        // ends the loop.
        foreach (PdfStream candidate in document.bhvq)
        {
            if (candidate.bhvy["/SMask"] != null
                && candidate.bhvy["/SMask"].StartsWith(source.bhvx + " ")
                && PdfHelpers.afbu(candidate.bhvy["/SMask"], 'R'))
            {
                this.hasSoftMask = true;
                // In the soft-mask case the filter follows the source's own filter name, read
                // through document.aeoi; this list has no CCITTFax test, so a CCITT name falls
                // through to Flate.
                string filterName = document.aeoi(source.bhvy);
                if (filterName == null)
                {
                    this.Filter = ImageFilter.Unspecified;
                }
                else if (filterName.IndexOf("RunLength") > -1)
                {
                    this.Filter = ImageFilter.RunLength;
                }
                else if (filterName.IndexOf("LZW") > -1)
                {
                    this.Filter = ImageFilter.Lzw;
                }
                else if (filterName.IndexOf("Flate") > -1)
                {
                    this.Filter = ImageFilter.Flate;
                }
                else if (filterName.IndexOf("ASCII85") > -1)
                {
                    this.Filter = ImageFilter.Ascii85;
                }
                else
                {
                    // Any filter name not matched above, including one that names DCT, is encoded
                    // with Flate here.
                    this.Filter = ImageFilter.Flate;
                }
                break;
            }
        }
        // A /Mask whose value passes PdfHelpers.afaw with '[' is not kept with a JPEG output;
        // Filter is switched to the source's own filter name, with Flate as the fallback.
        if ((source.bhvy["/Mask"] != null) && PdfHelpers.afaw(source.bhvy["/Mask"], '[') && (this.Filter == ImageFilter.Jpeg))
        {
            string maskFilterName = document.aeoi(source.bhvy);
            if (maskFilterName == null)
            {
                this.Filter = ImageFilter.Unspecified;
            }
            else if (maskFilterName.IndexOf("CCITTFax") > -1)
            {
                this.Filter = ImageFilter.CcittGroup4;
            }
            else if (maskFilterName.IndexOf("RunLength") > -1)
            {
                this.Filter = ImageFilter.RunLength;
            }
            else if (maskFilterName.IndexOf("LZW") > -1)
            {
                this.Filter = ImageFilter.Lzw;
            }
            else if (maskFilterName.IndexOf("Flate") > -1)
            {
                this.Filter = ImageFilter.Flate;
            }
            else if (maskFilterName.IndexOf("ASCII85") > -1)
            {
                this.Filter = ImageFilter.Ascii85;
            }
            else
            {
                this.Filter = ImageFilter.Flate;
            }
        }
        // The string "true" is matched through PdfHelpers.afau. isImageMask is set whatever the
        // filter, and only a Jpeg filter is switched, in the same way as for /Mask.
        if ((source.bhvy["/ImageMask"] != null) && PdfHelpers.afau(source.bhvy["/ImageMask"], "true"))
        {
            this.isImageMask = true;
            if (this.Filter == ImageFilter.Jpeg)
            {
                string imageMaskFilterName = document.aeoi(source.bhvy);
                if (imageMaskFilterName == null)
                {
                    this.Filter = ImageFilter.Unspecified;
                }
                else if (imageMaskFilterName.IndexOf("CCITTFax") > -1)
                {
                    this.Filter = ImageFilter.CcittGroup4;
                }
                else if (imageMaskFilterName.IndexOf("RunLength") > -1)
                {
                    this.Filter = ImageFilter.RunLength;
                }
                else if (imageMaskFilterName.IndexOf("LZW") > -1)
                {
                    this.Filter = ImageFilter.Lzw;
                }
                else if (imageMaskFilterName.IndexOf("Flate") > -1)
                {
                    this.Filter = ImageFilter.Flate;
                }
                else if (imageMaskFilterName.IndexOf("ASCII85") > -1)
                {
                    this.Filter = ImageFilter.Ascii85;
                }
                else
                {
                    this.Filter = ImageFilter.Flate;
                }
            }
        }
        // Receives the canvas as a BMP file; EncodeImageData reads the pixel offset from the BMP
        // header in this stream.
        MemoryStream imageData = new MemoryStream();
        // 24 bits per pixel matches the stride and three-byte pixel layout that the To* converters
        // expect.
        Bitmap bitmap = new Bitmap(this.width, this.height, PixelFormat.Format24bppRgb);
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            // Cleared first so that margins left by aspect-ratio scaling or a smaller unscaled
            // image show the background colour.
            graphics.Clear(this.backgroundColor);
            PdfHelpers.afdq(graphics);
            // With centerImage false the bitmap is placed unscaled. Its offset is half the size
            // difference, clamped at 0: a 100x80 image on a 200x200 canvas starts at (50, 60), and
            // a larger image starts at (0, 0) and is cut off at the canvas edge.
            if (!this.centerImage)
            {
                int left = (this.width - this.image.Width) / 2;
                if (left < 0)
                {
                    left = 0;
                }
                int top = (this.height - this.image.Height) / 2;
                if (top < 0)
                {
                    top = 0;
                }
                graphics.DrawImageUnscaled(this.image, left, top, bitmap.Width, bitmap.Height);
            }
            else if (!this.keepAspectRatio)
            {
                // With centerImage true and keepAspectRatio false, the bitmap is stretched over
                // the whole canvas.
                graphics.DrawImage(this.image, 0, 0, bitmap.Width, bitmap.Height);
            }
            else if (this.image != null)
            {
                // The smaller of the two ratios makes the image fit both ways. A 400x400 image on
                // a 200x100 canvas gives min(100/400, 200/400) = 0.25, so it is drawn 100x100 at x
                // = (200-100)/2 = 50 and y = 0.
                double scale = Math.Min((this.height / ((double)this.image.Height)), (this.width / ((double)this.image.Width)));
                int scaledWidth = (int)(this.image.Width * scale);
                int scaledHeight = (int)(this.image.Height * scale);
                int x = (bitmap.Width - scaledWidth) / 2;
                int y = (bitmap.Height - scaledHeight) / 2;
                graphics.DrawImage(this.image, x, y, scaledWidth, scaledHeight);
            }
            // The font size is bitmap.Width / 20 pixels but never below 16, so a 400-pixel-wide
            // canvas gets 20 px text and a 200-pixel one gets 16 px.
            if (this.caption != "")
            {
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                if (this.isImageMask)
                {
                    // White for image masks, where ToMonochrome sets bits for light pixels; red
                    // for every other image.
                    graphics.DrawString(
                        this.caption,
                        new Font("Microsoft Sans Serif", Math.Max(bitmap.Width / 20f, 16f), GraphicsUnit.Pixel),
                        Brushes.White,
                        new RectangleF(0f, 0f, (float)bitmap.Width, (float)bitmap.Height),
                        format
                        );
                }
                else
                {
                    graphics.DrawString(
                        this.caption,
                        new Font("Microsoft Sans Serif", Math.Max(bitmap.Width / 20f, 16f), GraphicsUnit.Pixel),
                        Brushes.Red,
                        new RectangleF(0f, 0f, (float)bitmap.Width, (float)bitmap.Height),
                        format
                        );
                }
            }
        }
        // Saved as BMP so the raw bottom-up BGR rows, with each row padded to 4 bytes, can be cut
        // straight out of the file after its header.
        bitmap.Save(imageData, ImageFormat.Bmp);
        // Each key below is copied only when the source has it, so the output keeps naming,
        // masking, transparency, structure and metadata links while getting new pixel data.
        if (source.bhvy["/Name"] != null)
        {
            this.dictionary.Add("/Name", source.bhvy["/Name"]);
        }
        if (source.bhvy["/ImageMask"] != null)
        {
            this.dictionary.Add("/ImageMask", source.bhvy["/ImageMask"]);
        }
        if (source.bhvy["/Mask"] != null)
        {
            this.dictionary.Add("/Mask", source.bhvy["/Mask"]);
        }
        if (source.bhvy["/SMask"] != null)
        {
            this.dictionary.Add("/SMask", source.bhvy["/SMask"]);
        }
        if (source.bhvy["/Intent"] != null)
        {
            this.dictionary.Add("/Intent", source.bhvy["/Intent"]);
        }
        if (source.bhvy["/Interpolate"] != null)
        {
            this.dictionary.Add("/Interpolate", source.bhvy["/Interpolate"]);
        }
        if (source.bhvy["/Alternates"] != null)
        {
            this.dictionary.Add("/Alternates", source.bhvy["/Alternates"]);
        }
        if (source.bhvy["/StructParent"] != null)
        {
            this.dictionary.Add("/StructParent", source.bhvy["/StructParent"]);
        }
        if (source.bhvy["/ID"] != null)
        {
            this.dictionary.Add("/ID", source.bhvy["/ID"]);
        }
        if (source.bhvy["/OPI"] != null)
        {
            this.dictionary.Add("/OPI", source.bhvy["/OPI"]);
        }
        if (source.bhvy["/OC"] != null)
        {
            this.dictionary.Add("/OC", source.bhvy["/OC"]);
        }
        if (source.bhvy["/Metadata"] != null)
        {
            this.dictionary.Add("/Metadata", source.bhvy["/Metadata"]);
        }
        if (source.bhvy["/Matte"] != null)
        {
            this.dictionary.Add("/Matte", source.bhvy["/Matte"]);
        }
        // /Decode is copied here only for Flate output; EncodeImageData then rewrites it for the
        // new colour space.
        if ((source.bhvy["/Decode"] != null) && (this.Filter == ImageFilter.Flate))
        {
            this.dictionary.Add("/Decode", source.bhvy["/Decode"]);
        }
        // /DecodeParms is copied as is; the LZW and CCITT branches of EncodeImageData replace it
        // with their own parameters.
        if (source.bhvy["/DecodeParms"] != null)
        {
            this.dictionary.Add("/DecodeParms", source.bhvy["/DecodeParms"]);
        }
        // Must run after the copies above, because it reads and rewrites /Mask, /Decode and
        // /DecodeParms and adds /Filter, /ColorSpace, /BitsPerComponent and /Length.
        byte[] encoded = this.EncodeImageData(ref imageData, bitmap.Width, bitmap.Height);
        // The size written is the canvas size, which equals the source's width and height.
        this.dictionary.Add("/Height", bitmap.Height.ToString());
        this.dictionary.Add("/Width", bitmap.Width.ToString());
        // The canvas is passed to PdfHelpers.aeyr by ref once its bytes are encoded; the new
        // stream holds only the encoded array.
        PdfHelpers.aeyr(ref bitmap);
        return new PdfStream(0L, 0, this.dictionary, encoded);
    }

    /// <summary>
    /// Works like ConvertImageObject but with a canvas of imageWidth by imageHeight instead of the
    /// source's size. Nothing is drawn onto it, and no caption is added. /Decode is copied whatever
    /// the filter, and /DecodeParms is not copied.
    /// </summary>
    public PdfStream ConvertRawImage(PdfStream source, PdfDocument document, int imageWidth, int imageHeight)
    {
        this.width = document.aeoh(source.bhvy);
        this.height = document.aeog(source.bhvy);
        this.sourceStream = source;
        this.document = document;
        // Same soft-mask search as ConvertImageObject; each filter test breaks out of the loop as
        // soon as it sets Filter, so the result matches the else-if chain there.
        foreach (PdfStream candidate in document.bhvq)
        {
            if (candidate.bhvy["/SMask"] != null
                && candidate.bhvy["/SMask"].StartsWith(source.bhvx + " ")
                && PdfHelpers.afbu(candidate.bhvy["/SMask"], 'R'))
            {
                this.hasSoftMask = true;
                string filterName = document.aeoi(source.bhvy);
                if (filterName == null)
                {
                    this.Filter = ImageFilter.Unspecified;
                    break;
                }
                if (filterName.IndexOf("RunLength") > -1)
                {
                    this.Filter = ImageFilter.RunLength;
                    break;
                }
                if (filterName.IndexOf("LZW") > -1)
                {
                    this.Filter = ImageFilter.Lzw;
                    break;
                }
                if (filterName.IndexOf("Flate") > -1)
                {
                    this.Filter = ImageFilter.Flate;
                    break;
                }
                if (filterName.IndexOf("ASCII85") > -1)
                {
                    this.Filter = ImageFilter.Ascii85;
                    break;
                }
                this.Filter = ImageFilter.Flate;
                break;
            }
        }
        // Same /Mask and /ImageMask filter overrides as in ConvertImageObject; they only act when
        // Filter is Jpeg.
        if ((source.bhvy["/Mask"] != null) && PdfHelpers.afaw(source.bhvy["/Mask"], '[') && (this.Filter == ImageFilter.Jpeg))
        {
            string maskFilterName = document.aeoi(source.bhvy);
            if (maskFilterName == null)
            {
                this.Filter = ImageFilter.Unspecified;
            }
            else if (maskFilterName.IndexOf("CCITTFax") > -1)
            {
                this.Filter = ImageFilter.CcittGroup4;
            }
            else if (maskFilterName.IndexOf("RunLength") > -1)
            {
                this.Filter = ImageFilter.RunLength;
            }
            else if (maskFilterName.IndexOf("LZW") > -1)
            {
                this.Filter = ImageFilter.Lzw;
            }
            else if (maskFilterName.IndexOf("Flate") > -1)
            {
                this.Filter = ImageFilter.Flate;
            }
            else if (maskFilterName.IndexOf("ASCII85") > -1)
            {
                this.Filter = ImageFilter.Ascii85;
            }
            else
            {
                this.Filter = ImageFilter.Flate;
            }
        }
        if ((source.bhvy["/ImageMask"] != null) && PdfHelpers.afau(source.bhvy["/ImageMask"], "true"))
        {
            this.isImageMask = true;
            if (this.Filter == ImageFilter.Jpeg)
            {
                string imageMaskFilterName = document.aeoi(source.bhvy);
                if (imageMaskFilterName == null)
                {
                    this.Filter = ImageFilter.Unspecified;
                }
                else if (imageMaskFilterName.IndexOf("CCITTFax") > -1)
                {
                    this.Filter = ImageFilter.CcittGroup4;
                }
                else if (imageMaskFilterName.IndexOf("RunLength") > -1)
                {
                    this.Filter = ImageFilter.RunLength;
                }
                else if (imageMaskFilterName.IndexOf("LZW") > -1)
                {
                    this.Filter = ImageFilter.Lzw;
                }
                else if (imageMaskFilterName.IndexOf("Flate") > -1)
                {
                    this.Filter = ImageFilter.Flate;
                }
                else if (imageMaskFilterName.IndexOf("ASCII85") > -1)
                {
                    this.Filter = ImageFilter.Ascii85;
                }
                else
                {
                    this.Filter = ImageFilter.Flate;
                }
            }
        }
        MemoryStream imageData = new MemoryStream();
        // Only the given size shapes the output; this bitmap is saved as created, with no drawing
        // onto it.
        Bitmap bitmap = new Bitmap(imageWidth, imageHeight, PixelFormat.Format24bppRgb);
        // The BMP bytes feed EncodeImageData exactly as in ConvertImageObject, so /Width and
        // /Height below report imageWidth and imageHeight.
        bitmap.Save(imageData, ImageFormat.Bmp);
        if (source.bhvy["/Name"] != null)
        {
            this.dictionary.Add("/Name", source.bhvy["/Name"]);
        }
        if (source.bhvy["/ImageMask"] != null)
        {
            this.dictionary.Add("/ImageMask", source.bhvy["/ImageMask"]);
        }
        if (source.bhvy["/Mask"] != null)
        {
            this.dictionary.Add("/Mask", source.bhvy["/Mask"]);
        }
        if (source.bhvy["/SMask"] != null)
        {
            this.dictionary.Add("/SMask", source.bhvy["/SMask"]);
        }
        if (source.bhvy["/Intent"] != null)
        {
            this.dictionary.Add("/Intent", source.bhvy["/Intent"]);
        }
        if (source.bhvy["/Interpolate"] != null)
        {
            this.dictionary.Add("/Interpolate", source.bhvy["/Interpolate"]);
        }
        if (source.bhvy["/Alternates"] != null)
        {
            this.dictionary.Add("/Alternates", source.bhvy["/Alternates"]);
        }
        if (source.bhvy["/StructParent"] != null)
        {
            this.dictionary.Add("/StructParent", source.bhvy["/StructParent"]);
        }
        if (source.bhvy["/ID"] != null)
        {
            this.dictionary.Add("/ID", source.bhvy["/ID"]);
        }
        if (source.bhvy["/OPI"] != null)
        {
            this.dictionary.Add("/OPI", source.bhvy["/OPI"]);
        }
        if (source.bhvy["/OC"] != null)
        {
            this.dictionary.Add("/OC", source.bhvy["/OC"]);
        }
        if (source.bhvy["/Metadata"] != null)
        {
            this.dictionary.Add("/Metadata", source.bhvy["/Metadata"]);
        }
        if (source.bhvy["/Matte"] != null)
        {
            this.dictionary.Add("/Matte", source.bhvy["/Matte"]);
        }
        // Copied with no filter check, so EncodeImageData rewrites /Decode for every filter in
        // this path.
        if (source.bhvy["/Decode"] != null)
        {
            this.dictionary.Add("/Decode", source.bhvy["/Decode"]);
        }
        // Encoding after the key copies lets the mask and decode rewrites see the source's values.
        byte[] encoded = this.EncodeImageData(ref imageData, bitmap.Width, bitmap.Height);
        this.dictionary.Add("/Height", bitmap.Height.ToString());
        this.dictionary.Add("/Width", bitmap.Width.ToString());
        PdfHelpers.aeyr(ref bitmap);
        return new PdfStream(0L, 0, this.dictionary, encoded);
    }

    /// <summary>
    /// Takes the BMP in stream and returns the bytes for the PDF stream. It adds /Filter (except
    /// for Unspecified), /ColorSpace, /BitsPerComponent and /Length, and rewrites /Mask and /Decode
    /// to match the new sample layout. The stream is closed on every path, and the Flate branch
    /// points the caller's variable at a new, closed stream.
    /// </summary>
    private byte[] EncodeImageData(ref MemoryStream stream, int pixelWidth, int pixelHeight)
    {
        byte[] buffer;
        byte[] header = new byte[4];
        // Bytes 10 to 13 of a BMP file hold, little-endian, the offset at which pixel data starts.
        stream.Seek(10L, SeekOrigin.Begin);
        stream.Read(header, 0, 4);
        // Unspecified, Lzw, Flate, RunLength and Ascii85 share one raw-pixel path, and Jpeg
        // re-encodes the whole BMP. The three CCITT members are all handled by the default case.
        switch (this.Filter)
        {
            case ImageFilter.RunLength:
            case ImageFilter.Ascii85:
            case ImageFilter.Unspecified:
            case ImageFilter.Flate:
            case ImageFilter.Lzw:
            {
                // The pixel block runs from that offset to the end of the stream, so its length is
                // stream.Length minus the offset.
                int pixelOffset = BitConverter.ToInt32(header, 0);
                buffer = new byte[stream.Length - pixelOffset];
                stream.Position = pixelOffset;
                stream.Read(buffer, 0, buffer.Length);
                stream.Close();
                // The colour model decides the layout: image masks become 1 bit per pixel,
                // soft-mask sources 8-bit gray, and all others 8-bit RGB. Each conversion also
                // turns the bottom-up BMP rows into top-down rows.
                if (this.isImageMask)
                {
                    this.dictionary.Add("/ColorSpace", "/DeviceGray");
                    this.dictionary.Add("/BitsPerComponent", "1");
                    buffer = this.ToMonochrome(buffer, pixelWidth, pixelHeight);
                }
                else if (this.hasSoftMask)
                {
                    this.dictionary.Add("/ColorSpace", "/DeviceGray");
                    this.dictionary.Add("/BitsPerComponent", "8");
                    buffer = this.ToGrayscale(buffer, pixelWidth, pixelHeight);
                }
                else
                {
                    this.dictionary.Add("/ColorSpace", "/DeviceRGB");
                    this.dictionary.Add("/BitsPerComponent", "8");
                    buffer = this.ToRgb(buffer, pixelWidth, pixelHeight);
                }
                // At most one of these four tests matches; for Unspecified none does, so the
                // pixels stay uncompressed and no /Filter key is written.
                if (this.Filter == ImageFilter.RunLength)
                {
                    this.dictionary.Add("/Filter", "/RunLengthDecode");
                    buffer = RunLengthEncoder.aijx(buffer);
                }
                if (this.Filter == ImageFilter.Ascii85)
                {
                    this.dictionary.Add("/Filter", "/ASCII85Decode");
                    buffer = Ascii85Encoder.aiel(buffer);
                }
                // The deflated bytes are read from the new stream only after deflateWriter.aizk()
                // has run.
                if (this.Filter == ImageFilter.Flate)
                {
                    this.dictionary.Add("/Filter", "/FlateDecode");
                    stream = new MemoryStream();
                    DeflateWriter deflateWriter = new DeflateWriter(stream, 5);
                    deflateWriter.Write(buffer, 0, buffer.Length);
                    deflateWriter.aizk();
                    buffer = stream.ToArray();
                    stream.Close();
                }
                // Any /DecodeParms copied from the source is removed first, so the output carries
                // only <</EarlyChange 0>>.
                if (this.Filter == ImageFilter.Lzw)
                {
                    buffer = LzwEncoder.aihr(buffer);
                    this.dictionary.Add("/Filter", "/LZWDecode");
                    if (this.dictionary["/DecodeParms"] != null)
                    {
                        this.dictionary.Remove("/DecodeParms");
                    }
                    this.dictionary.Add("/DecodeParms", "<</EarlyChange 0>>");
                }
                // /Length is the size after compression, so it must be added after the filter
                // step.
                this.dictionary.Add("/Length", buffer.Length.ToString());
                // A /Mask array holds colour ranges in the source's terms; it is rewritten as six
                // numbers, one low/high pair per RGB channel. Runs of spaces are collapsed first
                // so that Split yields no empty parts.
                if (this.dictionary["/Mask"] != null && PdfHelpers.afaw(this.dictionary["/Mask"], '['))
                {
                    string maskText = this.dictionary["/Mask"];
                    maskText = maskText.Substring(1, maskText.Length - 2).Trim();
                    while (maskText.IndexOf("  ") > -1)
                    {
                        maskText = maskText.Replace("  ", " ");
                    }
                    List<double> maskValues = new List<double>();
                    foreach (string part in maskText.Split(' '))
                    {
                        maskValues.Add(double.Parse(part, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo));
                    }
                    // Two values mean a one-component range. [0 0] and [1 1] map to black and
                    // white, and values in (0, 255] are written as three lows followed by three
                    // highs. Other values are scaled for gray sources or looked up in the palette
                    // string.
                    if (maskValues.Count == 2)
                    {
                        if (maskValues[0] == 0.0 && maskValues[1] == 0.0)
                        {
                            this.dictionary["/Mask"] = "[0 0 0 0 0 0]";
                        }
                        else if (maskValues[0] == 1.0 && maskValues[1] == 1.0)
                        {
                            this.dictionary["/Mask"] = "[255 255 255 255 255 255]";
                        }
                        else if (maskValues[0] > 0.0 && maskValues[1] > 0.0 && maskValues[0] <= 255.0 && maskValues[1] <= 255.0)
                        {
                            string low = maskValues[0].ToString();
                            string high = maskValues[1].ToString();
                            this.dictionary["/Mask"] = "[" + low + " " + low + " " + low + " " + high + " " + high + " " + high + "]";
                        }
                        else if (this.sourceStream.bhvy.bhty.IndexOf("/G") > -1 || this.sourceStream.bhvy.bhty.IndexOf("/DeviceGray") > -1)
                        {
                            // The factor is 8 / bhtw by integer division: a bhtw of 1 gives 8, so
                            // [0 1] becomes [0 8 0 8 0 8], and a bhtw of 8 gives 1.
                            int scale = 8 / this.sourceStream.bhvy.bhtw;
                            string low = (maskValues[0] * scale).ToString(CultureInfo.InvariantCulture);
                            string high = (maskValues[1] * scale).ToString(CultureInfo.InvariantCulture);
                            this.dictionary["/Mask"] = "[" + low + " " + high + " " + low + " " + high + " " + low + " " + high + "]";
                        }
                        else
                        {
                            // Otherwise the two values are taken as indexes into the hex string
                            // between the first '<' and the next '>' in bhty. The number of hex
                            // digits per entry is twice the component count: 1 for /DeviceGray, 4
                            // for /DeviceCMYK, 3 for anything else.
                            string palette = this.sourceStream.bhvy.bhty;
                            int components = 0;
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
                            palette = palette.Substring(palette.IndexOf("<") + 1);
                            palette = palette.Substring(0, palette.IndexOf(">"));
                            // Entry offset is index × 2 × components: with 3 components, index 2
                            // starts at hex digit 12 and reads 6 digits, one pair each for red,
                            // green and blue.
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
                                // CMYK is turned into RGB as (255 − K) × (255 − C) / 255 in
                                // integer maths: C = 0x80, K = 0 gives red = 255 × 127 / 255 =
                                // 127.
                                int lightness = 255 - black;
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
                            // The high colour is looked up the same way from the second value.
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
                            // Pairs are written per channel (red low, red high, then green, then
                            // blue), which is the layout a PDF colour-key mask uses for three
                            // components.
                            this.dictionary["/Mask"] = "[" + redLow.ToString() + " " + redHigh.ToString() + " " + greenLow.ToString() + " " + greenHigh.ToString() + " " + blueLow.ToString() + " " + blueHigh.ToString() + "]";
                        }
                    }
                    else if (maskValues.Count == 8)
                    {
                        // Eight values are read as CMYK low/high pairs in the order C, M, Y, K;
                        // each is scaled by 8 / bhtw and converted to RGB with the same (255 −
                        // K)(255 − C)/255 formula.
                        int scale = 8 / this.sourceStream.bhvy.bhtw;
                        int lowLightness = (int)(255.0 - (maskValues[6] * scale));
                        int redLow = (int)((lowLightness * (255.0 - (maskValues[0] * scale))) / 255.0);
                        int greenLow = (int)((lowLightness * (255.0 - (maskValues[2] * scale))) / 255.0);
                        int blueLow = (int)((lowLightness * (255.0 - (maskValues[4] * scale))) / 255.0);
                        int highLightness = 255 - (int)maskValues[7] * scale;
                        int redHigh = (int)((highLightness * (255.0 - (maskValues[1] * scale))) / 255.0);
                        int greenHigh = (int)((highLightness * (255.0 - (maskValues[3] * scale))) / 255.0);
                        int blueHigh = (int)((highLightness * (255.0 - (maskValues[5] * scale))) / 255.0);
                        this.dictionary["/Mask"] = "[" + redLow.ToString() + " " + redHigh.ToString() + " " + greenLow.ToString() + " " + greenHigh.ToString() + " " + blueLow.ToString() + " " + blueHigh.ToString() + "]";
                    }
                    else
                    {
                        // Any other count is scaled value by value, and only the first six values
                        // are written, so fewer than six would throw.
                        int scale = 8 / this.sourceStream.bhvy.bhtw;
                        this.dictionary["/Mask"] = "["
                            + (maskValues[0] * scale).ToString(CultureInfo.InvariantCulture) + " "
                            + (maskValues[1] * scale).ToString(CultureInfo.InvariantCulture) + " "
                            + (maskValues[2] * scale).ToString(CultureInfo.InvariantCulture) + " "
                            + (maskValues[3] * scale).ToString(CultureInfo.InvariantCulture) + " "
                            + (maskValues[4] * scale).ToString(CultureInfo.InvariantCulture) + " "
                            + (maskValues[5] * scale).ToString(CultureInfo.InvariantCulture) + "]";
                    }
                }
                // /Decode is parsed the same way as /Mask, with double spaces collapsed before
                // splitting.
                if (this.dictionary["/Decode"] != null)
                {
                    string decodeText = this.dictionary["/Decode"];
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
                    // Gray outputs have one component, so the array is reduced to one pair: even
                    // entries are summed into [0] and odd entries into [1], then each is divided
                    // by Count / 2. [1 0 1 0 1 0] gives sums 3 and 0, divided by 3, giving 1 and
                    // 0.
                    if (this.isImageMask || this.hasSoftMask)
                    {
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
                        // A 1-bit mask only keeps the direction: [0.0 1.0] if the averaged low is
                        // not above the high, else the inverted [1.0 0.0].
                        if (this.isImageMask)
                        {
                            if (decodeValues[0] <= decodeValues[1])
                            {
                                this.dictionary["/Decode"] = "[0.0 1.0]";
                            }
                            else
                            {
                                this.dictionary["/Decode"] = "[1.0 0.0]";
                            }
                        }
                        else if (decodeValues[0] == 0.0 && decodeValues[1] == 1.0)
                        {
                            // For 8-bit soft-mask gray, unit ranges are widened to 0..255; other
                            // averaged values are written unchanged.
                            this.dictionary["/Decode"] = "[0.0 255.0]";
                        }
                        else if (decodeValues[0] == 1.0 && decodeValues[1] == 0.0)
                        {
                            this.dictionary["/Decode"] = "[255.0 0.0]";
                        }
                        else
                        {
                            this.dictionary["/Decode"] = "[" + decodeValues[0].ToString(CultureInfo.InvariantCulture) + " " + decodeValues[1].ToString(CultureInfo.InvariantCulture) + "]";
                        }
                    }
                    else
                    {
                        // RGB output: 8 / bhtw scales the source values into 8-bit steps; with
                        // bhtw = 8 the factor is 1.
                        int scale = 8 / this.sourceStream.bhvy.bhtw;
                        if (decodeValues.Count == 8)
                        {
                            // Eight values are read as CMYK, lows at indexes 0 to 3 and highs at 4
                            // to 7, converted to RGB, and written into /Mask as three lows then
                            // three highs; /Decode keeps its source value in this case.
                            int lowLightness = (int)(255.0 - (decodeValues[3] * scale));
                            int redLow = (int)((lowLightness * (255.0 - (decodeValues[0] * scale))) / 255.0);
                            int greenLow = (int)((lowLightness * (255.0 - (decodeValues[1] * scale))) / 255.0);
                            int blueLow = (int)((lowLightness * (255.0 - (decodeValues[2] * scale))) / 255.0);
                            int highLightness = (int)(255.0 - (decodeValues[7] * scale));
                            int redHigh = (int)((highLightness * (255.0 - (decodeValues[4] * scale))) / 255.0);
                            int greenHigh = (int)((highLightness * (255.0 - (decodeValues[5] * scale))) / 255.0);
                            int blueHigh = (int)((highLightness * (255.0 - (decodeValues[6] * scale))) / 255.0);
                            this.dictionary["/Mask"] = "[" + redLow.ToString() + " " + greenLow.ToString() + " " + blueLow.ToString() + " " + redHigh.ToString() + " " + greenHigh.ToString() + " " + blueHigh.ToString() + "]";
                        }
                        else if (decodeValues.Count == 6)
                        {
                            // Six values are scaled one by one and stay in /Decode.
                            this.dictionary["/Decode"] = "["
                                + (decodeValues[0] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (decodeValues[1] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (decodeValues[2] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (decodeValues[3] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (decodeValues[4] * scale).ToString(CultureInfo.InvariantCulture) + " "
                                + (decodeValues[5] * scale).ToString(CultureInfo.InvariantCulture) + "]";
                        }
                        else if (decodeValues[0] < decodeValues[1])
                        {
                            // Any other count keeps only the direction of the first pair, applied
                            // to all three channels: [0 1 ...] when the first value is smaller,
                            // otherwise the inverted form.
                            this.dictionary["/Decode"] = "[0 1 0 1 0 1]";
                        }
                        else
                        {
                            this.dictionary["/Decode"] = "[1 0 1 0 1 0]";
                        }
                    }
                }
                break;
            }
            case ImageFilter.Jpeg:
            {
                // The JPEG path re-encodes the whole BMP, so the output is always RGB at 8 bits
                // and the To* row converters are not used.
                this.dictionary.Add("/Filter", "/DCTDecode");
                this.dictionary.Add("/ColorSpace", "/DeviceRGB");
                this.dictionary.Add("/BitsPerComponent", "8");
                stream.Seek(0L, SeekOrigin.Begin);
                // The stream is rewound because the header read left it at byte 14;
                // Image.FromStream needs the whole BMP from byte 0.
                Image bitmapImage = Image.FromStream(stream);
                MemoryStream jpegStream = new MemoryStream();
                ImageCodecInfo encoder = GetEncoder(ImageFormat.Jpeg);
                EncoderParameters parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)this.JpegQuality);
                bitmapImage.Save(jpegStream, encoder, parameters);
                bitmapImage.Dispose();
                stream.Close();
                buffer = jpegStream.ToArray();
                jpegStream.Close();
                this.dictionary.Add("/Length", buffer.Length.ToString());
                // Parts that are empty or do not parse are skipped, so irregular spacing or a
                // stray token does not stop the conversion.
                if (this.dictionary["/Decode"] != null)
                {
                    string decodeText = this.dictionary["/Decode"];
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
                    // An eight-value array goes through the CMYK-to-RGB conversion into /Mask. It
                    // then also reaches the chain below, where it is not six values long, so
                    // /Decode is still reset to the unit form chosen by its first pair.
                    int scale = 8 / this.sourceStream.bhvy.bhtw;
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
                        this.dictionary["/Mask"] = "[" + redLow.ToString() + " " + greenLow.ToString() + " " + blueLow.ToString() + " " + redHigh.ToString() + " " + greenHigh.ToString() + " " + blueHigh.ToString() + "]";
                    }
                    // Six values are scaled by 8 / bhtw into /Decode; fewer than six fall to the
                    // direction test on the first two values.
                    if (decodeValues.Count == 6)
                    {
                        this.dictionary["/Decode"] = "["
                            + (decodeValues[0] * scale).ToString(CultureInfo.InvariantCulture) + " "
                            + (decodeValues[1] * scale).ToString(CultureInfo.InvariantCulture) + " "
                            + (decodeValues[2] * scale).ToString(CultureInfo.InvariantCulture) + " "
                            + (decodeValues[3] * scale).ToString(CultureInfo.InvariantCulture) + " "
                            + (decodeValues[4] * scale).ToString(CultureInfo.InvariantCulture) + " "
                            + (decodeValues[5] * scale).ToString(CultureInfo.InvariantCulture) + "]";
                    }
                    else if (decodeValues[0] < decodeValues[1])
                    {
                        this.dictionary["/Decode"] = "[0 1 0 1 0 1]";
                    }
                    else
                    {
                        this.dictionary["/Decode"] = "[1 0 1 0 1 0]";
                    }
                }
                break;
            }
            default:
            {
                // CCITT path: the BMP pixels are cut out as in the raw path and packed to 1 bit
                // per pixel by ToBilevel, where dark pixels set bits. The result is then
                // fax-encoded with a K value chosen by the filter member.
                int pixelOffset = BitConverter.ToInt32(header, 0);
                buffer = new byte[stream.Length - pixelOffset];
                stream.Position = pixelOffset;
                stream.Read(buffer, 0, buffer.Length);
                stream.Close();
                buffer = this.ToBilevel(buffer, pixelWidth, pixelHeight);
                this.dictionary.Add("/Filter", "/CCITTFaxDecode");
                this.dictionary.Add("/ColorSpace", "/DeviceGray");
                this.dictionary.Add("/BitsPerComponent", "1");
                // K 0 is one-dimensional coding with byte-aligned rows; any source /DecodeParms is
                // replaced so Columns and Rows match the canvas.
                if (this.Filter == ImageFilter.CcittGroup3OneD)
                {
                    if (this.dictionary["/DecodeParms"] != null)
                    {
                        this.dictionary.Remove("/DecodeParms");
                    }
                    this.dictionary.Add("/DecodeParms", "<</K 0/Columns " + pixelWidth.ToString() + "/Rows " + pixelHeight.ToString() + "/EncodedByteAlign true/EndOfBlock false>>");
                    buffer = CcittFaxEncoder.aigq(buffer, 0, pixelWidth, pixelHeight);
                }
                else if (this.Filter == ImageFilter.CcittGroup3TwoD)
                {
                    // K grows in steps with image height: below 200 rows it is 1, from 200 it is
                    // 4, 300 gives 6, 400 gives 8, 600 gives 12, 800 gives 16, 1200 gives 24, and
                    // 1600 or more gives 32. A 1000-row image therefore uses K 16.
                    int kParameter = 1;
                    if (pixelHeight >= 200)
                    {
                        kParameter = 4;
                    }
                    if (pixelHeight >= 300)
                    {
                        kParameter = 6;
                    }
                    if (pixelHeight >= 400)
                    {
                        kParameter = 8;
                    }
                    if (pixelHeight >= 600)
                    {
                        kParameter = 12;
                    }
                    if (pixelHeight >= 800)
                    {
                        kParameter = 0x10;
                    }
                    if (pixelHeight >= 0x4b0)
                    {
                        kParameter = 0x18;
                    }
                    if (pixelHeight >= 0x640)
                    {
                        kParameter = 0x20;
                    }
                    if (this.dictionary["/DecodeParms"] != null)
                    {
                        this.dictionary.Remove("/DecodeParms");
                    }
                    this.dictionary.Add("/DecodeParms", "<</K " + kParameter.ToString() + "/Columns " + pixelWidth.ToString() + "/Rows " + pixelHeight.ToString() + "/EndOfLine false/EncodedByteAlign false/EndOfBlock false>>");
                    buffer = CcittFaxEncoder.aigq(buffer, kParameter, pixelWidth, pixelHeight);
                }
                else if (this.Filter == ImageFilter.CcittGroup4)
                {
                    if (this.dictionary["/DecodeParms"] != null)
                    {
                        this.dictionary.Remove("/DecodeParms");
                    }
                    // K −1 selects pure two-dimensional coding; the same Columns and Rows are
                    // written as in the other CCITT cases.
                    this.dictionary.Add("/DecodeParms", "<</K -1/Columns " + pixelWidth.ToString() + "/Rows " + pixelHeight.ToString() + "/EndOfLine false/EncodedByteAlign false/EndOfBlock false>>");
                    buffer = CcittFaxEncoder.aigq(buffer, -1, pixelWidth, pixelHeight);
                }
                this.dictionary.Add("/Length", buffer.Length.ToString());
                // A 1-bit image can only keep a mask made of 0s and 1s; if any value is something
                // else the whole /Mask key is dropped.
                if (this.dictionary["/Mask"] != null && PdfHelpers.afaw(this.dictionary["/Mask"], '['))
                {
                    string maskText = this.dictionary["/Mask"];
                    maskText = maskText.Substring(1, maskText.Length - 2).Trim();
                    bool hasColorValues = false;
                    foreach (string part in maskText.Split(' '))
                    {
                        if (part != "")
                        {
                            double value = double.Parse(part, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                            if (value != 1.0 && value != 0.0)
                            {
                                hasColorValues = true;
                                break;
                            }
                        }
                    }
                    if (hasColorValues)
                    {
                        this.dictionary.Remove("/Mask");
                    }
                }
                // The decode pairs are summed as even and odd entries, with no division because
                // only their order matters. [0] not greater than [1] gives [0 1], otherwise [1 0].
                if (this.dictionary["/Decode"] != null)
                {
                    string decodeText = this.dictionary["/Decode"];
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
                        this.dictionary["/Decode"] = "[0 1]";
                    }
                    else
                    {
                        this.dictionary["/Decode"] = "[1 0]";
                    }
                }
                break;
            }
        }
        return buffer;
    }

    /// <summary>
    /// Turns bottom-up BGR rows into top-down rows of one luma byte per pixel with weights 0.114 B,
    /// 0.587 G and 0.299 R. A pure red pixel gives 0.299 × 255 = 76.2, stored as 76.
    /// </summary>
    private byte[] ToGrayscale(byte[] pixels, int pixelWidth, int rows)
    {
        // At 8 bits per pixel this padding is always 0, so the target stride equals pixelWidth.
        int targetPadding = 8 - ((pixelWidth * 8) % 8);
        if (targetPadding == 8)
        {
            targetPadding = 0;
        }
        // BMP rows are padded to a multiple of 32 bits. With width 5 the row holds 120 bits, 120 %
        // 32 = 24, padding is 8 bits, and the stride is (120 + 8) / 8 = 16 bytes.
        int sourcePadding = 32 - ((pixelWidth * 24) % 32);
        if (sourcePadding == 0x20)
        {
            sourcePadding = 0;
        }
        int sourceStride = ((pixelWidth * 24) + sourcePadding) / 8;
        int targetStride = ((pixelWidth * 8) + targetPadding) / 8;
        byte[] result = new byte[targetStride * rows];
        int sourceOffset = 0;
        // Writing starts at the last target row because the first BMP row is the bottom of the
        // image; this flips it top-down.
        int targetOffset = result.Length - targetStride;
        int rowBytes = 3 * pixelWidth;
        for (int row = 0; row < rows; row++)
        {
            int column = 0;
            for (int index = sourceOffset; index < (sourceOffset + rowBytes); index += 3)
            {
                // Only the 3 × pixelWidth pixel bytes are read from each source row, so the row
                // padding is skipped.
                result[targetOffset + column] = (byte)(int)((0.114 * pixels[index]) + (0.587 * pixels[index + 1]) + (0.299 * pixels[index + 2]));
                column++;
            }
            sourceOffset += sourceStride;
            targetOffset -= targetStride;
        }
        return result;
    }

    /// <summary>
    /// Packs each pixel into one bit, most significant bit first, setting the bit when luma is
    /// above 127, so light pixels are 1. Each target row is padded to whole bytes: a width of 10
    /// needs (10 + 6) / 8 = 2 bytes per row.
    /// </summary>
    private byte[] ToMonochrome(byte[] pixels, int pixelWidth, int rows)
    {
        int targetPadding = 8 - ((pixelWidth * 1) % 8);
        if (targetPadding == 8)
        {
            targetPadding = 0;
        }
        int sourcePadding = 32 - ((pixelWidth * 24) % 32);
        if (sourcePadding == 0x20)
        {
            sourcePadding = 0;
        }
        int sourceStride = ((pixelWidth * 24) + sourcePadding) / 8;
        int targetStride = ((pixelWidth * 1) + targetPadding) / 8;
        byte[] result = new byte[targetStride * rows];
        int sourceOffset = 0;
        // Rows are built in rowBuffer, cleared each time so no bits carry over from the previous
        // row, then copied in from the bottom upward.
        int targetOffset = result.Length - targetStride;
        byte[] rowBuffer = new byte[targetStride];
        int bit = 0;
        int byteIndex = 0;
        int rowBytes = pixelWidth * 3;
        for (int row = 0; row < rows; row++)
        {
            Array.Clear(rowBuffer, 0, rowBuffer.Length);
            bit = 0;
            byteIndex = 0;
            for (int index = sourceOffset; index < (sourceOffset + rowBytes); index += 3)
            {
                // A gray pixel of (200, 200, 200) has luma 200, above 127, so its bit is set;
                // (100, 100, 100) leaves it clear.
                if ((int)((0.114 * pixels[index]) + (0.587 * pixels[index + 1]) + (0.299 * pixels[index + 2])) > 127)
                {
                    rowBuffer[byteIndex] = (byte)(rowBuffer[byteIndex] | ((byte)(1 << (7 - bit))));
                }
                bit++;
                if (bit == 8)
                {
                    bit = 0;
                    byteIndex++;
                }
            }
            Array.Copy(rowBuffer, 0, result, targetOffset, targetStride);
            sourceOffset += sourceStride;
            targetOffset -= targetStride;
        }
        return result;
    }

    /// <summary>
    /// Same packing as ToMonochrome with the test reversed: a bit is set when luma is below 128, so
    /// dark pixels are 1. This is the form the CCITT encoder receives in the default case of
    /// EncodeImageData.
    /// </summary>
    private byte[] ToBilevel(byte[] pixels, int pixelWidth, int rows)
    {
        int targetPadding = 8 - ((pixelWidth * 1) % 8);
        if (targetPadding == 8)
        {
            targetPadding = 0;
        }
        int sourcePadding = 32 - ((pixelWidth * 24) % 32);
        if (sourcePadding == 0x20)
        {
            sourcePadding = 0;
        }
        int sourceStride = ((pixelWidth * 24) + sourcePadding) / 8;
        int targetStride = ((pixelWidth * 1) + targetPadding) / 8;
        byte[] result = new byte[targetStride * rows];
        int sourceOffset = 0;
        int targetOffset = result.Length - targetStride;
        byte[] rowBuffer = new byte[targetStride];
        int bit = 0;
        int byteIndex = 0;
        int rowBytes = pixelWidth * 3;
        for (int row = 0; row < rows; row++)
        {
            Array.Clear(rowBuffer, 0, rowBuffer.Length);
            bit = 0;
            byteIndex = 0;
            for (int index = sourceOffset; index < (sourceOffset + rowBytes); index += 3)
            {
                // Luma 127 or less sets the bit; 128 or more leaves it 0.
                if ((int)((0.114 * pixels[index]) + (0.587 * pixels[index + 1]) + (0.299 * pixels[index + 2])) < 128)
                {
                    rowBuffer[byteIndex] = (byte)(rowBuffer[byteIndex] | ((byte)(1 << (7 - bit))));
                }
                bit++;
                if (bit == 8)
                {
                    bit = 0;
                    byteIndex++;
                }
            }
            Array.Copy(rowBuffer, 0, result, targetOffset, targetStride);
            sourceOffset += sourceStride;
            targetOffset -= targetStride;
        }
        return result;
    }

    /// <summary>
    /// Copies each BMP row to its flipped position and swaps the first and third byte of every
    /// pixel, turning BGR into RGB.
    /// </summary>
    private byte[] ToRgb(byte[] pixels, int pixelWidth, int rows)
    {
        // 24 bits is always a whole number of bytes, so targetPadding ends at 0 and the target
        // stride is exactly 3 × pixelWidth. A width of 5 gives 15 bytes against a 16-byte source
        // stride.
        int targetPadding = 8 - ((pixelWidth * 24) % 8);
        if (targetPadding == 8)
        {
            targetPadding = 0;
        }
        int sourcePadding = 32 - ((pixelWidth * 24) % 32);
        if (sourcePadding == 0x20)
        {
            sourcePadding = 0;
        }
        int sourceStride = ((pixelWidth * 24) + sourcePadding) / 8;
        int targetStride = ((pixelWidth * 24) + targetPadding) / 8;
        byte[] result = new byte[targetStride * rows];
        int sourceOffset = 0;
        int targetOffset = result.Length - targetStride;
        byte swap = 0;
        int row = 0;
        while (row < rows)
        {
            // Only targetStride bytes are copied per row, which drops the source row's padding.
            Array.Copy(pixels, sourceOffset, result, targetOffset, targetStride);
            // The step of 3 visits each pixel once; bytes index and index + 2 hold blue and red.
            for (int index = targetOffset; index < (targetOffset + targetStride); index += 3)
            {
                swap = result[index];
                result[index] = result[index + 2];
                result[index + 2] = swap;
            }
            sourceOffset += sourceStride;
            targetOffset -= targetStride;
            row++;
        }
        return result;
    }

    /// <summary>
    /// Looks through the installed GDI+ encoders for the one whose FormatID matches the format's
    /// Guid.
    /// </summary>
    private static ImageCodecInfo GetEncoder(ImageFormat format)
    {
        ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
        for (int index = 0; index < encoders.Length; index++)
        {
            ImageCodecInfo encoder = encoders[index];
            if (encoder.FormatID == format.Guid)
            {
                return encoder;
            }
        }
        // Null when no installed encoder matches the format.
        return null;
    }

    /// <summary>
    /// Passes the bitmap held in image to PdfHelpers.aeyr by ref; the canvases made during
    /// conversion are handed to it inside the conversion methods.
    /// </summary>
    public void Dispose()
    {
        PdfHelpers.aeyr(ref this.image);
    }

    /// <summary>
    /// Set only by a conversion call; it stays false until one has run.
    /// </summary>
    public bool HasSoftMask
    {
        get
        {
            return this.hasSoftMask;
        }
    }

    public bool IsImageMask
    {
        get
        {
            return this.isImageMask;
        }
    }

    /// <summary>
    /// Read during ConvertImageObject; setting it after conversion has no effect on the stream
    /// already returned.
    /// </summary>
    public string Caption
    {
        get
        {
            return this.caption;
        }
        set
        {
            this.caption = value;
        }
    }

    /// <summary>
    /// Read only by ConvertImageObject: true scales the bitmap to fit, with or without keeping its
    /// aspect ratio, and false places it unscaled at a centred offset.
    /// </summary>
    public bool CenterImage
    {
        get
        {
            return this.centerImage;
        }
        set
        {
            this.centerImage = value;
        }
    }

    /// <summary>
    /// Has an effect only when CenterImage is true.
    /// </summary>
    public bool KeepAspectRatio
    {
        get
        {
            return this.keepAspectRatio;
        }
        set
        {
            this.keepAspectRatio = value;
        }
    }

    /// <summary>
    /// Used for the canvas clear in ConvertImageObject; ConvertRawImage does not read it.
    /// </summary>
    public Color BackgroundColor
    {
        get
        {
            return this.backgroundColor;
        }
        set
        {
            this.backgroundColor = value;
        }
    }

    // Nested Types
    public enum ImageFilter
    {
        /// <summary>
        /// Unspecified writes uncompressed pixels with no /Filter key. The three Ccitt members
        /// share the default case of EncodeImageData and differ only in the K parameter.
        /// </summary>
        Unspecified,
        Lzw,
        Flate,
        Jpeg,
        CcittGroup4,
        CcittGroup3OneD,
        CcittGroup3TwoD,
        RunLength,
        Ascii85
    }
}
