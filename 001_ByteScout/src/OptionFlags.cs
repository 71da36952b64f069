/// <summary>
/// Bit flags that combine with OR; Flag512Alias repeats 0x200, so both names set the same bit.
/// </summary>
[System.Flags]
internal enum OptionFlags
{
	None = 0,
	Flag1 = 1,
	Flag2 = 2,
	Flag4 = 4,
	Flag256 = 0x100,
	Flag512 = 0x200,
	Flag512Alias = 0x200
}
