/// <summary>
/// Byte-backed: Raw is 0, Formatted 1 and FormattedCurrency 2; default is Raw.
/// </summary>
internal enum Region2 : byte
{
	Raw,
	Formatted,
	FormattedCurrency
}
