using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security.Permissions;

/// <summary>
/// Turns a bitmap into rows of 8-bit samples, keeping only every scale-th pixel row. Each sample
/// is either luma or the blue byte alone.
/// </summary>
internal class BitmapScreenSource : IBitmapSource
{
    private bool disposed;
    private Bitmap image;
    private int scale;
    // true when the bitmap was made here (rotated or converted) and so is disposed here
    private bool ownsImage;
    private int width;
    private int height;
    private FloatPoint origin;
    private Direction2 directionX;
    private Direction2 directionY;
    private bool blueOnly;
    private byte[][] rows;
    public readonly bool FullTrust = true;

    private BitmapScreenSource()
    {
    }

    public BitmapScreenSource(Bitmap bitmap, int scale) : this(bitmap, scale, false)
    {
    }

    public BitmapScreenSource(Bitmap bitmap, int scale, bool blueOnly)
    {
        // Bitmap memory is only read directly when the code has unrestricted permission. Otherwise
        // rows are read one pixel at a time through GetPixel.
        this.FullTrust = HasFullTrust;
        this.blueOnly = blueOnly;
        this.image = bitmap;
        this.ownsImage = false;
        this.scale = scale;
        this.width = this.image.Width;
        // Integer division drops any rows left over: a height of 481 with scale 4 gives 120 rows.
        this.height = this.image.Height / this.scale;
        if (this.FullTrust)
            this.LoadRowsFast();
        else
            this.LoadRowsSlow();
    }

    public BitmapScreenSource(Bitmap bitmap, int scale, float angle)
    {
        // Brings the angle into [0, 360) before the rotated size is computed, so -90 becomes 270.
        while (angle < 0f)
            angle += 360f;
        while (angle >= 360f)
            angle -= 360f;
        this.ownsImage = true;
        this.FullTrust = HasFullTrust;
        this.scale = scale;
        int rotatedHeight;
        BitGrid.RotateExtents(bitmap.Width, bitmap.Height, angle, out this.width, out rotatedHeight, out this.origin, out this.directionX, out this.directionY);
        // The rotated bitmap is a new object that this instance owns and disposes, unlike a bitmap
        // passed in unrotated.
        Bitmap rotated = new Bitmap(this.width, rotatedHeight, Graphics.FromImage(bitmap));
        using (Graphics g = Graphics.FromImage(rotated))
        {
            // The transforms act in reverse order: the source centre is moved to the origin,
            // rotated by the negated angle, then moved to the centre of the larger canvas.
            g.TranslateTransform(width / 2f, rotatedHeight / 2f);
            g.RotateTransform(-angle);
            g.TranslateTransform(-(float)bitmap.Width / 2f, -(float)bitmap.Height / 2f);
            g.DrawImage(bitmap, new Point(0, 0));
        }
        this.image = rotated;
        this.height = rotatedHeight / this.scale;
        if (this.FullTrust)
            this.LoadRowsFast();
        else
            this.LoadRowsSlow();
    }

    /// <summary>
    /// Demanding unrestricted permission throws under partial trust, so a failed demand is treated
    /// as the slow path.
    /// </summary>
    private bool HasFullTrust
    {
        get
        {
            try
            {
                new SecurityPermission(PermissionState.Unrestricted).Demand();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public int Width
    {
        get { return this.width; }
    }

    public int Height
    {
        get { return this.height; }
    }

    public Bitmap Image
    {
        get { return this.image; }
    }

    /// <summary>
    /// The row array itself is returned, so a filter that writes into it changes the source.
    /// </summary>
    public byte[] GetPixels(int row)
    {
        return this.rows[row];
    }

    /// <summary>
    /// Makes a deep copy: the bitmap is cloned and each row array is copied, so both can be
    /// disposed separately.
    /// </summary>
    public IBitmapSource Clone()
    {
        BitmapScreenSource copy = new BitmapScreenSource();
        copy.disposed = this.disposed;
        copy.image = this.image != null ? (Bitmap)this.image.Clone() : null;
        copy.scale = this.scale;
        copy.ownsImage = this.ownsImage;
        copy.width = this.width;
        copy.height = this.height;
        copy.blueOnly = this.blueOnly;
        copy.origin = new FloatPoint(this.origin.X, this.origin.Y);
        copy.directionX = new Direction2(this.directionX.X, this.directionX.Y);
        copy.directionY = new Direction2(this.directionY.X, this.directionY.Y);
        if (this.rows != null)
        {
            copy.rows = new byte[this.rows.Length][];
            for (int i = 0; i < this.rows.Length; i++)
            {
                if (this.rows[i] != null)
                    copy.rows[i] = (byte[])this.rows[i].Clone();
            }
        }
        return copy;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (this.disposed)
            return;
        // A bitmap passed in by the caller is never disposed here, only one this instance made.
        if (disposing && this.ownsImage && this.image != null)
            this.image.Dispose();
        this.image = null;
        this.disposed = true;
    }

    private void LoadRowsFast()
    {
        this.EnsureRgb24();
        // The extractors below assume 3 bytes per pixel in B, G, R order; EnsureRgb24 makes that
        // layout true first.
        int imageHeight = this.image.Height;
        BitmapData bitmapData = this.image.LockBits(new Rectangle(0, 0, this.width, imageHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
        int stride = bitmapData.Stride;
        // Stride can include padding past width * 3, so each kept row starts at a stride multiple.
        byte[] pixels = new byte[stride * imageHeight];
        Marshal.Copy(bitmapData.Scan0, pixels, 0, pixels.Length);
        this.image.UnlockBits(bitmapData);
        this.rows = new byte[this.height][];
        int offset = 0;
        // Moving by stride * scale skips the pixel rows that are not sampled.
        int rowStride = stride * this.scale;
        for (int i = 0; i < this.height; i++)
        {
            byte[] row = new byte[this.width];
            for (int x = 0, j = offset; x < row.Length; x++, j += 3)
            {
                if (this.blueOnly)
                    row[x] = pixels[j];
                else
                    // Fixed-point luma: the weights sum to 1024, so white gives 255.
                    row[x] = (byte)((306 * pixels[j + 2] + 601 * pixels[j + 1] + 117 * pixels[j]) >> 10);
            }
            this.rows[i] = row;
            offset += rowStride;
        }
    }

    private void LoadRowsSlow()
    {
        this.rows = new byte[this.height][];
        for (int i = 0; i < this.height; i++)
        {
            byte[] row = new byte[this.width];
            for (int x = 0; x < this.width; x++)
            {
                // Samples the same pixel rows as the fast path, i * scale.
                Color pixel = this.image.GetPixel(x, i * this.scale);
                if (this.blueOnly)
                    row[x] = pixel.B;
                else
                    row[x] = (byte)((306 * pixel.R + 601 * pixel.G + 117 * pixel.B) >> 10);
            }
            this.rows[i] = row;
        }
    }

    private void EnsureRgb24()
    {
        if (this.image.PixelFormat == PixelFormat.Format24bppRgb)
            return;
        Bitmap bitmap = new Bitmap(this.image.Width, this.image.Height, PixelFormat.Format24bppRgb);
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            // Transparent areas are flattened onto white instead of black when alpha is dropped.
            graphics.Clear(Color.White);
            graphics.DrawImage(this.image, new Rectangle(0, 0, this.image.Width, this.image.Height), 0, 0, this.image.Width, this.image.Height, GraphicsUnit.Pixel);
        }
        if (this.ownsImage)
            this.image.Dispose();
        this.image = bitmap;
        this.ownsImage = true;
    }
}
