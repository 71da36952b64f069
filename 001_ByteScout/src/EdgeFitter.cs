/// <summary>
/// Fits a four-cornered outline around a shape from six sample points gathered by Add. FitBounds
/// turns pairs of opposite samples into three step vectors. It then walks four anchors outward from
/// samples 0 and 3 through RefineAnchor, which at each step moves to whichever of nine nearby
/// offsets ScoreAt rates highest. ScoreAt rewards spots whose surrounding averages sit far from
/// mid-grey. Add must be called six times before FitBounds, which reads Samples[0] to Samples[5].
/// </summary>
internal class EdgeFitter
{
	public float WeightSum;

	/// <summary>
	/// Fixed at six entries, so a seventh Add throws IndexOutOfRangeException.
	/// </summary>
	public FloatPoint[] Samples;

	private int sampleCount;

	/// <summary>
	/// Index 0 is the zero offset, followed by the eight surrounding unit offsets in rotational
	/// order.
	/// </summary>
	private static readonly Direction2[] Offsets = new Direction2[9]
	{
		new Direction2(0f, 0f),
		new Direction2(1f, 0f),
		new Direction2(1f, 1f),
		new Direction2(0f, 1f),
		new Direction2(-1f, 1f),
		new Direction2(-1f, 0f),
		new Direction2(-1f, -1f),
		new Direction2(0f, -1f),
		new Direction2(1f, -1f)
	};

	public EdgeFitter()
	{
		WeightSum = 0f;
		Samples = new FloatPoint[6];
		sampleCount = 0;
	}

	public void Add(float weight, FloatPoint point)
	{
		WeightSum += weight;
		Samples[sampleCount++] = point;
	}

	public Quad FitBounds(BitmapAnalyzer analyzer, float scale)
	{
		// Opposite samples are divided by 12, so S0=(24,0) and S3=(0,0) give step (2,0) and radius
		// 2.
		Direction2 step = (Samples[0] - Samples[3]) / 12f;
		// Perpendicular scaled by 2/√3 ≈ 1.155, so a step of (2,0) gives a normal of length about
		// 2.31.
		Direction2 normal = step.Perpendicular * (2f / (float)System.Math.Sqrt(3.0));
		Direction2 firstStep = (Samples[1] - Samples[4]) / 12f;
		Direction2 secondAxis = (Samples[2] - Samples[5]) / 12f;
		Direction2 firstAxis = firstStep;
		float radius = step.Length;
		FloatPoint cornerA = Samples[0];
		FloatPoint cornerB = Samples[3];
		FloatPoint cornerC = Samples[0];
		FloatPoint cornerD = Samples[3];
		if (!RefineAnchor(analyzer, ref cornerA, firstAxis, step, firstAxis, secondAxis, radius, 16, scale))
		{
			cornerA = Samples[0] + firstAxis * 16f;
		}
		if (!RefineAnchor(analyzer, ref cornerB, secondAxis, step, firstAxis, secondAxis, radius, 16, scale))
		{
			cornerB = Samples[3] + secondAxis * 16f;
		}
		if (!RefineAnchor(analyzer, ref cornerC, -secondAxis, step, firstAxis, secondAxis, radius, 16, scale))
		{
			cornerC = Samples[0] - secondAxis * 16f;
		}
		if (!RefineAnchor(analyzer, ref cornerD, -firstAxis, step, firstAxis, secondAxis, radius, 16, scale))
		{
			cornerD = Samples[3] - firstAxis * 16f;
		}
		// Each corner is shifted by half a step or one and a half steps along step, and by half a
		// normal sideways, widening the outline past the refined anchors.
		return new Quad(cornerD - step * 0.5f - normal * 0.5f, cornerC + step * 1.5f - normal * 0.5f, cornerB - step * 0.5f + normal * 0.5f, cornerA + step * 1.5f + normal * 0.5f);
	}

	public bool RefineAnchor(BitmapAnalyzer analyzer, ref FloatPoint anchor, Direction2 direction, Direction2 axis0, Direction2 axis1, Direction2 axis2, float radius, int iterations, float scale)
	{
		Direction2 rotated = direction.Normalized;
		for (int iteration = 0; iteration < iterations; iteration++)
		{
			// The anchor advances by the unscaled direction first; only the search offsets are
			// scaled by radius*scale.
			FloatPoint next = anchor + direction;
			anchor = next;
			float bestScore = 0f;
			Direction2 bestOffset = Offsets[0];
			float[] scores = new float[45];
			int scoreCount = 0;
			Direction2[] offsets = Offsets;
			foreach (Direction2 offset in offsets)
			{
				float score = ScoreAt(analyzer, anchor + offset * (radius * scale), radius, axis0, axis1, axis2);
				scores[scoreCount++] = score;
				// Strict greater-than keeps the earliest of equal scores, and because bestScore
				// starts at 0, all-zero scores leave the anchor where the advance put it.
				if (score > bestScore)
				{
					bestScore = score;
					bestOffset = offset * (radius * scale);
				}
			}
			anchor += bestOffset;
		}
		return true;
	}

	private float ScoreAt(BitmapAnalyzer analyzer, FloatPoint point, float radius, Direction2 axis0, Direction2 axis1, Direction2 axis2)
	{
		float center = analyzer.ComputeAverageSample(point, radius);
		float value = center;
		float threshold = 0.5f;
		// Folding values below 0.5 to 1-v measures distance from mid-grey for dark and light
		// alike, e.g. 0.2 becomes 0.8.
		if (value < threshold)
		{
			center = 1f - center;
		}
		float plus0 = analyzer.ComputeAverageSample(point + axis0, radius);
		if (plus0 < 0.5f)
		{
			plus0 = 1f - plus0;
		}
		float plus1 = analyzer.ComputeAverageSample(point + axis1, radius);
		if (plus1 < 0.5f)
		{
			plus1 = 1f - plus1;
		}
		float plus2 = analyzer.ComputeAverageSample(point + axis2, radius);
		if (plus2 < 0.5f)
		{
			plus2 = 1f - plus2;
		}
		float minus0 = analyzer.ComputeAverageSample(point - axis0, radius);
		if (minus0 < 0.5f)
		{
			minus0 = 1f - minus0;
		}
		float minus1 = analyzer.ComputeAverageSample(point - axis1, radius);
		if (minus1 < 0.5f)
		{
			minus1 = 1f - minus1;
		}
		float minus2 = analyzer.ComputeAverageSample(point - axis2, radius);
		if (minus2 < 0.5f)
		{
			minus2 = 1f - minus2;
		}
		// With samples in 0..1, each folded term is at least 0.5, so the sum of seven squares lies
		// between 1.75 and 7.
		return center * center + plus0 * plus0 + plus1 * plus1 + plus2 * plus2 + minus0 * minus0 + minus1 * minus1 + minus2 * minus2;
	}
}
