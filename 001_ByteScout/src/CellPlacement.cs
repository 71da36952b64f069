/// <summary>
/// 表格的一个单元格
/// </summary>
internal class CellPlacement
{
    private int row;

    private int column;

    /// <summary>
    /// Kept beside row and column and exposed read-write, so callers can change any coordinate
    /// after the cell is built.
    /// </summary>
    private int level;

    /// <summary>
    /// 单元格对象
    /// </summary>
    private BoundingBox content;

    /// <summary>
    /// The constructor stores the three grid coordinates exactly as given, with no range checks, so
    /// negative values are kept. Content is not set here and stays null until the Content setter is
    /// called.
    /// </summary>
    public CellPlacement(int row, int column, int level)
    {
        this.row = row;
        this.column = column;
        this.level = level;
    }

    public int Row
    {
        get
        {
            return row;
        }

        set
        {
            row = value;
        }
    }

    public int Column
    {
        get
        {
            return column;
        }

        set
        {
            column = value;
        }
    }

    public int Level
    {
        get
        {
            return level;
        }

        set
        {
            level = value;
        }
    }

    /// <summary>
    /// 单元格对象
    /// </summary>
    public BoundingBox Content
    {
        get
        {
            return content;
        }

        set
        {
            content = value;
        }
    }
}
