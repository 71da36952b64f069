/*
 * Reads a range and display fields whose layout depends on IsModifiable. RowHeight, ScaleX and
 * ScaleY are read only when it is set; otherwise they default to 64 and 100. TextColor works the
 * other way: it is read 6 bytes past base.End only when IsModifiable is false, and is
 * SystemColors.WindowText otherwise.
 */
using System.Drawing;

internal class StyleRecord3 : ModifiableRecord
{
	internal StyleRecord3( byte[] data, uint offset ) : base( data, offset ) {
	}

	internal StyleRecord3( byte[] data ) : this( data, 0u ) {
	}

	public ushort FirstRow {
		get {
			return ReadUInt16( 0 );
		}
	}

	public ushort FirstColumn {
		get {
			return ReadUInt16( 2 );
		}
	}

	public ushort LastRow {
		get {
			return ReadUInt16( 4 );
		}
	}

	public ushort RowHeight {
		get {
			if ( base.IsModifiable ) {
				return ReadUInt16( 6 );
			}
			return 64;
		}
	}

	public Color TextColor {
		get {
			if ( base.IsModifiable ) {
				return SystemColors.WindowText;
			}
			return ColorPacker.ReadColor( data, base.End + 6 );
		}
	}

	public ushort Style {
		get {
			return ReadUInt16( 8 );
		}
	}

	public ushort ScaleX {
		get {
			if ( base.IsModifiable ) {
				return ReadUInt16( 10 );
			}
			return 100;
		}
	}

	public ushort ScaleY {
		get {
			if ( base.IsModifiable ) {
				return ReadUInt16( 12 );
			}
			return 100;
		}
	}
}
