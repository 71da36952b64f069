/// <summary>
/// An entry of a JBIG2 code table segment (see <see cref="TableSegment"/>). The first commit holds the
/// segment that keeps these entries but no code that reads them, so the class has no members yet.
/// </summary>
internal class TableEntry {
}
