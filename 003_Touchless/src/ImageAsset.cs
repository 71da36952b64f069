/*
 * Turns an image from a file path, an HTTP or HTTPS URL, a stream or an existing Image into a
 * PdfStream2 whose dictionary describes raw sample bytes held in its data stream. It can also wrap
 * an existing PdfStream2, read its size and export it back to an image file through Save.
 * LoadBitmap sets width, height and a fresh stream, then WriteBitmapData picks a writer by
 * embedded profile and pixel format. The writers reorder GDI+'s B,G,R bytes to R,G,B, drop row
 * padding and move alpha into a separate mask stream. Overloads taking an ImageMode run the plain
 * constructor first, then set Mode and for Jpeg write JPEG bytes through ImageTools.WriteJpeg.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
/// <summary>
/// Holds one image as a PdfStream2; every constructor that returns normally leaves stream non-null
/// and width and height set in pixels.
/// </summary>
internal class ImageAsset {
    private int width;
    private int height;
    /// <summary>
    /// Dictionary plus data stream for the image; LoadBitmap replaces it wholesale and GetMetadata
    /// hands out this same object.
    /// </summary>
    private PdfStream2 stream;
    /// <summary>
    /// Every bitmap constructor sets this false before LoadBitmap runs, so a true set by WriteArgb
    /// when it attaches a soft mask survives; the PdfStream2 constructor sets it from a dictionary
    /// entry instead.
    /// </summary>
    private bool hasMetadata;
    /// <summary>
    /// Read through Mode only; the Mode setter also edits the stream dictionary.
    /// </summary>
    private ImageMode mode;
    /// <summary>
    /// Exposes the integer pixel width as a float.
    /// </summary>
    public float Width {
        get {
            return width;
        }
    }
    public float Height {
        get {
            return height;
        }
    }
    internal bool HasMetadata {
        get {
            return hasMetadata;
        }
    }
    /// <summary>
    /// Loads the image into a temporary Bitmap, copies everything needed into stream, then disposes
    /// the bitmap.
    /// </summary>
    public ImageAsset(string path) {
        Bitmap bitmap = null;
        try {
            Uri uri;
            // Absolute URIs with the http or https scheme are downloaded; any other absolute URI
            // and any non-URI string is passed unchanged to the Bitmap constructor.
            if (Uri.TryCreate(path, UriKind.Absolute, out uri)) {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) {
                    using (WebClient client = new WebClient()) {
                        // GDI+ needs the source stream open for as long as a Bitmap built from it
                        // lives, so the MemoryStream is kept in Tag and closed in finally only
                        // after the bitmap.
                        MemoryStream data = new MemoryStream(client.DownloadData(uri));
                        // The two false arguments skip embedded colour management and image data
                        // validation while decoding.
                        bitmap = (Bitmap)Bitmap.FromStream(data, false, false);
                        bitmap.Tag = data;
                    }
                } else {
                    bitmap = new Bitmap(path);
                }
                hasMetadata = false;
            } else {
                bitmap = new Bitmap(path);
                hasMetadata = false;
            }
            LoadBitmap(bitmap);
        } finally {
            if (bitmap != null) {
                Stream source = bitmap.Tag as Stream;
                bitmap.Dispose();
                if (source != null) {
                    source.Dispose();
                }
            }
        }
    }
    /// <summary>
    /// Uses a JPEG quality of 75.
    /// </summary>
    public ImageAsset(string path, ImageMode imageMode) : this(path, imageMode, 75) {
    }
    /// <summary>
    /// The path constructor runs first, so stream already holds the uncompressed samples when Mode
    /// is set, and WriteJpeg then writes into that same data stream.
    /// </summary>
    public ImageAsset(string path, ImageMode imageMode, int quality) : this (path) {
        Mode = imageMode;
        if (imageMode == ImageMode.Jpeg) {
            Uri uri;
            // The URL is fetched a second time here, because the bytes from the first download
            // were disposed in the base constructor.
            if (Uri.TryCreate(path, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)) {
                using (WebClient client = new WebClient())
                using (MemoryStream data = new MemoryStream(client.DownloadData(uri)))
                using (Image image = Image.FromStream(data)) {
                    ImageTools.WriteJpeg(image, stream.GetData(), quality);
                }
            } else {
                using (Image image = Image.FromFile(path)) {
                    ImageTools.WriteJpeg(image, stream.GetData(), quality);
                }
            }
        }
    }
    /// <summary>
    /// Reads from source's current position; source is not disposed, so the caller keeps ownership
    /// of it.
    /// </summary>
    public ImageAsset(Stream source) {
        Bitmap bitmap = null;
        try {
            Bitmap loaded = (Bitmap)Bitmap.FromStream(source, false, false);
            hasMetadata = false;
            bitmap = loaded;
            LoadBitmap(bitmap);
        } finally {
            if (bitmap != null) {
                bitmap.Dispose();
            }
        }
    }
    public ImageAsset(Stream source, ImageMode imageMode) : this(source, imageMode, 75) {
    }
    /// <summary>
    /// Same order as the path overload: samples written first, then Mode, then the JPEG bytes.
    /// </summary>
    public ImageAsset(Stream source, ImageMode imageMode, int quality) : this(source) {
        Mode = imageMode;
        if (imageMode == ImageMode.Jpeg) {
            using (Image image = Image.FromStream(source)) {
                ImageTools.WriteJpeg(image, stream.GetData(), quality);
            }
        }
    }
    /// <summary>
    /// Works on a clone, so disposing the bitmap in finally leaves the caller's image usable; the
    /// explicit cast throws InvalidCastException if the clone is not a Bitmap.
    /// </summary>
    public ImageAsset(Image image) {
        Bitmap bitmap = null;
        try {
            Bitmap copy = (Bitmap)image.Clone();
            hasMetadata = false;
            bitmap = copy;
            LoadBitmap(bitmap);
        } finally {
            if (bitmap != null) {
                bitmap.Dispose();
            }
        }
    }
    public ImageAsset(Image image, ImageMode imageMode) : this(image, imageMode, 75) {
    }
    /// <summary>
    /// Unlike the path and stream overloads, the JPEG is encoded from the caller's own image rather
    /// than from a reloaded copy.
    /// </summary>
    public ImageAsset(Image image, ImageMode imageMode, int quality) : this(image) {
        Mode = imageMode;
        if (imageMode == ImageMode.Jpeg) {
            ImageTools.WriteJpeg(image, stream.GetData(), quality);
        }
    }
    /// <summary>
    /// Wraps the given stream by reference without copying it; width and height come from two
    /// numeric dictionary entries, and hasMetadata records whether a third entry is present. A null
    /// source throws CacheErrorThirteen.
    /// </summary>
    internal ImageAsset(PdfStream2 source) {
        if (source == null) {
            throw new CacheErrorThirteen();
        }
        stream = source;
        width = (int)(source.Dictionary[StringTable.Get(286133)] as PdfNumber).GetValue();
        height = (int)(source.Dictionary[StringTable.Get(286131)] as PdfNumber).GetValue();
        if (source.Dictionary[StringTable.Get(286090)] != null) {
            hasMetadata = true;
        } else {
            hasMetadata = false;
        }
    }
    /// <summary>
    /// Decodes the stream in place, then picks an exporter by the name stored under the filter
    /// entry; a name matching none of the five compared strings throws CacheErrorThirteen.
    /// </summary>
    internal void Save(string path, ImageFormat format) {
        stream.Decode();
        string filter = GetFilterName();
        if (filter == StringTable.Get(286080)) {
            SaveRawSamples(path, format);
        } else if (filter == StringTable.Get(286106)) {
            SaveFormatB(path, format);
        } else if (filter == StringTable.Get(286189)) {
            SaveFormatC(path, format);
        } else if (filter == StringTable.Get(286176)) {
            SaveFormatD(path, format);
        } else if (filter == StringTable.Get(286200)) {
            SaveFormatE(path, format);
        } else {
            throw new CacheErrorThirteen();
        }
    }
    /// <summary>
    /// Returns the live stream itself, so changes made by the caller show up in this asset.
    /// </summary>
    internal PdfStream2 GetMetadata() {
        return stream;
    }
    /// <summary>
    /// The setter creates an empty stream when none exists; for Jpeg it writes one name entry into
    /// the dictionary, other modes leave the dictionary as it is, and a later non-Jpeg value does
    /// not remove an entry already written.
    /// </summary>
    internal ImageMode Mode {
        get {
            return mode;
        }
        set {
            if (stream == null) {
                stream = new PdfStream2(new PdfDictionary2(), new MemoryStream());
            }
            mode = value;
            if (value != ImageMode.Jpeg) {
                return;
            }
            stream.Dictionary.Set(StringTable.Get(286193), new PdfName(StringTable.Get(286152)));
        }
    }
    /// <summary>
    /// Does nothing when stream is null; otherwise it stores stream in the export profile under
    /// ContextKey.Image and writes the resulting paint operator to output.
    /// </summary>
    internal void WriteMetadata(MemoryStream output, ExportProfile profile) {
        if (stream != null) {
            new XObjectPaintOperator(profile.SetValue(ContextKey.Image, stream)).WriteTo(output);
        }
    }
    /// <summary>
    /// Rebuilds a 24-bit bitmap from the decoded samples: three components per pixel, each read
    /// with the bit width taken from the dictionary, with no explicit realignment between rows.
    /// </summary>
    private void SaveRawSamples(string path, ImageFormat format) {
        Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
        BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
        byte[] pixels = new byte[data.Stride * data.Height];
        int bitsPerComponent = (int)(stream.Dictionary[StringTable.Get(286146)] as PdfNumber).GetValue();
        // Rewinds so that reading starts at the first sample wherever earlier writes left the
        // position.
        stream.GetData().Position = 0;
        BitReader reader = new BitReader(stream.GetData());
        for (int y = 0; y < height; y++) {
            for (int x = 0; x < width; x++) {
                // GDI+ keeps 24-bit pixels as B,G,R in memory, so the first component read goes to
                // offset 2 and the last to offset 0; samples 10,20,30 become bytes 30,20,10.
                pixels[y * data.Stride + x * 3 + 2] = (byte)reader.ReadBits(bitsPerComponent);
                pixels[y * data.Stride + x * 3 + 1] = (byte)reader.ReadBits(bitsPerComponent);
                pixels[y * data.Stride + x * 3] = (byte)reader.ReadBits(bitsPerComponent);
            }
        }
        // Rows are laid out at data.Stride, so any padding bytes at the end of a row stay zero.
        System.Runtime.InteropServices.Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
        bitmap.UnlockBits(data);
        bitmap.Save(path, format);
        bitmap.Dispose();
    }
    private void SaveFormatB(string path, ImageFormat format) {
        throw new CacheErrorThirteen();
    }
    private void SaveFormatD(string path, ImageFormat format) {
        throw new CacheErrorThirteen();
    }
    private void SaveFormatE(string path, ImageFormat format) {
        throw new CacheErrorThirteen();
    }
    private void SaveFormatC(string path, ImageFormat format) {
        throw new CacheErrorThirteen();
    }
    /// <summary>
    /// Throws CacheErrorThirteen when the filter entry is missing or is not a PdfName.
    /// </summary>
    private string GetFilterName() {
        PdfName filter = stream.Dictionary[StringTable.Get(286163)] as PdfName;
        if (filter != null) {
            return filter.GetValue();
        }
        throw new CacheErrorThirteen();
    }
    /// <summary>
    /// Replaces any existing stream with a new empty one and fills two name entries plus width and
    /// height before the sample writer runs; the writers and InitSoftMask rely on the width and
    /// height fields being set here first.
    /// </summary>
    private void LoadBitmap(Bitmap bitmap) {
        width = bitmap.Width;
        height = bitmap.Height;
        stream = new PdfStream2(new PdfDictionary2(), new MemoryStream());
        stream.Dictionary.Set(StringTable.Get(285990), new PdfName(StringTable.Get(285987)));
        stream.Dictionary.Set(StringTable.Get(286011), new PdfName(StringTable.Get(286003)));
        stream.Dictionary.Set(StringTable.Get(285961), new PdfNumber(bitmap.Width));
        stream.Dictionary.Set(StringTable.Get(285959), new PdfNumber(bitmap.Height));
        WriteBitmapData(bitmap);
    }
    private void WriteBitmapData(Bitmap bitmap) {
        // If property 34675 is present, its bytes are parsed as a ResourceDocument, and any
        // component count other than 1 sends the whole bitmap to WriteWithProfile.
        int profileIndex = Array.IndexOf(bitmap.PropertyIdList, 34675);
        if (profileIndex != -1) {
            ResourceDocument profile = new ResourceDocument(bitmap.PropertyItems[profileIndex].Value);
            if (profile.ComponentCount != 1) {
                WriteWithProfile(bitmap);
                return;
            }
        }
        // Without that property, or with a one-component profile, the writer is chosen by pixel
        // format.
        switch (bitmap.PixelFormat) {
            case PixelFormat.Format24bppRgb:
                WriteRgb24(bitmap);
                break;
            case PixelFormat.Format32bppArgb:
                WriteArgb(bitmap);
                break;
            case PixelFormat.Format32bppRgb:
            // Premultiplied ARGB shares the 32-bit RGB path, so its alpha is dropped and its
            // colour bytes are written as stored.
            case PixelFormat.Format32bppPArgb:
                WriteRgb32(bitmap);
                break;
            case PixelFormat.Format1bppIndexed:
            case PixelFormat.Format4bppIndexed:
            case PixelFormat.Format8bppIndexed:
            case PixelFormat.Indexed:
                WriteIndexed(bitmap);
                break;
            case PixelFormat.Undefined:
            case PixelFormat.Max:
            case PixelFormat.Gdi:
            case PixelFormat.Format16bppRgb555:
            case PixelFormat.Format16bppRgb565:
            case PixelFormat.Alpha:
            case PixelFormat.Format16bppArgb1555:
            case PixelFormat.PAlpha:
            case PixelFormat.Extended:
            case PixelFormat.Format16bppGrayScale:
            case PixelFormat.Format48bppRgb:
            case PixelFormat.Format64bppPArgb:
            case PixelFormat.Canonical:
            case PixelFormat.Format64bppArgb:
                // The remaining listed formats are converted to 32bpp ARGB and so always gain a
                // soft mask; the converted copy has the same size, which keeps width and height
                // valid for InitSoftMask.
                using (Bitmap converted = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format32bppArgb)) {
                    WriteArgb(converted);
                }
                break;
            // Reached only for values outside the cases above; the locked bytes, row padding
            // included, are copied unchanged with 8 bits per component.
            default:
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
                byte[] pixels = new byte[data.Stride * data.Height];
                System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                stream.Dictionary.Set(StringTable.Get(285982), new PdfNumber(8));
                stream.Dictionary.Set(StringTable.Get(286063), new PdfName(StringTable.Get(286050)));
                stream.GetData().Write(pixels, 0, pixels.Length);
                bitmap.UnlockBits(data);
                break;
        }
    }
    /// <summary>
    /// For 32bpp the stride equals width times 4, so rows have no padding and the loop can walk the
    /// whole buffer in steps of 4; each B,G,R,A pixel yields R,G,B in the image stream and A in the
    /// mask stream.
    /// </summary>
    private void WriteArgb(Bitmap bitmap) {
        BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
        byte[] pixels = new byte[data.Stride * data.Height];
        System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
        stream.Dictionary.Set(StringTable.Get(286069), new PdfNumber(8));
        stream.Dictionary.Set(StringTable.Get(286022), new PdfName(StringTable.Get(286041)));
        // The mask is a separate PdfStream2 stored inside the image dictionary, and attaching it
        // is what sets hasMetadata.
        PdfStream2 mask = new PdfStream2(new PdfDictionary2(), new MemoryStream());
        InitSoftMask(mask);
        stream.Dictionary.Set(StringTable.Get(286035), mask);
        hasMetadata = true;
        Stream colorData = stream.GetData();
        colorData.SetLength(pixels.Length);
        Stream alphaData = mask.GetData();
        for (int i = 0; i < pixels.Length; i += 4) {
            colorData.WriteByte(pixels[i + 2]);
            colorData.WriteByte(pixels[i + 1]);
            colorData.WriteByte(pixels[i]);
            alphaData.WriteByte(pixels[i + 3]);
        }
        bitmap.UnlockBits(data);
    }
    /// <summary>
    /// Uses the same 4-byte walk as WriteArgb but discards the fourth byte, so bytes 10,20,30,255
    /// become 30,20,10.
    /// </summary>
    private void WriteRgb32(Bitmap bitmap) {
        BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
        byte[] pixels = new byte[data.Stride * data.Height];
        System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
        stream.Dictionary.Set(StringTable.Get(287401), new PdfNumber(8));
        stream.Dictionary.Set(StringTable.Get(287418), new PdfName(StringTable.Get(287373)));
        Stream output = stream.GetData();
        output.SetLength(pixels.Length);
        for (int i = 0; i < pixels.Length; i += 4) {
            output.WriteByte(pixels[i + 2]);
            output.WriteByte(pixels[i + 1]);
            output.WriteByte(pixels[i]);
        }
        bitmap.UnlockBits(data);
    }
    /// <summary>
    /// 24-bit rows can be padded to a multiple of 4 bytes, so offsets are computed per row from
    /// Stride; a 5-pixel row uses 15 bytes with Stride 16, and the last byte is skipped.
    /// </summary>
    private void WriteRgb24(Bitmap bitmap) {
        BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
        byte[] pixels = new byte[data.Stride * data.Height];
        System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
        stream.Dictionary.Set(StringTable.Get(287367), new PdfNumber(8));
        stream.Dictionary.Set(StringTable.Get(287376), new PdfName(StringTable.Get(287467)));
        Stream output = stream.GetData();
        output.SetLength(pixels.Length);
        for (int y = 0; y < bitmap.Height; y++) {
            for (int x = 0; x < bitmap.Width; x++) {
                output.WriteByte(pixels[y * data.Stride + x * 3 + 2]);
                output.WriteByte(pixels[y * data.Stride + x * 3 + 1]);
                output.WriteByte(pixels[y * data.Stride + x * 3]);
            }
        }
        bitmap.UnlockBits(data);
    }
    /// <summary>
    /// Writes the palette as a lookup table and copies each row's packed indices without the row
    /// padding.
    /// </summary>
    private void WriteIndexed(Bitmap bitmap) {
        // pixelsPerWord counts pixels per 4-byte word: 32 at 1 bit, 8 at 4 bits and 4 at 8 bits.
        int pixelsPerWord = 32;
        switch (bitmap.PixelFormat) {
            case PixelFormat.Format1bppIndexed:
                pixelsPerWord /= 1;
                stream.Dictionary.Set(StringTable.Get(287485), new PdfNumber(1));
                break;
            case PixelFormat.Format4bppIndexed:
                pixelsPerWord /= 4;
                stream.Dictionary.Set(StringTable.Get(287485), new PdfNumber(4));
                break;
            case PixelFormat.Format8bppIndexed:
            case PixelFormat.Indexed:
                pixelsPerWord /= 8;
                stream.Dictionary.Set(StringTable.Get(287485), new PdfNumber(8));
                break;
            default:
                break;
        }
        PdfArray colorSpace = new PdfArray();
        colorSpace.Add(new PdfName(StringTable.Get(287438)));
        // Two-colour images get a two-byte gray lookup: index 0 maps to 0 if palette entry 0 is
        // exactly black and to 255 otherwise, and index 1 maps to the opposite value.
        if (bitmap.PixelFormat == PixelFormat.Format1bppIndexed) {
            bool blackFirst = bitmap.Palette.Entries[0].ToArgb() == Color.Black.ToArgb();
            byte[] lookup = new byte[2] { (byte)(((blackFirst) ? 0 : 255)), (byte)(((blackFirst) ? 255 : 0)) };
            colorSpace.Add(new PdfName(StringTable.Get(287430)));
            colorSpace.Add(new PdfNumber(1));
            colorSpace.Add(new PdfString(lookup, true));
        } else {
            // Other palettes become three bytes per entry in R,G,B order, and the number after the
            // name is the highest index, entries.Length - 1.
            Color[] entries = bitmap.Palette.Entries;
            byte[] lookup = new byte[entries.Length * 3];
            for (int j = 0; j < entries.Length; j++) {
                lookup[j * 3] = entries[j].R;
                lookup[j * 3 + 1] = entries[j].G;
                lookup[j * 3 + 2] = entries[j].B;
            }
            colorSpace.Add(new PdfName(StringTable.Get(287449)));
            colorSpace.Add(new PdfNumber(entries.Length - 1));
            colorSpace.Add(new PdfString(lookup, true));
        }
        stream.Dictionary.Set(StringTable.Get(287443), colorSpace);
        BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
        byte[] pixels = new byte[data.Stride * data.Height];
        System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
        // Works out the bytes that hold one row's pixels as whole words plus the bytes used in the
        // last word; at 8 bits and width 10 this gives pixelsPerWord 4, wordCount 3,
        // remainingPixels 2 and remainingBytes 2, so 2*4+2 = 10 bytes.
        int wordCount = (width - width % pixelsPerWord) / pixelsPerWord + 1;
        if (width % pixelsPerWord == 0) {
            wordCount--;
        }
        int remainingPixels = width - (wordCount - 1) * pixelsPerWord;
        // pixelsPerWord / 4 is the number of pixels per byte; at 1 bit and width 10 this gives
        // wordCount 1, remainingPixels 10 and remainingBytes 2, so 2 bytes per row.
        int remainingBytes = (remainingPixels - remainingPixels % (pixelsPerWord / 4)) / (pixelsPerWord / 4) + 1;
        if (remainingPixels % (pixelsPerWord / 4) == 0) {
            remainingBytes--;
        }
        Stream output = stream.GetData();
        for (int y = 0; y < height; y++) {
            // Starting each row at y * Stride skips the padding GDI+ adds after each row.
            output.Write(pixels, y * data.Stride, (wordCount - 1) * 4 + remainingBytes);
        }
        bitmap.UnlockBits(data);
    }
    /// <summary>
    /// Fills the mask dictionary with two names, the image's width and height taken from the
    /// fields, and a depth of 8; it must run after those fields are set.
    /// </summary>
    private void InitSoftMask(PdfStream2 mask) {
        mask.Dictionary.Set(StringTable.Get(287270), new PdfName(StringTable.Get(287267)));
        mask.Dictionary.Set(StringTable.Get(287291), new PdfName(StringTable.Get(287283)));
        mask.Dictionary.Set(StringTable.Get(287241), new PdfNumber(width));
        mask.Dictionary.Set(StringTable.Get(287239), new PdfNumber(height));
        mask.Dictionary.Set(StringTable.Get(287262), new PdfNumber(8));
        mask.Dictionary.Set(StringTable.Get(287343), new PdfName(StringTable.Get(287330)));
    }
    /// <summary>
    /// Parses the profile again; the CacheErrorEleven branch is not reached from WriteBitmapData,
    /// which has already found the property.
    /// </summary>
    private void WriteWithProfile(Bitmap bitmap) {
        int profileIndex = Array.IndexOf(bitmap.PropertyIdList, 34675);
        if (profileIndex == -1) {
            throw new CacheErrorEleven();
        }
        ResourceDocument profile = new ResourceDocument(bitmap.PropertyItems[profileIndex].Value);
        switch (bitmap.PixelFormat) {
            case PixelFormat.Format1bppIndexed:
            case PixelFormat.Format4bppIndexed:
            case PixelFormat.Format8bppIndexed:
            case PixelFormat.Indexed:
                WriteProfiledIndexed(bitmap, profile);
                break;
            default:
                WriteProfiledColor(bitmap, profile);
                break;
        }
    }
    /// <summary>
    /// Chooses the layout to lock from the profile's component count, and LockBits converts the
    /// pixels whenever that layout differs from the bitmap's own format.
    /// </summary>
    private void WriteProfiledColor(Bitmap bitmap, ResourceDocument profile) {
        PixelFormat lockFormat;
        switch (profile.ComponentCount) {
            case 3:
                // A 3-component profile on 32bpp ARGB takes WriteArgb's soft-mask path, which does
                // not attach the profile to the dictionary.
                if (bitmap.PixelFormat == PixelFormat.Format32bppArgb) {
                    WriteArgb(bitmap);
                    return;
                }
                lockFormat = PixelFormat.Format24bppRgb;
                break;
            case 1:
                lockFormat = PixelFormat.Format1bppIndexed;
                break;
            default:
                lockFormat = PixelFormat.Format32bppArgb;
                break;
        }
        BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, lockFormat);
        byte[] pixels = new byte[data.Stride * data.Height];
        System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
        stream.Dictionary.Set(StringTable.Get(287349), new PdfNumber(8));
        // The profile object itself is stored in the dictionary as the entry's value.
        stream.Dictionary.Set(StringTable.Get(287302), profile);
        Stream output = stream.GetData();
        // With four components the bytes are copied exactly as locked, in GDI+'s B,G,R,A order.
        if (profile.ComponentCount == 4) {
            output.Write(pixels, 0, pixels.Length);
        } else if (profile.ComponentCount == 3) {
            for (int y = 0; y < bitmap.Height; y++) {
                for (int x = 0; x < bitmap.Width; x++) {
                    output.WriteByte(pixels[y * data.Stride + x * 3 + 2]);
                    output.WriteByte(pixels[y * data.Stride + x * 3 + 1]);
                    output.WriteByte(pixels[y * data.Stride + x * 3]);
                }
            }
        } else if (profile.ComponentCount == 1) {
            // A 1-bit lock expands each byte into eight output bytes of 255 or 0, one per bit,
            // walking all Stride bytes of every row.
            if (data.PixelFormat == PixelFormat.Format1bppIndexed) {
                for (int y = 0; y < bitmap.Height; y++) {
                    for (int x = 0; x < data.Stride; x++) {
                        byte packed = pixels[y * data.Stride + x];
                        for (int bit = 0; bit < 8; bit++) {
                            if ((byte)((packed >> bit) & 1) == 1) {
                                output.WriteByte(255);
                            } else {
                                output.WriteByte(0);
                            }
                        }
                    }
                }
            } else {
                for (int y = 0; y < bitmap.Height; y++) {
                    for (int x = 0; x < bitmap.Width; x++) {
                        output.WriteByte(pixels[y * data.Stride + x]);
                    }
                }
            }
        }
        bitmap.UnlockBits(data);
    }
    /// <summary>
    /// Same row copy as WriteIndexed, but the colour space array carries the profile object, and
    /// the lookup holds A,R,G,B per entry for a four-component profile or R,G,B otherwise.
    /// </summary>
    private void WriteProfiledIndexed(Bitmap bitmap, ResourceDocument profile) {
        int pixelsPerWord = 32;
        switch (bitmap.PixelFormat) {
            case PixelFormat.Format1bppIndexed:
                pixelsPerWord /= 1;
                stream.Dictionary.Set(StringTable.Get(287321), new PdfNumber(1));
                break;
            case PixelFormat.Format4bppIndexed:
                pixelsPerWord /= 4;
                stream.Dictionary.Set(StringTable.Get(287321), new PdfNumber(4));
                break;
            case PixelFormat.Format8bppIndexed:
            case PixelFormat.Indexed:
                pixelsPerWord /= 8;
                stream.Dictionary.Set(StringTable.Get(287321), new PdfNumber(8));
                break;
            default:
                break;
        }
        byte[] buffer;
        if (profile.ComponentCount == 4) {
            Color[] entries = bitmap.Palette.Entries;
            buffer = new byte[entries.Length * 4];
            for (int h = 0; h < entries.Length; h++) {
                buffer[h * 4] = entries[h].A;
                buffer[h * 4 + 1] = entries[h].R;
                buffer[h * 4 + 2] = entries[h].G;
                buffer[h * 4 + 3] = entries[h].B;
            }
        } else {
            Color[] entries = bitmap.Palette.Entries;
            buffer = new byte[entries.Length * 3];
            for (int h = 0; h < entries.Length; h++) {
                buffer[h * 3] = entries[h].R;
                buffer[h * 3 + 1] = entries[h].G;
                buffer[h * 3 + 2] = entries[h].B;
            }
        }
        PdfArray colorSpace = new PdfArray();
        colorSpace.Add(new PdfName(StringTable.Get(287658)));
        colorSpace.Add(profile);
        colorSpace.Add(new PdfNumber(bitmap.Palette.Entries.Length - 1));
        colorSpace.Add(new PdfString(buffer, true));
        stream.Dictionary.Set(StringTable.Get(287650), colorSpace);
        BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
        // Assigning a new array to buffer leaves the lookup bytes already passed to PdfString
        // untouched.
        buffer = new byte[data.Stride * data.Height];
        System.Runtime.InteropServices.Marshal.Copy(data.Scan0, buffer, 0, buffer.Length);
        // Same row-length arithmetic as WriteIndexed; at 4 bits and width 10 this gives wordCount
        // 2, remainingPixels 2 and remainingBytes 1, so 5 bytes per row.
        int wordCount = (width - width % pixelsPerWord) / pixelsPerWord + 1;
        if (width % pixelsPerWord == 0) {
            wordCount--;
        }
        int remainingPixels = width - (wordCount - 1) * pixelsPerWord;
        int remainingBytes = (remainingPixels - remainingPixels % (pixelsPerWord / 4)) / (pixelsPerWord / 4) + 1;
        if (remainingPixels % (pixelsPerWord / 4) == 0) {
            remainingBytes--;
        }
        Stream output = stream.GetData();
        for (int y = 0; y < height; y++) {
            output.Write(buffer, y * data.Stride, (wordCount - 1) * 4 + remainingBytes);
        }
        bitmap.UnlockBits(data);
    }
}
