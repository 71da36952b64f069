internal enum Toggle2
{
	Option0,
	Option1
}
