internal enum Edge2
{
	Option0,
	Option1,
	Option2
}
