/// <summary>
/// Builds a map from each grid module to a codeword and bit, following the diagonal Data Matrix
/// placement. CreateBoard checks the size and FillCells walks the grid diagonally, writing
/// eight-module codeword shapes and four special corner shapes into cells. The cells are then
/// converted into a row-reversed jagged array of codeword and bit pairs. The fields carry the size
/// and the cells between these calls, so each CreateBoard call replaces the previous state.
/// </summary>
internal class PatternGenerator
{
    private int rowCount;
    private int columnCount;
    /// <summary>
    /// In this row-major grid, 0 means unassigned and 1 marks the fixed bottom-right pair. Any
    /// other value is 10 × codeword number + bit number, with bits from 1 to 8.
    /// </summary>
    private int[] cells;

    private void SetModule(int row, int column, int position, int bit)
    {
        // A position above or left of the grid wraps to the opposite edge with a shift; for
        // example, with 10 rows, row -1 becomes row 9 and the column moves by 4 - 14 % 8 = -2.
        if (row < 0)
        {
            row += rowCount;
            column += 4 - (rowCount + 4) % 8;
        }
        if (column < 0)
        {
            column += columnCount;
            row += 4 - (columnCount + 4) % 8;
        }
        cells[row * columnCount + column] = 10 * position + bit;
    }

    /// <summary>
    /// Bit 8 goes at (row, column), the shape's bottom-right module, and bit 1 goes two rows up and
    /// two columns left. Parts of the shape that fall outside the grid wrap through SetModule.
    /// </summary>
    private void PlaceUtah(int row, int column, int position)
    {
        SetModule(row - 2, column - 2, position, 1);
        SetModule(row - 2, column - 1, position, 2);
        SetModule(row - 1, column - 2, position, 3);
        SetModule(row - 1, column - 1, position, 4);
        SetModule(row - 1, column, position, 5);
        SetModule(row, column - 2, position, 6);
        SetModule(row, column - 1, position, 7);
        SetModule(row, column, position, 8);
    }

    /// <summary>
    /// Each corner shape splits one codeword between the bottom-left and top-right corners where
    /// the regular shape cannot fit. FillCells chooses the shape by width modulo 4 or 8.
    /// </summary>
    private void PlaceCorner1(int position)
    {
        SetModule(rowCount - 1, 0, position, 1);
        SetModule(rowCount - 1, 1, position, 2);
        SetModule(rowCount - 1, 2, position, 3);
        SetModule(0, columnCount - 2, position, 4);
        SetModule(0, columnCount - 1, position, 5);
        SetModule(1, columnCount - 1, position, 6);
        SetModule(2, columnCount - 1, position, 7);
        SetModule(3, columnCount - 1, position, 8);
    }

    private void PlaceCorner2(int position)
    {
        SetModule(rowCount - 3, 0, position, 1);
        SetModule(rowCount - 2, 0, position, 2);
        SetModule(rowCount - 1, 0, position, 3);
        SetModule(0, columnCount - 4, position, 4);
        SetModule(0, columnCount - 3, position, 5);
        SetModule(0, columnCount - 2, position, 6);
        SetModule(0, columnCount - 1, position, 7);
        SetModule(1, columnCount - 1, position, 8);
    }

    private void PlaceCorner3(int position)
    {
        SetModule(rowCount - 3, 0, position, 1);
        SetModule(rowCount - 2, 0, position, 2);
        SetModule(rowCount - 1, 0, position, 3);
        SetModule(0, columnCount - 2, position, 4);
        SetModule(0, columnCount - 1, position, 5);
        SetModule(1, columnCount - 1, position, 6);
        SetModule(2, columnCount - 1, position, 7);
        SetModule(3, columnCount - 1, position, 8);
    }

