using System;


#pragma warning disable 1591

internal class ImageFilters
{
    /// <summary>
    /// These are shared static tuning values. Changing them affects every later call from any
    /// caller.
    /// </summary>
    public static int IterationCount = 1;
    public static int[][] Kernel = new int[][] { new int[] { -1, -1, -1 }, new int[] { -1, 12, -1 }, new int[] { -1, -1, -1 } };
    public static int KernelDivisor = 4;
    public static int EdgeThreshold = 32;

    /// <summary>
    /// This is the full clean-up pipeline. It forces a 24bpp lock, sharpens, smooths IterationCount
    /// times, picks a threshold from the filtered pixels, and then writes pure black or white. The
    /// order matters because the threshold is derived after filtering, not from the raw scan. The
    /// bitmap is modified in place.
    /// </summary>
    public static void Binarize(ref System.Drawing.Bitmap bitmap)
    {
        int height = bitmap.Height;
        int width = bitmap.Width;
        // Locking as Format24bppRgb fixes bytesPerPixel at 3 whatever the source format is. The
        // lock converts the pixels, and the data is written back in the source format on unlock.
        System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
        int bytesPerPixel = 3;
        int channels = bytesPerPixel;
        // The buffer size comes from the stride, so the row padding is copied too. The indexing
        // below always uses the stride, never width * 3.
        int length = data.Stride * data.Height;
        byte[] pixels = new byte[length];
        System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, length);
        pixels = ConvolveKernel(pixels, height, width, channels, bytesPerPixel, data.Stride);
        for (int n = 0; n < IterationCount; n++)
        {
            pixels = SmoothEdgePreserving(pixels, height, width, channels, bytesPerPixel, data.Stride);
        }

