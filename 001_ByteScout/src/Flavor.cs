/// <summary>
/// Byte-backed members valued 0 to 7 in declared order; default is General.
/// </summary>
internal enum Flavor : byte
{
	General,
	Left,
	Center,
	Right,
	Fill,
	Justify,
	CenterAcrossSelection,
	Distributed
}
