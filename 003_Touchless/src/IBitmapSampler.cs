/// <summary>
/// A sampler that can tell whether its rows and columns may be read from several threads at once.
/// </summary>
internal interface IBitmapSampler
{
	bool IsThreadSafe { get; }
}
