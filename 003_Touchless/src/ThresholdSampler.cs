/*
 * Converts a grayscale source into one bit per pixel during construction, where a set bit marks a
 * dark pixel. If every pixel is exactly 0 or 255, the bits are copied directly and thresholding is
 * skipped. Otherwise each 8x8 block gets a threshold from its pixel statistics. Those thresholds
 * are averaged over a 5x5 neighbourhood, optionally blended with averages over
 * SubsampleFactor-sized block groups, and then applied to the block's pixels. Block rows are
 * processed in parallel at each stage. GetCachedColumn serves transposed columns under a lock, and
 * ClearCache invalidates them.
 */
using System;

internal class SimpleThresholder : ThresholdSampler
{
	public SimpleThresholder(ISampleSource source, int contrastLimit)
		: base(source, contrastLimit)
	{
		SubsampleFactor = 1;
		// The base constructor has already thresholded with factor 6, so this rebuilds the output
		// with factor 1. That turns off group blending and divides the 5x5 sums by the number of
		// blocks actually summed.
		InitializeBlocks();
	}
}
internal class ThresholdSampler : ColumnSource, IBitmapSampler
{
	private const int BlockSize = 8;

	protected int ContrastLimit;

	protected ISampleSource Source;

	protected BitSet[] OutputRows;

	private BitSet[] columnCache;

	/// <summary>
	/// Sets the side of a block group in blocks. A value of 1 disables group blending and keeps
	/// fractional thresholds.
	/// </summary>
	protected int SubsampleFactor = 6;

	public ThresholdSampler(ISampleSource source, int contrastLimit)
	{
		Source = source;
		ContrastLimit = contrastLimit;
		OutputRows = new BitSet[Source.Height];
		columnCache = new BitSet[Source.Width];
		for (int i = 0; i < OutputRows.Length; i++)
		{
			OutputRows[i] = new BitSet(Source.Width);
		}
		// This virtual call runs overrides before the derived constructor body has run.
		InitializeBlocks();
	}

	public bool IsThreadSafe => true;

	public BitSet ReadColumn(int y)
	{
		return OutputRows[y];
	}

	/// <summary>
	/// Must be called after the output rows change, or GetCachedColumn keeps returning stale columns.
	/// </summary>
	public void ClearCache()
	{
		// Locks the same array GetCachedColumn uses, so a clear cannot interleave with a column
		// being built.
		lock (columnCache)
		{
			for (int i = 0; i < Source.Width; i++)
			{
				columnCache[i] = null;
			}
		}
	}

	public BitSet GetCachedColumn(int x)
	{
		lock (columnCache)
		{
			if (columnCache[x] == null)
			{
				BitSet column = new BitSet(Source.Height);
				for (int i = 0; i < column.Length; i++)
				{
					column[i] = ReadColumn(i)[x];
				}
				columnCache[x] = column;
			}
			return columnCache[x];
		}
	}

