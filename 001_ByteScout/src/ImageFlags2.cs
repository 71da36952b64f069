/// <summary>
/// Each member is a single bit, so members combine with bitwise OR; None is the empty set.
/// </summary>
[System.Flags]
internal enum ImageFlags2
{
	None = 0,
	Flag1 = 1,
	Flag2 = 2,
	Flag4 = 4,
	Flag8 = 8,
	Flag16 = 0x10,
	Flag32 = 0x20,
	Flag64 = 0x40,
	Flag128 = 0x80,
	Flag256 = 0x100,
	Flag512 = 0x200,
	Flag1024 = 0x400,
	Flag2048 = 0x800,
	Flag4096 = 0x1000,
	Flag8192 = 0x2000,
	Flag16384 = 0x4000,
	Flag32768 = 0x8000
}
