/*
 * Builds a workbook from an XML spreadsheet document that has a fixed set of namespace prefixes. A
 * constructor loads the whole document into memory and rejects it unless the root element is
 * "atom:spreadsheet". ReadSheet then reads the document properties and the workbook lock flags. It
 * builds a dictionary of cell styles keyed by id. It then calls ReadRow once per sheet node, and
 * ReadRow fills that worksheet's print options, rows, cells, merged ranges and values. ApplyStyle
 * copies a parsed style onto whichever row, column, cell or range object it is given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using Bytescout.Spreadsheet;

/// <summary>
/// Loads a workbook from an XML spreadsheet document.
/// </summary>
internal class XmlSheetLoader : IDisposable
{
    /// <summary>
    /// The fully parsed document. The constructor fills it, and every later XPath query in
    /// ReadSheet and ReadRow runs against it.
    /// </summary>
    private readonly XmlDocument _doc;
    /// <summary>
    /// Maps the prefixes used in every XPath expression below to their namespaces. A query that
    /// uses a prefix not registered here throws an XPathException.
    /// </summary>
    private XmlNamespaceManager _xmlnsManager;

    /// <summary>
    /// Loads the document from a path and sets up the prefix map. The stream constructor below
    /// repeats the same steps.
    /// </summary>
    public XmlSheetLoader( string fileName )
    {
        _doc = new XmlDocument();
        // With no resolver, Load does not fetch external DTDs or entities that the document refers
        // to.
        _doc.XmlResolver = null;
        _doc.Load( fileName );
        // The check compares the qualified name literally, prefix included. A document that binds
        // the same namespace to another prefix is rejected, and so is an empty document with no
        // root element.
        if ( _doc.DocumentElement?.Name != "atom:spreadsheet" )
        {
            throw new SpreadsheetException( "The file is incorrect." );
        }

        // Registered only after the root check passes, so a rejected file never reaches any query.
        _xmlnsManager = new XmlNamespaceManager( _doc.NameTable );
        _xmlnsManager.AddNamespace( "atom", "http://schemas.bytescout.com/spreadsheet/atom" );
        _xmlnsManager.AddNamespace( "ev", "http://schemas.bytescout.com/spreadsheet/extendedvalues" );
        _xmlnsManager.AddNamespace( "common", "http://schemas.bytescout.com/spreadsheet/common" );
        _xmlnsManager.AddNamespace( "rd", "http://schemas.bytescout.com/spreadsheet/row/definition" );
        _xmlnsManager.AddNamespace( "id", "http://schemas.bytescout.com/spreadsheet/icon/definition" );
    }

    /// <summary>
    /// Same as the path constructor, but reads the whole stream as text first. This reader decodes
    /// as UTF-8 unless the stream starts with a byte order mark for another encoding.
    /// </summary>
    public XmlSheetLoader( Stream stream )
    {
        _doc = new XmlDocument();
        _doc.XmlResolver = null;
        var reader = new StreamReader( stream, Encoding.UTF8 );
        _doc.LoadXml( reader.ReadToEnd() );
        if ( _doc.DocumentElement?.Name != "atom:spreadsheet" )
        {
            throw new SpreadsheetException( "The file is incorrect." );
        }

        _xmlnsManager = new XmlNamespaceManager( _doc.NameTable );
        _xmlnsManager.AddNamespace( "atom", "http://schemas.bytescout.com/spreadsheet/atom" );
        _xmlnsManager.AddNamespace( "ev", "http://schemas.bytescout.com/spreadsheet/extendedvalues" );
        _xmlnsManager.AddNamespace( "common", "http://schemas.bytescout.com/spreadsheet/common" );
        _xmlnsManager.AddNamespace( "rd", "http://schemas.bytescout.com/spreadsheet/row/definition" );
        _xmlnsManager.AddNamespace( "id", "http://schemas.bytescout.com/spreadsheet/icon/definition" );
    }

    /// <summary>
    /// Nothing to release: all state is the in-memory document, and the constructors do not keep
    /// the source stream or file open.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Reads the loaded XML document into a workbook.
    /// </summary>
    /// <param name="options">Cache events passed to the workbook.</param>
    /// <returns>Workbook with data.</returns>
    public Workbook ReadSheet( CacheEvents options )
    {
        // The workbook is filled in order: properties, lock flags, styles, then sheets. Styles
        // must exist before any sheet is read, because ReadRow looks them up by id.
        var workbook = new Workbook( options );

        // Each property takes the inner text of one child node. A missing child leaves that
        // property null rather than failing.
        var spreadsheetProperties = _doc.SelectSingleNode( @"//atom:spreadsheetProperties", _xmlnsManager );
        if ( spreadsheetProperties != null )
        {
            workbook.DocumentProperties.Title = spreadsheetProperties.SelectSingleNode( ResourceStrings.DecodeString( "", 61649 ), _xmlnsManager )?.InnerText;
            workbook.DocumentProperties.Subject = spreadsheetProperties.SelectSingleNode( ResourceStrings.DecodeString( "", 63173 ), _xmlnsManager )?.InnerText;
            workbook.DocumentProperties.Author = spreadsheetProperties.SelectSingleNode( ResourceStrings.DecodeString( "", 61405 ), _xmlnsManager )?.InnerText;
            workbook.DocumentProperties.Keywords = spreadsheetProperties.SelectSingleNode( ResourceStrings.DecodeString( "", 61957 ), _xmlnsManager )?.InnerText;
            workbook.DocumentProperties.Comments = spreadsheetProperties.SelectSingleNode( ResourceStrings.DecodeString( "", 59664 ), _xmlnsManager )?.InnerText;
            workbook.DocumentProperties.LastSavedBy = spreadsheetProperties.SelectSingleNode( ResourceStrings.DecodeString( "", 60086 ), _xmlnsManager )?.InnerText;
            // A missing or empty creation time becomes the fixed date from ParseDate instead of
            // throwing.
            workbook.DocumentProperties.CreatedTime = ParseDate( spreadsheetProperties.SelectSingleNode( ResourceStrings.DecodeString( "", 59274 ), _xmlnsManager )?.InnerText );
        }

        var pageSetup = _doc.SelectSingleNode( @"//atom:pageSetup", _xmlnsManager );
        if ( pageSetup != null )
        {
            // Missing, empty or unparsable flags come back from ParseBoolean as false.
            workbook.LockStructure = ParseBoolean( pageSetup.SelectSingleNode( ResourceStrings.DecodeString( "", 62127 ), _xmlnsManager )?.InnerText );
            workbook.LockWindows = ParseBoolean( pageSetup.SelectSingleNode( ResourceStrings.DecodeString( "", 57867 ), _xmlnsManager )?.InnerText );
        }

        // Styles
        var styles = new Dictionary<string, CellStyle>();
        // Styles are processed in document order. Each one may inherit from a parent style and
        // from the "XF0" default, but only from styles that appear earlier in the document.
        var styleNodes = _doc.SelectNodes( @"//atom:style", _xmlnsManager );
        if ( styleNodes != null )
        {
            // Stays null until the style named "XF0" has been processed. Styles that come before
            // it get no default fallbacks.
            CellStyle defaultStyle = null;

            foreach ( XmlNode item in styleNodes )
            {
                var style = new CellStyle();

                style.Name = item.Attributes?[ "id" ]?.Value;
                style.NumberFormat = item.Attributes?[ "base" ]?.Value;

                var parentStyleKey = item.Attributes?[ "parentStyle" ]?.Value;
                CellStyle parentStyle = null;
                if ( parentStyleKey != null )
                {
                    // The lookup only finds parents added earlier in this loop. An unknown or
                    // later-defined parent leaves parentStyle null, and the style then falls back
                    // to the default.
                    styles.TryGetValue( parentStyleKey, out parentStyle );
                }

                // Priority is the style's own alignment node, then the parent's alignment, then
                // the default's. Inside an alignment node, each missing attribute is taken from
                // the default style, not from the parent.
                var alignment = item.SelectSingleNode( @".//atom:alignment", _xmlnsManager );
                if ( alignment != null )
                {
                    style.Alignment = new CellAlignment(
                        alignment.Attributes?[ "verticalAlignment" ]?.Value ?? defaultStyle?.Alignment.VerticalPosition.ToString(),
                        alignment.Attributes?[ "horizontalAlignment" ]?.Value ?? defaultStyle?.Alignment.HorizontalPosition.ToString(),
                        alignment.Attributes?[ ResourceStrings.DecodeString( "", 61854 ) ]?.Value ?? defaultStyle?.Alignment.IndentLevel.ToString(),
                        alignment.Attributes?[ "wrapText" ]?.Value ?? defaultStyle?.Alignment.WrapText.ToString() );
                }
                else if ( parentStyle != null )
                {
                    style.Alignment = parentStyle.Alignment;
                }
                else
                {
                    style.Alignment = defaultStyle?.Alignment;
                }

                // Any border child replaces the inherited borders as a whole list. There is no
                // per-side merge with the parent.
                var border = item.SelectNodes( @"atom:border", _xmlnsManager );
                if ( border != null && border.Count > 0 )
                {
                    style.Borders = new List<CellBorder>();
                    foreach ( XmlNode borderItem in border )
                    {
                        var bd = new CellBorder(
                            borderItem.Attributes?[ "position" ]?.Value,
                            borderItem.Attributes?[ "lineStyle" ]?.Value,
                            borderItem.Attributes?[ "lineThickness" ]?.Value,
                            borderItem.Attributes?[ "color" ]?.Value );
                        style.Borders.Add( bd );
                    }
                }
                else if ( parentStyle?.Borders != null )
                {
                    style.Borders = parentStyle.Borders;
                }
                else
                {
                    style.Borders = defaultStyle?.Borders;
                }

                var font = item.SelectSingleNode( @"atom:font", _xmlnsManager );
                if ( font != null )
                {
                    // Attributes missing here are filled from the default style's font. The colour
                    // becomes black when there is no default, so the CellFont constructor always
                    // gets a colour string.
                    style.Font = new CellFont(
                        font.Attributes?[ "name" ]?.Value ?? defaultStyle?.Font.FontName,
                        font.Attributes?[ "charSet" ]?.Value ?? defaultStyle?.Font.CharSet.ToString(),
                        font.Attributes?[ ResourceStrings.DecodeString( "", 59471 ) ]?.Value ?? defaultStyle?.Font.Notes,
                        font.Attributes?[ "size" ]?.Value ?? defaultStyle?.Font.FontSize.ToString( CultureInfo.InvariantCulture ),
                        font.Attributes?[ "color" ]?.Value ?? ColorTranslator.ToHtml( defaultStyle?.Font.FontColor ?? Color.Black ),
                        font.Attributes?[ "bold" ]?.Value ?? defaultStyle?.Font.Bold.ToString(),
                        font.Attributes?[ "italic" ]?.Value ?? defaultStyle?.Font.Italic.ToString(),
                        font.Attributes?[ "underline" ]?.Value ?? defaultStyle?.Font.Underline.ToString() );

                    // Covers a font with no name anywhere in the chain, for example before "XF0"
                    // exists: the workbook's default font name is used.
                    if ( string.IsNullOrEmpty( style.Font.FontName ) )
                    {
                        style.Font.FontName = workbook.DefaultFont.Name;
                    }
                    // A size that ends up as zero, such as one with no size attribute and no
                    // default style, is replaced by the workbook default font size.
                    if ( style.Font.FontSize == 0.0f )
                    {
                        style.Font.FontSize = workbook.DefaultFont.Size;
                    }
                }
                else if ( parentStyle?.Font != null )
                {
                    style.Font = parentStyle.Font;
                }
                else
                {
                    style.Font = defaultStyle?.Font;
                }

                var fill = item.SelectSingleNode( @"atom:fill", _xmlnsManager );
                // A fill element with no attributes counts as absent, and the style inherits the
                // fill as if the element were missing.
                if ( fill?.Attributes.Count > 0 )
                {
                    // The fallbacks cross over: a missing backColor takes the default style's
                    // ForegroundColor (white if none), and a missing foreColor takes its
                    // BackgroundColor (black if none).
                    style.Fill = new CellFill(
                        fill.Attributes[ "backColor" ]?.Value ?? ColorTranslator.ToHtml( defaultStyle?.Fill?.ForegroundColor ?? Color.White ),
                        fill.Attributes[ "foreColor" ]?.Value ?? ColorTranslator.ToHtml( defaultStyle?.Fill?.BackgroundColor ?? Color.Black ),
                        fill.Attributes[ "fillPattern" ]?.Value ?? defaultStyle?.Fill?.Pattern.ToString() );
                }
                else if ( parentStyle?.Fill != null )
                {
                    style.Fill = parentStyle.Fill;
                }
                else
                {
                    style.Fill = defaultStyle?.Fill;
                }

                // Whatever lands in Comment is read by ReadRow as a format name. ParseBorderStyle
                // maps it to a kind, or the raw text is used as the cell's number format.
                var numberFormat = item.SelectSingleNode( @"atom:numberFormat", _xmlnsManager );
                if ( numberFormat != null )
                {
                    style.Comment = numberFormat.Value;
                }
                else if ( parentStyle?.Comment != null )
                {
                    style.Comment = parentStyle.Comment;
                }
                else
                {
                    style.Comment = defaultStyle?.Comment;
                }

                // Dictionary.Add throws on a repeated id, and it also throws on a style with no id
                // attribute, so every style node needs a unique id.
                styles.Add( style.Name, style );
                // Every style after this point uses "XF0" as its default. The "XF0" style itself
                // was built before it became the default.
                if ( style.Name == "XF0" )
                {
                    defaultStyle = style;
                }
            }
        }

        // Sheets
        var sheetNodes = _doc.SelectNodes( @"//atom:sheet", _xmlnsManager );
        if ( sheetNodes == null )
        {
            throw new SpreadsheetException( "The file has no any sheet." );
        }

        // One worksheet is added per sheet node, in document order, and ReadRow fills the new
        // sheet straight away.
        for ( var i = 0; i < sheetNodes.Count; i++ )
        {
            ReadRow( workbook, sheetNodes[ i ], workbook.Sheets.Add(), styles );
        }

        return workbook;
    }

    /// <summary>
    /// Reads one sheet node into the given worksheet. It handles the name, print settings, layout,
    /// column entries, rows and cells, in that order. Style ids on rows and cells must exist in the
    /// styles dictionary built by ReadSheet.
    /// </summary>
    public void ReadRow( Workbook workbook, XmlNode sheetNode, Worksheet worksheet, Dictionary<string, CellStyle> styles )
    {
        var attrs = sheetNode.Attributes;
        if ( attrs != null )
        {
            var attr = attrs[ "name" ];
            // A sheet with no name attribute keeps the name the workbook gave it when it was
            // added.
            string name = ( attr != null ) ? attr.Value : null;
            if ( name != null )
            {
                worksheet.Name = name;
            }
        }

        // Every crop measurement is multiplied by 72 before it is stored, so 0.75 becomes 54. A
        // value that is not an invariant-culture number throws FormatException.
        var cp = sheetNode.SelectSingleNode( @".//atom:cropProperties", _xmlnsManager );
        if ( cp != null )
        {
            var top = cp.SelectSingleNode( @".//common:top", _xmlnsManager );
            if ( top != null )
            {
                worksheet.PrintOptions.MarginTop = double.Parse( top.Value, CultureInfo.InvariantCulture ) * 72;
            }

            var bottom = cp.SelectSingleNode( @".//common:bottom", _xmlnsManager );
            if ( bottom != null )
            {
                worksheet.PrintOptions.MarginBottom = double.Parse( bottom.Value, CultureInfo.InvariantCulture ) * 72;
            }

            // Four attributes of this node are read, each optional. The first two go to the left
            // and right padding, and the other two go to the left and right margins.
            var marginNode = cp.SelectSingleNode( ResourceStrings.DecodeString( "", 61490 ), _xmlnsManager );
            if ( marginNode != null )
            {
                var header = marginNode.Attributes?[ ResourceStrings.DecodeString( "", 58498 ) ]?.Value;
                if ( header != null )
                {
                    worksheet.PrintOptions.PaddingLeft = double.Parse( header, CultureInfo.InvariantCulture ) * 72;
                }

                var footer = marginNode.Attributes?[ ResourceStrings.DecodeString( "", 61169 ) ]?.Value;
                if ( footer != null )
                {
                    worksheet.PrintOptions.PaddingRight = double.Parse( footer, CultureInfo.InvariantCulture ) * 72;
                }

                var left = marginNode.Attributes?[ ResourceStrings.DecodeString( "", 62151 ) ]?.Value;
                if ( left != null )
                {
                    worksheet.PrintOptions.MarginLeft = double.Parse( left, CultureInfo.InvariantCulture ) * 72;
                }

                var right = marginNode.Attributes?[ ResourceStrings.DecodeString( "", 59949 ) ]?.Value;
                if ( right != null )
                {
                    worksheet.PrintOptions.MarginRight = double.Parse( right, CultureInfo.InvariantCulture ) * 72;
                }
            }
        }

        // Only the presence of the node matters. When it is absent, ShowHeader keeps its previous
        // value rather than being set to false.
        if ( sheetNode.SelectSingleNode( @".//common:gridLines", _xmlnsManager ) != null )
        {
            worksheet.PrintOptions.ShowHeader = true;
        }

        // Each value is parsed as an int and then cast without overflow checks. For example,
        // "65537" becomes 1 and "-1" becomes 65535 in a ushort.
        var rasterNode = sheetNode.SelectSingleNode( @".//common:raster", _xmlnsManager );
        if ( rasterNode != null )
        {
            var fitToPagesY = rasterNode.SelectSingleNode( @".//common:fit-to-pages-y", _xmlnsManager );
            if ( fitToPagesY != null )
            {
                worksheet.PrintOptions.TopOffset = ( ushort )int.Parse( fitToPagesY.InnerText, CultureInfo.InvariantCulture );
            }

            var fitToPagesX = rasterNode.SelectSingleNode( @".//common:fit-to-pages-x", _xmlnsManager );
            if ( fitToPagesX != null )
            {
                worksheet.PrintOptions.LeftOffset = ( ushort )int.Parse( fitToPagesX.InnerText, CultureInfo.InvariantCulture );
            }

            var firstPageNumber = rasterNode.SelectSingleNode( @".//common:first-page-number", _xmlnsManager );
            if ( firstPageNumber != null )
            {
                worksheet.PrintOptions.Angle = ( short )int.Parse( firstPageNumber.InnerText, CultureInfo.InvariantCulture );
            }

            var numberOfCopies = rasterNode.SelectSingleNode( @".//common:number-of-copies", _xmlnsManager );
            if ( numberOfCopies != null )
            {
                worksheet.PrintOptions.LineWeight = ( ushort )int.Parse( numberOfCopies.InnerText, CultureInfo.InvariantCulture );
            }
        }

        // The text is parsed as an int and then cast to uint, so a negative zoom wraps to a very
        // large scale.
        var zoomNode = sheetNode.SelectSingleNode( ResourceStrings.DecodeString( "", 58480 ), _xmlnsManager );
        if ( zoomNode != null )
        {
            worksheet.Layout.VerticalScale = ( uint )int.Parse( zoomNode.InnerText, CultureInfo.InvariantCulture );
        }

        var exceptRowsNode = sheetNode.SelectSingleNode( @".//common:exceptrows", _xmlnsManager );
        if ( exceptRowsNode != null )
        {
            // Only the presence of the node matters, and it can only clear Bold, never set it.
            worksheet.Layout.Bold = false;
        }

        var sheetColumn = sheetNode.SelectSingleNode( @"./atom:sheetColumns", _xmlnsManager );
        // The fallback of 15 is used further down as the row height for any sheetCell without its
        // own height attribute.
        var defWidth = sheetColumn != null ? float.Parse( sheetColumn.Value, CultureInfo.InvariantCulture) : 15.0f;

        // Each entry's width and style id are passed to workbook.Formulas as raw strings, missing
        // ones as null, with no parsing here.
        var columns = sheetNode.SelectNodes( @".//atom:defaultColumn", _xmlnsManager );
        for ( var i = 0; columns != null && i < columns.Count; i++ )
        {
            var column = columns[ i ];

            var attr = column.Attributes?[ "width" ]?.Value;
            var style = column.Attributes?[ "defaultStyle" ]?.Value;
            workbook.Formulas.Add( attr, style);
        }

        // Each sheetRow entry targets the column at index rn of this worksheet, not a row.
        var rows = sheetNode.SelectNodes( @".//atom:sheetRow", _xmlnsManager );
        if (rows != null)
        {
            var rn = -1;
            foreach (XmlNode item in rows)
            {
                var rAttr = item.Attributes?[ "rowIndex" ]?.Value;
                // rowIndex is 1-based: "5" gives index 4. An entry without it takes the previous
                // index plus one, so the first unnumbered entry gets 0. Explicit and implicit
                // indices can be mixed.
                rn = ( rAttr != null ) ? ( int.Parse( rAttr ) - 1 ) : ( rn + 1 );

                var height = item.Attributes?[ "height" ]?.Value;
                if ( height != null )
                {
                    // The height is scaled by 0.935 and stored as that column's width in points,
                    // so "20" gives 18.7.
                    worksheet.Columns[ rn ].WidthInPoints = float.Parse( height, CultureInfo.InvariantCulture)*0.935;
                }

                var defaultStyle = item.Attributes?[ "defaultStyle" ]?.Value;
                if ( defaultStyle != null )
                {
                    // The indexer throws KeyNotFoundException if the id was not defined as a
                    // style.
                    var style = styles[ defaultStyle ];
                    ApplyStyle( style, worksheet.Columns[ rn ] );
                }
            }
        }
        // Each sheetCell entry is one row of the worksheet, and its cell children hold the values.
        // The row counter starts again here, separate from the loop above.
        var cells = sheetNode.SelectNodes( @".//atom:sheetCell", _xmlnsManager );
        if ( cells != null )
        {
            var rn = -1;
            foreach ( XmlNode item in cells )
            {
                var rAttr = item.Attributes?[ "rowIndex" ]?.Value;
                rn = ( rAttr != null ) ? ( int.Parse( rAttr ) - 1 ) : ( rn + 1 );

                var rowHeight = item.Attributes?[ ResourceStrings.DecodeString( "", 62555 ) ]?.Value;
                // Every row entry sets a height, using the sheet default from above when its own
                // attribute is missing.
                worksheet.Rows[ rn ].HeightPoints = rowHeight != null ? float.Parse( rowHeight, CultureInfo.InvariantCulture ) : defWidth;

                var rowStyle = item.Attributes?[ "defaultStyle" ]?.Value;
                if ( rowStyle != null )
                {
                    var style = styles[ rowStyle ];
                    ApplyStyle( style, worksheet.Rows[ rn ] );
                }

                // Column numbering restarts for each row, so an unnumbered first cell lands in
                // column 0.
                var cn = -1;
                var cells2 = item.SelectNodes( @".//atom:cell", _xmlnsManager );
                if ( cells2 != null )
                {
                    foreach ( XmlNode item2 in cells2 )
                    {
                        var cAttr = item2.Attributes?[ "columnIndex" ]?.Value;
                        // columnIndex is 1-based like rowIndex. A cell without it follows the
                        // previous cell, including any span added below.
                        cn = ( cAttr != null ) ? ( int.Parse( cAttr ) - 1 ) : ( cn + 1 );

                        var cell = worksheet[ rn, cn ];
                        CellRange cm = null;
                        // Spans count the extra rows or columns beyond the first, and 0 means no
                        // merge. Missing attributes parse as "0".
                        var cols = int.Parse( item2.Attributes?[ "colSpan" ]?.Value ?? "0" );
                        var rows1 = int.Parse( item2.Attributes?[ "rowSpan" ]?.Value ?? "0" );
                        if ( cols != 0 || rows1 != 0 )
                        {
                            // The range is inclusive. A cell at (2, 0) with colSpan 2 and no
                            // rowSpan merges columns 0 to 2 of row 2.
                            cm = worksheet.GetRange( rn, cn, rn + rows1, cn + cols );
                            cm.Merge();
                        }

                        // Skips the columns covered by the merge. In the example above, cn becomes
                        // 2, so the next unnumbered cell goes to column 3.
                        cn += cols;

                        var defaultStyle = item2.Attributes?[ "defaultStyle" ]?.Value;
                        if ( defaultStyle != null )
                        {
                            var style = styles[ defaultStyle ];
                            // For a merged cell, the style goes to the whole range; otherwise it
                            // goes to the single cell. The format below is always set on the
                            // top-left cell only.
                            ApplyStyle( style, ( object )cm ?? cell );

                            if ( style.Comment != null )
                            {
                                // Known format names become a kind on the cell, and any other text
                                // is used as a literal number format string.
                                var nf = ParseBorderStyle( style.Comment );
                                if ( nf == BorderStyleKind.Unsupported )
                                {
                                    cell.NumberFormat = style.Comment;
                                }
                                else
                                {
                                    cell.BorderKind = nf;
                                }
                            }
                        }

                        var cellValue = item2.SelectSingleNode( @".//atom:cellValue", _xmlnsManager );
                        // Values that are empty or only whitespace after trimming are skipped, and
                        // the cell keeps no value.
                        var value = cellValue != null ? cellValue.InnerText.Trim() : null;
                        if ( cellValue != null && value?.Length > 0 )
                        {
                            var dataType = cellValue.Attributes?[ "type" ]?.Value;
                            if ( dataType != null )
                            {
                                switch ( dataType )
                                {
                                    case "Double":
                                        // Only a sign, a decimal point and an exponent are
                                        // allowed. Thousands separators or currency symbols make
                                        // Parse throw FormatException, for example "1,234".
                                        cell.NumericValue = double.Parse( value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
                                        break;

                                    case "DateTime":
                                        // Parsed with invariant culture. Text that is not a date
                                        // throws FormatException.
                                        cell.ValueAsDateTime = DateTime.Parse(value,CultureInfo.InvariantCulture);
                                        break;

                                    default:
                                        // Any type other than "Double" or "DateTime", and a value
                                        // with no type, is stored as text.
                                        cell.StringValue = value;
                                        break;
                                }
                            }
                            else
                            {
                                cell.StringValue = value;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies a style to a row, column, cell or range by testing the object against three target
    /// types. An object that matches more than one gets each matching block applied. Null parts of
    /// the style are skipped, so the target keeps what it had for them.
    /// </summary>
    internal void ApplyStyle( CellStyle style, object c )
    {
        var layout = c as IColumnLayout;
        if ( layout != null && style.Font != null )
        {
            // The colour is passed as separate red, green and blue parts, so its alpha is not
            // carried over.
            layout.SetFont( style.Font.FontName, style.Font.Bold, style.Font.Italic, ( style.Font.Underline != CellFont.Underlines.None ), style.Font.FontSize, style.Font.FontColor.R, style.Font.FontColor.G, style.Font.FontColor.B );
        }

        // Alignment, borders and fill are set here. Font is not, unless the object also matches
        // one of the other target types.
        var cr = c as CellFormatTarget;
        if ( cr != null )
        {
            //Alignment
            if ( style.Alignment != null )
            {
                cr.Alignment = style.Alignment.GetHorizontalCode();
                cr.VerticalAlignment = style.Alignment.GetVerticalCode();
                // The indent level is cast to byte, so values above 255 wrap.
                cr.Indent = ( byte )style.Alignment.IndentLevel;
                cr.WrapText = style.Alignment.WrapText;
            }

            // Borders
            if ( style.Borders != null )
            {
                // Borders are applied in list order. If a list holds two entries for the same
                // side, the later one wins.
                foreach ( var bd in style.Borders )
                {
                    switch ( bd.Position )
                    {
                        case CellBorder.BorderPositions.Left:
                            cr.LeftBorderStyle = bd.ToLineStyle();
                            cr.LeftBorderColor = bd.Color;
                            break;

                        case CellBorder.BorderPositions.Top:
                            cr.TopBorderStyle = bd.ToLineStyle();
                            cr.TopBorderColor = bd.Color;
                            break;

                        case CellBorder.BorderPositions.Right:
                            cr.RightBorderStyle = bd.ToLineStyle();
                            cr.RightBorderColor = bd.Color;
                            break;

                        case CellBorder.BorderPositions.Bottom:
                            cr.BottomBorderStyle = bd.ToLineStyle();
                            cr.BottomBorderColor = bd.Color;
                            break;

                        case CellBorder.BorderPositions.DiagonalLeft:
                            // Both diagonal directions share one style and one colour. If a style
                            // has both, the later entry sets the line while both direction flags
                            // stay on.
                            cr.DiagonalBorderStyle = bd.ToLineStyle();
                            cr.DiagonalBorderColor = bd.Color;
                            cr.DiagonalDown = true;
                            break;

                        case CellBorder.BorderPositions.DiagonalRight:
                            cr.DiagonalBorderStyle = bd.ToLineStyle();
                            cr.DiagonalBorderColor = bd.Color;
                            cr.DiagonalUp = true;
                            break;
                    }
                }
            }

            if ( style.Fill != null )
            {
                cr.FillPattern = style.Fill.GetPatternCode();
                cr.FillPatternForeColor = style.Fill.ForegroundColor;
                cr.FillPatternBackColor = style.Fill.BackgroundColor;
            }
        }

        // Handles targets that take a full font object, plus the same alignment, border and fill
        // settings as above.
        var cr2 = c as CellFontTarget;
        if ( cr2 != null )
        {
            if ( style.Font != null )
            {
                // Bold, italic and any underline kind are combined into one flag set. Underline
                // variants are not kept apart.
                var fontStyle = FontStyle.Regular;
                if ( style.Font.Bold )
                {
                    fontStyle |= FontStyle.Bold;
                }
                if ( style.Font.Italic )
                {
                    fontStyle |= FontStyle.Italic;
                }
                if ( style.Font.Underline != CellFont.Underlines.None )
                {
                    fontStyle |= FontStyle.Underline;
                }
                cr2.Font = new Font( style.Font.FontName, style.Font.FontSize, fontStyle );
                // Rebuilt from red, green and blue only, so the colour is always fully opaque.
                cr2.FontColor = Color.FromArgb( style.Font.FontColor.R, style.Font.FontColor.G, style.Font.FontColor.B );
            }

            //Alignment
            if ( style.Alignment != null )
            {
                cr2.Alignment = style.Alignment.GetHorizontalCode();
                cr2.VerticalAlignment = style.Alignment.GetVerticalCode();
                cr2.Indent = ( byte )style.Alignment.IndentLevel;
                cr2.WrapText = style.Alignment.WrapText;
            }

            // Borders
            if ( style.Borders != null )
            {
                foreach ( var bd in style.Borders )
                {
                    switch ( bd.Position )
                    {
                        case CellBorder.BorderPositions.Left:
                            cr2.LeftBorderStyle = bd.ToLineStyle();
                            cr2.LeftBorderColor = bd.Color;
                            break;

                        case CellBorder.BorderPositions.Top:
                            cr2.TopBorderStyle = bd.ToLineStyle();
                            cr2.TopBorderColor = bd.Color;
                            break;

                        case CellBorder.BorderPositions.Right:
                            cr2.RightBorderStyle = bd.ToLineStyle();
                            cr2.RightBorderColor = bd.Color;
                            break;

                        case CellBorder.BorderPositions.Bottom:
                            cr2.BottomBorderStyle = bd.ToLineStyle();
                            cr2.BottomBorderColor = bd.Color;
                            break;

                        case CellBorder.BorderPositions.DiagonalLeft:
                            cr2.DiagonalBorderStyle = bd.ToLineStyle();
                            cr2.DiagonalBorderColor = bd.Color;
                            cr2.DiagonalDown = true;
                            break;

                        case CellBorder.BorderPositions.DiagonalRight:
                            cr2.DiagonalBorderStyle = bd.ToLineStyle();
                            cr2.DiagonalBorderColor = bd.Color;
                            cr2.DiagonalUp = true;
                            break;
                    }
                }
            }

            if ( style.Fill != null )
            {
                cr2.FillPattern = style.Fill.GetPatternCode();
                cr2.FillPatternForeColor = style.Fill.ForegroundColor;
                cr2.FillPatternBackColor = style.Fill.BackgroundColor;
            }
        }
    }

    /// <summary>
    /// Returns the first day of 1601 for null or empty input. Otherwise it parses with invariant
    /// culture and throws FormatException on unreadable text.
    /// </summary>
    internal static DateTime ParseDate( string value )
    {
        if ( string.IsNullOrEmpty( value ) )
        {
            return new DateTime(1601, 1, 1);
        }

        return DateTime.Parse( value, CultureInfo.InvariantCulture );
    }

    /// <summary>
    /// Returns true only for text that bool.TryParse accepts as true, which ignores case. Null,
    /// empty and any other text give false.
    /// </summary>
    internal static bool ParseBoolean( string value )
    {
        if ( !string.IsNullOrEmpty( value ) )
        {
            bool result;
            if ( bool.TryParse( value, out result ) )
            {
                return result;
            }

            if ( value == "True" )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Maps a format name from a style to a kind, with "NUMBER" and "NUMBER2" both giving Number.
    /// Names are matched exactly and case matters. Anything else, including null, gives
    /// Unsupported, and the caller then uses the text as a raw number format.
    /// </summary>
    internal static BorderStyleKind ParseBorderStyle( string value )
    {
        if ( value == "GENERAL_FORMAT" )
        {
            return BorderStyleKind.GeneralFormat;
        }

        if ( value == "NUMBER" || value == "NUMBER2" )
        {
            return BorderStyleKind.Number;
        }

        if ( value == "CURRENCY" )
        {
            return BorderStyleKind.Currency;
        }

        if ( value == "PERCENT" )
        {
            return BorderStyleKind.Percent;
        }

        if ( value == "DATE" )
        {
            return BorderStyleKind.Date;
        }

        return BorderStyleKind.Unsupported;
    }
}