        // The threshold is taken from the filtered buffer, so changing Kernel, KernelDivisor or
        // IterationCount also shifts the black and white split.
        int threshold = AutoThresholdCalculator.Calculate(pixels, height, width, data.Stride);
        pixels = ApplyThreshold(pixels, height, width, channels, bytesPerPixel, data.Stride, threshold);
        System.Runtime.InteropServices.Marshal.Copy(pixels, 0, data.Scan0, length);
        bitmap.UnlockBits(data);
    }

    public static byte[] ConvolveKernel(byte[] pixels, int height, int width, int channels, int bytesPerPixel, int stride)
    {
        // The one-pixel border is never processed, because the 3x3 window would fall outside the
        // image. Images narrower or shorter than 3 pixels pass through unchanged.
        int lastRow = height - 1;
        int lastColumn = width - 1;
        for (int row = 1; row < lastRow; row++)
        {
            for (int column = 1; column < lastColumn; column++)
            {
                int sum = 0;
                for (int dy = -1; dy < 2; dy++)
                {
                    for (int dx = -1; dx < 2; dx++)
                    {
                        // The kernel reads neighbours from the same array it writes into. Rows
                        // above and the pixel to the left have already been replaced when the
                        // current pixel is computed, so the result depends on the scan order.
                        sum += pixels[(row + dy) * stride + (column + dx) * bytesPerPixel] * Kernel[dy + 1][dx + 1];
                    }
                }

                // Negative sums are clamped to 0 before dividing, then clamped to 255 after. With
                // the default kernel a flat area of value v gives (12v - 8v) / 4 = v, so uniform
                // regions keep their level while edges are sharpened.
                if (sum < 0)
                {
                    sum = 0;
                }

                int value = sum / KernelDivisor;
                if (value > 255)
                {
                    value = 255;
                }

                for (int channel = 0; channel < channels; channel++)
                {
                    pixels[row * stride + column * bytesPerPixel + channel] = (byte)value;
                }
            }
        }

        return pixels;
    }

    public static void ConvolveBitmap(ref System.Drawing.Bitmap bitmap)
    {
        System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
        // bytesPerPixel comes from the bitmap's own format. For formats below 8 bits per pixel
        // this gives 0, and every pixel then indexes byte 0 of its row.
        int bytesPerPixel = System.Drawing.Image.GetPixelFormatSize(bitmap.PixelFormat) / 8;
        int channels = bytesPerPixel;
        // For 32bpp formats the fourth byte is alpha. Only the first three channels are
        // overwritten, so transparency is kept.
        if (channels == 4)
        {
            channels = channels - 1;
        }

        int length = data.Stride * data.Height;
        byte[] pixels = new byte[length];
        System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, length);
        pixels = ConvolveKernel(pixels, bitmap.Height, bitmap.Width, channels, bytesPerPixel, data.Stride);
        System.Runtime.InteropServices.Marshal.Copy(pixels, 0, data.Scan0, length);
        bitmap.UnlockBits(data);
    }

    public static byte[] SmoothEdgePreserving(byte[] pixels, int height, int width, int channels, int bytesPerPixel, int stride)
    {
        int[] differences = new int[4];
        for (int row = 1; row < height - 1; row++)
        {
            for (int column = 1; column < width - 1; column++)
            {
                // Only the first byte of each pixel is read, which is blue in 24bpp data. The
                // result is then written to every channel, so after one pass the image is grey and
                // reading one byte is enough. Pixels are updated in place, so later pixels see
                // neighbours that have already been smoothed.
                int center = pixels[row * stride + column * bytesPerPixel];
                int left = pixels[row * stride + (column - 1) * bytesPerPixel];
                byte right = pixels[row * stride + (column + 1) * bytesPerPixel];
                differences[0] = System.Math.Abs(right - center) + System.Math.Abs(left - center);
                byte up = pixels[(row - 1) * stride + column * bytesPerPixel];
                byte down = pixels[(row + 1) * stride + column * bytesPerPixel];
                differences[1] = System.Math.Abs(down - center) + System.Math.Abs(up - center);
                byte upLeft = pixels[(row - 1) * stride + (column - 1) * bytesPerPixel];
                byte downRight = pixels[(row + 1) * stride + (column + 1) * bytesPerPixel];
                differences[2] = System.Math.Abs(downRight - center) + System.Math.Abs(upLeft - center);
                byte upRight = pixels[(row - 1) * stride + (column + 1) * bytesPerPixel];
                byte downLeft = pixels[(row + 1) * stride + (column - 1) * bytesPerPixel];
                differences[3] = System.Math.Abs(downLeft - center) + System.Math.Abs(upRight - center);
                int smallest = differences[0];
                int direction = 0;
                // A strict < keeps the earliest direction on ties, so horizontal wins over
                // vertical, and so on down the list.
                for (int index = 1; index < 4; index++)
                {
                    if (differences[index] < smallest)
                    {
                        smallest = differences[index];
                        direction = index;
                    }
                }

                // The flattest of the four neighbour pairs (horizontal, vertical and the two
                // diagonals) is averaged only when its total difference is at most EdgeThreshold.
                // Otherwise the pixel is left unchanged, so a stroke edge crossing every direction
                // is not blurred. For example, with center 100, left 90 and right 110 the
                // difference is 20, which is within 32, so the new value is (110 + 90 + 100) / 3 =
                // 100.
                if (differences[direction] <= EdgeThreshold)
                {
                    switch (direction)
                    {
                        case 0:
                            center = (right + left + center) / 3;
                            break;
                        case 1:
                            center = (down + up + center) / 3;
                            break;
                        case 2:
                            center = (downRight + upLeft + center) / 3;
                            break;
                        case 3:
                            center = (downLeft + upRight + center) / 3;
                            break;
                    }

                    for (int channel = 0; channel < channels; channel++)
                    {
                        pixels[row * stride + column * bytesPerPixel + channel] = (byte)center;
                    }
                }
            }
        }

        return pixels;
    }

    /// <summary>
    /// This writes the median of the 3x3 window, the fifth of the nine sorted values, in place.
    /// Like the other filters, it lets later windows see values that have already been replaced.
    /// </summary>
    public static byte[] MedianFilter(byte[] pixels, int height, int width, int channels, int bytesPerPixel, int stride)
    {
        byte[] window = new byte[9];
        for (int row = 1; row < height - 1; row++)
        {
            for (int column = 1; column < width - 1; column++)
            {
                int count = 0;
                for (int dy = -1; dy < 2; dy++)
                {
                    for (int dx = -1; dx < 2; dx++)
                    {
                        window[count++] = pixels[(row + dy) * stride + (column + dx) * bytesPerPixel];
                    }
                }

                // Sorting reorders the shared window array. It is safe to reuse because all nine
                // entries are refilled before each sort.
                System.Array.Sort(window);
                for (int channel = 0; channel < channels; channel++)
                {
                    pixels[row * stride + column * bytesPerPixel + channel] = window[4];
                }
            }
        }

        return pixels;
    }

    public static void SmoothBitmap(ref System.Drawing.Bitmap bitmap)
    {
        System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
        int bytesPerPixel = System.Drawing.Image.GetPixelFormatSize(bitmap.PixelFormat) / 8;
        int channels = bytesPerPixel;
        if (channels == 4)
        {
            channels = channels - 1;
        }

        int length = data.Stride * data.Height;
        byte[] pixels = new byte[length];
        System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, length);
        pixels = SmoothEdgePreserving(pixels, bitmap.Height, bitmap.Width, channels, bytesPerPixel, data.Stride);
        System.Runtime.InteropServices.Marshal.Copy(pixels, 0, data.Scan0, length);
        bitmap.UnlockBits(data);
    }

    /// <summary>
    /// A pixel becomes 255 only when its first byte is strictly greater than level, so level 255
    /// makes every pixel black and a negative level makes every pixel white.
    /// </summary>
    public static void Threshold(ref System.Drawing.Bitmap bitmap, int level)
    {
        System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
        int bytesPerPixel = System.Drawing.Image.GetPixelFormatSize(bitmap.PixelFormat) / 8;
        int channels = bytesPerPixel;
        if (channels == 4)
        {
            channels = channels - 1;
        }

        int length = data.Stride * data.Height;
        byte[] pixels = new byte[length];
        System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, length);
        int height = bitmap.Height;
        int width = bitmap.Width;
        int row = 0;
        while (row < height)
        {
            for (int column = 0; column < width; column++)
            {
                int value = 0;
                if (pixels[row * data.Stride + column * bytesPerPixel] > level)
                {
                    value = 255;
                }

                for (int channel = 0; channel < channels; channel++)
                {
                    pixels[row * data.Stride + column * bytesPerPixel + channel] = (byte)value;
                }
            }

            row = row + 1;
        }

        System.Runtime.InteropServices.Marshal.Copy(pixels, 0, data.Scan0, length);
        bitmap.UnlockBits(data);
    }

    /// <summary>
    /// This has the same rule as Threshold, but works on a buffer that is already locked. Every
    /// pixel is rewritten, including the border that the filters skip.
    /// </summary>
    public static byte[] ApplyThreshold(byte[] pixels, int height, int width, int channels, int bytesPerPixel, int stride, int threshold)
    {
        for (int row = 0; row < height; row++)
        {
            for (int column = 0; column < width; column++)
            {
                int value = 0;
                byte pixel = pixels[row * stride + column * bytesPerPixel];
                if (pixel > threshold)
                {
                    value = 255;
                }

                for (int channel = 0; channel < channels; channel++)
                {
                    pixels[row * stride + column * bytesPerPixel + channel] = (byte)value;
                }
            }
        }

        return pixels;
    }
}

