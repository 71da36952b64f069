/// <summary>
/// Values read and written by AnnotationConverters.PhaseToName/NameToPhase.
/// </summary>
internal enum Phase2
{
	Unknown,
	SortedByName,
	SortedByDate
}
