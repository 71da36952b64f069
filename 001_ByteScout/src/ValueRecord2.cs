/*
 * Reads a string stored as a length, an option byte, optional run-count and extra-size fields, the
 * characters, then the formatting runs. formatCode selects the length layout: 2 for a 2-byte
 * length, 1 for a 1-byte length, and 0 for a caller-supplied length with the option byte first.
 * Properties recompute offsets from these fields on each call. Segments fills the shared
 * segmentList.
 */
using System;
using System.Text;

internal class ValueRecord2
{
	protected byte[] data;
	protected uint offset;
	protected ushort length;
	protected byte formatCode = 2;
	internal IndexRangeCollection segmentList = new IndexRangeCollection();

	public ValueRecord2( byte[] data, uint offset ) {
		this.data = data;
		this.offset = offset;
		// Always reads a 2-byte length first, and the other constructors overwrite it. Even the
		// 1-byte layout therefore needs two readable bytes at offset.
		length = BitConverter.ToUInt16( this.data, (int)this.offset );
	}

	public ValueRecord2( byte[] data, uint offset, bool wideLength ) : this( data, offset ) {
		formatCode = (byte)( wideLength ? 2 : 1 );
		if ( !wideLength ) {
			length = this.data[(int)this.offset];
			return;
		}
		length = BitConverter.ToUInt16( this.data, (int)this.offset );
	}

	public ValueRecord2( byte[] data, uint offset, ushort length ) : this( data, offset ) {
		formatCode = 0;
		this.length = length;
	}

	public ushort Count {
		get {
			return length;
		}
	}

	/// <summary>
	/// The option byte follows the length, at offset+0, +1 or +2 for format codes 0, 1 and 2.
	/// </summary>
	public CellFlags Flags {
		get {
			switch ( formatCode ) {
				case 0:
					return (CellFlags)Buffer.GetByte( data, (int)offset );
				case 1:
					return (CellFlags)Buffer.GetByte( data, (int)offset + 1 );
				default:
					return (CellFlags)Buffer.GetByte( data, (int)offset + 2 );
			}
		}
	}

	public bool HasExtra {
		get {
			return ( Flags & CellFlags.Extra ) == CellFlags.Extra;
		}
	}

	public bool HasAttributes {
		get {
			return ( Flags & CellFlags.Formatted ) == CellFlags.Formatted;
		}
	}

	public bool IsWide {
		get {
			return ( Flags & CellFlags.Wide ) == CellFlags.Wide;
		}
	}

	public uint ByteLength {
		get {
			return (uint)( length * ( IsWide ? 2 : 1 ) );
		}
	}

	/// <summary>
	/// The run count follows the option byte and exists only when bit 8 is set; otherwise it is 0.
	/// </summary>
	public ushort RunCount {
		get {
			switch ( formatCode ) {
				case 0:
					if ( !HasAttributes ) {
						return 0;
					}
					return BitConverter.ToUInt16( data, (int)offset + 1 );
				case 1:
					if ( !HasAttributes ) {
						return 0;
					}
					return BitConverter.ToUInt16( data, (int)offset + 2 );
				default:
					if ( !HasAttributes ) {
						return 0;
					}
					return BitConverter.ToUInt16( data, (int)offset + 3 );
			}
		}
	}

	/// <summary>
	/// The extra size follows the run count when runs exist; otherwise it follows the option byte.
	/// For format 2 with runs it is read at offset+5.
	/// </summary>
	public uint ExtraOffset {
		get {
			switch ( formatCode ) {
				case 0:
					if ( !HasExtra ) {
						return 0u;
					}
					return BitConverter.ToUInt16( data, (int)offset + ( HasAttributes ? 3 : 1 ) );
				case 1:
					if ( !HasExtra ) {
						return 0u;
					}
					return BitConverter.ToUInt16( data, (int)offset + ( HasAttributes ? 4 : 2 ) );
				default:
					if ( !HasExtra ) {
						return 0u;
					}
					return BitConverter.ToUInt16( data, (int)offset + ( HasAttributes ? 5 : 3 ) );
			}
		}
	}

	/// <summary>
	/// Characters start after the length, the option byte, 2 bytes of run count and 4 bytes of
	/// extra size: format 2 with both gives 3+2+4=9.
	/// </summary>
	public uint DataOffset {
		get {
			switch ( formatCode ) {
				case 0:
					return (uint)( ( HasAttributes ? 2 : 0 ) + ( HasExtra ? 4 : 0 ) + 1 );
				case 1:
					return (uint)( ( HasAttributes ? 2 : 0 ) + ( HasExtra ? 4 : 0 ) + 2 );
				default:
					return (uint)( ( HasAttributes ? 2 : 0 ) + ( HasExtra ? 4 : 0 ) + 3 );
			}
		}
	}

	/// <summary>
	/// Counts only 4 bytes per run plus the extra size value, without the headers or characters.
	/// </summary>
	public uint TotalSize {
		get {
			return (uint)( ( HasAttributes ? 4 * RunCount : 0 ) + ( HasExtra ? (int)ExtraOffset : 0 ) );
		}
	}

	/// <summary>
	/// Relative end of the whole structure. For format 2, wide, 5 characters, 2 runs and no extra:
	/// 10 bytes of runs, plus 3, plus 10 character bytes gives 23.
	/// </summary>
	public uint EndOffset {
		get {
			int runsSize = HasAttributes ? 2 + RunCount * 4 : 0;
			uint end = (uint)( runsSize + ( HasExtra ? 4 + (int)ExtraOffset : 0 ) );
			switch ( formatCode ) {
				case 0:
					end++;
					break;
				case 1:
					end += 2u;
					break;
				default:
					end += 3u;
					break;
			}
			if ( IsWide ) {
				return end + length * 2u;
			}
			return end + length;
		}
	}

	public string Text {
		get {
			if ( IsWide ) {
				return Encoding.Unicode.GetString( data, (int)( offset + DataOffset ), (int)ByteLength );
			}
			// Packed bytes are widened with a zero high byte before UTF-16 decoding.
			byte[] buffer = new byte[(int)ByteLength * 2];
			for ( int i = 0; i < ByteLength; i++ ) {
				buffer[i * 2] = data[offset + DataOffset + i];
				buffer[i * 2 + 1] = 0;
			}
			return Encoding.Unicode.GetString( buffer, 0, buffer.Length );
		}
	}

	/// <summary>
	/// Runs follow the header and characters as pairs of 16-bit values. A second value above 4 is
	/// reduced by 1, so 7 becomes 6. The list is cleared and refilled on each call.
	/// </summary>
	public IndexRange[] Segments {
		get {
			segmentList.Clear();
			if ( HasAttributes ) {
				uint position = (uint)( (int)offset + ( HasExtra ? 4 : 0 ) );
				switch ( formatCode ) {
					case 0:
						position += 3u;
						break;
					case 1:
						position += 4u;
						break;
					default:
						position += 5u;
						break;
				}
				if ( IsWide ) {
					position += length * 2u;
				} else {
					position += length;
				}
				for ( int i = 0; i < RunCount; i++ ) {
					ushort first = BitConverter.ToUInt16( data, (int)position + i * 4 );
					ushort second = BitConverter.ToUInt16( data, (int)position + i * 4 + 2 );
					if ( second > 4 ) {
						second--;
					}
					segmentList.Add( new IndexRange( first, second ) );
				}
			}
			return segmentList.ToArray();
		}
	}

	[Flags]
	public enum CellFlags : byte
	{
		Wide = 1,
		Extra = 4,
		Formatted = 8,
	}
}
