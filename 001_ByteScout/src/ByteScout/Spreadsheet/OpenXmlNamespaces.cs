/*
 * Holds the namespace URIs used when reading and writing package parts, so callers compare against
 * and emit one shared string per namespace instead of literals.
 */
namespace Bytescout.Spreadsheet
{
    class OpenXmlNamespaces
    {
        public const string ContentTypesNamespace = "http://schemas.openxmlformats.org/package/2006/content-types";
        public const string PackageRelationshipsNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";
        public const string DocumentRelationshipsNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        /// <summary>
        /// SpreadsheetMainNamespace, WorkbookNamespace and WorksheetNamespace hold the same URI, so
        /// a check against any of them matches the same elements.
        /// </summary>
        public const string SpreadsheetMainNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        public const string WorkbookNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        public const string WorksheetNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

        public const string DrawingMainNamespace = "http://schemas.openxmlformats.org/drawingml/2006/main";
        public const string SpreadsheetDrawingNamespace = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";

        /// <summary>
        /// Both Excel2009 constants hold the same URI string, so either name matches the same
        /// elements.
        /// </summary>
        public const string Excel2009MainNamespace = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";
        public const string Excel2009ExtensionNamespace = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";
    }
}
