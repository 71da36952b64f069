internal enum Sampling
{
	Option0,
	Option1
}
