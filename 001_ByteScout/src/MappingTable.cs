/*
 * Reads and writes a 16-bit entry count followed by 6-byte entries, each holding three 16-bit
 * values. Entries builds a fresh ItemCollection of ColumnAnchor objects on every access.
 * SerializeEntries produces the full record from such a collection, including the 4-byte type and
 * size header.
 */
using System;

internal class MappingTable : BiffRecord
{
	internal MappingTable( byte[] data, uint offset ) : base( data, offset ) {
	}

	internal MappingTable( byte[] data ) : this( data, 0u ) {
	}

	/// <summary>
	/// Gets the number of entries
	/// </summary>
	public ushort EntryCount {
		get {
			return ReadUInt16( 0 );
		}
	}

	/// <summary>
	/// Gets the entries of the record
	/// </summary>
	public ItemCollection Entries {
		get {
			// Entries follow the 2-byte count, so entry i starts at 2 + 6*i; entry 3 starts at 20.
			int position = 2;
			int count = EntryCount;
			ItemCollection entries = new ItemCollection( count );
			for ( int i = 0; i < count; i++ ) {
				entries.Add( new ColumnAnchor(ReadUInt16(position), ReadUInt16(position + 2), ReadUInt16(position + 4)) );
				position += 6;
			}
			return entries;
		}
	}

	public static byte[] SerializeEntries( ItemCollection entries ) {
		ushort count = (ushort)entries.Count;
		// The payload is 2 bytes plus 6 per entry, and the 4-byte header comes on top: 3 entries
		// give size 20 in a 24-byte array.
		int size = count * 6 + 2;
		byte[] result = new byte[size + 4];
		BitConverter.GetBytes( (ushort)26 ).CopyTo( result, 0 );
		BitConverter.GetBytes( (ushort)size ).CopyTo( result, 2 );
		BitConverter.GetBytes( count ).CopyTo( result, 4 );
		int position = 6;
		for ( int i = 0; i < count; i++ ) {
			BitConverter.GetBytes( (ushort)entries[i].Position ).CopyTo( result, position );
			BitConverter.GetBytes( (ushort)entries[i].Offset ).CopyTo( result, position + 2 );
			// Only Extent is capped: 70000 is written as 65535 rather than wrapping to 4464.
			if ( entries[i].Extent > 65535u ) {
				BitConverter.GetBytes( (ushort)65535 ).CopyTo( result, position + 4 );
			} else {
				BitConverter.GetBytes( (ushort)entries[i].Extent ).CopyTo( result, position + 4 );
			}
			position += 6;
		}
		return result;
	}
}
