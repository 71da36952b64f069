/// <summary>
/// Threshold helpers for 24-bit pixel data.
/// </summary>
internal static class ImageFilters
{
	/// <summary>
	/// Otsu's threshold over the first channel of each 3-byte pixel: the level 1..254 that
	/// maximizes the between-class variance of the histogram, or 0 when none is above zero.
	/// </summary>
	public static int ComputeOtsuThresholdFromBytes(byte[] pixels, int height, int width, int stride)
	{
		int[] histogram = new int[256];
		for (int i = 0; i < height; i++)
		{
			for (int j = 0; j < width * 3; j += 3)
			{
				histogram[pixels[i * stride + j]]++;
			}
		}
		int best = 0;
		float bestVariance = 0f;
		for (int level = 1; level < 255; level++)
		{
			float lowCount = 0f;
			float lowSum = 0f;
			float highCount = 0f;
			float highSum = 0f;
			for (int k = 0; k < 256; k++)
			{
				if (k <= level)
				{
					lowCount += histogram[k];
					lowSum += k * histogram[k];
				}
				else
				{
					highCount += histogram[k];
					highSum += k * histogram[k];
				}
			}
			float product = lowCount * highCount;
			if (product == 0f)
			{
				product = 1f;
			}
			float difference = lowSum * highCount - highSum * lowCount;
			float variance = difference * difference / product;
			if (variance > bestVariance)
			{
				best = level;
				bestVariance = variance;
			}
		}
		return best;
	}
}
