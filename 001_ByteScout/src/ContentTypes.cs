/// <summary>
/// Holds, as compile-time constants, the MIME content types that an Open Packaging Conventions
/// package gives its parts in a spreadsheet-oriented Office Open XML file. Most are XML media types
/// ending in "+xml". A few name binary or non-XML payloads and have no such suffix.
/// </summary>
internal class ContentTypes
{
	public const string ActiveXContentType = "application/vnd.ms-office.activeX+xml";

	/// <summary>
	/// The binary form of an ActiveX control has no "+xml" suffix. Its XML description uses the
	/// type above.
	/// </summary>
	public const string ActiveXBinaryContentType = "application/vnd.ms-office.activeX";

	/// <summary>
	/// The entries from here through VolatileDependencies are the spreadsheetml part types, each
	/// under the openxmlformats-officedocument vendor tree.
	/// </summary>
	public const string CalcChainContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.calcChain+xml";

	public const string ChartsheetContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml";

	public const string CommentsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml";

	public const string ConnectionsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.connections+xml";

	public const string DialogsheetContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml";

	public const string DrawingContentType = "application/vnd.openxmlformats-officedocument.drawing+xml";

	public const string ExternalLinkContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.externalLink+xml";

	public const string SheetMetadataContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheetMetadata+xml";

	public const string PivotTableContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotTable+xml";

	public const string PivotCacheDefinitionContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheDefinition+xml";

	public const string PivotCacheRecordsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheRecords+xml";

	public const string QueryTableContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml";

	public const string SharedStringsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml";

	public const string RevisionHeadersContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.revisionHeaders+xml";

	public const string RevisionLogContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.revisionLog+xml";

	public const string UserNamesContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.userNames+xml";

	public const string TableSingleCellsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.tableSingleCells+xml";

	public const string StylesContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml";

	public const string TableContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml";

	public const string VolatileDependenciesContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.volatileDependencies+xml";

	/// <summary>
	/// The workbook's main part uses one of three types: this one for a normal workbook, the next
	/// for a template, or the ms-excel macro-enabled one. The three differ only in this string.
	/// </summary>
	public const string WorkbookContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";

	public const string TemplateContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml";

	public const string WorksheetContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";

	public const string MacroEnabledWorkbookContentType = "application/vnd.ms-excel.sheet.macroEnabled.main+xml";

	public const string ControlPropertiesContentType = "application/vnd.ms-excel.controlproperties+xml";

	/// <summary>
	/// The signature origin part has no "+xml" suffix and is not XML. The signature part that
	/// follows it is.
	/// </summary>
	public const string DigitalSignatureOriginContentType = "application/vnd.openxmlformats-package.digital-signature-origin";

	public const string DigitalSignatureXmlSignatureContentType = "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml";

	/// <summary>
	/// Core properties sit under the package namespace. Extended properties sit under the
	/// officedocument namespace.
	/// </summary>
	public const string CorePropertiesContentType = "application/vnd.openxmlformats-package.core-properties+xml";

	public const string ExtendedPropertiesContentType = "application/vnd.openxmlformats-officedocument.extended-properties+xml";

	/// <summary>
	/// The chart and diagram part types from here through DiagramStyle belong to the drawingml tree
	/// rather than spreadsheetml.
	/// </summary>
	public const string ChartContentType = "application/vnd.openxmlformats-officedocument.drawingml.chart+xml";

	public const string ChartShapesContentType = "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml";

	public const string DiagramColorsContentType = "application/vnd.openxmlformats-officedocument.drawingml.diagramColors+xml";

	public const string DiagramDataContentType = "application/vnd.openxmlformats-officedocument.drawingml.diagramData+xml";

	public const string DiagramLayoutContentType = "application/vnd.openxmlformats-officedocument.drawingml.diagramLayout+xml";

	public const string DiagramStyleContentType = "application/vnd.openxmlformats-officedocument.drawingml.diagramStyle+xml";

	public const string ThemeContentType = "application/vnd.openxmlformats-officedocument.theme+xml";

	public const string ThemeOverrideContentType = "application/vnd.openxmlformats-officedocument.themeOverride+xml";

	/// <summary>
	/// This type belongs to the presentationml tree, although the rest of the list is
	/// spreadsheet-related.
	/// </summary>
	public const string TableStylesContentType = "application/vnd.openxmlformats-officedocument.presentationml.tableStyles+xml";

	/// <summary>
	/// This is the type of relationship parts, which link a source part to its targets.
	/// </summary>
	public const string RelationshipsContentType = "application/vnd.openxmlformats-package.relationships+xml";

	public const string XmlContentType = "application/xml";

	/// <summary>
	/// A VML drawing has no "+xml" suffix, although the drawing type above has one.
	/// </summary>
	public const string VmlDrawingContentType = "application/vnd.openxmlformats-officedocument.vmlDrawing";

	/// <summary>
	/// The image types are plain registered media types with no vendor prefix.
	/// </summary>
	public const string PngContentType = "image/png";

	public const string JpegContentType = "image/jpeg";

	public const string EmfContentType = "image/x-emf";

	/// <summary>
	/// Printer settings and the VBA project are binary parts, so neither type ends in "+xml".
	/// </summary>
	public const string PrinterSettingsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings";

	public const string VbaProjectContentType = "application/vnd.ms-office.vbaProject";
}