/// <summary>
/// This holds a bitmap lock for the object's lifetime and works on a managed copy of the pixels.
/// Changes reach the bitmap only when Dispose copies the buffer back and unlocks it, so Dispose
/// must be called before the bitmap is used again.
/// </summary>
internal abstract class LockedBitmap3 : System.IDisposable
{
    private bool disposed;

    protected System.Drawing.Bitmap bitmap;
    protected int width;
    protected int height;
    protected System.Drawing.Imaging.BitmapData bitmapData;
    protected System.IntPtr scan0;
    protected int stride;
    protected int byteCount;

    protected byte[] pixelBytes;

    public int ByteCount
    {
        get
        {
            return byteCount;
        }
    }

    public LockedBitmap3(System.Drawing.Bitmap a)
    {
        bitmap = a;
        width = a.Width;
        height = a.Height;
    }

    /// <summary>
    /// The copy back and the unlock run only from Dispose. The finalizer path does no bitmap work,
    /// because the bitmap may already have been finalized by then. The disposed flag makes repeat
    /// calls do nothing.
    /// </summary>
    private void Release(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                System.Runtime.InteropServices.Marshal.Copy(pixelBytes, 0, scan0, byteCount);
                bitmap.UnlockBits(bitmapData);
            }

            disposed = true;
        }
    }

    public void Dispose()
    {
        Release(true);
        System.GC.SuppressFinalize(this);
    }

    ~LockedBitmap3()
    {
        Release(false);
    }
}

