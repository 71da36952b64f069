/// <summary>
/// Keeps a header record plus an ordered list of ParameterRecords, edited by index. SerializeAll
/// first overwrites the header's Capacity with the current count. It then concatenates the header
/// bytes and each record's bytes in list order, so the written header matches the record count.
/// </summary>
internal class RecordCollection
{
	private HeaderRecord3 header;
	private ParameterRecordList records;

	public RecordCollection( HeaderRecord3 header ) {
		this.header = header;
		records = new ParameterRecordList(header.Capacity);
	}

	public void Add( ParameterRecord record ) {
		records.Add( record );
	}

	public void Insert( int index, ParameterRecord record ) {
		records.Insert( index, record );
	}

	public void RemoveAt( int index ) {
		records.RemoveAt( index );
	}

	public ParameterRecord this[int i] {
		get {
			return records[i];
		}
	}

	public int Count {
		get {
			return records.Count;
		}
	}

	public HeaderRecord3 Header {
		get {
			return header;
		}
	}

	public byte[] SerializeAll() {
		ByteBuffer2 buffer = new ByteBuffer2();
		header.Capacity = (ushort)records.Count;
		buffer.AddRange( header.CopyRecord() );
		for ( int i = 0; i < records.Count; i++ ) {
			buffer.AddRange( records[i].CopyRecord() );
		}
		return buffer.ToArray();
	}
}
