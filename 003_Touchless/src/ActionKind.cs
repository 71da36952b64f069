/// <summary>
/// Kind read and written by PdfEnumMapper (ActionKindToName, NameToActionKind). GoTo is what a
/// missing or unknown value reads as.
/// </summary>
internal enum ActionKind
{
	GoTo,
	Hover,
	Ignore,
	Merge,
	Field,
	File,
	Key,
	Link,
	Server,
	Group,
	Import,
	Find,
	Copy,
	Goto,
	Float
}
