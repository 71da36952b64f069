/*
 * Reads and writes one 16-bit flag word whose bit 256 maps to ExportOptions.IsReadOnly.
 */
using System;

internal class FlagRecord3 : BiffRecord
{
	private ushort flags;

	internal FlagRecord3( byte[] data ) : this( data, 0u ) {
	}

	internal FlagRecord3( byte[] data, uint offset ) : base( data, offset ) {
		// The word is read once into a field, so later edits to the byte array do not change
		// IsHidden.
		flags = ReadUInt16( 0 );
	}

	public void CopyTo2( ExportOptions options ) {
		options.IsReadOnly = IsHidden;
	}

	public bool IsHidden {
		get {
			return ( flags & 256 ) == 256;
		}
	}

	/// <summary>
	/// Builds the whole record: type code 129, payload size 2, then the word 1217, or 1473 when
	/// read-only adds bit 256.
	/// </summary>
	public static byte[] ToRecordBytes( ExportOptions options ) {
		int size = 2;
		byte[] result = new byte[size + 4];
		BitConverter.GetBytes( (ushort)129 ).CopyTo( result, 0 );
		BitConverter.GetBytes( (ushort)size ).CopyTo( result, 2 );
		ushort value = 1217;
		if ( options.IsReadOnly ) {
			value |= 256;
		}
		BitConverter.GetBytes( value ).CopyTo( result, 4 );
		return result;
	}
}
