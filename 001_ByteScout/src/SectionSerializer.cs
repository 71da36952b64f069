/*
 * Reads and writes one worksheet row as an XML element together with its cells. ReadElement first
 * applies the element's attributes to a row, then passes each "PF" child to
 * CellXmlSerializer.ReadCell. The attribute pass must come first because it ends on MoveToElement,
 * and the child pass depends on that for IsEmptyElement and Depth. WriteSections writes one row by
 * index, skipping plain rows and registering the row's format in the package styles through
 * GetFormatIndex.
 */
using System;
using System.Xml;
using System.Globalization;
internal class SectionSerializer
{
public static void ReadElement(OpenXmlPackage package, SheetPart part, System.Xml.XmlReader reader, Worksheet worksheet)
{
ReadSectionAttributes(package, part, reader, worksheet);
ReadChildElements(package, part, reader, worksheet);
}
private static void ReadSectionAttributes(OpenXmlPackage package, SheetPart part, System.Xml.XmlReader reader, Worksheet worksheet)
{
bool isInherited = false;
bool isInheritedPn = false;
bool isAnchored = false;
// A value of -1 marks an attribute that was absent.
int page = -1;
int formatId = -1;
double lineSpacing = -1;
CellFormat2 format;
StyledRange range;
while (reader.MoveToNextAttribute())
{
string name = reader.Name;
switch (name)
{
case "ID":
// Parsing with InvariantCulture keeps "1.5" valid whatever the current culture.
formatId = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
break;

case "Page":
page = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
break;

case "LineSpacing":
lineSpacing = double.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
break;

case "IsInherited":
// These flags become true only when the value is exactly "N".
isInherited = reader.Value == "N";
break;

case "IsInheritedPn":
isInheritedPn = reader.Value == "N";
break;

case "IsAnchored":
isAnchored = reader.Value == "N";
break;
}
}
reader.MoveToElement();
format = null;
if (formatId != -1)
{
// A failed lookup, such as an index out of range, is swallowed, and format stays null, so the
// style is not applied.
try
{
format = package.Styles.CellFormats[formatId];
}
catch (Exception)
{
}
}
if (page == -1)
{
// Without a Page attribute the next row after the existing ones is used: with 3 rows, page is 4
// and Rows[3] is taken.
page = (worksheet.Rows.Count + 1);
}
range = worksheet.Rows[page - 1];
// The format is applied only when IsInherited was "N" and the lookup succeeded.
if ((isInherited) && (format != null))
{
range.borderFormat = format.Snapshot;
range.Font = format.Font.Font;
}
if (isInheritedPn)
{
range.IsPending = true;
}
if (lineSpacing <= -1)
{
range.Height = worksheet.ReservedRowLimit;
}
else
{
// The spacing is scaled by 20 and truncated, so 12.5 gives 250.
range.Height = (uint)(lineSpacing * 20);
}
range.Hidden = isAnchored;
}
private static void ReadChildElements(OpenXmlPackage package, SheetPart part, System.Xml.XmlReader reader, Worksheet worksheet)
{
// An empty element has no children, and reading on would move past it into the parent's content.
bool isEmpty = reader.IsEmptyElement;
if (!isEmpty)
{
int depth = reader.Depth;
// The loop stops at this element's end tag; start elements other than "PF" are skipped.
while (reader.Read() && reader.Depth > depth)
{
bool isStart = reader.IsStartElement();
if (isStart)
{
if (reader.LocalName == "PF")
{
CellXmlSerializer.ReadCell(package, part, reader, worksheet);
}
}
}
}
}
public static void WriteSections(OpenXmlPackage package, System.Xml.XmlWriter writer, Worksheet worksheet, int rowIndex)
{
StyledRange range = worksheet.Rows[rowIndex];
if (!range.HasMarkedRows)
{
// A row with no marked cells is skipped when its height is 0 or equals ReservedRowLimit within
// 0.00001.
if (!((System.Math.Abs(range.Height - worksheet.ReservedRowLimit) > 0.00001) && (range.Height != 0)))
{
return;
}
}
writer.WriteStartElement("Para");
// Rows are written 1-based, matching the "page - 1" used when reading.
writer.WriteAttributeString("Page", (rowIndex + 1).ToString());
int styleIndex = 0;
if ((range.IsCustomFont))
{
styleIndex = GetFormatIndex(package, range);
writer.WriteAttributeString("Parastyle", styleIndex.ToString());
writer.WriteAttributeString("IsInherited", "N");
}
if ((range.IsPending) || ((System.Math.Abs(range.Height - worksheet.ReservedRowLimit) > 0.00001) && (range.Height != 0)))
{
// This reverses the read-side scaling, so 250 is written as "12.5".
double lineSpacing = ((double)range.Height / 20);
writer.WriteAttributeString("LineSpacing", lineSpacing.ToString(System.Globalization.CultureInfo.InvariantCulture));
writer.WriteAttributeString("IsInheritedPn", "N");
}
if ((range.Hidden))
{
writer.WriteAttributeString("IsAnchored", "N");
}
// Cells are visited from FirstMarkedRow to LastMarkedRow inclusive, and a FirstMarkedRow of -1
// writes no cells.
int column = range.FirstMarkedRow;
while (column > -1)
{
if ((column > range.LastMarkedRow))
{
break;
}
// A cell is written if it has content, or if its font or border differs from the workbook's first
// entry, from the row's own format, and from its column's format where that column exists.
if ((range.Cells[column].HasContent) || (((range.Cells[column].fontFormat != worksheet.Workbook.Fonts[0]) && (range.Cells[column].fontFormat != range.font)) && ((worksheet.Columns.Count <= column) || (range.Cells[column].fontFormat != worksheet.Columns[column].fontFormat))) || (((range.Cells[column].borderFormat != worksheet.Workbook.CellFormats[0]) && (range.Cells[column].borderFormat != range.borderFormat)) && ((worksheet.Columns.Count <= column) || (range.Cells[column].borderFormat != worksheet.Columns[column].borderFormat))))
{
string address = ColorUtility.FormatCellAddress(column, rowIndex + 1);
CellXmlSerializer.WriteCell(package, writer, range.Cells[column], address);
}
column++;
}
writer.WriteEndElement();
}
private static int GetFormatIndex(OpenXmlPackage package, StyledRange range)
{
CellFormat2 format = new CellFormat2(range);
int index;
// An equal format already in the list is reused; otherwise the new one is appended, so the list
// holds each format once.
int found = package.Styles.CellFormats.IndexOf(format);
index = found;
if (index == -1)
{
package.Styles.CellFormats.Add(format);
index = (package.Styles.CellFormats.Count - 1);
}
// The result is one more than the list position: a format added to an empty list gives 1, and one
// found at position 2 gives 3.
return index + 1;
}
}
