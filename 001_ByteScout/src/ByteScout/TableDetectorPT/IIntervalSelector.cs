namespace Bytescout.TableDetectorPT
{
	/// <summary>
	/// Gives the two ends of an interval stored in an <see cref="IntervalTree{T, TKey}"/>.
	/// </summary>
	internal interface IIntervalSelector<T, TKey>
	{
		TKey GetStart(T interval);

		TKey GetEnd(T interval);
	}
}
