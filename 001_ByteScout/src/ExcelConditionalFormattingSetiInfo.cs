#region using directives

using System;
using System.Xml;
using System.Globalization;

#endregion

// Single cell of a row: address, raw value text and value type
internal class CellValue
{
	#region Constructors and destructors

    #region CellValue - constructors for empty and read information
    /// Constructor for a cell with known address, value and type
	/// <param name="name">cell address in A1 format</param>
	/// <param name="data">raw value text of the cell</param>
	/// <param name="type">type of the cell value</param>
    public CellValue(string name, string data, Offset2 type)
    {
		this.name = name;
		this.data = data;
		this.type = type;
    }

	
	/// Constructor that loads cell data from XmlReader
	/// <param name="reader">XmlReader with cell data</param>
    public CellValue(XmlReader reader)
    {

		// read cell from xml
		if (reader != null)
			ReadXml(reader);

    }
    #endregion


    #endregion

    #region Name - cell address, in A1 format
	// cell address, in A1 format
    public string Name
    {
    	get {return this.name;}
    	set {this.name = value;}
    }
    #endregion


    #region GetBytes - encoded value of this cell

    // Returns value encoded based on its type
    // return - Raw value formatted as needed for cell with specified data type
    public byte[] GetBytes()
    {
    	// value not specified
    	if (data == null || data == string.Empty)
    		return CellValueWriter.EncodeBlank();

    	switch (type)
    	{
    		case Offset2.Boolean:
    			bool flag = ColorUtility.ParseYesNo(data);
    			return CellValueWriter.EncodeBoolean(flag.ToString());
    			
    		case Offset2.Error:
    			return CellValueWriter.EncodeError(data);
    			
    		case Offset2.SharedString:
    		case Offset2.Number:
    			return CellValueWriter.EncodeNumber(double.Parse(data, CultureInfo.InvariantCulture));
    	
    		case Offset2.Text:
    		case Offset2.RichString:
    		case Offset2.FormulaString:
    			return CellValueWriter.EncodeText(data);
    			
    		default:
    			return CellValueWriter.EncodeBlank();
    	}
    }
    #endregion


    #region WriteXml - Saves cell to OOXML Stream

	/// save one cell by stream (XmlWriter);
	/// <param name="writer"> to save Xml data</param>
    public void WriteXml(XmlWriter writer)
    {
		// save cell
		writer.WriteStartElement(ResourceStrings.DecodeString("", 63074));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 57440), name);

		switch (type)
		{
			case Offset2.Boolean: writer.WriteAttributeString(ResourceStrings.DecodeString("", 59379), ResourceStrings.DecodeString("", 57569)); break;
			case Offset2.SharedString: writer.WriteAttributeString(ResourceStrings.DecodeString("", 59379), ResourceStrings.DecodeString("", 58622)); break;
			case Offset2.Error: writer.WriteAttributeString(ResourceStrings.DecodeString("", 59379), ResourceStrings.DecodeString("", 59527)); break;
			case Offset2.Text: writer.WriteAttributeString(ResourceStrings.DecodeString("", 59379), ResourceStrings.DecodeString("", 58262)); break;
			case Offset2.RichString: writer.WriteAttributeString(ResourceStrings.DecodeString("", 59379), ResourceStrings.DecodeString("", 62198)); break;
			case Offset2.FormulaString: writer.WriteAttributeString(ResourceStrings.DecodeString("", 59379), ResourceStrings.DecodeString("", 60322)); break;
		}

		// save index (if needed)

		if (index > -1) writer.WriteAttributeString(ResourceStrings.DecodeString("", 58911), index.ToString());

		// save data (value)
		if (data != null && data.Length > 0) 
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 60539));
			writer.WriteString(data);
			writer.WriteEndElement();
		}

		writer.WriteEndElement();

    }
    #endregion

	#region ReadXml - Function to read a cell

    public void ReadXml(XmlReader reader)
    {
	    // cell address
	    string attrStr = reader.GetAttribute(ResourceStrings.DecodeString("", 62622));

	    // test: the address is required
	    if (attrStr == null || attrStr.Length == 0) throw new Bytescout.Spreadsheet.OpenXMLParserException(string.Format(StringTable.Text17, ResourceStrings.DecodeString("", 60942)));
	    name = attrStr;

	    // optional type attribute
	    string value = reader.GetAttribute(ResourceStrings.DecodeString("", 57653));
	    if (value != null)
	    {
	        if (value == ResourceStrings.DecodeString("", 60041))
	            type = Offset2.Boolean;
	        else if (value == ResourceStrings.DecodeString("", 61239))
	            type = Offset2.SharedString;
	        else if (value == ResourceStrings.DecodeString("", 60593))
	            type = Offset2.Error;
	        else if (value == ResourceStrings.DecodeString("", 57630))
	            type = Offset2.Text;
	        else if (value == ResourceStrings.DecodeString("", 58840))
	            type = Offset2.Number;
	        else if (value == ResourceStrings.DecodeString("", 59163))
	            type = Offset2.RichString;
	        else if (value == ResourceStrings.DecodeString("", 62904))
	            type = Offset2.FormulaString;
	        else
	            type = Offset2.Number;
	    }

	    // test for absent optional index attribute
	    value = reader.GetAttribute(ResourceStrings.DecodeString("", 61565));
	    if (value != null)
	        index = int.Parse(value);

		/// Check if the element has any children (to determine whether the 'data' exists)
		bool fHasValue = (false == reader.IsEmptyElement);
		/// Depth of the cell element
		int parentDepth = reader.Depth;

	    // load value from subelements
	    while (fHasValue && reader.Read())
	    {
	        // stop at the closing tag
	        if (reader.Depth <= parentDepth) break;

	        if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 63381))
	        {
	            data = reader.ReadString();
	        }
	    }


    }

    #endregion

    #region Fields

    // VARIABLES:
    // name  - cell address in A1 format
    // data - raw value text
    // type - type of the value
    // index - optional index, -1 when absent



    private String data;
    private String name;
    private Offset2 type = Offset2.Number;
    private int index = -1;
    #endregion

}

