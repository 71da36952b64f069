internal enum WriteMode
{
	Option0,
	Option1
}