	protected virtual void InitializeBlocks()
	{
		// A purely black-and-white source is copied as is, without block thresholding.
		if (TryFillBinaryMask())
		{
			return;
		}
		int num = Source.Width;
		int num2 = Source.Height;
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

	private bool TryFillBinaryMask()
	{
		MaskFiller filler = new MaskFiller();
		filler.Owner = this;
		filler.IsBinary = true;
		// Bits are written while checking. When a row hits a grey pixel, only that row stops. The
		// thresholding that follows then rewrites every pixel.
		Parallel.ParallelForRanges(0, Source.Height, -1, 100, filler.CheckBinaryRange);
		return filler.IsBinary;
	}

	private int[][] ComputeBlockThresholds(int blocksX, int blocksY)
	{
		BlockStats stats = new BlockStats();
		stats.Owner = this;
		stats.BlockCount = blocksX;
		stats.ColumnCount = Source.Width;
		stats.RowCount = Source.Height;
		stats.BlockMinima = new int[blocksY][];
		for (int i = 0; i < stats.BlockMinima.Length; i++)
		{
			stats.BlockMinima[i] = new int[stats.BlockCount];
		}
		Parallel.ParallelFor(0, blocksY, stats.ComputeBlockRow);
		return stats.BlockMinima;
	}

	private void SmoothAndApply(int blocksX, int blocksY, int[][] thresholds)
	{
		SmoothingState state = new SmoothingState();
		state.BlockRows = blocksX;
		state.BlockLines = blocksY;
		state.BlockThresholds = thresholds;
		state.Owner = this;
		state.SourceColumns = Source.Width;
		state.SourceRows = Source.Height;
		state.AveragedBlocks = new double[state.BlockLines, state.BlockRows];
		state.SmoothedGrid = null;
		if (SubsampleFactor > 1)
		{
			// The extra row and column hold the partial groups at the bottom and right edges.
			state.SmoothedGrid = new double[state.BlockLines / SubsampleFactor + 1, state.BlockRows / SubsampleFactor + 1];
		}
		Parallel.ParallelFor(0, state.BlockLines, state.SmoothRow);
		int num = state.BlockLines / SubsampleFactor;
		int num2 = state.BlockRows / SubsampleFactor;
		// Blending is used only when there are more than two full groups in each direction.
		state.UseSmoothing = SubsampleFactor > 1 && num > 2 && num2 > 2;
		if (state.UseSmoothing)
		{
			for (int i = 0; i < state.BlockLines; i++)
			{
				for (int j = 0; j < state.BlockRows; j++)
				{
					double num3 = state.AveragedBlocks[i, j];
					int num4 = j / SubsampleFactor;
					int num5 = i / SubsampleFactor;
					state.SmoothedGrid[num5, num4] += num3;
				}
			}
			for (int k = 0; k < state.BlockLines / SubsampleFactor + 1; k++)
			{
				for (int l = 0; l < state.BlockRows / SubsampleFactor + 1; l++)
				{
					// Each cell is divided by the blocks its group holds, so a partial edge group
					// is averaged over its own blocks.
					int countY = Math.Min(SubsampleFactor, state.BlockLines - k * SubsampleFactor);
					int countX = Math.Min(SubsampleFactor, state.BlockRows - l * SubsampleFactor);
					if (countY > 0 && countX > 0)
					{
						state.SmoothedGrid[k, l] = state.SmoothedGrid[k, l] / countY / countX;
					}
				}
			}
		}
		Parallel.ParallelFor(0, state.BlockLines, state.WriteSmoothedRow);
	}

	private void ApplyThreshold(int top, int left, double threshold)
	{
		// Handles images smaller than 8 pixels. For example, height 5 gives top -3, so rows 0 to 4
		// are used.
		int firstRow = (top < 0) ? (-top) : 0;
		int firstColumn = (left < 0) ? (-left) : 0;
		for (int j = firstRow; j < 8; j++)
		{
			byte[] array = Source.GetRow(top + j);
			BitSet bits = OutputRows[top + j];
			for (int k = firstColumn; k < 8; k++)
			{
				int num3 = array[left + k] & 0xFF;
				// The bit is set when the threshold exceeds the pixel by more than double.Epsilon.
				// With factor 1 the threshold can be fractional, so a pixel of 100 against 100.4
				// is set.
				bits[left + k] = threshold - num3 * 1.0 > double.Epsilon;
			}
		}
	}

	private sealed class MaskFiller
	{
		public ThresholdSampler Owner;

		public bool IsBinary;

		internal void CheckBinaryRange(Parallel.IndexRange range)
		{
			for (int y = range.Start; y < range.End; y++)
			{
				byte[] row = Owner.Source.GetRow(y);
				BitSet bits = Owner.OutputRows[y];
				for (int x = 0; x < row.Length; x++)
				{
					byte value = row[x];
					if (value > 0 && value < 255)
					{
						IsBinary = false;
						break;
					}
					// Black (0) becomes a set bit, matching the thresholding rule that dark pixels
					// are set.
					bits[x] = value == 0;
				}
			}
		}
	}

	private sealed class BlockStats
	{
		public int RowCount;

		public int ColumnCount;

		public ThresholdSampler Owner;

		public int[][] BlockMinima;

		public int BlockCount;

		internal void ComputeBlockRow(int blockY)
		{
			int top = blockY * 8;
			if (top + 8 >= RowCount)
			{
				top = RowCount - 8;
			}
			int firstRow = (top < 0) ? (-top) : 0;
			int min = 255;
			int max = 0;
			for (int blockX = 0; blockX < BlockCount; blockX++)
			{
				int left = blockX * 8;
				if (left + 8 >= ColumnCount)
				{
					left = ColumnCount - 8;
				}
				int firstColumn = (left < 0) ? (-left) : 0;
				int sum = 0;
				min = 255;
				max = 0;
				for (int y = firstRow; y < 8; y++)
				{
					byte[] row = Owner.Source.GetRow(top + y);
					for (int x = firstColumn; x < 8; x++)
					{
						int value = row[left + x] & 0xFF;
						sum += value;
						if (value < min)
						{
							min = value;
						}
						if (value > max)
						{
							max = value;
						}
					}
				}
				// Counts only the pixels actually read. For example, width 5 gives left -3, so 5
				// columns by 8 rows make 40 pixels.
				int count = (8 - firstColumn) * (8 - firstRow);
				int threshold;
				// Blocks whose range exceeds ContrastLimit use their mean. Flatter blocks take a
				// value from their extremes, so a dark block (max 40) gets 81 and a bright block
				// (min 210) gets 104.
				if (max - min > Owner.ContrastLimit)
				{
					threshold = sum / count;
				}
				else if (max < 50)
				{
					threshold = max * 2 + 1;
				}
				else if (min > 200)
				{
					threshold = min / 2 - 1;
				}
				else
				{
					threshold = min / 2;
				}
				BlockMinima[blockY][blockX] = threshold;
			}
		}
	}

	private sealed class SmoothingState
	{
		public int SourceRows;

		public int SourceColumns;

		public int BlockRows;

		public int BlockLines;

		public int[][] BlockThresholds;

		public ThresholdSampler Owner;

		public double[,] AveragedBlocks;

		public bool UseSmoothing;

		public double[,] SmoothedGrid;

		internal void SmoothRow(int blockY)
		{
			for (int blockX = 0; blockX < BlockRows; blockX++)
			{
				// Clamps the centre so the 5x5 window stays inside the block grid.
				int centerX = (blockX > 1) ? blockX : 2;
				centerX = (centerX < BlockRows - 2) ? centerX : (BlockRows - 3);
				int centerY = (blockY > 1) ? blockY : 2;
				centerY = (centerY < BlockLines - 2) ? centerY : (BlockLines - 3);
				int sum = 0;
				int count = 0;
				for (int k = -2; k <= 2; k++)
				{
					if (centerY + k >= 0 && centerX - 2 >= 0)
					{
						int[] row = BlockThresholds[centerY + k];
						sum += row[centerX - 2];
						sum += row[centerX - 1];
						sum += row[centerX];
						sum += row[centerX + 1];
						sum += row[centerX + 2];
						count += 5;
					}
				}
				// With factor above 1, the divisor stays 25 even when rows were skipped. With
				// factor 1, it uses the real count. A count of zero happens when there are fewer
				// than 5 block columns, and then the raw block threshold is kept.
				double divisor = 25.0;
				if (Owner.SubsampleFactor == 1)
				{
					divisor = count * 1.0;
				}
				double average = sum / divisor;
				if (count == 0)
				{
					AveragedBlocks[blockY, blockX] = BlockThresholds[blockY][blockX];
				}
				else
				{
					AveragedBlocks[blockY, blockX] = average;
				}
			}
		}

		internal void WriteSmoothedRow(int blockY)
		{
			int top = blockY * 8;
			if (top + 8 >= SourceRows)
			{
				top = SourceRows - 8;
			}
			for (int blockX = 0; blockX < BlockRows; blockX++)
			{
				int left = blockX * 8;
				if (left + 8 >= SourceColumns)
				{
					left = SourceColumns - 8;
				}
				double threshold = AveragedBlocks[blockY, blockX];
				if (UseSmoothing)
				{
					int gridX = blockX / Owner.SubsampleFactor;
					int gridY = blockY / Owner.SubsampleFactor;
					double smoothed = SmoothedGrid[gridY, gridX];
					// The blend of the two averages is rounded to a whole number, with halves
					// rounded away from zero.
					threshold = (int)Math.Round((threshold + smoothed) / 2.0, 0, MidpointRounding.AwayFromZero);
				}
				Owner.ApplyThreshold(top, left, threshold);
			}
		}
	}
}
