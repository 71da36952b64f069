/*
 * Holds a workbook's shared strings as a list of rich text items, read from a package part and
 * written back as XML. The package constructor finds the part name through a content-type override
 * and starts with an empty list if no stream is returned. Load builds one RichText from each start
 * element whose local name matches, using the theme styles. Save writes nothing when the list is
 * empty; otherwise it writes the XML under PartName and then registers its content-type override.
 */
using System.IO;
using System.Xml;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

internal class SharedStringTable {
public const string SpreadsheetMlNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
public const string SharedStringsRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings";
UniqueItemList items;
string partName = ResourceStrings.DecodeString("", 58292);
public SharedStringTable() {
items = new UniqueItemList();
}
public SharedStringTable(OpenXmlPackage package) {
partName = ResourceStrings.DecodeString("", 58834);
string overridePartName = package.ContentTypes.GetOverride(ResourceStrings.DecodeString("", 60806));
System.IO.Stream stream = package.GetPartStream(overridePartName);
if (stream == null) {
items = new UniqueItemList();
return;
}
// The part name is replaced only once a stream exists; otherwise the value set above stays.
partName = overridePartName;
this.Load(
stream,
package.Theme.Styles
);
}
public string PartName {
			get {
return partName;
}
}
public void Save(ContentTypesPart contentTypes,PackageXmlWriter writer) {
int count = items.Count;
if (count == 0) {
return;
}
writer.BeginEntry(
this.PartName
);
WriteXml(writer.Writer);
contentTypes.AddOverride(
this.PartName,
ResourceStrings.DecodeString("", 60027)
);
}
void WriteXml(System.Xml.XmlWriter writer) {
writer.WriteStartDocument(
true
);
{
writer.WriteStartElement(
ResourceStrings.DecodeString("", 62217),
ResourceStrings.DecodeString("", 62280)
);
{
// Both attributes carry the same value, items.Count.
writer.WriteAttributeString(
ResourceStrings.DecodeString("", 60649),
items.Count.ToString(
)
);
writer.WriteAttributeString(
ResourceStrings.DecodeString("", 61491),
items.Count.ToString(
)
);
for (int index = 0; index < items.Count; index++) {
items[
index].WriteXml(
writer
);
// Raw text follows items 0, 10, 20 and so on, because index 0 passes this test.
if ((index % 10) == 0) {
writer.WriteRaw(ResourceStrings.DecodeString("", 60273));
}
}
}
writer.WriteEndElement(
);
}
writer.WriteEndDocument(
);
}
void Load(System.IO.Stream stream,OrderedNamedColorList fonts) {
items = new UniqueItemList();
System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(
stream
);
// With no resolver the reader does not fetch external resources.
reader.XmlResolver = null;
try {
while (reader.Read(
)) {
if (!reader.IsStartElement(
)) {
continue;
}
if (reader.LocalName != ResourceStrings.DecodeString("", 58596)) {
continue;
}
items.Add(
new RichText(
reader,
fonts
)
);
}
}
finally {
// The reader is closed even if building a RichText throws partway through the stream.
reader.Close();
}
}public RichText this[int index] {
			get {
return items[index];
}
}
public int Count {
			get {
return items.Count;
}
}
public int AddItem(RichText item) {
return items.GetOrAddIndex(
item
);
}
}
