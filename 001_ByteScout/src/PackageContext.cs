/// <summary>
/// What the parts of a package need to know about the document being read or written.
/// </summary>
internal class PackageContext
{
	/// <summary>
	/// The document (its settings, progress and licence) that owns the workbook.
	/// </summary>
	internal CacheEvents Owner;

	/// <summary>
	/// The number of sheets being read or written, for progress reports.
	/// </summary>
	internal int SheetCount;
}
