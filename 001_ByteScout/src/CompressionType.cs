internal enum CompressionType
{
	Option0,
	Option1,
	Option2,
	Option3
}
