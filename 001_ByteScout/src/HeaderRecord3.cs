/*
 * Holds two 16-bit fields. RecordCollection sizes its list from Capacity and overwrites Capacity
 * with the record count when it serializes.
 */
using System;

internal class HeaderRecord3 : BiffRecord
{
	internal HeaderRecord3( byte[] data ) : this( data, 0u ) {
	}

	internal HeaderRecord3( byte[] data, uint offset ) : base( data, offset ) {
	}

	/// <summary>
	/// Builds an 8-byte record from scratch: type code 89, payload size 4, then capacity and value.
	/// </summary>
	internal HeaderRecord3( short capacity, ushort value ) {
		data = new byte[8];
		BitConverter.GetBytes( (ushort)89 ).CopyTo( data, 0 );
		BitConverter.GetBytes( (ushort)4 ).CopyTo( data, 2 );
		BitConverter.GetBytes( capacity ).CopyTo( data, 4 );
		BitConverter.GetBytes( value ).CopyTo( data, 6 );
	}

	public ushort Capacity {
		get {
			return ReadUInt16( 0 );
		}
		set {
			WriteUInt16( value, 0 );
		}
	}

	public int Value {
		get {
			return ReadUInt16( 2 );
		}
	}
}
