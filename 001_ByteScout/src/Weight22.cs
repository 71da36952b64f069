internal enum Weight22 : byte
{
	Option1 = 1,
	Option2,
	Option3,
	Option4
}
