/// <summary>
/// Values read and written by AnnotationConverters.ScaleToName/NameToScale.
/// </summary>
internal enum ReferenceDescriptor
{
	Default,
	AppearancePriority,
	StreamPriority,
	AcrobatPriority
}
