using System;
using System.Drawing.Imaging;

static class PrefixSums
{
	public static int[][] BuildPrefixSums(IPageSource img, int rows, int cols)
	{
		PrefixSums.SumTable sumTable = new PrefixSums.SumTable();
		sumTable.rowCount = rows;
		sumTable.columnCount = cols;
		// Extra leading row and column of zeros let sums touching the top or left edge use index 0
		// without special cases.
		sumTable.table = new int[sumTable.rowCount + 1][];
		for (int i = 0; i < sumTable.rowCount + 1; i++)
		{
			sumTable.table[i] = new int[sumTable.columnCount + 1];
		}
		sumTable.columns = new BitRow[sumTable.columnCount];
		int num2 = 0;
		while (num2 < sumTable.columnCount)
		{
			sumTable.columns[num2] = img.GetItem(num2);
			num2++;
		}
		// The column pass must finish before the row pass, which adds up the per-column running
		// counts; then table[r][c] counts set bits in rows below r and columns below c.
		ParallelRunner.For(0, sumTable.columnCount, new Action<int>(sumTable.AccumulateColumn));
		ParallelRunner.For(0, sumTable.rowCount, new Action<int>(sumTable.AccumulateRow));
		int[][] numArray = sumTable.table;
		return numArray;
	}

	public static int RectangleSum(int[][] II, int x, int y, int dx, int dy)
	{
		// Counts set bits in rows x to x+dx-1 and columns y to y+dy-1; for a 2x2 all-set image
		// with x=0, y=0, dx=2, dy=2: 4+0-0-0=4.
		return II[x + dx][y + dy] + II[x][y] - II[x + dx][y] - II[x][y + dy];
	}

	public static int ClampedRectangleSum(int[][] II, int x, int y, int dx, int dy)
	{
		// Shrinks spans that run past the last row or column so the rectangle stops at the table
		// edge.
		if (x + dx >= II.Length)
		{
			dx = II.Length - 1 - x;
		}
		if (y + dy >= II[0].Length)
		{
			dy = II[0].Length - 1 - y;
		}
		return II[x + dx][y + dy] + II[x][y] - II[x + dx][y] - II[x][y + dy];
	}

	private sealed class SumTable
	{
		public BitRow[] columns;

		public int[][] table;

		public int rowCount;

		public int columnCount;

		public SumTable()
		{
		}

		internal void AccumulateColumn(int a)
		{
			int num = 0;
			int num1 = 0;
			while (num1 < this.rowCount)
			{
				// Running count of set bits in column a down to this row.
				num = num + (this.columns[a][num1] ? 1 : 0);
				this.table[num1 + 1][a + 1] = num;
				num1++;
			}
		}

		internal void AccumulateRow(int a)
		{
			int[] numArray = this.table[a + 1];
			// Starts at 1 because index 0 stays zero and index 1 already holds column 0's count.
			int num = 1;
			while (num < this.columnCount)
			{
				numArray[num + 1] = numArray[num + 1] + numArray[num];
				num++;
			}
		}
	}
}
