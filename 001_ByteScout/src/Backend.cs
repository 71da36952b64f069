internal enum Backend
{
	Option0,
	Option1,
	Option2,
	Option3
}
