/*
 * Builds a summed-area table of set bits from a ColumnSource and reads rectangle counts from it by
 * inclusion–exclusion. The table has an extra leading zero entry on each axis, so Sums[c+1][r+1]
 * counts the set bits at positions 0..c in sources 0..r.
 */
using System;


static class IntegralImage
{
    public static int[][] BuildIntegralImage(ColumnSource source, int columnCount, int rowCount)
    {
        SumTableBuilder builder = new SumTableBuilder();
        builder.ColumnCount = columnCount;
        builder.RowCount = rowCount;
        builder.Sums = new int[builder.ColumnCount + 1][];
        for (int i = 0; i < builder.ColumnCount + 1; i++)
        {
            builder.Sums[i] = new int[builder.RowCount + 1];
        }
        builder.Sources = new BitSet[builder.RowCount];
        for (int k = 0; k < builder.RowCount; k++)
        {
            builder.Sources[k] = source.ReadColumn(k);
        }
        // AccumulateRow adds up values that AccumulateColumn writes, so the passes run in this
        // order. Within a pass, each index writes cells that no other index writes.
        Parallel.ParallelFor(0, builder.RowCount, new Action<int>(builder.AccumulateColumn));
        Parallel.ParallelFor(0, builder.ColumnCount, new Action<int>(builder.AccumulateRow));
        return builder.Sums;
    }

    public static int BoxSum(int[][] table, int row, int column, int rowSpan, int columnSpan)
    {
        // The zero padding makes a box starting at 0 work: BoxSum(t,0,0,2,3) reduces to t[2][3].
        return table[row + rowSpan][column + columnSpan] + table[row][column] - table[row + rowSpan][column] - table[row][column + columnSpan];
    }

    public static int ClampedBoxSum(int[][] table, int row, int column, int rowSpan, int columnSpan)
    {
        int end = row + rowSpan;
        if (end >= table.Length)
        {
            // Shrinks the span so the far index stops at the last entry: with length 11, row 8 and
            // span 5, the span becomes 2 and ends at 10.
            rowSpan = table.Length - 1 - row;
        }
        if (column + columnSpan >= table[0].Length)
        {
            columnSpan = table[0].Length - 1 - column;
        }
        return table[row + rowSpan][column + columnSpan] + table[row][column] - table[row + rowSpan][column] - table[row][column + columnSpan];
    }

    private sealed class SumTableBuilder
    {
        public BitSet[] Sources;
        public int[][] Sums;
        public int ColumnCount;
        public int RowCount;



        internal void AccumulateColumn(int index)
        {
            int running = 0;
            for (int i = 0; i < this.ColumnCount; i++)
            {
                running += (this.Sources[index][i] ? 1 : 0);
                this.Sums[i + 1][index + 1] = running;

            }
        }

        internal void AccumulateRow(int index)
        {
            int[] row = this.Sums[index + 1];
            // Starting at 1 leaves the zero padding and the first real entry unchanged.
            for (int i = 1; i < this.RowCount; i++)
            {
                row[i + 1] += row[i];
            }
        }
    }
}
