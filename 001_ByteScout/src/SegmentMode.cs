internal enum SegmentMode
{
	Option0,
	Option1,
	Option2
}
