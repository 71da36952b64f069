using System;

/// <summary>
/// Approximate comparison used by the detectors and decoders.
/// </summary>
internal static class Tolerance
{
	/// <summary>
	/// True when value lies within tolerance of expected, ends included: IsWithin(1.05f, 1f,
	/// 0.1f) is true, IsWithin(1.2f, 1f, 0.1f) is false.
	/// </summary>
	public static bool IsWithin(float value, float expected, float tolerance)
	{
		return Math.Abs(value - expected) <= tolerance;
	}
}
