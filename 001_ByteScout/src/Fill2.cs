internal enum Fill2 : byte
{
	Option0,
	Option1,
	Option2
}