internal class Argb32Bitmap2 : LockedBitmap3
{
    private int redOffset;
    private int greenOffset;
    private int blueOffset;
    private int alphaOffset;
    public Argb32Bitmap2(System.Drawing.Bitmap a) : base(a)
    {
        bitmapData = a.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        scan0 = bitmapData.Scan0;
        // The absolute stride is used because bottom-up bitmaps report a negative stride.
        // byteCount is then stride * height, for example 400 * 100 = 40000 for a 100-pixel-wide
        // 32bpp image.
        stride = System.Math.Abs(bitmapData.Stride);
        byteCount = stride * height;
        pixelBytes = new byte[byteCount];
        System.Runtime.InteropServices.Marshal.Copy(scan0, pixelBytes, 0, byteCount);
    }

    /// <summary>
    /// The channel value is used directly as a byte offset within the pixel, and the memory order
    /// is blue, green, red, alpha.
    /// </summary>
    public byte this[int x, int y, ColorChannel rgb]
    {
        get
        {
            return pixelBytes[stride * y + x * 4 + (int)rgb];
        }

        set
        {
            pixelBytes[stride * y + x * 4 + (int)rgb] = value;
        }
    }

    public byte this[int index]
    {
        get
        {
            return pixelBytes[index];
        }

        set
        {
            pixelBytes[index] = value;
        }
    }

    /// <summary>
    /// Red is at byte 2 of the pixel in BGRA order. For example, x = 3, y = 1 with stride 400 gives
    /// 400 + 12 + 2 = 414.
    /// </summary>
    public int RedIndex(int x, int y)
    {
        return stride * y + x * 4 + 2;
    }

    public int AlphaIndex(int x, int y)
    {
        return stride * y + x * 4 + 3;
    }

    /// <summary>
    /// This caches the four offsets so that the Red, Green, Blue and Alpha properties address the
    /// selected pixel. Call it before using them. Until then the offsets all default to 0.
    /// </summary>
    public void SelectPixel(int x, int y)
    {
        blueOffset = stride * y + x * 4;
        greenOffset = blueOffset + 1;
        redOffset = greenOffset + 1;
        alphaOffset = redOffset + 1;
    }

    public byte Red
    {
        get
        {
            return pixelBytes[redOffset];
        }

        set
        {
            pixelBytes[redOffset] = value;
        }
    }

    public byte Green
    {
        get
        {
            return pixelBytes[greenOffset];
        }

        set
        {
            pixelBytes[greenOffset] = value;
        }
    }

    public byte Blue
    {
        get
        {
            return pixelBytes[blueOffset];
        }

        set
        {
            pixelBytes[blueOffset] = value;
        }
    }

    public byte Alpha
    {
        get
        {
            return pixelBytes[alphaOffset];
        }

        set
        {
            pixelBytes[alphaOffset] = value;
        }
    }
}

internal class Rgb24Bitmap : LockedBitmap3
{
    private int redOffset;
    private int greenOffset;
    private int blueOffset;
    public Rgb24Bitmap(System.Drawing.Bitmap a) : base(a)
    {
        bitmapData = a.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
        scan0 = bitmapData.Scan0;
        stride = System.Math.Abs(bitmapData.Stride);
        byteCount = stride * height;
        pixelBytes = new byte[byteCount];
        System.Runtime.InteropServices.Marshal.Copy(scan0, pixelBytes, 0, byteCount);
    }

    public byte this[int x, int y, ColorChannel rgb]
    {
        get
        {
            return pixelBytes[stride * y + x * 3 + (int)rgb];
        }

        set
        {
            pixelBytes[stride * y + x * 3 + (int)rgb] = value;
        }
    }

    public byte this[int index]
    {
        get
        {
            return pixelBytes[index];
        }

        set
        {
            pixelBytes[index] = value;
        }
    }

    /// <summary>
    /// In BGR order red is the third byte. For example, x = 3, y = 0 gives 9 + 2 = 11.
    /// </summary>
    public int RedIndex(int x, int y)
    {
        return stride * y + x * 3 + 2;
    }

    public void SelectPixel(int x, int y)
    {
        blueOffset = stride * y + x * 3;
        greenOffset = blueOffset + 1;
        redOffset = greenOffset + 1;
    }

    public byte Red
    {
        get
        {
            return pixelBytes[redOffset];
        }

        set
        {
            pixelBytes[redOffset] = value;
        }
    }

    public byte Green
    {
        get
        {
            return pixelBytes[greenOffset];
        }

        set
        {
            pixelBytes[greenOffset] = value;
        }
    }

