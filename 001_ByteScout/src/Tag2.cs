/// <summary>
/// Members are written in hex; the names give the decimal value, for example 0x6801 is 26625.
/// </summary>
internal enum Tag2
{
	Option0 = 0,
	Code26625 = 0x6801,
	Code26126 = 0x660E,
	Code26127 = 0x660F,
	Code26128 = 0x6610
}
