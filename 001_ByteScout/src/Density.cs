internal enum Density : byte
{
	Option1 = 1,
	Option2,
	Option3,
	Option4,
	Option5
}
