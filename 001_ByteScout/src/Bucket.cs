/// <summary>
/// Four members valued 0 to 3 in declared order; default is Odd.
/// </summary>
internal enum Bucket
{
	Odd,
	Even,
	Encode,
	Any
}
