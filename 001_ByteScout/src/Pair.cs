internal enum Pair
{
	Option0,
	Option1
}
