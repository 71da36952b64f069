internal enum Scale2 : byte
{
	Option1 = 1,
	Option2,
	Option3
}
