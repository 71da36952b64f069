/// <summary>
/// Reads an already binarized source: a pixel is set exactly where its sample is 0. Rows and
/// columns are built on first request and cached.
/// </summary>
internal class SmoothedScreen : IPageSource
{
    private readonly IBitmapSource source;
    private BitRow[] rows;
    private BitRow[] columns;

    public SmoothedScreen(IBitmapSource source)
    {
        this.source = source;
        rows = new BitRow[source.Height];
        columns = new BitRow[source.Width];
    }

    public BitRow GetItem(int index)
    {
        lock (rows)
        {
            if (rows[index] == null)
            {
                BitRow row = new BitRow(source.Width);
                byte[] pixels = source.GetPixels(index);
                for (int x = 0; x < source.Width; x++)
                {
                    row[x] = pixels[x] == 0;
                }
                rows[index] = row;
            }
            return rows[index];
        }
    }

    /// <summary>
    /// Drops only the cached columns; the rows built by GetItem stay cached.
    /// </summary>
    public void Reset()
    {
        lock (columns)
        {
            for (int i = 0; i < source.Width; i++)
            {
                columns[i] = null;
            }
        }
    }

    public BitRow GetPage(int index)
    {
        // Locks are always taken columns then rows, and GetItem never takes the columns lock.
        lock (columns)
        {
            if (columns[index] == null)
            {
                BitRow column = new BitRow(source.Height);
                for (int y = 0; y < column.Length; y++)
                {
                    column[y] = GetItem(y)[index];
                }
                columns[index] = column;
            }
            return columns[index];
        }
    }
}