    private void PlaceCorner4(int position)
    {
        SetModule(rowCount - 1, 0, position, 1);
        SetModule(rowCount - 1, columnCount - 1, position, 2);
        SetModule(0, columnCount - 3, position, 3);
        SetModule(0, columnCount - 2, position, 4);
        SetModule(0, columnCount - 1, position, 5);
        SetModule(1, columnCount - 3, position, 6);
        SetModule(1, columnCount - 2, position, 7);
        SetModule(1, columnCount - 1, position, 8);
    }

    private void FillCells()
    {
        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0; j < columnCount; j++)
            {
                this.cells[i * columnCount + j] = 0;
            }
        }
        // Codewords are numbered from 1, and the walk starts at row 4, column 0.
        int position = 1;
        int row = 4;
        int column = 0;
        do
        {
            // Corner shapes are checked before each pair of diagonal sweeps, when the walk sits at
            // specific rows in column 0 or 2.
            if (row == rowCount && column == 0)
            {
                this.PlaceCorner1(position++);
            }
            if (row == rowCount - 2 && column == 0 && columnCount % 4 != 0)
            {
                this.PlaceCorner2(position++);
            }
            if (row == rowCount - 2 && column == 0 && columnCount % 8 == 4)
            {
                this.PlaceCorner3(position++);
            }
            if (row == rowCount + 4 && column == 2 && columnCount % 8 == 0)
            {
                this.PlaceCorner4(position++);
            }
            do
            {
                // This sweep moves up and right by two; a shape is placed only when its anchor is
                // in range and still empty, so no module is assigned twice.
                if (row < rowCount && column >= 0 && this.cells[row * columnCount + column] == 0)
                {
                    this.PlaceUtah(row, column, position++);
                }
                row -= 2;
                column += 2;
            }
            while (row >= 0 && column < columnCount);
            // This steps to the start of the next diagonal, which is swept back down and to the
            // left.
            row++;
            column += 3;
            do
            {
                if (row >= 0 && column < columnCount && this.cells[row * columnCount + column] == 0)
                {
                    this.PlaceUtah(row, column, position++);
                }
                row += 2;
                column -= 2;
            }
            while (row < rowCount && column >= 0);
            row += 3;
            column++;
        }
        while (row < rowCount || column < columnCount);
        // If the walk leaves the bottom-right module empty, that module and the one a row up and a
        // column left are set to 1. CreateBoard then maps both to Invalid rather than to a bit.
        if (this.cells[rowCount * columnCount - 1] == 0)
        {
            this.cells[rowCount * columnCount - 1] = this.cells[rowCount * columnCount - columnCount - 2] = 1;
        }
    }

    public GridPoint[][] CreateBoard(int rows, int columns)
    {
        this.rowCount = rows;
        this.columnCount = columns;
        // Only even sizes of at least 6 in both directions are accepted; anything else returns
        // null before cells is allocated.
        if (rowCount < 6 || rowCount % 2 != 0 || columnCount < 6 || columnCount % 2 != 0)
        {
            return null;
        }
        this.cells = new int[rowCount * columnCount];
        this.FillCells();
        GridPoint[][] array = new GridPoint[rows][];
        for (int i = 0; i < rows; i++)
        {
            array[i] = new GridPoint[columns];
        }
        for (int j = 0; j < rowCount; j++)
        {
            for (int k = 0; k < columnCount; k++)
            {
                int num = this.cells[j * columnCount + k];
                if (num == 0)
                {
                    // Output rows are reversed, so row 0 of cells becomes the last output row.
                    array[rowCount - j - 1][k] = GridPoint.Invalid;
                }
                else
                {
                    if (num == 1)
                    {
                        array[rowCount - j - 1][k] = GridPoint.Invalid;
                    }
                    else
                    {
                        // For example, cell 23 (codeword 2, bit 3) becomes GridPoint(1, 5). The
                        // first value is a zero-based codeword index, and the second maps bit 8 to
                        // 0 and bit 1 to 7.
                        array[rowCount - j - 1][k] = new GridPoint(num / 10 - 1, 8 - num % 10);
                    }
                }
            }
        }
        return array;
    }
}
