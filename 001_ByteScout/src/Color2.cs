/// <summary>
/// The type of a cell formula in a sheet part (the t attribute of an f element): normal, array,
/// data table or shared. The lower-case members are the picture kinds that
/// ColorUtility.ParseDrawingAnchorKind reads from a file extension.
/// </summary>
internal enum Color2
{
	Normal,
	Array,
	DataTable,
	Shared,
	jpeg,
	png,
	jpg,
	gif
}
