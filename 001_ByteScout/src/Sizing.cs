/// <summary>
/// Values read and written by AnnotationConverters.SizingToName/NameToSizing.
/// </summary>
internal enum Sizing
{
	Unknown,
	Leaf,
	Link,
	Stamp
}
