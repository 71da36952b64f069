internal enum AlignMode
{
	Option0,
	Option1
}