// Row of cells
// INCLUDES:
//		record copy constructor
//		xml read constructor
internal class RowRecord 
{
    #region Constructors and destructors
    #region RowRecord - constructors for empty and read information

    #region RowRecord - record copy constructor
	/// Copy constructor that loads cells from a record
	/// <param name="range">record with cells</param>
    public RowRecord(ParameterRecord range)
    {

		// set row number 
		index = range.TotalLength2 + 1;

        // read cells from record
        ReadMemoryStream(range);

    }
    #endregion

    #region RowRecord - constructor that loads a row from xml input stream
	/// <param name="reader">XmlReader with row</param>
    public RowRecord(XmlReader reader)
    {

		// read row from xml
		if (reader != null)
			ReadXml(reader);

    }
    #endregion
    #endregion
    #endregion

    #region Merge - add data from the other record

    /// <param name="range">record to append from</param>
    public void Merge(ParameterRecord range)
    {

        /// test for right row index
        if (index == range.TotalLength2 + 1)
        {
            // add cells to row
            ReadMemoryStream(range);
        }
        else
            throw new Bytescout.Spreadsheet.SpreadsheetException(ResourceStrings.DecodeString("", 59271));
    }

    #endregion

    #region ReadMemoryStream - read cells from the record
    /// Internal function to read cells from a binary record
    /// <param name="range">record from which to read cells</param>
    private void ReadMemoryStream(ParameterRecord range)
    {
	    // position in the buffer
	    ushort col = (ushort)(range.End + 4);

	    // read entire bytebuffer
	    for (int curCell = 0; curCell <= range.ItemCount - range.DataOffset; curCell++)
	    {
	    	// get cell value
	    	string name;
	    	Offset2 cellType;
            switch (range.Data[col])
            {
                case 0x00:	// empty string
                    name = "";
                    cellType = Offset2.FormulaString;
                    col += 9;
                    break;

                case 0x01:	// number
                    name = BitConverter.ToDouble(range.Data, col + 1).ToString(CultureInfo.InvariantCulture);
                    cellType = Offset2.Number;
                    col += 9;
                    break;

                case 0x02:	// string
                    ValueRecord2 tmpUniStr = new ValueRecord2(range.Data, col + 1u);
		    	    name = tmpUniStr.Text;
		    	    cellType = Offset2.FormulaString;
                    col += (ushort)(tmpUniStr.EndOffset + 1u);
                    break;

                case 0x04:	// boolean
                	if (range.Data[col + 1] == 0) name = ResourceStrings.DecodeString("", 63458);
                	else name = ResourceStrings.DecodeString("", 61655);
                	cellType = Offset2.Boolean;
                    col += 9;
                    break;

                case 0x10:	// error
                    name = ColorIndexCodes.GetBorderGlyph(range.Data[col + 1]);
                    cellType = Offset2.Error;
                    col += 9;
                    break;

                default:	// type not supported
                    name = null;
                    cellType = Offset2.None;
                    col += 9;
                    break;
            }

            CellValue cell = new CellValue(ColorUtility.FormatCellAddress(range.DataOffset + curCell, index), name, cellType);
            if (CellArray.ContainsKey(cell.Name))
            {
                // repeating cells are ignored
                continue;
            }

            CellArray.Add(cell);
        
	    }
    }
    #endregion

