/*
 * Turns a Bitmap into byte rows, one for every rowStep-th source row, read back through GetRow.
 * Each byte is either a weighted luminance or the blue channel of one pixel. One constructor wraps
 * the caller's bitmap without owning it, and the other renders a rotated copy that it owns. Both
 * then load the rows: through LockBits on a 24-bit image when an unrestricted security demand
 * succeeds, otherwise through GetPixel. Ownership decides whether Dispose releases the bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security.Permissions;

class GrayscaleImage : System.IDisposable, ISampleSource
{
    private bool disposed;

    private Bitmap picture;

    /// <summary>
    /// Sampling interval between source rows. Height is the source height divided by it, so 100
    /// rows with step 3 give 33 rows, taken from rows 0, 3, … 96.
    /// </summary>
    private int rowStep;

    /// <summary>
    /// True when Dispose must release picture; it is exposed as IsRotated.
    /// </summary>
    private bool ownsPicture;

    private int width;

    private int height;

    private const float Pi = 3.1415927f;

    private FloatPoint rotatedOrigin;

    private FloatVector rotatedAxisX;

    private FloatVector rotatedAxisY;

    private bool blueChannelOnly;

    /// <summary>
    /// Height arrays of Width bytes each, filled by LoadRowsFast or LoadRowsSlow.
    /// </summary>
    private byte[][] rows;

    public readonly bool UseFullTrust = true;

    public const short Level2 = 2;

    public const short Level1 = 1;

    public const short Level0 = 0;

    public const short Level3 = 3;

    private GrayscaleImage()
    {
    }

    /// <summary>
    /// The caller's bitmap is wrapped, not owned, so Dispose leaves it alone unless EnsureRgb24
    /// swaps in its own copy. A step of 0 throws DivideByZeroException when Height is computed.
    /// </summary>
    public GrayscaleImage(Bitmap bitmap, int step, bool blueOnly)
    {
        this.UseFullTrust = HasFullTrust;
        blueChannelOnly = blueOnly;
        picture = bitmap;
        ownsPicture = false;
        this.rowStep = step;
        this.width = this.picture.Width;
        this.height = this.picture.Height;
        this.Width = this.width;
        this.Height = this.height / this.rowStep;
        if (this.UseFullTrust)
        {
            this.LoadRowsFast();
            return;
        }
       this.LoadRowsSlow();
    }

    public GrayscaleImage(Bitmap bitmap, int step) : this(bitmap, step, false)
    {
    }

    public GrayscaleImage(Bitmap bitmap, int step, float angle)
    {
        // Brings the angle into the range 0 up to 360 degrees; for example, -450 becomes -90 and
        // then 270.
        while (true)
        {
            if (angle < 0f)
            {
                angle += 360f;
                continue;
            }
            if (angle >= 360f)
            {
                angle -= 360f;
                continue;
            }
            break;
        }
        ownsPicture = true;
        this.UseFullTrust = HasFullTrust;
        this.rowStep = step;
        // Fills in the canvas size and the rotated origin and axes through its out parameters.
        DitheredBitmap.ComputeRotation(bitmap.Width, bitmap.Height, angle, out width, out this.height, out this.rotatedOrigin, out this.rotatedAxisX, out this.rotatedAxisY);
        Bitmap rotated = new Bitmap(this.width, this.height, Graphics.FromImage(bitmap));
        using (Graphics g = Graphics.FromImage(rotated))
        {
            // Transforms are prepended, so a drawn point is first shifted by half the source size,
            // then rotated by -angle degrees, then moved to the canvas centre. The centre of the
            // source therefore lands on the centre of the canvas.
            g.TranslateTransform(width / 2f, height / 2f);
            g.RotateTransform(-angle);
            g.TranslateTransform(-(float)bitmap.Width / 2f, -(float)bitmap.Height / 2f);
            g.DrawImage(bitmap, new Point(0, 0));
        }
        this.picture = rotated;
        this.Width = this.width;
        this.Height = this.height / this.rowStep;
        if (this.UseFullTrust)
        {
            this.LoadRowsFast();
            return;
        }
       this.LoadRowsSlow();
    }

    private bool HasFullTrust
    {
        get
        {
            try
            {
                // Any failure of the demand selects the GetPixel path instead of LockBits.
                new SecurityPermission(PermissionState.Unrestricted).Demand();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public ISampleSource Clone()
    {
        // The private constructor leaves the fields unset, so each one is copied by hand. The
        // bitmap is cloned and each row array is copied, so the copy shares no pixel data with
        // this instance.
        GrayscaleImage copy = new GrayscaleImage();
        copy.disposed = this.disposed;
        copy.picture = ((this.picture != null) ? ((Bitmap)this.picture.Clone()) : null);
        copy.rowStep = this.rowStep;
        copy.ownsPicture = this.ownsPicture;
        copy.width = this.width;
        copy.height = this.height;
        copy.Width = this.Width;
        copy.Height = this.Height;
        copy.rotatedOrigin = new FloatPoint(this.rotatedOrigin.X, this.rotatedOrigin.Y);
        copy.rotatedAxisX = new FloatVector(this.rotatedAxisX.X, this.rotatedAxisX.Y);
        copy.rotatedAxisY = new FloatVector(this.rotatedAxisY.X, this.rotatedAxisY.Y);
        if (this.rows == null)
        {
            copy.rows = null;
        }
        else
        {
            copy.rows = new byte[this.rows.Length][];
            for (int i = 0; i < this.rows.Length; i++)
            {
                if (this.rows[i] != null)
                {
                    copy.rows[i] = new byte[this.rows[i].Length];
                    Array.Copy(this.rows[i], copy.rows[i], this.rows[i].Length);
                }
            }
        }
        return copy;
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // Repeat calls do nothing. The bitmap is released only when owned, and the rows stay
        // readable afterwards.
        if (!this.disposed)
        {
            if (disposing && this.ownsPicture && this.picture != null)
            {
                this.picture.Dispose();
            }
            this.picture = null;
            this.disposed = true;
        }
    }

    public Bitmap SourceBitmap
    {
        get
        {
            return this.picture;
        }
    }

    public bool IsRotated
    {
        get
        {
            // Returns the ownership flag, which EnsureRgb24 also sets after converting the pixel
            // format.
            return ownsPicture;
        }
        set
        {
            ownsPicture = value;
        }
    }

    public void ReportStatus(string status)
    {
    }

    public int Width { get; private set; }

    public int Height { get; private set; }

    public byte[] GetRow(int index)
    {
        // Returns the stored array itself, so changes to it alter this image; valid indices run
        // from 0 to Height-1.
        return rows[index];
    }

    private void LoadRowsFast()
    {
        bool pending = true;
        // The body runs once; pending is cleared at its end.
        while (pending)
        {
            // The conversion must come first so that the locked data is 3 bytes per pixel, in
            // blue, green, red order.
            this.EnsureRgb24();
            
            BitmapData bitmapData = this.picture.LockBits(new Rectangle(0, 0, this.width, this.height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            int stride = bitmapData.Stride;
            // Stride may include row padding, so the whole buffer of stride×height bytes is copied
            // before the bits are unlocked.
            byte[] pixels = new byte[stride * this.height];
            Marshal.Copy(bitmapData.Scan0, pixels, 0, stride * this.height);
            this.rows = new byte[this.Height][];
            int offset = 0;
            // Each output row starts rowStep source rows after the previous one.
            int rowStride = stride * this.rowStep;
            if (blueChannelOnly)
                this.ExtractBlueRows(offset, rowStride, pixels);
            else
                this.ExtractLuminanceRows(offset, rowStride, pixels);
            
            this.picture.UnlockBits(bitmapData);
            pending = false;
        }
    }

    private void ExtractLuminanceRows(int offset, int rowStride, byte[] pixels)   
    {
        for (int i = 0; i < this.Height; i++)
        {
            byte[] row = new byte[this.Width];
            for (int ii = 0, j = offset; ii < row.Length; ii++, j += 3)
            {                
                // The weights 306, 601 and 117 add up to 1024, so the shift by 10 divides by 1024:
                // white stays 255, and pure red gives 78030>>10 = 76.
                row[ii] = (byte)((306 * pixels[j + 2] + 601 * pixels[j + 1] + 117 * pixels[j]) >> 10);
            }
            this.rows[i] = row;
            offset += rowStride;
        }
    }

    private void ExtractBlueRows(int offset, int rowStride, byte[] pixels)
    {
        for (int i = 0; i < this.Height; i++)
        {
            byte[] row = new byte[this.Width];
            for (int ii = 0, j = offset; ii < row.Length; ii++, j += 3)
            {                
                row[ii] = (pixels[j]);
            }
            this.rows[i] = row;
            offset += rowStride;
        }

    }

    private void LoadRowsSlow()
    {
        int outputWidth = this.Width;
        int rowCount = this.Height;
        byte[][] result = new byte[rowCount][];

        for (int i = 0; i < rowCount; i++)
        {
            byte[] row = new byte[outputWidth];
            for (int j = 0; j < outputWidth; j++)
            {
                // Samples source row i×rowStep, with the same weights as the fast path.
                Color pixel = this.picture.GetPixel(j, i * this.rowStep);
                if (blueChannelOnly)
                    row[j] = pixel.B;
                else
                row[j] = (byte)((306 * pixel.R + 601 * pixel.G + 117 * pixel.B) >> 10);
            }
            result[i] = row;
        }
        this.rows = result;
    }

    private void EnsureRgb24()
    {
        // A converted image starts from a white canvas, so transparent pixels end up white.
        if (this.picture.PixelFormat != PixelFormat.Format24bppRgb)
        {
            Bitmap bitmap = new Bitmap(this.picture.Width, this.picture.Height, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                graphics.DrawImage(this.picture, new Rectangle(0, 0, this.picture.Width, this.picture.Height), 0, 0, this.picture.Width, this.picture.Height, GraphicsUnit.Pixel);
            }
            // The old bitmap is released only if owned; the new copy is always owned.
            if (this.ownsPicture)
            {
                this.picture.Dispose();
            }
            this.picture = bitmap;
            this.ownsPicture = true;
        }
    }
}
