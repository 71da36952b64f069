/// <summary>
/// A flags enum with no zero member. Flag3 is 3, the OR of Flag1 and Flag2, not a bit of its own,
/// and the bits 0x4, 0x800, 0x40000 and 0x80000 have no name.
/// </summary>
[System.Flags]
internal enum ProcessFlags
{
	Flag1 = 1,
	Flag2 = 2,
	Flag3 = 3,
	Flag8 = 8,
	Flag16 = 0x10,
	Flag32 = 0x20,
	Flag64 = 0x40,
	Flag128 = 0x80,
	Flag256 = 0x100,
	Flag512 = 0x200,
	Flag1024 = 0x400,
	Flag4096 = 0x1000,
	Flag8192 = 0x2000,
	Flag16384 = 0x4000,
	Flag32768 = 0x8000,
	Flag65536 = 0x10000,
	Flag131072 = 0x20000,
	Flag1048576 = 0x100000,
	Flag2097152 = 0x200000
}
