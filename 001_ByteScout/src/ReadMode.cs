internal enum ReadMode
{
	Option0,
	Option1
}
