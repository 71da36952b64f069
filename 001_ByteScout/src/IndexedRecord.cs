/*
 * Parses a block of fixed fields followed by ItemCount variable-size ItemRecords. The constructor
 * walks them once, and GetItem returns them by index.
 */
using System.Collections.Generic;

internal class IndexedRecord : BiffRecord
{
	private ColumnInfoRecord info;
	private List<ItemRecord> items;

	internal IndexedRecord( byte[] data ) : this( data, 0u ) {
	}

	internal IndexedRecord( byte[] data, uint offset ) : base( data, offset ) {
		info = new ColumnInfoRecord( data, (int)offset );
		items = new List<ItemRecord>(ItemCount);
		// Items start 24 bytes past offset, and each one begins where the previous item's Size
		// ends. A wrong Size therefore shifts every later item.
		int position = 24;
		for ( int i = 0; i < ItemCount; i++ ) {
			items.Add( new ItemRecord( data, (uint)( offset + position ) ) );
			position += items[items.Count - 1].Size;
		}
	}

	public ushort FontCount {
		get {
			return ReadUInt16( 14 );
		}
	}

	public ushort ItemCount {
		get {
			return ReadUInt16( 18 );
		}
	}

	public ItemRecord GetItem( int index ) {
		return items[index];
	}
}
