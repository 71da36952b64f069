internal partial class Type1FontMetricsProvider
{
	/// <summary>
	/// The table Metrics builds on its first read; shared by every instance.
	/// </summary>
	private static FontMetrics timesBoldMetrics;
}