    public byte Blue
    {
        get
        {
            return pixelBytes[blueOffset];
        }

        set
        {
            pixelBytes[blueOffset] = value;
        }
    }
}

internal class Indexed8Bitmap : LockedBitmap3
{
    public Indexed8Bitmap(System.Drawing.Bitmap a) : base(a)
    {
        bitmapData = a.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
        scan0 = bitmapData.Scan0;
        stride = System.Math.Abs(bitmapData.Stride);
        byteCount = stride * height;
        pixelBytes = new byte[byteCount];
        System.Runtime.InteropServices.Marshal.Copy(scan0, pixelBytes, 0, byteCount);
    }

    /// <summary>
    /// There is one byte per pixel, holding a palette index rather than a colour.
    /// </summary>
    public byte this[int x, int y]
    {
        get
        {
            return pixelBytes[stride * y + x];
        }

        set
        {
            pixelBytes[stride * y + x] = value;
        }
    }

    public byte this[int index]
    {
        get
        {
            return pixelBytes[index];
        }

        set
        {
            pixelBytes[index] = value;
        }
    }

    public int GetOffset(int x, int y)
    {
        return stride * y + x;
    }
}

internal class Indexed1Bitmap : LockedBitmap3
{
    private byte currentByte;
    public Indexed1Bitmap(System.Drawing.Bitmap a) : base(a)
    {
        bitmapData = a.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
        scan0 = bitmapData.Scan0;
        stride = System.Math.Abs(bitmapData.Stride);
        byteCount = stride * height;
        pixelBytes = new byte[byteCount];
        System.Runtime.InteropServices.Marshal.Copy(scan0, pixelBytes, 0, byteCount);
    }

    public bool this[int x, int y]
    {
        get
        {
            currentByte = pixelBytes[stride * y + x / 8];
            return (currentByte >> 7 - x % 8 & 1) == 1;
        }

        set
        {
            byte current = pixelBytes[stride * y + x / 8];
            currentByte = current;
            if (value)
            {
                // Setting a bit ORs in a one-bit mask, and clearing one ANDs with its complement,
                // so the other seven pixels sharing the byte keep their values.
                pixelBytes[stride * y + x / 8] = (byte)(currentByte | 1 << 7 - x % 8);
            }
            else
            {
                pixelBytes[stride * y + x / 8] = (byte)(currentByte & ~(1 << 7 - x % 8));
            }
        }
    }
}

internal static class RegexDefaults
{
    public const System.Text.RegularExpressions.RegexOptions CompiledOptions = System.Text.RegularExpressions.RegexOptions.Compiled;
}

internal delegate TResult ValueMapper<TInput, TResult>(TInput value);

internal delegate TResult BinaryMapper<TFirst, TSecond, TResult>(TFirst first, TSecond second);

internal delegate TResult TernaryMapper<TFirst, TSecond, TThird, TResult>(TFirst first, TSecond second, TThird third);

internal delegate TResult DerivedMapper<TInput, TResult>(TInput value) where TResult : TInput;

internal delegate TResult DerivedReverseMapper<TOther, TInput, TResult>(TInput value, TOther other) where TResult : TInput;

internal interface ICipherFactory
{
    int BlockSize {
        get;
    }

    System.Security.Cryptography.ICryptoTransform CreateTransform(byte[] key, bool encrypt);
}

internal interface IDataWriter
{
    void WriteText(int id, string text);

    void WriteBinary(int id, string name, byte[] data);
}

internal enum Toggle4 : int
{
    Off = 0,
    On = 1,
}

[System.Flags]
internal enum Feature : int
{
    Option1 = 1,
    Option2 = 2,
    Option4 = 4,
    Option8 = 8,
}

internal enum Stage2 : int
{
    Step0 = 0,
    Step1 = 1,
    Step2 = 2,
    Step3 = 3,
    Step4 = 4,
}

internal enum Mode3 : int
{
    Primary = 0,
    Secondary = 1,
}

internal interface ICertificateInfo : IAsn1Container
{
    int Version {
        get;
    }

    global::Org.BouncyCastle.Math.BigInteger SerialNumber {
        get;
    }

    global::System.DateTime NotBefore {
        get;
    }

    global::System.DateTime NotAfter {
        get;
    }

    global::Org.BouncyCastle.X509.AttributeCertificateHolder Issuer {
        get;
    }

