/*
 * Holds a binarized page raster and serves it to readers row by row and column by column. A grid
 * built from a Bitmap uses the SubToken mode to pick a pixel source and a binarizing page source,
 * then asks that page source for rows. A grid built from another grid at scale 1 keeps the source
 * as parent and builds its rows only when they are asked for. It does this by sampling the parent
 * along rotated direction vectors, or, at exactly 90 degrees, by handing out the parent's columns.
 * At other scales it binarizes a rotated copy of the image again. ToPoint and the methods that use
 * it map coordinates back into the parent's frame, and FlipHorizontal freezes mirrored rows into a
 * cache.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

/// <summary>
/// основной класс-контейнер для растра документа
/// </summary>
internal class BitGrid : IDisposable
{
    // размеры картинки
    int width;
    int height;
    /// <summary>
    /// ScaleYCoordinates multiplies result Y values by this factor, and in the rotating constructor
    /// a value of 1 selects lazy sampling from the parent.
    /// </summary>
    int scale;

    IBitmapSource data;  // данные
    /// <summary>
    /// Set only by the rotating constructor at scale 1; every rotated row, column and point lookup
    /// goes through it.
    /// </summary>
    BitGrid parent;  // если бит-мал, то это поворот другой картинки
    /// <summary>
    /// Rows of a rotated grid, filled on demand by BuildRotatedRow; after FlipHorizontal it holds
    /// all mirrored rows.
    /// </summary>
    BitRow[] rowCache;  // кеш
    /// <summary>
    /// Columns of a rotated grid, filled on demand by BuildRotatedColumn.
    /// </summary>
    BitRow[] columnCache;        // кеш
    bool disposed;  // Dispose
    /// <summary>
    /// Chooses the page source in the constructors and the lookup path in GetColumn and
    /// GetOutputColumn; Rotated and Cached are assigned by this class itself.
    /// </summary>
    SubToken mode; // режим обработки
    IPageSource pageSource; // доступ к данным
    int level; // цвет-отсекатель

    private const float Pi = 3.1415927f;  // число ПИ

    /// <summary>
    /// Position in the parent's coordinates that row 0, column 0 of a rotated grid maps to.
    /// </summary>
    FloatPoint origin;  //смещение центра повёрнутной
    /// <summary>
    /// Step in parent coordinates for one column to the right; directionY is the step for one row
    /// down. Both stay at the unit axes except on a lazily rotated grid.
    /// </summary>
    Direction2 directionX; // направление x
    Direction2 directionY; // направление y
    /// <summary>
    /// True only for a scale-1 grid rotated by exactly 90 degrees; Width, Height and lookups then
    /// defer to the parent, and the width and height fields stay 0.
    /// </summary>
    bool rotated90;
    /// <summary>
    /// Used only by Clone, which fills every field itself.
    /// </summary>
    private BitGrid()
    {

    }

    #region //------------------------------------------- Конструктор --------------------------------

    /// <summary>
    /// Same as the five-argument constructor with option false.
    /// </summary>
    public BitGrid(Bitmap bitmap, int scale, SubToken mode, int level) : this(bitmap, scale, mode, level, false)
    {

    }

    public BitGrid(Bitmap bitmap, int scale, SubToken mode, int level, bool option)
    {
        this.scale = scale;
        this.mode = mode;
        this.level = level;

        // Each mode pairs a pixel source with a binarizer. Only Block, FixedThreshold and
        // Threshold pass option on, and FixedThreshold ignores level and uses 127. Smoothed uses
        // BitmapSmoother, whose rows are already 0 or 255, and any other mode falls back to
        // DefaultScreen.
        switch (this.mode)
        {
            case SubToken.Block:
                data = new BitmapScreenSource(bitmap, scale, option);
                pageSource = new BinaryBlockProcessor(data, level);
                break;
            case SubToken.FixedThreshold:
                data = new BitmapScreenSource(bitmap, scale, option);
                pageSource = new ThresholdScreen(data, 127);
                break;
            case SubToken.Threshold:
                data = new BitmapScreenSource(bitmap, scale, option);
                pageSource = new ThresholdScreen(data, level);
                break;
            case SubToken.Diffusion:
                data = new BitmapScreenSource(bitmap, scale);
                pageSource = new DiffusionScreen(data, level);
                break;
            case SubToken.Dot:
                data = new BitmapScreenSource(bitmap, scale);
                pageSource = new DotScreen(data, level);
                break;
            case SubToken.AdaptiveAlt:
                data = new BitmapScreenSource(bitmap, scale);
                pageSource = new AdaptiveBinarizer2(data, level);
                break;
            case SubToken.Adaptive:
                data = new BitmapScreenSource(bitmap, scale);
                pageSource = new AdaptiveBinarizer(data, level);
                break;
            case SubToken.Smoothed:
                data = new BitmapSmoother(bitmap);
                pageSource = new SmoothedScreen(data);
                break;
            default:
                data = new BitmapScreenSource(bitmap, scale);
                pageSource = new DefaultScreen(data);
                break;
        }

        // Size is taken from the pixel source, not from the bitmap.
        width = data.Width;
        height = data.Height;

        directionX = new Direction2(1.0f, 0.0f);
        directionY = new Direction2(0.0f, 1.0f);
    }

    public BitGrid(BitGrid source, float angle)
    {
        // Normalizes angle to [0, 360): -90 becomes 270 and 450 becomes 90. The exact 90 test and
        // the quadrant branches in RotateExtents therefore see a single range.
        while (angle >= 360.0f)
            angle -= 360.0f;
        while (angle < 0.0f)
            angle += 360.0f;

        level = source.level;
        scale = source.scale;
        if (scale == 1)  // если бит-мал, то просто пунктик-картинка
        {
            // At scale 1 nothing is binarized again; rows are sampled from the parent on demand.
            parent = source;

            // Exactly 90 degrees is served from the parent's columns, so no extents or direction
            // vectors are computed.
            if (angle == 90)
            {
                rotated90 = true;
            }
            else
            {
                rotated90 = false;
                RotateExtents(source.Width, source.Height, angle, out width, out height, out origin, out directionX, out directionY);
            }
            mode = SubToken.Rotated;
            // Caches are sized by the new extents; in the 90-degree case they are empty, because
            // those lookups never touch them.
            rowCache = new BitRow[height];
            columnCache = new BitRow[width];
            return;
        }
        else
        {
            // At other scales a rotated copy of the source image is binarized again with the same
            // mode and level. Smoothed is mapped to Block here, so a rotated smoothed grid uses
            // block binarization.
            data = new BitmapScreenSource(source.data.Image, source.scale, angle);
            width = data.Width;
            height = data.Height;
            mode = source.mode;
            if (mode == SubToken.Smoothed)
                mode = SubToken.Block;
            switch (mode)
            {
                case SubToken.Block:
                    pageSource = new BinaryBlockProcessor(data, level);
                    break;
                case SubToken.FixedThreshold:
                    pageSource = new ThresholdScreen(data, 127);
                    break;
                case SubToken.Threshold:
                    pageSource = new ThresholdScreen(data, level);
                    break;
                case SubToken.Diffusion:
                    pageSource = new DiffusionScreen(data, level);
                    break;
                case SubToken.Dot:
                    pageSource = new DotScreen(data, level);
                    break;
                case SubToken.AdaptiveAlt:
                    pageSource = new AdaptiveBinarizer2(data, level);
                    break;
                case SubToken.Adaptive:
                    pageSource = new AdaptiveBinarizer(data, level);
                    break;
                default:
                    pageSource = new DefaultScreen(data);
                    break;
            }
        }
        // Origin stays at zero and the directions stay at the unit axes, so ToPoint adds no offset
        // or rotation for this grid.
        directionX = new Direction2(1.0f, 0.0f);
        directionY = new Direction2(0.0f, 1.0f);
    }

    #endregion

    public BitGrid Clone()
    {
        BitGrid ret = new BitGrid();
        ret.width = width;
        ret.height = height;
        // The pixel source is cloned, but parent and pageSource are shared with the original, so
        // ClearCache on either one resets the same page source.
        ret.data = data == null ? null : data.Clone();
        ret.parent = parent;
        ret.disposed = disposed;
        ret.mode = mode;
        ret.pageSource = pageSource;
        ret.level = level;
        ret.origin = new FloatPoint(origin.X, origin.Y);
        ret.directionX = new Direction2(directionX.X, directionX.Y);
        ret.directionY = new Direction2(directionY.X, directionY.Y);
        ret.rotated90 = rotated90;
        // Cached rows and columns are copied one by one; empty slots stay null and are built later
        // on demand.
        if (rowCache == null)
            ret.rowCache = null;
        else
        {
            ret.rowCache = new BitRow[rowCache.Length];
            for (int i = 0; i < rowCache.Length; i++)
                if (rowCache[i] != null)
                    ret.rowCache[i] = rowCache[i].Clone();
        }
        if (columnCache == null)
            ret.columnCache = null;
        else
        {
            ret.columnCache = new BitRow[columnCache.Length];
            for (int i = 0; i < columnCache.Length; i++)
                if (columnCache[i] != null)
                    ret.columnCache[i] = columnCache[i].Clone();
        }
        ret.scale = scale;
        return ret;
    }

    #region // -------------- Повороты ---------------

    /*
        * смещение координат
        * 
        *   0       0
        *   ---->|
        *   |    |
        * y v    v
        * 
        * угол без доворота- по часовой стрелке
        * трансформирует координаты к невернутой карте 
        */
    public static void RotateExtents(int sourceWidth, int sourceHeight, float angle, out int newWidth, out int newHeight, out FloatPoint offset, out Direction2 dirX, out Direction2 dirY)
    {
        offset = default(FloatPoint);
        // Angle is in degrees and is expected in [0, 360), which the rotating constructor ensures;
        // each branch below covers one quadrant.
        float radians = (3.1415927f * angle) / 180.0f;  // угол в радианах
        float w = sourceWidth;
        float h = sourceHeight;

        // косинус, синус 
        float cos = (float)Math.Cos(radians);
        float sin = (float)Math.Sin(radians);

        // направление
        dirX.X = cos;
        dirX.Y = sin;
        // dirY is dirX turned a quarter turn, so rows run perpendicular to columns in the parent
        // frame.
        dirY.X = -dirX.Y;
        dirY.Y = dirX.X;

        // First quadrant: the new box is w·cos + h·sin wide and h·cos + w·sin high, truncated to
        // int. At angle 0, cos is 1 and sin is 0, so offset is (0, 0) and the size is unchanged.
        if (radians <= 1.57079637f)
        {
            float shift = w * sin;
            offset.X = shift * sin;
            offset.Y = -shift * cos;

            newWidth = (int)((w * cos) + (h * sin));
            newHeight = (int)((h * cos) + (w * sin));
        }
        else if (radians < 3.14159274f)
        {
            // Second quadrant: cos is negative, so the extent formulas subtract the cosine terms
            // to stay positive, and the offset starts from the right edge w.
            float shift = -h * cos;
            offset.X = w + (shift * sin);
            offset.Y = -shift * cos;

            newWidth = (int)((h * sin) - (w * cos));
            newHeight = (int)((w * sin) - (h * cos));
        }
        else if (radians < 4.712389f)
        {
            // Third and fourth quadrants: the sums are negated after truncation to keep the sizes
            // positive, and the offsets are measured from the bottom edge h.
            float shift = -w * sin;
            offset.X = w + (shift * sin);
            offset.Y = h - (shift * cos);

            newWidth = -(int)((w * cos) + (h * sin));
            newHeight = -(int)((h * cos) + (w * sin));
        }
        else
        {
            float shift = h * cos;
            offset.X = shift * sin;
            offset.Y = h - (shift * cos);

            newWidth = -(int)((h * sin) - (w * cos));
            newHeight = -(int)((w * sin) - (h * cos));
        }
    }

    #endregion


    public void ScaleYCoordinates(DecodeResult[] results)
    {
        // With scale 2, a point at Y 10 becomes 20. Only Y is changed, and at scale 1 or below
        // nothing is touched. Values are written into the Points arrays directly.
        if (scale > 1)
        {
            foreach (DecodeResult result in results)
            {
                Point[] points = result.Points;
                for (int i = 0; i < points.Length; i++)
                    points[i].Y *= scale;
            }
        }
    }


    #region //--------Dispose

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // Repeat calls return here. Only the pixel source is disposed; pageSource and parent are
        // left alone.
        if (disposed)
            return;
        if (disposing)
        {
            // free managed resources
            if (data != null)
                data.Dispose();
        }
        data = null;
        disposed = true;
    }
    #endregion

    public void SetName(string name) { }

    // -------- растрирование назад в bitmap  -----------------------
    public Bitmap ToBitmap()
    {
        Bitmap bitmap = new Bitmap(Width, Height, PixelFormat.Format1bppIndexed);
        byte[] buffer = null;
        for (int y = 0; y < Height; ++y)
        {
            // Each row is locked separately as a one-line rectangle. The buffer is sized once from
            // the first Stride and cleared for every row.
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, y, Width, 1), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            if (buffer == null)
                buffer = new byte[bitmapData.Stride];
            Array.Clear(buffer, 0, buffer.Length);
            // GetColumn returns row y here.
            BitRow row = GetColumn(y);
            for (int x = 0; x < Width; ++x)
            {
                // Bits are packed most significant first and set for cells that are false: x 10
                // goes to byte 1 with mask 128 >> 2 = 32.
                if (!row[x])
                    buffer[x / 8] |= (byte)(128 >> x % 8);
            }
            Marshal.Copy(buffer, 0, bitmapData.Scan0, buffer.Length);
            bitmap.UnlockBits(bitmapData);
        }
        return bitmap;
    }

    //ширина картинки с учетом поворота
    public int Width
    {
        get
        {
            // In the 90-degree view, width and height are the parent's, swapped.
            if (rotated90)
                return parent.Height;
            return width;
        }
    }

    //высота картинки с учетом поворота
    public int Height
    {
        get
        {
            if (rotated90)
                return parent.Width;
            return height;
        }
    }


    // проверяет находится ли объект в пределах картинки
    public bool IsInsideMargin(GridPoint point, int margin)
    {
        // Bounds widen by margin on every side: with margin 2 and width 100, any X from -2 through
        // 101 passes.
        if (point.X < -margin)
            return false;
        if (point.X >= this.Width + margin)
            return false;
        if (point.Y >= -margin)
            return point.Y < this.Height + margin;
        return false;
    }

    // проверяет находится ли пиксель в пределах картинки
    public bool Contains(GridPoint point)
    {
        return ContainsCell(point.X, point.Y);
    }

    // проверяет находится ли пиксель в пределах картинки
    public bool ContainsCell(int column, int row)
    {
        return IsColumnValid(column) && IsRowValid(row);
    }

    /// проверяет находится ли номер столбца в пределах картинки
    public bool IsColumnValid(int column)
    {
        return column >= 0 && column < Width;
    }

    // проверяет находится ли номер строки в пределах картинки
    public bool IsRowValid(int row)
    {
        return row >= 0 && row < Height;
    }

    /// <summary>
    /// данные кеша
    /// </summary>
    public BitRow GetColumn(int index)
    {
        // Returns the cells of row index, one per X, as GetPixel and ToBitmap use it. Cached mode
        // reads the frozen rows, Rotated mode samples or borrows from the parent, and every other
        // mode asks the page source.
        if (mode == SubToken.Cached)
            return rowCache[index];
        if (mode == SubToken.Rotated)
        {
            // Row index of the 90-degree view is the parent's column Height-1-index, so row 0 is
            // the parent's last column.
            if (rotated90)
                return parent.GetOutputColumn(Height - 1 - index);
            if (rowCache[index] != null)
                return rowCache[index];
            rowCache[index] = BuildRotatedRow(index);
            return rowCache[index];
        }
        return pageSource.GetItem(index);
    }

    /// <summary>
    /// Mirrors the grid left to right in place: every row is read once, reversed and kept, and
    /// the grid reads its rows from those copies from then on. Readers sharing the grid see the
    /// mirrored image too.
    /// </summary>
    public void FlipHorizontal()
    {
        int rowCount = Height;
        int columnCount = Width;
        BitRow[] rows = new BitRow[rowCount];
        // Rows are read through the current mode before any field changes, so the grid is mirrored
        // as it currently appears, rotated or not.
        for (int i = 0; i < rowCount; i++)
            rows[i] = GetColumn(i).Reverse();
        // Width and height are fixed to the current view and rotated90 is cleared, so Width and
        // Height read these fields from now on.
        width = columnCount;
        height = rowCount;
        rotated90 = false;
        rowCache = rows;
        mode = SubToken.Cached;
    }

    /// <summary>
    /// значение между пикселями (билинейная интерполяция)
    /// </summary>
    public float SampleBilinear(float x, float y)
    {
        int column = (int)x;
        int row = (int)y;
        float fx = x - column;
        float fy = y - row;
        // Points whose right or lower neighbour lies outside the grid get 127 instead of a sample.
        if (column + 1 >= Width || row + 1 >= Height)
            return 127f;
        BitRow top = GetColumn(row);
        BitRow bottom = GetColumn(row + 1);
        // Set cells count as -1 and clear cells as 1, and the four corners are blended by the
        // fractional offsets. With top-left clear, top-right set, fx 0.5 and fy 0, the result is 1
        // + (-2)(0.5) = 0.
        int topLeft = top[column] ? -1 : 1;
        int deltaRight = (top[column + 1] ? -1 : 1) - topLeft;
        int deltaBottom = (bottom[column] ? -1 : 1) - topLeft;
        int deltaDiagonal = (bottom[column + 1] ? -1 : 1) - topLeft;
        return topLeft + deltaRight * fx * (1f - fy) + deltaBottom * (1f - fx) * fy + deltaDiagonal * fx * fy;
    }

    /// <summary>
    /// кеш для поворотов
    /// </summary>
    private BitRow BuildRotatedRow(int index)
    {
        BitRow ret = new BitRow(width);
        // Row index starts at origin moved index steps along directionY, and each column then adds
        // directionX. Parent cells outside its bounds read as false through GetPixel.
        FloatPoint point = origin + (directionY * index);
        for (int x = 0; x < width; point += directionX, x++)
            ret[x] = parent.GetPixel((GridPoint)point);
        return ret;
    }

    /// <summary>
    /// кеш для поворотов
    /// </summary>
    private BitRow BuildRotatedColumn(int index)
    {
        BitRow ret = new BitRow(height);
        // Reads column index from every row and builds any missing row into the cache, so a single
        // column request fills the whole row cache.
        for (int y = 0; y < height; y++)
        {
            if (rowCache[y] != null)
                ret[y] = rowCache[y][index];
            else
            {
                rowCache[y] = BuildRotatedRow(y);
                ret[y] = rowCache[y][index];
            }
        }
        return ret;
    }

    /// <summary>
    /// для сдвига из другой карты
    /// </summary>
    public Point ToPoint(FloatPoint point)
    {
        // In the 90-degree view, a point (x, y) here is (Height-1-y, x) in the parent, which maps
        // it further. Otherwise the point is placed using origin and the direction vectors.
        if (rotated90)
            return parent.ToPoint(new FloatPoint(Height - 1 - point.Y, point.X));
        else
            return (Point)(origin + (directionX * point.X) + (directionY * point.Y));
    }

    /// <summary>
    /// для сдвига из другой карты
    /// </summary>
    public Point[] ToPoints(Point[] points)
    {
        // Returns a new array and leaves the input unchanged.
        Point[] ret = new Point[points.Length];
        for (int i = 0; i < points.Length; i++)
            ret[i] = ToPoint((FloatPoint)(points[i]));
        return ret;
    }

    /// <summary>
    /// для сдвига из другой карты
    /// </summary>
    public Point[] RectangleToPolygon(Rectangle rectangle)
    {
        // Corners run top-left, top-right, bottom-right, bottom-left using X+Width and Y+Height,
        // and the fifth point repeats the first to close the outline.
        var corners = new Point[5];
        {
            corners[0] = ToPoint((FloatPoint)new GridPoint(rectangle.X, rectangle.Y));
            corners[1] = ToPoint((FloatPoint)new GridPoint(rectangle.X + rectangle.Width, rectangle.Y));
            corners[2] = ToPoint((FloatPoint)new GridPoint(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height));
            corners[3] = ToPoint((FloatPoint)new GridPoint(rectangle.X, rectangle.Y + rectangle.Height));
            corners[4] = corners[0];
        }
        var ret = corners;
        return ret;
    }



    /// <summary>
    /// цвет проверятеля попал-не попал 
    /// </summary>
    public bool GetPixel(GridPoint point)
    {
        // Points outside the view read as false; rotated sampling relies on this for the areas
        // beyond the source.
        if (point.Y < 0 || point.Y >= this.Height)
            return false;
        if (point.X < 0 || point.X >= this.Width)
            return false;
        return GetColumn(point.Y)[point.X];
    }

    /// <summary>
    /// очищает кеш
    /// </summary>
    public void ClearCache()
    {
        // Resets the page source only. A rotated scale-1 grid has no page source, so its rowCache
        // and columnCache are not cleared here.
        if (pageSource != null)
            pageSource.Reset();
    }

    /// <summary>
    /// столбец
    /// для сдвига из другой карты
    /// </summary>
    public BitRow GetOutputColumn(int index)
    {
        // Column index of the 90-degree view is the parent's row index reversed, matching the
        // Height-1-index mapping in GetColumn. Other rotated grids build the column from rows, and
        // unrotated grids ask the page source's GetPage.
        if (mode == SubToken.Rotated)
        {
            if (rotated90)
                return parent.GetColumn(index).Reverse();
            if (columnCache[index] != null)
                return columnCache[index];
            columnCache[index] = BuildRotatedColumn(index);
            return columnCache[index];
        }
        return pageSource.GetPage(index);
    }

    /// <summary>
    /// цвет-отсекатель
    /// </summary>
    public int Level
    {
        // Only stores the value. The page source built in the constructor keeps the level it was
        // given; only grids rotated from this one later pick up the new value.
        set
        {
            level = value;
        }
        get
        {
            return level;
        }
    }


    /// <summary>
    /// готовность источника данных
    /// </summary>
    public bool HasThreshold
    {
        get
        {
            // False for rotated scale-1 grids, which have no page source, and for page sources
            // that do not implement IReadyState.
            if (!(pageSource is IReadyState))
                return false;
            return (pageSource as IReadyState).IsReady;
        }
    }

}
