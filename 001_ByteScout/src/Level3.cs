internal enum Level3
{
	Option0,
	Option1,
	Option24 = 24
}