    global::Org.BouncyCastle.X509.AttributeCertificateIssuer Subject {
        get;
    }

    global::Org.BouncyCastle.Asn1.X509.X509Extension[] GetExtensions();

    global::Org.BouncyCastle.Asn1.X509.X509Extension[] GetExtensions(string oid);

    bool[] GetKeyUsage();

    bool IsCertificateAuthority {
        get;
    }

    bool IsValidOn(global::System.DateTime time);

    void CheckValidity();

    void CheckValidity(global::System.DateTime time);

    byte[] GetEncoded();

    void Sign(global::Org.BouncyCastle.Crypto.AsymmetricKeyParameter catalog);

    byte[] GetSignature();
}

internal interface IAsn1Container
{
    IItemCollection2 GetItems();

    IItemCollection2 GetSortedItems();

    [System.Obsolete("Use version taking a DerObjectIdentifier instead")]
    global::Org.BouncyCastle.Asn1.Asn1OctetString GetObject(string oid);

    global::Org.BouncyCastle.Asn1.Asn1OctetString GetObject(global::Org.BouncyCastle.Asn1.DerObjectIdentifier oid);
}

internal interface IEquatableValue : System.ICloneable
{
    bool IsEqualTo(object other);
}

internal interface IValueCollector
{
    System.Collections.ICollection Collect(IEquatableValue selector);
}

internal interface IStateful
{
    IStateful Snapshot();

    void CopyFrom(IStateful other);
}

internal interface IEncodableValue
{
    global::Org.BouncyCastle.Asn1.Asn1Object ToPrimitive();
}

internal interface IValueDecoder
{
    object FromPrimitive(global::Org.BouncyCastle.Asn1.Asn1Object value);
}

internal interface IStreamCodec
{
    int ReadBytes(byte[] buffer, int offset, int length, System.IO.Stream stream);

    int WriteBytes(byte[] buffer, int offset, int length, System.IO.Stream stream);

    int WriteText(string text, System.IO.Stream stream);
}

internal interface IBlockCipher
{
    int GetInputBlockSize();

    int EncryptBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset);

    int GetOutputBlockSize();

    int DecryptBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset);
}

internal interface IItemCollection2 : System.Collections.ICollection, System.Collections.IEnumerable
{
    void Add(object o);

    void AddAll(System.Collections.IEnumerable items);

    void Clear();

    bool Contains(object value);

    bool IsReadOnly {
        get;
    }

    bool IsFixedSize {
        get;
    }

    bool IsOrdered {
        get;
    }

    void Remove(object value);

    void RemoveAll(System.Collections.IEnumerable items);
}

internal interface ICharSource
{
    char[] ReadChars();
}

internal interface IExtensionField : IFiniteField
{
    IFiniteField Subfield {
        get;
    }

    int Degree {
        get;
    }
}

internal interface IFiniteField
{
    global::Org.BouncyCastle.Math.BigInteger Characteristic {
        get;
    }

    int Dimension {
        get;
    }
}

internal interface IPolynomial
{
    int Length {
        get;
    }

    int[] GetExponents();
}

internal interface IPolynomialExtensionField : IExtensionField, IFiniteField
{
    IPolynomial Polynomial {
        get;
    }
}

internal interface IReducer
{
    global::Org.BouncyCastle.Math.EC.ECFieldElement Reduce(global::Org.BouncyCastle.Math.EC.ECFieldElement element);
}

internal interface IExponentiator
{
    global::Org.BouncyCastle.Math.EC.ECFieldElement Exponentiate(global::Org.BouncyCastle.Math.EC.ECFieldElement element, global::Org.BouncyCastle.Math.BigInteger exponent);
}

internal interface IReductionProvider
{
    IReducer Reducer {
        get;
    }

    bool IsEnabled {
        get;
    }
}

internal interface IScalarSplitter : IReductionProvider
{
    global::Org.BouncyCastle.Math.BigInteger[] Split(global::Org.BouncyCastle.Math.BigInteger scalar);
}

internal interface IBufferedCipher
{
    string AlgorithmName {
        get;
    }

    void Initialize(bool forEncryption, global::Org.BouncyCastle.Crypto.ICipherParameters parameters);

    int GetInputSize();

    int GetOutputSize();

    byte[] ProcessBlock(byte[] input, int offset, int length);
}

#pragma warning restore 1591
