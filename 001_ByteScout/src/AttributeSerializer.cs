/*
 * Reads and writes a worksheet's protection settings as XML attributes. ReadAttributes walks every
 * attribute of the current element and collects a protection state, a hex password hash and a
 * permission bit set in local variables. It stores them on the worksheet only after returning the
 * reader to the element. WriteAttributes does the reverse, writing one "DL" element only when the
 * worksheet's ProtectionState is nonzero.
 */
using System.Xml;
using System.Globalization;
internal class AttributeSerializer
{
public static void ReadAttributes(System.Xml.XmlReader reader, Worksheet worksheet)
{
// These defaults are what the worksheet receives when an attribute is absent: state 0, hash 0, and
// both select flags already set.
ushort protectionState = 0;
ushort passwordHash = 0;
// Every case below only ORs bits in, so a flag can be added but never cleared once set.
ProtectionFlags permissions = ProtectionFlags.SelectLockedCells | ProtectionFlags.SelectUnlockedCells;

// Attributes with names not listed in the switch are ignored.
while (reader.MoveToNextAttribute())
{
string name = reader.Name;

switch (name)
{
case "BGColor":
if (ColorUtility.ParseYesNo(reader.Value))
{
protectionState = 1;
}
break;

case "Name":
worksheet.HashAlgorithmName = reader.Value;
break;

case "Alignment":
worksheet.PasswordSalt = reader.Value;
break;

case "PageWidth":
worksheet.SaltSuffix = reader.Value;
break;

case "LastPage":
// uint.Parse throws on a negative, non-numeric or too-large value, which stops the whole read.
worksheet.HashIterations = uint.Parse(reader.Value);
break;

case "Font":
// HexNumber takes bare hex digits without a "0x" prefix, so "1A2B" gives 6699; a value above FFFF
// throws an OverflowException.
passwordHash = ushort.Parse(reader.Value, System.Globalization.NumberStyles.HexNumber);
break;

case "ContainsNegativeMargin":
if (ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.Objects;
}
break;

case "Background":
if (ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.Scenarios;
}
break;

// This and most cases below are inverted: the flag is added when ParseYesNo returns false.
case "IsAnchorLink":
if (!ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.FormatCells;
}
break;

case "IsRestartNumber":
if (!ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.FormatColumns;
}
break;

case "IsRestartUnorderedBullet":
if (!ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.FormatRows;
}
break;

case "IsRestartBullet":
if (!ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.InsertColumns;
}
break;

case "SpecialTabPos":
// Only the exact strings "True" and "true" add InsertRows; any other casing, such as "TRUE",
// leaves it unset.
if (reader.Value == "True" || reader.Value == "true")
{
permissions |= ProtectionFlags.InsertRows;
}
break;

case "IsNextNonAList":
if (!ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.InsertHyperlinks;
}
break;

case "IsNextNonAnchoredCtr":
if (!ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.DeleteColumns;
}
break;

case "IsGeneratedTrailImg":
if (!ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.DeleteRows;
}
break;

case "ContainsMultiColumn":
if (ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.SelectLockedCells;
}
break;

case "InGallery":
if (!ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.Sort;
}
break;

case "IsGalleryAnchor":
if (!ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.AutoFilter;
}
break;

case "IsGalleryRt":
if (!ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.PivotTables;
}
break;

case "IsGalleryTime":
if (ColorUtility.ParseYesNo(reader.Value))
{
permissions |= ProtectionFlags.SelectUnlockedCells;
}
break;
}
}
// Moving back from the last attribute to the element lets the caller go on reading this element's
// content.
reader.MoveToElement();
// These are assigned unconditionally, so earlier values on the worksheet are overwritten even when
// the element had none of these attributes.
worksheet.ProtectionState = protectionState;
worksheet.PasswordHash = passwordHash;
worksheet.Permissions = permissions;
}
public static void WriteAttributes(System.Xml.XmlWriter writer, Worksheet worksheet)
{
// A zero ProtectionState writes nothing at all, not even an empty element.
if (worksheet.ProtectionState != 0)
{
writer.WriteStartElement("DL");
// Null and empty strings are both treated as unset and omitted.
if (worksheet.HashAlgorithmName != null && worksheet.HashAlgorithmName != "")
{
writer.WriteAttributeString("Name", worksheet.HashAlgorithmName);
}
if (worksheet.PasswordSalt != null && worksheet.PasswordSalt != "")
{
writer.WriteAttributeString("Alignment", worksheet.PasswordSalt);
}
if (worksheet.SaltSuffix != null && worksheet.SaltSuffix != "")
{
writer.WriteAttributeString("PageWidth", worksheet.SaltSuffix);
}
// Zero counts as unset here, so an iteration count of 0 is not written.
if (worksheet.HashIterations != 0)
{
writer.WriteAttributeString("LastPage", worksheet.HashIterations.ToString());
}
if (worksheet.PasswordHash != 0)
{
// "X4" pads to four uppercase hex digits, so 6699 becomes "1A2B" and 10 becomes "000A", which the
// HexNumber parse reads back unchanged.
writer.WriteAttributeString("Font", worksheet.PasswordHash.ToString("X4"));
}
// This attribute is written every time the element is written.
writer.WriteAttributeString("CopyHotspots", "1");
if ((worksheet.Permissions & ProtectionFlags.Objects) == ProtectionFlags.Objects)
{
writer.WriteAttributeString("ContainsNegativeMargin", "1");
}
if ((worksheet.Permissions & ProtectionFlags.Scenarios) == ProtectionFlags.Scenarios)
{
writer.WriteAttributeString("Background", "1");
}
if ((worksheet.Permissions & ProtectionFlags.FormatCells) == ProtectionFlags.FormatCells)
{
writer.WriteAttributeString("IsAnchorLink", "true");
}
if ((worksheet.Permissions & ProtectionFlags.FormatColumns) == ProtectionFlags.FormatColumns)
{
writer.WriteAttributeString("IsRestartNumber", "true");
}
if ((worksheet.Permissions & ProtectionFlags.FormatRows) == ProtectionFlags.FormatRows)
{
writer.WriteAttributeString("IsRestartUnorderedBullet", "true");
}
if ((worksheet.Permissions & ProtectionFlags.InsertColumns) == ProtectionFlags.InsertColumns)
{
writer.WriteAttributeString("IsRestartBullet", "true");
}
if ((worksheet.Permissions & ProtectionFlags.InsertRows) == ProtectionFlags.InsertRows)
{
writer.WriteAttributeString("SpecialTabPos", "true");
}
if ((worksheet.Permissions & ProtectionFlags.InsertHyperlinks) == ProtectionFlags.InsertHyperlinks)
{
writer.WriteAttributeString("IsNextNonAList", "true");
}
if ((worksheet.Permissions & ProtectionFlags.DeleteColumns) == ProtectionFlags.DeleteColumns)
{
writer.WriteAttributeString("IsNextNonAnchoredCtr", "true");
}
if ((worksheet.Permissions & ProtectionFlags.DeleteRows) == ProtectionFlags.DeleteRows)
{
writer.WriteAttributeString("IsGeneratedTrailImg", "true");
}
if ((worksheet.Permissions & ProtectionFlags.Sort) == ProtectionFlags.Sort)
{
writer.WriteAttributeString("InGallery", "true");
}
if ((worksheet.Permissions & ProtectionFlags.AutoFilter) == ProtectionFlags.AutoFilter)
{
writer.WriteAttributeString("IsGalleryAnchor", "true");
}
if ((worksheet.Permissions & ProtectionFlags.PivotTables) == ProtectionFlags.PivotTables)
{
writer.WriteAttributeString("IsGalleryRt", "true");
}
// The two select flags are written inverted: the attribute appears only when the flag is missing
// from Permissions.
if ((worksheet.Permissions & ProtectionFlags.SelectLockedCells) != ProtectionFlags.SelectLockedCells)
{
writer.WriteAttributeString("IsLandscapeLayout", "1");
}
if ((worksheet.Permissions & ProtectionFlags.SelectUnlockedCells) != ProtectionFlags.SelectUnlockedCells)
{
writer.WriteAttributeString("IsGalleryTime", "1");
}
writer.WriteEndElement();
}
}
}
