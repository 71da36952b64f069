internal enum VerticalAlignment2
{
	Top,
	Center,
	Bottom
}
