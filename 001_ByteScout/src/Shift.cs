/// <summary>
/// Four members valued 0 to 3; default(Shift) is _39All.
/// </summary>
internal enum Shift
{
	_39All,
	_39FiveDigits,
	Moi,
	_MoiFiveDigits
}
