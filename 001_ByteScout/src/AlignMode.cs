/// <summary>
/// Whether a style filter removes the matching text (Exclude) or keeps only it (Include).
/// </summary>
internal enum AlignMode
{
	Exclude,
	Include
}
