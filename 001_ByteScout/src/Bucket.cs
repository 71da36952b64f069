internal enum Bucket
{
	Option0,
	Option1,
	Option2,
	Option3
}
