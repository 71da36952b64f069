internal enum Endian
{
	Option0,
	Option1,
	Option2
}