    #region RowNumber - number of this row
    public int RowNumber
    {
        get { return index; }
    }
    #endregion

	#region SplitBlocks - store cells to records of adjacent columns

	/// Store cells as records, one for each run of adjacent columns
	/// <param name="listener">collection that receives the records</param>
    public void SplitBlocks(RecordCollection listener)
    {
	    if (CellArray == null || CellArray.Count <= 0)
	        return;

	    ByteArrayList values = new ByteArrayList();
	    CellValue cell = CellArray.GetByIndex(0);
	    CellAddress address = CellAddress.ParseA1(cell.Name);
	    int firstCol = address.Column;
	    int lastCol = firstCol;
	    values.Add(cell.GetBytes());

		for (int i = 1; i < CellArray.Count; i++)
		{			
			cell = CellArray.GetByIndex(i);
			address = CellAddress.ParseA1(cell.Name);

			if (lastCol == address.Column - 1)
			{
				// next column continues the block
				lastCol++;
				values.Add(cell.GetBytes());
			}
			else
			{
				// gap: store the block and begin a new one
				listener.Add(new ParameterRecord((byte)firstCol, (byte)lastCol, (ushort)(index - 1), values));
				firstCol = address.Column;
				lastCol = firstCol;
				values = new ByteArrayList();
				values.Add(cell.GetBytes());
			}
		}

		listener.Add(new ParameterRecord((byte)firstCol, (byte)lastCol, (ushort)(index - 1), values));
    }
    #endregion

    #region WriteXml - store row to xml
    /// <param name="writer">XmlWriter for the row</param>
    public void WriteXml(XmlWriter writer)
    {

        writer.WriteStartElement(ResourceStrings.DecodeString("", 63151));

        // row index
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 63406), index.ToString());

        // write each cell
	    for (int i = 0; i < CellArray.Count; i++)
			CellArray.GetByIndex(i).WriteXml(writer);

        writer.WriteEndElement();
    }
    #endregion

    #region ReadXml - parse row data from the XmlReader
	/// <param name="reader">XmlReader with row</param>
    public void ReadXml(XmlReader reader)
    {

	    // test for absent required row index attribute
	    string attrStr = reader.GetAttribute(ResourceStrings.DecodeString("", 59873));
	    if (attrStr != null && attrStr.Length > 0)
	        index = int.Parse(attrStr);
	    else // error
	        throw new Bytescout.Spreadsheet.OpenXMLParserException(string.Format(StringTable.Text17, ResourceStrings.DecodeString("", 61489)));


		/// Check if the element has any children (to determine whether cells exist)
		bool fHasValue = (false == reader.IsEmptyElement);
	    int parentDepth = reader.Depth;

	    // load CellArray from subelements
	    while (fHasValue && reader.Read())
	    {
	        // stop at the closing tag
	        if (reader.Depth <= parentDepth) 
	        	break;

	        if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 59236))
	        {
	            CellArray.Add(new CellValue(reader));
	        }

	    }
	}

	#endregion


    #region Fields
    ///////////////////////////////////////////////////////////////
    // VARIABLES:
    ///////////////////////////////////////////////////////////////
    // CellArray - cells of this row
    // index - number of this row
    private KeyedCellValueList CellArray = new KeyedCellValueList();
    private int index = -1;

    #endregion

};


