/*
 * Turns a grayscale source into one bit per pixel, where a set bit marks a pixel darker than a
 * local threshold, and builds every row on the first ReadColumn call. The image is split into 8x8
 * blocks, and each block gets a threshold from its minimum, maximum and mean. Each threshold is
 * then averaged over a 5x5 neighbourhood of blocks. On large images it is also blended with the
 * average of its 6x6 group of blocks. GetCachedColumn turns the finished rows into per-column bit
 * sets and keeps them until ClearCache drops them.
 */
using System;

internal class RandomDitherSampler : ColumnSource
{
	private const int BlockSize = 8;

	private const int GroupSize = 6;

	private ISampleSource source;

	/// <summary>
	/// Stays null until the first ReadColumn, then holds one BitSet per source row covering the
	/// full width.
	/// </summary>
	private BitSet[] rows;

	private BitSet[] columnCache;

	public RandomDitherSampler(ISampleSource source, int contrastLimit)
	{
		this.source = source;
	}

	public BitSet ReadColumn(int y)
	{
		if (rows == null)
		{
			rows = new BitSet[source.Height];
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i] = new BitSet(source.Width);
			}
			// Fills every row at once, so the first ReadColumn pays for the whole image.
			BuildBitmap();
		}
		return rows[y];
	}

	public BitSet GetCachedColumn(int x)
	{
		if (columnCache == null)
		{
			columnCache = new BitSet[source.Width];
		}
		// A column is built once by reading bit x from every row, which also triggers the row
		// build if needed, and then reused until ClearCache.
		if (columnCache[x] == null)
		{
			columnCache[x] = new BitSet(source.Height);
			BitSet column = columnCache[x];
			for (int i = 0; i < column.Length; i++)
			{
				column[i] = ReadColumn(i)[x];
			}
		}
		return columnCache[x];
	}

	public void ClearCache()
	{
		BitSet[] cache = columnCache;
		if (cache == null)
		{
			return;
		}
		lock (cache)
		{
			for (int i = 0; i < source.Width; i++)
			{
				cache[i] = null;
			}
		}
	}

	private void BuildBitmap()
	{
		int num = source.Width;
		int num2 = source.Height;
		// Rounds up so partial blocks count. For example, a width of 100 gives 12 blocks with
		// remainder 4, so 13 blocks.
		int num3 = num / 8;
		int num4 = num % 8;
		if (num4 != 0)
		{
			num3++;
		}
		int num5 = num2 / 8;
		if (num2 % 8 != 0)
		{
			num5++;
		}
		int[][] array = ComputeBlockThresholds(num3, num5);
		SmoothAndApply(num3, num5, array);
	}

	private int[][] ComputeBlockThresholds(int blocksX, int blocksY)
	{
		int num = source.Width;
		int num2 = source.Height;
		int[][] array = new int[blocksY][];
		int i;
		for (i = 0; i < array.Length; i++)
		{
			array[i] = new int[blocksX];
		}
		for (i = 0; i < blocksY; i++)
		{
			int num3 = i * 8;
			// The last block is moved back to end at the image edge and overlaps its neighbour.
			// For example, height 100 and block row 12 give top 96, which becomes 92.
			if (num3 + 8 >= num2)
			{
				num3 = num2 - 8;
			}
			int num4 = 255;
			int num5 = 0;
			int i2;
			for (i2 = 0; i2 < blocksX; i2++)
			{
				int num6 = i2 * 8;
				if (num6 + 8 >= num)
				{
					num6 = num - 8;
				}
				int num7 = 0;
				num4 = 255;
				num5 = 0;
				for (int j = 0; j < 8; j++)
				{
					byte[] array2 = source.GetRow(num3 + j);
					for (int k = 0; k < 8; k++)
					{
						int num8 = array2[num6 + k] & 0xFF;
						num7 += num8;
						if (num8 < num4)
						{
							num4 = num8;
						}
						if (num8 > num5)
						{
							num5 = num8;
						}
					}
				}
				int num9;
				// Low-contrast blocks (range 24 or less) use a threshold taken from the extremes
				// instead of the mean. For example, max 40 gives 81, min 210 gives 104, and min
				// 120 gives 60.
				if (num5 - num4 <= 24)
				{
					num9 = ((num5 >= 50) ? ((num4 <= 200) ? (num4 >> 1) : (num4 / 2 - 1)) : (num5 * 2 + 1));
				}
				else
				{
					// Shifting by 6 divides the sum of the 64 pixels by 64, giving their mean.
					int num10 = num7 >> 6;
					num9 = num10;
				}
				array[i][i2] = num9;
			}
		}
		return array;
	}

	private void SmoothAndApply(int blocksX, int blocksY, int[][] thresholds)
	{
		int num = source.Width;
		int num2 = source.Height;
		int[,] array = new int[blocksY, blocksX];
		int[,] array2 = new int[blocksY / 6 + 1, blocksX / 6 + 1];
		for (int i = 0; i < blocksY; i++)
		{
			for (int j = 0; j < blocksX; j++)
			{
				// The centre is clamped to [2, blocksX-3] so the 5x5 window stays on the grid. For
				// example, with 10 blocks, j=0 uses centre 2 and j=9 uses centre 7. The sum is
				// always divided by 25, even when rows are skipped.
				int num4 = ((j > 1) ? j : 2);
				num4 = ((num4 < blocksX - 2) ? num4 : (blocksX - 3));
				int num5 = ((i > 1) ? i : 2);
				num5 = ((num5 < blocksY - 2) ? num5 : (blocksY - 3));
				int num6 = 0;
				for (int k = -2; k <= 2; k++)
				{
					if (num5 + k < 0 || num4 - 2 < 0)
					{
						continue;
					}
					int[] array3 = thresholds[num5 + k];
					num6 += array3[num4 - 2];
					num6 += array3[num4 - 1];
					num6 += array3[num4];
					num6 += array3[num4 + 1];
					num6 += array3[num4 + 2];
				}
				int num7 = num6 / 25;
				array[i, j] = num7;
			}
		}
		int yy = blocksY / 6;
		int num8 = blocksX / 6;
		// Group blending needs more than two full groups each way, meaning at least 18 blocks (144
		// pixels) in both directions.
		bool flag = yy > 2 && num8 > 2;
		if (flag)
		{
			for (int l = 0; l < blocksY; l++)
			{
				for (int m = 0; m < blocksX; m++)
				{
					int num10 = array[l, m];
					int num11 = m / 6;
					int num12 = l / 6;
					array2[num12, num11] += num10;
				}
			}
			for (int n = 0; n < blocksY / 6 + 1; n++)
			{
				for (int o = 0; o < blocksX / 6 + 1; o++)
				{
					// Each group is divided by the blocks it holds, so a partial edge group is
					// averaged over its own blocks. Integer division truncates.
					int countY = Math.Min(6, blocksY - n * 6);
					int countX = Math.Min(6, blocksX - o * 6);
					if (countY > 0 && countX > 0)
					{
						array2[n, o] = array2[n, o] / countY / countX;
					}
				}
			}
		}
		for (int p = 0; p < blocksY; p++)
		{
			int num13 = p * 8;
			if (num13 + 8 >= num2)
			{
				num13 = num2 - 8;
			}
			for (int q = 0; q < blocksX; q++)
			{
				int num14 = q * 8;
				if (num14 + 8 >= num)
				{
					num14 = num - 8;
				}
				int num15 = array[p, q];
				if (flag)
				{
					int num16 = q / 6;
					int num17 = p / 6;
					float num18 = array2[num17, num16];
					// Blends the block's 5x5 average with its group average, rounding halves away
					// from zero. For example, 100 and 105 give 102.5, which becomes 103.
					num15 = (int)Math.Round((double)(num15 + num18) / 2.0, 0, MidpointRounding.AwayFromZero);
				}
				ApplyThreshold(num13, num14, num15);
			}
		}
	}

	private void ApplyThreshold(int top, int left, int threshold)
	{
		for (int i = 0; i < 8; i++)
		{
			byte[] array = source.GetRow(top + i);
			BitSet bits = rows[top + i];
			for (int j = 0; j < 8; j++)
			{
				int num = array[left + j] & 0xFF;
				// A bit is set only when the pixel is strictly below the threshold.
				bits[left + j] = (num < threshold);
			}
		}
	}
}
