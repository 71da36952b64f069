/*
 * Loads and saves the styles part of an Open XML spreadsheet package: fonts, fills, borders, cell
 * formats, cell style formats, named styles, custom properties, differential formats and an
 * indexed color table. The package constructor reads the part in two passes: the first pass fills
 * the indexed color table, and the second pass builds the other collections using that table and
 * the theme's color list. If the package has no styles override, a small default set is created
 * instead. On save, WriteStyleSheet gathers the distinct fonts, fills and borders used by the cell
 * style formats and writes them, then writes each format against those lists. The lists must be
 * built before the formats are written, because each format's written indices point into them.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

internal class StylesPart
{
	/// <summary>
	/// Creates empty collections with no default entries. The part name stays at the field
	/// initializer's value.
	/// </summary>
	public StylesPart()
	{
		Initialize();
	}

	/// <summary>
	/// If the content types list no styles override, defaults are built. Otherwise only the
	/// sections found in the part are assigned, so any collection whose element is absent stays
	/// null here, since Initialize is not called on this path.
	/// </summary>
	public StylesPart(OpenXmlPackage package)
	{
		partName = ResourceStrings.DecodeString("", 59256);
		string path = package.ContentTypes.GetOverride(ResourceStrings.DecodeString("", 63423));
		if (path == null)
		{
			InitializeDefaults();
		}
		else
		{
			partName = path;
			orderedEntries = package.Theme.Styles;
			Stream stream = package.GetPartStream(path);
			XmlTextReader reader = new XmlTextReader(stream);
			// Setting the resolver to null stops the reader from fetching external resources such
			// as DTDs referenced by the part.
			reader.XmlResolver = null;
			try
			{
				// First pass: only the color element is read, so indexedColors exists before
				// fonts, fills, borders and differential formats are parsed. Those readers all
				// receive indexedColors.
				while (reader.Read())
				{
					if (reader.LocalName == ResourceStrings.DecodeString("", 60832))
					{
						ReadColors(reader);
						break;
					}
				}

				// The stream is rewound and a fresh reader is created, because the first reader
				// has already moved past the other sections.
				stream.Seek(0L, SeekOrigin.Begin);
				reader = new XmlTextReader(stream);
				reader.XmlResolver = null;
				while (reader.Read())
				{
					if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 62637))
					{
						int depth = reader.Depth;
						// Reading stops when the depth returns to the stylesheet element's depth,
						// so only its direct sections and their children are visited. Each section
						// is handled in the order it appears in the file.
						while (reader.Read() && reader.Depth > depth)
						{
							if (reader.IsStartElement())
							{
								string elementName = reader.LocalName;
								if (elementName == ResourceStrings.DecodeString("", 58651))
								{
									ReadCustomProperties(reader);
								}
								else if (elementName == ResourceStrings.DecodeString("", 61869))
								{
									ReadFonts(reader);
								}
								else if (elementName == ResourceStrings.DecodeString("", 62912))
								{
									ReadFills(reader);
								}
								else if (elementName == ResourceStrings.DecodeString("", 59083))
								{
									ReadBorders(reader);
								}
								else if (elementName == ResourceStrings.DecodeString("", 61855))
								{
									// Each cell format is constructed with this instance, so it
									// can reach only the collections that were read before it in
									// the file.
									ReadCellFormats(reader);
								}
								else if (elementName == ResourceStrings.DecodeString("", 61346))
								{
									ReadCellStyleFormats(reader);
								}
								else if (elementName == ResourceStrings.DecodeString("", 58978))
								{
									ReadNamedStyles(reader);
								}
								else if (elementName == ResourceStrings.DecodeString("", 61694))
								{
									ReadDifferentialFormats(reader);
								}
							}
						}
					}
				}
			}
			finally
			{
				reader.Close();
			}
		}
	}

	/// <summary>
	/// Every collection is replaced with a new empty one. indexedColors and differentialFormats are
	/// not touched and stay null.
	/// </summary>
	private void Initialize()
	{
		namedStyles = new IndexedEntryCollection();
		cellFormats = new CellFormat2Collection();
		cellStyleFormats = new CellFormat2Collection();
		fonts = new NodeIndex();
		fills = new BorderSettingsCollection();
		borders = new ChartSettingsList();
		orderedEntries = new OrderedNamedColorList();
		customProperties = new SortedList();
	}

	/// <summary>
	/// Builds the smallest usable style set. It has one font, two fills and one border at index 0.
	/// One cell format and one style format refer to those index-0 entries, and one named style
	/// points at format 0.
	/// </summary>
	private void InitializeDefaults()
	{
		Initialize();
		int fontIndex = fonts.AddUnchecked(new Font2(ResourceStrings.DecodeString("", 59694), 10f));
		int fillIndex = fills.Add(new BorderSettings(FillPattern.None, SystemColors.Window, SystemColors.WindowText));
		fills.Add(new BorderSettings(FillPattern.Gray16, SystemColors.Window, SystemColors.WindowText));
		borders.Add(new ChartSettings());
		// borders[0], fills[0] and fonts[0] are the entries added just above. The order of these
		// calls is required for those indices to exist.
		cellFormats.Add(new CellFormat2(new AlignmentSettings(), borders[0], fills[0], fonts[0], 0, new ToggleSettings(), false));
		cellStyleFormats.Add(new CellFormat2(new AlignmentSettings(), borders[0], fills[0], fonts[0], 0, new ToggleSettings(), false));
		namedStyles.Add(new IndexedEntry(ResourceStrings.DecodeString("", 59597), 0, 0));
	}

	public IndexedEntryCollection NamedStyles
	{
		get
		{
			return namedStyles;
		}
	}

	public CellFormat2Collection CellFormats
	{
		get
		{
			return cellFormats;
		}
	}

	public CellFormat2Collection CellStyleFormats
	{
		get
		{
			return cellStyleFormats;
		}
	}

	public NodeIndex Fonts
	{
		get
		{
			return fonts;
		}
	}

	public BorderSettingsCollection Fills
	{
		get
		{
			return fills;
		}
	}

	public ChartSettingsList Borders
	{
		get
		{
			return borders;
		}
	}

	public SortedList CustomProperties
	{
		get
		{
			return customProperties;
		}
	}

	public string PartName
	{
		get
		{
			return partName;
		}
	}

	/// <summary>
	/// Holds a 66-slot array only after ReadColors finds a color list. Otherwise it is null.
	/// </summary>
	public Color[] IndexedColors
	{
		get
		{
			return indexedColors;
		}
	}

	/// <summary>
	/// Null unless the part contained a differential formats section.
	/// </summary>
	internal List<CellFormat2> DifferentialFormats
	{
		get
		{
			return differentialFormats;
		}
	}

	/// <summary>
	/// The styles XML is written into the package entry first. The part name is then registered in
	/// the content types with its override.
	/// </summary>
	public void Save(ContentTypesPart contentTypes, Workbook workbook, PackageXmlWriter packageWriter)
	{
		packageWriter.BeginEntry(PartName);
		WriteStyleSheet(workbook, packageWriter.Writer);
		contentTypes.AddOverride(PartName, ResourceStrings.DecodeString("", 57501));
	}

	/// <summary>
	/// Section order matters. WriteBorders may insert a default border at position 0 of
	/// usedBorders, and WriteCellFormats runs after it, so format indices are computed against the
	/// final list.
	/// </summary>
	private void WriteStyleSheet(Workbook workbook, XmlWriter writer)
	{
		writer.WriteStartDocument(true);
		writer.WriteStartElement(ResourceStrings.DecodeString("", 59078), ResourceStrings.DecodeString("", 58515));
		WriteNames(workbook, writer);
		NodeIndex usedFonts = CollectFonts(workbook);
		WriteFonts(workbook, writer, usedFonts);
		BorderSettingsCollection usedFills = CollectFills();
		WriteFills(writer, usedFills);
		ChartSettingsList usedBorders = CollectBorders();
		WriteBorders(writer, usedBorders);
		WriteCellFormats(writer, usedFonts, usedFills, usedBorders);
		WriteDifferentialFormats(writer, workbook.ExternalLinks);
		bool customPalette = false;
		// Palette position i is compared with DefaultPalette[i + 8], so the workbook palette
		// starts after the first eight default colors. Indexed colors are written only if at least
		// one entry differs.
		for (int i = 0; i < workbook.Palette.Length; i++)
		{
			if (workbook.Palette[i] != PaletteColors.DefaultPalette[i + 8])
			{
				customPalette = true;
				break;
			}
		}

		if (customPalette)
		{
			WriteIndexedColors(writer, workbook.Palette);
		}

		writer.WriteEndElement();
		writer.WriteEndDocument();
	}

	/// <summary>
	/// Collects fonts only from CellStyleFormats, with the workbook default font always first.
	/// Duplicates are removed through GetId. For example, style fonts A, Default, A produce
	/// [Default, A].
	/// </summary>
	private NodeIndex CollectFonts(Workbook workbook)
	{
		NodeIndex result = new NodeIndex();
		result.Add(workbook.DefaultFont);
		foreach (CellFormat2 format in CellStyleFormats)
		{
			Font2 font = format.Font;
			if (result.GetId(font) == -1)
			{
				result.Add(font);
			}
		}

		return result;
	}

	/// <summary>
	/// Fills always start with the two default fills at positions 0 and 1. Fills from the style
	/// formats follow, skipping any that IndexOf already finds.
	/// </summary>
	private BorderSettingsCollection CollectFills()
	{
		BorderSettingsCollection result = new BorderSettingsCollection();
		AddDefaultFills(result);
		foreach (CellFormat2 format in CellStyleFormats)
		{
			BorderSettings entry = format.Fill;
			if (result.IndexOf(entry) == -1)
			{
				result.Add(entry);
			}
		}

		return result;
	}

	/// <summary>
	/// Unlike fonts and fills, no default border is added here. WriteBorders adds it when needed.
	/// </summary>
	private ChartSettingsList CollectBorders()
	{
		ChartSettingsList result = new ChartSettingsList();
		foreach (CellFormat2 format in CellStyleFormats)
		{
			ChartSettings entry = format.Brush;
			if (result.IndexOf(entry) == -1)
			{
				result.Add(entry);
			}
		}

		return result;
	}

	/// <summary>
	/// Writes one child per entry of workbook.Names, using the key as text and the value at the
	/// same position. Nothing is written when there are no names.
	/// </summary>
	private void WriteNames(Workbook workbook, XmlWriter writer)
	{
		int count = workbook.Names.Count;
		if (count > 0)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 60005));
			for (int i = 0; i < workbook.Names.Count; i++)
			{
				writer.WriteStartElement(ResourceStrings.DecodeString("", 61572));
				writer.WriteAttributeString(ResourceStrings.DecodeString("", 58449), workbook.Names.GetKeyAt(i).ToString());
				writer.WriteAttributeString(ResourceStrings.DecodeString("", 63275), workbook.Names.GetValueAt(i));
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}
	}

	private void WriteFonts(Workbook workbook, XmlWriter writer, NodeIndex usedFonts)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 59582));
		// CollectFonts always adds the default font, so the list passed from WriteStyleSheet is
		// never empty. The else branch writes the default font with a fixed count for any other
		// caller.
		if (usedFonts.Count > 0)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58920), usedFonts.Count.ToString());
			foreach (Font2 font in usedFonts)
			{
				WriteFont(font, writer);
			}
		}
		else
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58920), ResourceStrings.DecodeString("", 57969));
			WriteFont(workbook.DefaultFont, writer);
		}

		writer.WriteEndElement();
	}

	/// <summary>
	/// Child elements are written in a fixed order. Flags that are off and zero values are omitted,
	/// except the color, name and size, which are always written.
	/// </summary>
	internal static void WriteFont(Font2 font, XmlWriter writer)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 57409));
		if (font.Bold)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 60075));
			writer.WriteEndElement();
		}

		if (font.Italic)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 63024));
			writer.WriteEndElement();
		}

		if (font.Strikeout)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 62916));
			writer.WriteEndElement();
		}

		// A nonzero value that is neither Subscript nor Superscript still produces the element,
		// but without a value attribute.
		if (font.SuperSubScript != 0)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 58281));
			if (font.SuperSubScript == FontCharSet.Subscript)
			{
				writer.WriteAttributeString(ResourceStrings.DecodeString("", 61271), ResourceStrings.DecodeString("", 59215));
			}
			else if (font.SuperSubScript == FontCharSet.Superscript)
			{
				writer.WriteAttributeString(ResourceStrings.DecodeString("", 61271), ResourceStrings.DecodeString("", 58795));
			}

			writer.WriteEndElement();
		}

		// Character sets 0 and 1 are skipped. Any other value is written as its ToString text.
		if (font.CharSet != 0 && font.CharSet != 1)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 60454));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 61271), font.CharSet.ToString());
			writer.WriteEndElement();
		}

		if (font.UnderlineStyle != 0)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 58376));
			// The underline value is the enum's ToString name with its first letter lowercased.
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 61271), ColorUtility.LowerFirstLetter(font.UnderlineStyle.ToString()));
			writer.WriteEndElement();
		}

		ColorUtility.WriteColorElement(font.Color, writer);
		writer.WriteStartElement(ResourceStrings.DecodeString("", 58207));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 61271), font.Name);
		writer.WriteEndElement();
		if (font.Family != 0)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 60901));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 61271), font.Family.ToString());
			writer.WriteEndElement();
		}

		writer.WriteStartElement(ResourceStrings.DecodeString("", 62800));
		// The invariant culture makes a size like 10.5 always come out as "10.5", whatever the
		// current locale's decimal separator.
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 61271), font.Size.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	private void WriteFills(XmlWriter writer, BorderSettingsCollection usedFills)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 63578));
		// The count attribute is written even when it is zero.
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 63430), usedFills.Count.ToString());
		if (usedFills.Count > 0)
		{
			foreach (BorderSettings entry in usedFills)
			{
				entry.WriteXml(writer);
			}
		}

		writer.WriteEndElement();
	}

	private void AddDefaultFills(BorderSettingsCollection collection)
	{
		collection.Add(new BorderSettings(FillPattern.None, SystemColors.Window, SystemColors.WindowText));
		collection.Add(new BorderSettings(FillPattern.Gray16, SystemColors.Window, SystemColors.WindowText));
	}

	private void WriteBorders(XmlWriter writer, ChartSettingsList usedBorders)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 59565));
		ChartSettings defaultEntry = new ChartSettings();
		// A new default border is inserted at position 0 when the list is empty or its first entry
		// compares unequal under !=. Every later entry shifts by one in the caller's list as well.
		if (usedBorders.Count == 0 || usedBorders[0] != defaultEntry)
		{
			usedBorders.Insert(0, defaultEntry);
		}

		writer.WriteAttributeString(ResourceStrings.DecodeString("", 63581), usedBorders.Count.ToString());
		foreach (ChartSettings entry in usedBorders)
		{
			entry.WriteXml(writer);
		}

		writer.WriteEndElement();
	}

	private void WriteCellFormats(XmlWriter writer, NodeIndex usedFonts, BorderSettingsCollection usedFills, ChartSettingsList usedBorders)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 61069));
		// The count is CellStyleFormats.Count + 1 because the default format is written first.
		// Three style formats therefore give a count of 4, and style format i lands at position i
		// + 1.
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 58857), (CellStyleFormats.Count + 1).ToString());
		WriteDefaultCellFormat(writer, usedFonts);
		foreach (CellFormat2 format in CellStyleFormats)
		{
			// Each format receives the collected lists, so it can write the positions of its font,
			// fill and border within them.
			format.WriteXml(writer, usedFonts, usedFills, usedBorders);
		}

		writer.WriteEndElement();
	}

	private void WriteDefaultCellFormat(XmlWriter writer, NodeIndex usedFonts)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 57796));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 61105), ResourceStrings.DecodeString("", 61976));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 58427), ResourceStrings.DecodeString("", 61976));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 61029), ResourceStrings.DecodeString("", 61976));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 61676), ResourceStrings.DecodeString("", 61976));
		writer.WriteEndElement();
	}

	/// <summary>
	/// The differential formats come from workbook.ExternalLinks. The section is skipped entirely
	/// when that list is null or empty.
	/// </summary>
	private void WriteDifferentialFormats(XmlWriter writer, List<CellFormat2> formats)
	{
		if (formats != null && formats.Count > 0)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 60304));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 59397), formats.Count.ToString());
			foreach (CellFormat2 format in formats)
			{
				DifferentialFormatCodec.WriteFormat(writer, format);
			}

			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// The color table is written as the eight default colors followed by every workbook palette
	/// color, each as an ARGB hex string.
	/// </summary>
	private void WriteIndexedColors(XmlWriter writer, Color[] palette)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 58422));
		writer.WriteStartElement(ResourceStrings.DecodeString("", 58584));
		for (int i = 0; i < 8; i++)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 63523));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 63236), ColorUtility.FormatArgbHex(PaletteColors.DefaultPalette[i]));
			writer.WriteEndElement();
		}

		for (int i = 0; i < palette.Length; i++)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 63523));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 63236), ColorUtility.FormatArgbHex(palette[i]));
			writer.WriteEndElement();
		}

		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Replaces the list even when the element is empty. The isEmpty check stops a self-closing
	/// element from consuming the reads of the sibling sections.
	/// </summary>
	private void ReadCustomProperties(XmlReader reader)
	{
		customProperties = new SortedList();
		if (reader != null)
		{
			bool isEmpty = reader.IsEmptyElement;
			int depth = reader.Depth;
			while (!isEmpty && reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 58292))
				{
					NamedIndex entry = ReadNamedIndex(reader);
					// SortedList.Add throws ArgumentException if two entries share the same index.
					customProperties.Add(entry.Index, entry.Name);
				}
			}
		}
	}

	/// <summary>
	/// Both attributes are required, and a missing one raises the parser exception. ushort.Parse
	/// throws FormatException on non-numeric text and OverflowException above 65535, for example on
	/// "70000".
	/// </summary>
	private static NamedIndex ReadNamedIndex(XmlReader reader)
	{
		ushort index = 0;
		string indexText = reader.GetAttribute(ResourceStrings.DecodeString("", 58249));
		if (indexText == null)
		{
			throw new Bytescout.Spreadsheet.OpenXMLParserException(ResourceStrings.DecodeString("", 60398));
		}

		index = ushort.Parse(indexText);
		string name = reader.GetAttribute(ResourceStrings.DecodeString("", 62503));
		if (name == null)
		{
			throw new Bytescout.Spreadsheet.OpenXMLParserException(ResourceStrings.DecodeString("", 63685));
		}

		return new NamedIndex(index, name);
	}

	private void ReadFonts(XmlReader reader)
	{
		fonts = new NodeIndex();
		if (reader != null)
		{
			// One FontReader is shared across all fonts and carries the theme colors and indexed
			// colors used to resolve font colors.
			FontReader fontReader = new FontReader(orderedEntries, indexedColors);
			bool isEmpty = reader.IsEmptyElement;
			int depth = reader.Depth;
			while (!isEmpty && reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 58995))
				{
					// Fonts are appended in file order, so a format's font reference is a position
					// in this file order.
					fonts.AddUnchecked(fontReader.ReadFont(reader));
				}
			}
		}
	}

	private void ReadFills(XmlReader reader)
	{
		fills = new BorderSettingsCollection();
		if (reader != null)
		{
			bool isEmpty = reader.IsEmptyElement;
			int depth = reader.Depth;
			while (!isEmpty && reader.Read() && reader.Depth > depth)
			{
				// Self-closing fill elements are skipped and add no entry. Within a fill, each
				// child element matching either of the two names adds one entry built from the
				// reader at that child.
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 63094) && !reader.IsEmptyElement)
				{
					int innerDepth = reader.Depth;
					while (reader.Read() && reader.Depth > innerDepth)
					{
						if (reader.IsStartElement())
						{
							if (reader.LocalName == ResourceStrings.DecodeString("", 62804) || reader.LocalName == ResourceStrings.DecodeString("", 60590))
							{
								fills.Add(new BorderSettings(orderedEntries, reader, indexedColors));
							}
						}
					}
				}
			}
		}
	}

	private void ReadBorders(XmlReader reader)
	{
		borders = new ChartSettingsList();
		if (reader != null)
		{
			bool isEmpty = reader.IsEmptyElement;
			int depth = reader.Depth;
			while (!isEmpty && reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 59232))
				{
					borders.Add(new ChartSettings(orderedEntries, reader, indexedColors));
				}
			}
		}
	}

	private void ReadCellFormats(XmlReader reader)
	{
		cellFormats = new CellFormat2Collection();
		if (reader != null)
		{
			bool isEmpty = reader.IsEmptyElement;
			int depth = reader.Depth;
			while (!isEmpty && reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 62955))
				{
					// The reader is passed still positioned on the format element. The constructor
					// reads from there in the shared stream.
					cellFormats.Add(new CellFormat2(this, reader));
				}
			}
		}
	}

	private void ReadCellStyleFormats(XmlReader reader)
	{
		cellStyleFormats = new CellFormat2Collection();
		if (reader != null)
		{
			bool isEmpty = reader.IsEmptyElement;
			int depth = reader.Depth;
			while (!isEmpty && reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 59224))
				{
					// ReadSubtree limits the constructor to this one element. The extra Read moves
					// the subtree reader onto the element itself, because a new subtree reader
					// starts before its first node.
					XmlReader subtree = reader.ReadSubtree();
					subtree.Read();
					cellStyleFormats.Add(new CellFormat2(this, subtree));
				}
			}
		}
	}

	private void ReadNamedStyles(XmlReader reader)
	{
		namedStyles = new IndexedEntryCollection();
		if (reader != null)
		{
			bool isEmpty = reader.IsEmptyElement;
			int depth = reader.Depth;
			while (!isEmpty && reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 62354))
				{
					namedStyles.Add(new IndexedEntry(this, reader));
				}
			}
		}
	}

	private void ReadColors(XmlReader reader)
	{
		if (reader != null)
		{
			bool isEmpty = reader.IsEmptyElement;
			int depth = reader.Depth;
			while (!isEmpty && reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 62560))
				{
					// The table always has 66 slots, and slots not filled stay Color.Empty. A
					// ninth color element, for instance, lands in slot 8.
					indexedColors = new Color[66];
					int index = 0;
					int innerDepth = reader.Depth;
					while (reader.Read() && reader.Depth > innerDepth)
					{
						if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 58131))
						{
							string value = reader.GetAttribute(ResourceStrings.DecodeString("", 63112));
							if (value != null)
							{
								// Hex text such as "FF0000FF" parses to one int that FromArgb
								// reads as alpha FF, red 00, green 00, blue FF. The index still
								// advances for entries with no value attribute, so positions are
								// preserved.
								indexedColors[index] = Color.FromArgb(int.Parse(value, NumberStyles.HexNumber));
							}

							index++;
						}
					}

					// The last two slots, 64 and 65, are always set to the system text and window
					// colors, overwriting any file colors at those positions. A 67th entry throws
					// IndexOutOfRangeException.
					indexedColors[indexedColors.Length - 2] = SystemColors.WindowText;
					indexedColors[indexedColors.Length - 1] = SystemColors.Window;
				}
			}
		}
	}

	private void ReadDifferentialFormats(XmlReader reader)
	{
		differentialFormats = new List<CellFormat2>();
		if (reader != null)
		{
			bool isEmpty = reader.IsEmptyElement;
			int depth = reader.Depth;
			while (!isEmpty && reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 60648))
				{
					// Each differential format is decoded with the theme color list and the
					// indexed colors read in the first pass.
					differentialFormats.Add(DifferentialFormatCodec.ReadFormat(reader, orderedEntries, indexedColors));
				}
			}
		}
	}

	public const string SpreadsheetNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/mains";
	public const string StylesRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles";
	/// <summary>
	/// This initial value is replaced in the package constructor before any use.
	/// </summary>
	private string partName = ResourceStrings.DecodeString("", 58642);
	private CellFormat2Collection cellFormats;
	private CellFormat2Collection cellStyleFormats;
	private IndexedEntryCollection namedStyles;
	private NodeIndex fonts;
	private BorderSettingsCollection fills;
	private ChartSettingsList borders;
	/// <summary>
	/// Taken from the package theme when reading a part. It is passed to the fill, border, font and
	/// differential-format readers.
	/// </summary>
	private OrderedNamedColorList orderedEntries;
	private SortedList customProperties;
	private Color[] indexedColors;
	private List<CellFormat2> differentialFormats;
}
