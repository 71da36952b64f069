/// <summary>
/// Members are written in hex; the names give the decimal value, for example 0x8004 is 32772.
/// </summary>
internal enum Flag2Set
{
	Option0,
	Code32772 = 0x8004,
	Code32776 = 0x8008,
	Code32784 = 0x8010
}
