/*
 * Wraps a binarized image as bit rows and bit columns. An instance is either built from a Bitmap,
 * through a sample source and a sampler chosen by ErrorLevel, or derived from another instance as
 * a rotated view. At scale 1 the view keeps a parent reference and builds rows lazily by stepping
 * through the parent along rotated axes, except at exactly 90 degrees, where it reads the parent's
 * rows and columns directly; other scales resample a rotated grayscale image. GetColumn returns a
 * horizontal row indexed by y and GetRow a vertical line indexed by x. IsSet, ToBitmap,
 * SampleBilinear and BuildRow all read through GetColumn.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;


internal class DitheredBitmap : IDisposable
{

    private int width;

    private int height;

    private int scale;

    private ISampleSource source;

    private DitheredBitmap parent;

    /// <summary>
    /// Used only by the rotated view: entry y caches row y once BuildRow has produced it.
    /// </summary>
    private BitSet[] rowCache;

    /// <summary>
    /// Used only by the rotated view: entry x caches the vertical line at x, assembled from every
    /// row.
    /// </summary>
    private BitSet[] columnCache;

    private bool disposed;

    private ErrorLevel mode;

    private ColumnSource sampler;

    private int threshold;

    private const float Pi = 3.14159274F;

    /// <summary>
    /// Origin and the two axes give, in parent coordinates, the position of pixel (0,0) and the
    /// step for one pixel along x and y. Instances that are not rotated keep a zero origin and unit
    /// axes, so TransformPoint is the identity for them.
    /// </summary>
    private FloatPoint origin;

    private FloatVector xAxis;

    private FloatVector yAxis;

    /// <summary>
    /// Set for an angle of exactly 90 degrees. Width, Height, GetColumn, GetRow and TransformPoint
    /// then work from the parent with x and y swapped instead of from the caches.
    /// </summary>
    private bool quarterTurn;


    private DitheredBitmap()
    {
    }


    public DitheredBitmap(Bitmap bitmap, int scale, ErrorLevel mode, int threshold) : this(bitmap, scale, mode, threshold, false)
    {
    }


    /// <summary>
    /// Each mode pairs a source with a sampler. Only the three threshold modes pass option on to
    /// GrayscaleImage, Cached always uses 127 whatever threshold is given, and Smoothed ignores
    /// scale.
    /// </summary>
    public DitheredBitmap(Bitmap bitmap, int scale, ErrorLevel mode, int threshold, bool option)
    {
        this.scale = scale;
        this.mode = mode;
        this.threshold = threshold;
        switch (this.mode)
        {
            case ErrorLevel.Threshold:
                this.source = new GrayscaleImage(bitmap, scale, option);
                this.sampler = new ThresholdSampler(this.source, threshold);
                break;
            case ErrorLevel.Cached:
                this.source = new GrayscaleImage(bitmap, scale, option);
                this.sampler = new CachedSampler(this.source, 127);
                break;
            case ErrorLevel.CachedThreshold:
                this.source = new GrayscaleImage(bitmap, scale, option);
                this.sampler = new CachedSampler(this.source, threshold);
                break;
            case ErrorLevel.ClusterDither:
                this.source = new GrayscaleImage(bitmap, scale);
                this.sampler = new ClusterDitherSampler(this.source, threshold);
                break;
            case ErrorLevel.Diffusion:
                this.source = new GrayscaleImage(bitmap, scale);
                this.sampler = new DiffusionSampler(this.source, threshold);
                break;
            case ErrorLevel.OrderedDither:
                this.source = new GrayscaleImage(bitmap, scale);
                this.sampler = new OrderedDitherSampler(this.source, threshold);
                break;
            case ErrorLevel.RandomDither:
                this.source = new GrayscaleImage(bitmap, scale);
                this.sampler = new RandomDitherSampler(this.source, threshold);
                break;
            case ErrorLevel.Smoothed:
                this.source = new SmoothedBitmapSource(bitmap);
                this.sampler = new PassthroughSampler(this.source);
                break;
            default:
                this.source = new GrayscaleImage(bitmap, scale);
                this.sampler = new DefaultSampler(this.source);
                break;
        }
        this.width = this.source.Width;
        this.height = this.source.Height;
        this.xAxis = new FloatVector(1F, 0F);
        this.yAxis = new FloatVector(0F, 1F);
    }


    /// <summary>
    /// The angle is brought into the range 0 to 360 first: -90 becomes 270 and 450 becomes 90.
    /// </summary>
    public DitheredBitmap(DitheredBitmap other, float angle)
    {
        while (angle >= 360F)
        {
            angle -= 360F;
        }
        while (angle < 0F)
        {
            angle += 360F;
        }
        this.threshold = other.threshold;
        this.scale = other.scale;
        // At scale 1 no new image is made; the view reads the parent on demand.
        if (this.scale == 1)
        {
            this.parent = other;
            // Only an angle of exactly 90 after normalizing takes the quarter-turn path. Every
            // other angle, including 0, goes through ComputeRotation; 0 gives a zero origin, unit
            // axes and the parent's size.
            if (angle == 90F)
            {
                this.quarterTurn = true;
            }
            else
            {
                this.quarterTurn = false;
                DitheredBitmap.ComputeRotation(other.Width, other.Height, angle, out this.width, out this.height, out this.origin, out this.xAxis, out this.yAxis);
            }

            this.mode = ErrorLevel.Rotated;
            // In the quarter-turn case width and height are still 0, so both caches are empty
            // arrays, and the quarter-turn branches never index them.
            this.rowCache = new BitSet[this.height];
            this.columnCache = new BitSet[this.width];
            return;
        }

        // Other scales resample the original bitmap at the new angle and pick a sampler again.
        // Smoothed has no branch below and is replaced by Threshold.
        this.source = new GrayscaleImage(other.source.SourceBitmap, this.scale, angle);
        this.width = this.source.Width;
        this.height = this.source.Height;
        this.mode = other.mode;
        if (this.mode == ErrorLevel.Smoothed)
        {
            this.mode = ErrorLevel.Threshold;
        }
        switch (this.mode)
        {
            case ErrorLevel.Threshold:
                this.sampler = new ThresholdSampler(this.source, this.threshold);
                break;
            case ErrorLevel.Cached:
                this.sampler = new CachedSampler(this.source, 127);
                break;
            case ErrorLevel.CachedThreshold:
                this.sampler = new CachedSampler(this.source, this.threshold);
                break;
            case ErrorLevel.ClusterDither:
                this.sampler = new ClusterDitherSampler(this.source, this.threshold);
                break;
            case ErrorLevel.Diffusion:
                this.sampler = new DiffusionSampler(this.source, this.threshold);
                break;
            case ErrorLevel.OrderedDither:
                this.sampler = new OrderedDitherSampler(this.source, this.threshold);
                break;
            case ErrorLevel.RandomDither:
                this.sampler = new RandomDitherSampler(this.source, this.threshold);
                break;
            default:
                this.sampler = new DefaultSampler(this.source);
                break;
        }

        this.xAxis = new FloatVector(1F, 0F);
        this.yAxis = new FloatVector(0F, 1F);
    }


    /// <summary>
    /// The source is cloned and both caches are copied slot by slot, with null slots left null.
    /// Parent and sampler are the same references, so the copy shares the sampler's state with this
    /// instance.
    /// </summary>
    public DitheredBitmap Duplicate()
    {
        DitheredBitmap copy = new DitheredBitmap();
        copy.width = this.width;
        copy.height = this.height;
        copy.scale = this.scale;
        copy.source = ((this.source == null) ? null : this.source.Clone());
        copy.parent = this.parent;
        copy.rowCache = null;
        if (this.rowCache != null)
        {
            copy.rowCache = new BitSet[this.rowCache.Length];
            for (int i = 0; i < this.rowCache.Length; i++)
            {
                if (this.rowCache[i] != null)
                {
                    copy.rowCache[i] = this.rowCache[i].Duplicate();
                }
            }
        }

        copy.columnCache = null;
        if (this.columnCache != null)
        {
            copy.columnCache = new BitSet[this.columnCache.Length];
            for (int i = 0; i < this.columnCache.Length; i++)
            {
                if (this.columnCache[i] != null)
                {
                    copy.columnCache[i] = this.columnCache[i].Duplicate();
                }
            }
        }

        copy.disposed = this.disposed;
        copy.mode = this.mode;
        copy.sampler = this.sampler;
        copy.threshold = this.threshold;
        copy.origin = new FloatPoint(this.origin.X, this.origin.Y);
        copy.xAxis = new FloatVector(this.xAxis.X, this.xAxis.Y);
        copy.yAxis = new FloatVector(this.yAxis.X, this.yAxis.Y);
        copy.quarterTurn = this.quarterTurn;
        return copy;
    }


    /// <summary>
    /// The x axis is (cos, sin) and the y axis is (-sin, cos). The output size is the bounding box
    /// of the rotated rectangle, truncated to int. The branches split the angle at 90, 180 and 270
    /// degrees; each places the origin at the corner the box starts from and picks signs that keep
    /// the size positive. Example: width 100, height 50, 30 degrees (sin 0.5, cos 0.866) gives
    /// width (int)(86.6 + 25) = 111, height (int)(43.3 + 50) = 93 and origin (25, -43.3).
    /// </summary>
    public static void ComputeRotation(int width, int height, float angle, out int rotatedWidth, out int rotatedHeight, out FloatPoint origin, out FloatVector xAxis, out FloatVector yAxis)
    {
        float radians = 3.14159274F * angle / 180F;
        float w = width;
        float h = height;
        float cos = (float)Math.Cos((double)radians);
        float sin = (float)Math.Sin((double)radians);
        xAxis.X = cos;
        xAxis.Y = sin;
        yAxis.X = -xAxis.Y;
        yAxis.Y = xAxis.X;
        origin = default(FloatPoint);
        float offset;
        if (radians <= 1.57079637F)
        {
            offset = w * sin;
            origin.X = offset * sin;
            origin.Y = -offset * cos;
            rotatedWidth = (int)(w * cos + h * sin);
            rotatedHeight = (int)(h * cos + w * sin);
        }
        else if (radians < 3.14159274F)
        {
            offset = -h * cos;
            origin.X = w + offset * sin;
            origin.Y = -offset * cos;
            rotatedWidth = (int)(h * sin - w * cos);
            rotatedHeight = (int)(w * sin - h * cos);
        }
        else if (radians < 4.712389F)
        {
            offset = -w * sin;
            origin.X = w + offset * sin;
            origin.Y = h - offset * cos;
            // In this range cos and sin are both negative, so the truncated sums are negated to
            // give positive sizes.
            rotatedWidth = -(int)(w * cos + h * sin);
            rotatedHeight = -(int)(h * cos + w * sin);
        }
        else
        {
            offset = h * cos;
            origin.X = offset * sin;
            origin.Y = h - offset * cos;
            rotatedWidth = -(int)(h * sin - w * cos);
            rotatedHeight = -(int)(w * sin - h * cos);
        }
    }


    /// <summary>
    /// Only Y is scaled, in place in the callers' outline arrays, and nothing changes at scale 1 or
    /// below.
    /// </summary>
    public void ScalePointsY(Annotation5[] annotations)
    {
        if (this.scale > 1)
        {
            for (int j = 0; j < annotations.Length; j++)
            {
                Point[] outline = annotations[j].Outline;
                for (int k = 0; k < outline.Length; k++)
                {
                    outline[k].Y *= this.scale;
                }
            }
        }
    }


    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }


    /// <summary>
    /// The source is disposed only on the explicit Dispose path. After the first call, later calls
    /// do nothing.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            if (disposing)
            {
                if (this.source != null)
                {
                    this.source.Dispose();
                }
            }

            this.source = null;
            this.disposed = true;
        }
    }


    public void SetLabel(string label)
    {

    }


    /// <summary>
    /// Each output row is locked on its own. The buffer is sized from the first row's stride, then
    /// reused and cleared for every row.
    /// </summary>
    public Bitmap ToBitmap()
    {
        Bitmap bitmap = new Bitmap(this.Width, this.Height, PixelFormat.Format1bppIndexed);
        byte[] buffer = null;
        for (int j = 0; j < this.Height; j++)
        {

            int x = 0;
            int y = j;
            int width = this.Width;
            int height = 1;
            Rectangle rect = new Rectangle(x, y, width, height);
            BitmapData bitmapdata = bitmap.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            if (buffer == null)
            {
                buffer = new byte[bitmapdata.Stride];
            }

            Array.Clear(buffer, 0, buffer.Length);
            BitSet row = this.GetColumn(j);
            for (int k = 0; k < this.Width; k++)
            {
                if (!row[k])
                {
                    // Clear bits become 1 in the 1bpp data, packed most significant bit first; set
                    // bits stay 0. For k = 10 the bit goes to byte 1 with mask 128 >> 2 = 32.
                    buffer[k / 8] |= (byte)(128 >> k % 8);
                }
            }

            Marshal.Copy(buffer, 0, bitmapdata.Scan0, buffer.Length);
            bitmap.UnlockBits(bitmapdata);
        }
        return bitmap;
    }


    /// <summary>
    /// A quarter turn swaps the parent's dimensions: this width is the parent's height, and Height
    /// below is the parent's width.
    /// </summary>
    public int Width
    {
        get
        {
            if (!this.quarterTurn)
            {
                return this.width;
            }
            return this.parent.Height;
        }

    }


    public int Height
    {
        get
        {
            if (!this.quarterTurn)
            {
                return this.height;
            }
            return this.parent.Width;
        }

    }


    /// <summary>
    /// The margin widens the accepted range on every side: with width 10 and margin 2, x from -2
    /// through 11 passes.
    /// </summary>
    public bool IsWithinBounds(OptionalPoint point, int margin)
    {
        if (point.X < -margin || point.X >= this.Width + margin)
        {
            return false;
        }

        if (point.Y < -margin)
        {
            return false;
        }

        return point.Y < this.Height + margin;
    }


    public bool Contains(OptionalPoint point)
    {
        return this.ContainsPoint(point.X, point.Y);
    }


    public bool ContainsPoint(int x, int y)
    {
        return this.IsColumnInRange(x) && this.IsRowInRange(y);
    }


    public bool IsColumnInRange(int x)
    {
        return x >= 0 && x < this.Width;
    }


    public bool IsRowInRange(int y)
    {
        return y >= 0 && y < this.Height;
    }


    /// <summary>
    /// Returns horizontal row index. In a quarter turn, row y of this view is parent column
    /// Height-1-y, so row 0 reads the parent's last column. Other rotations build each row once
    /// through BuildRow; every remaining mode asks the sampler for the row.
    /// </summary>
    public BitSet GetColumn(int index)
    {
        switch (this.mode)
        {
            case ErrorLevel.Precomputed:
                return this.rowCache[index];
            case ErrorLevel.Rotated:
                if (this.quarterTurn)
                {
                    return this.parent.GetRow(this.Height - 1 - index);
                }
                if (this.rowCache[index] == null)
                {
                    this.rowCache[index] = this.BuildRow(index);
                }

                return this.rowCache[index];
            default:
                return this.sampler.ReadColumn(index);
        }
    }


    /// <summary>
    /// A clear bit counts as +1 and a set bit as -1. The other three corners enter as differences
    /// from the top-left, and the weights sum to one. When the right or lower neighbour is off the
    /// image, the method returns 127, outside the -1 to 1 range of real results. Example: top-left
    /// clear, the rest set, fractions 0.5 and 0.5 give 1 - 2*0.25*3 = -0.5.
    /// </summary>
    public float SampleBilinear(float x, float y)
    {
        int column = (int)x;
        float fractionX = x - column;
        int row = (int)y;
        float fractionY = y - row;
        if (column + 1 >= this.Width || row + 1 >= this.Height)
        {
            return 127F;
        }

        BitSet upper = this.GetColumn(row);
        BitSet lower = this.GetColumn(row + 1);
        int topLeft = (!upper[column]) ? 1 : -1;
        int topRight = ((!upper[column + 1]) ? 1 : -1) - topLeft;
        int bottomLeft = ((!lower[column]) ? 1 : -1) - topLeft;
        int bottomRight = ((!lower[column + 1]) ? 1 : -1) - topLeft;
        return topLeft + topRight * fractionX * (1F - fractionY) + bottomLeft * (1F - fractionX) * fractionY + bottomRight * fractionX * fractionY;
    }


    /// <summary>
    /// Starts at origin + row * yAxis and adds xAxis once per pixel, reading the parent through
    /// IsSet. Positions outside the parent read false, and a parent that is itself rotated resolves
    /// through its own rows.
    /// </summary>
    private BitSet BuildRow(int row)
    {
        BitSet bits = new BitSet(this.width);
        FloatPoint position = this.origin + this.yAxis * row;
        for (int i = 0; i < this.width; i++)
        {
            bits[i] = this.parent.IsSet((OptionalPoint)position);
            position += this.xAxis;
        }

        return bits;
    }


    /// <summary>
    /// Any missing row is built first, so the first column request on a rotated view builds every
    /// row of the image.
    /// </summary>
    private BitSet BuildColumn(int column)
    {
        BitSet bits = new BitSet(this.height);
        for (int i = 0; i < this.height; i++)
        {
            if (this.rowCache[i] == null)
            {
                this.rowCache[i] = this.BuildRow(i);
            }

            bits[i] = this.rowCache[i][column];
        }
        return bits;
    }


    /// <summary>
    /// A quarter turn maps (x, y) to parent (Height-1-y, x). The parent's own TransformPoint then
    /// applies, so chained views map back to the base image.
    /// </summary>
    public Point TransformPoint(FloatPoint point)
    {
        if (this.quarterTurn)
        {
            return this.parent.TransformPoint(new FloatPoint(Height - 1F - point.Y, point.X));
        }

        return (Point)(this.origin + this.xAxis * point.X + this.yAxis * point.Y);
    }


    public Point[] TransformPoints(Point[] points)
    {
        Point[] result = new Point[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            result[i] = this.TransformPoint((FloatPoint)points[i]);
        }

        return result;
    }


    /// <summary>
    /// Five points, with the last repeating the first so the outline closes.
    /// </summary>
    public Point[] GetOutline(Rectangle rectangle)
    {
        Point[] outline = new Point[5];
        outline[0] = this.TransformPoint((FloatPoint)new OptionalPoint(rectangle.X, rectangle.Y));
        outline[1] = this.TransformPoint((FloatPoint)new OptionalPoint(rectangle.X + rectangle.Width, rectangle.Y));
        outline[2] = this.TransformPoint((FloatPoint)new OptionalPoint(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height));
        outline[3] = this.TransformPoint((FloatPoint)new OptionalPoint(rectangle.X, rectangle.Y + rectangle.Height));
        outline[4] = outline[0];
        return outline;
    }


    /// <summary>
    /// Points outside the image read false; inside, bit x of row y from GetColumn is returned.
    /// </summary>
    public bool IsSet(OptionalPoint point)
    {
        if (point.Y < 0 || point.Y >= this.Height)
        {
            return false;
        }

        if (point.X >= 0 && point.X < this.Width)
        {
            return this.GetColumn(point.Y)[point.X];
        }

        return false;
    }


    public void ResetSampler()
    {
        this.sampler.ClearCache();
    }


    /// <summary>
    /// Returns the vertical line at x. In a quarter turn it is parent row x, and bit y of this line
    /// is the parent pixel at column Height-1-y. Other rotations build the line once through
    /// BuildColumn; the remaining modes use the sampler's cached column.
    /// </summary>
    public BitSet GetRow(int index)
    {
        if (this.mode == ErrorLevel.Rotated)
        {
            if (this.quarterTurn)
            {
                return this.parent.GetColumn(index).Reversed();
            }

            if (this.columnCache[index] == null)
            {
                this.columnCache[index] = this.BuildColumn(index);
            }

            return this.columnCache[index];
        }

        return this.sampler.GetCachedColumn(index);
    }


    /// <summary>
    /// The setter only changes this field. The existing sampler keeps the threshold it was built
    /// with, and rotated views created later copy the new value.
    /// </summary>
    public int Threshold
    {
        get
        {
            return this.threshold;
        }
        set
        {
            this.threshold = value;
        }
    }


    /// <summary>
    /// True only when the sampler implements IBitmapSampler and reports itself thread-safe, as
    /// CachedSampler does. A scale-1 rotated view has no sampler, and the is test returns false for
    /// it.
    /// </summary>
    public bool HasFastPath
    {
        get
        {
            if (!(this.sampler is IBitmapSampler))
            {
                return false;
            }

            IBitmapSampler bitmapSampler = this.sampler as IBitmapSampler;
            return bitmapSampler.IsThreadSafe;
        }
    }
}
