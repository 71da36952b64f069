/// <summary>
/// Clears isolated set pixels from the bit rows that ThresholdSampler builds. InitializeBlocks runs
/// the base thresholding first, then ClearFlatRegions. That step builds an integral image over the
/// finished rows and visits each row in parallel. A set pixel is cleared when the box sum over its
/// square window is no more than Threshold. The base constructor already calls InitializeBlocks,
/// using the field initializer values. Changing WindowRadius or Sensitivity afterwards has no
/// effect until InitializeBlocks runs again.
/// </summary>
internal class OrderedDitherSampler : ThresholdSampler
{
	private int windowRadius = 6;

	private float sensitivity = 0.3f;

	public int WindowRadius
	{
		get
		{
			return windowRadius;
		}
		set
		{
			windowRadius = value;
		}
	}

	public float Sensitivity
	{
		get
		{
			return sensitivity;
		}
		set
		{
			sensitivity = value;
		}
	}

	public OrderedDitherSampler(ISampleSource source, int contrastLimit)
		: base(source, contrastLimit)
	{
	}

	protected override void InitializeBlocks()
	{
		base.InitializeBlocks();
		ClearFlatRegions();
	}

	private void ClearFlatRegions()
	{
		NeighborhoodState state = new NeighborhoodState();
		state.Owner = this;
		state.Radius = WindowRadius;
		state.SourceWidth = Source.Width;
		int num = Source.Height;
		// The integral is built before any row is changed, so pixels cleared by other threads do
		// not affect this pass's sums.
		state.NeighborhoodIntegral = IntegralImage.BuildIntegralImage(this, state.SourceWidth, num);
		state.WindowSize = 2 * state.Radius + 1;
		// With the defaults, radius 6 gives a 13x13 window, and the threshold is 0.3 * 169 = 50.7.
		state.Threshold = Sensitivity * (state.WindowSize * state.WindowSize);
		state.Step = 1;
		// Only rows and columns at least Radius away from every edge are visited, so border pixels
		// stay as the base produced them.
		Parallel.ParallelFor(state.Radius, num - state.Radius, state.ClearSimilarPixels);
	}

	private sealed class NeighborhoodState
	{
		public OrderedDitherSampler Owner;

		public int Radius;

		public int[][] NeighborhoodIntegral;

		public int WindowSize;

		public float Threshold;

		public int Step;

		public int SourceWidth;

		public void ClearSimilarPixels(int y)
		{
			BitSet row = Owner.ReadColumn(y);
			for (int i = Radius; i < SourceWidth - Radius; i += Step)
			{
				if (row[i])
				{
					double num = IntegralImage.BoxSum(NeighborhoodIntegral, i - Radius, y - Radius, WindowSize, WindowSize);
					if (num <= Threshold)
					{
						row[i] = false;
					}
				}
			}
		}
	}
}
