internal enum Rule
{
	Option0,
	Option1,
	Option2
}