// Rows of a sheet
// INCLUDES:
// 		read rows from records
// 		read rows from XML
//		store rows to records
//		store rows to XML
class SheetData
{
	#region Constructors and destructors

	#region SheetData - constructors for empty and read information

    /// Constructor that loads rows from records
	/// <param name="Containers">records with cells</param>
    public SheetData(RecordCollection Containers)
	{
	    encoding = new RowRecordSortedList(); 
	    bWindowProtect = true;
	    index = -1;

		// read rows from multiple records

		index = Containers.Header.Value;

		for (int i = 0; i < Containers.Count; i++)
		{
		    ParameterRecord range = Containers[i];
			// add to existing row if possible
            if (encoding.ContainsKey(range.TotalLength2 + 1))
		    {
				// append to row
		        encoding[range.TotalLength2 + 1].Merge(range);
		    }
		    else
		    {
				// create a new row
		        encoding.Add(new RowRecord(range));
		    }
		}

	}

	

    /// Constructor that loads rows from XML input stream
	/// <param name="reader">XmlReader with rows</param>
    public SheetData(XmlReader reader)
	{

		// read rows from xml
		if (reader != null)
			ReadXml(reader);

	}
	#endregion
	#endregion

	#region IsActive

    private RowRecordSortedList encoding = new RowRecordSortedList();
    private bool bWindowProtect = true;

	public bool IsActive
	{
		get { return bWindowProtect; }
	}
	#endregion

	#region SheetId - index of this sheet

    // index of this sheet.
    private int index = -1;

	// index of this sheet.
	public int SheetId
	{
		get { return index; }
	}
	#endregion

	#region CopyToPart - store rows to a descriptor

	/// <param name="RepeatedSheetProperties">descriptor that receives the rows</param>
    public void CopyToPart(Descriptor RepeatedSheetProperties)
    {
        // create an initial binding to add rows to

        RepeatedSheetProperties.RegisterBinding(new HeaderRecord3(0, (ushort)index));

        // save each row explicitly
        for (int i = 0; i < encoding.Count; i++)
        {
            RowRecord c = encoding.GetByIndex(i);
    		// get current record collection
			RecordCollection curContainers = RepeatedSheetProperties.Bindings.ValueAt(RepeatedSheetProperties.Bindings.Count - 1);
		    c.SplitBlocks(curContainers);
        }
    }
	#endregion

	#region WriteXml - store rows to XmlWriter

	/// <param name="writer">XmlWriter for the rows</param>
	public void WriteXml(XmlWriter writer)
	{

		writer.WriteStartElement(ResourceStrings.DecodeString("", 59672));

		// write index
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 62945), index.ToString());

        // flag is written only when not set
		if (!bWindowProtect)
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 61633), ColorUtility.FormatXmlBool(bWindowProtect));

        // write all rows
		for (int i = 0; i < encoding.Count; i++)
		    encoding.GetByIndex(i).WriteXml(writer);

		writer.WriteEndElement();

	}
	#endregion

	#region ReadXml - read rows from XmlReader

	/// <param name="reader">XmlReader with rows</param>
	public void ReadXml(XmlReader reader)
	{

	    // test for absent required index attribute
	    string attrStr = reader.GetAttribute(ResourceStrings.DecodeString("", 59120));
	    if (attrStr != null && attrStr.Length > 0)
	        index = int.Parse(attrStr);
	    else // error
	        throw new Bytescout.Spreadsheet.OpenXMLParserException(string.Format(StringTable.Text17, ResourceStrings.DecodeString("", 59120)));

	    // optional flag
	    attrStr = reader.GetAttribute(ResourceStrings.DecodeString("", 59701));
	    if (attrStr != null)
			bWindowProtect = ColorUtility.ParseYesNo(attrStr);


		/// Check if the element has any children (to determine whether rows exist)
		bool fHasValue = (false == reader.IsEmptyElement);
	    int parentDepth = reader.Depth;

	    // load rows from subelements
	    while (fHasValue && reader.Read())
	    {
	        // stop at the closing tag
	        if (reader.Depth <= parentDepth) break;

	        if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 60965))
	        {
	            encoding.Add(new RowRecord(reader));
	        }
	    }
	}

	#endregion
}
