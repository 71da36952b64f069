/// <summary>
/// Turns a workbook into bytes. ToBytes serializes the whole workbook through the
/// PictureRecordWriter built in the constructor. GetRecord writes one sheet by index, choosing the
/// worksheet or chart overload by the sheet's kind; any other kind yields the bytes of a newly
/// created, unwritten buffer.
/// </summary>
internal class SheetBytesWriter
{
	private PictureRecordWriter writer;

	public SheetBytesWriter(Workbook workbook)
	{
		writer = new PictureRecordWriter(workbook);
	}

	public byte[] ToBytes()
	{
		return writer.Serialize();
	}

	public byte[] GetRecord(int index)
	{
		if (index >= writer.Workbook.Sheets.Count)
		{
			throw new Bytescout.Spreadsheet.SpreadsheetException(ResourceStrings.DecodeString("dҊ==&inS5f5SK/lpf8J8+Tnx6j3e7JwS=4Pw9/ojI3JtwVsV#Hmm(xrY::", 57411));
		}
		SheetEntry sheet = writer.Workbook.Sheets[index];
		ByteBuffer2 buffer = new ByteBuffer2();
		switch (sheet.Kind)
		{
		case SheetEntry.WorksheetKind:
			buffer = new SheetRecordWriter().Write(sheet.Content);
			break;
		case SheetEntry.ChartKind:
			buffer = new SheetRecordWriter().Write((ChartSheet)sheet.Content);
			break;
		}
		return buffer.ToArray();
	}
}
