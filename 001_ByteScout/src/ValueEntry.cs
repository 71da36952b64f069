/// <summary>
/// Pairs a ushort code with an int value, both set by the constructor.
/// </summary>
internal class ValueEntry
{
	internal ushort Code;

	internal int Value;

	internal ValueEntry(ushort code, int value)
	{
		Code = code;
		Value = value;
	}
}
