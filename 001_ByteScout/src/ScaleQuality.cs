internal enum ScaleQuality
{
	Option0,
	Option1
}
