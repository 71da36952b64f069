/*
 * Reads nine fixed 16-bit fields and turns them into a WorkbookView through ParseDetails. Each
 * property reads one field, at offsets 0 to 16 in steps of 2. ParseDetails takes the window size
 * from EndRow and EndColumn and the window position from StartRow and StartColumn. The visibility
 * and display switches come from bits of Attributes. Order is the only field with a setter, so it
 * is the only one that can be written back.
 */
using System;

internal class CellInfoRecord : BiffRecord
{
	internal CellInfoRecord( byte[] data, uint offset ) : base( data, offset ) {
	}

	internal CellInfoRecord( byte[] data ) : this( data, 0u ) {
	}

	public WorkbookView ParseDetails() {
		WorkbookView view = new WorkbookView();
		view.FirstVisibleTab = Order;
		view.ActiveTab = Padding;
		view.SelectedTabCount = Reserved;
		view.TabBarWidth = Suffix;
		// EndRow and EndColumn are signed, and the cast to uint reinterprets them, so -1 becomes
		// 4294967295.
		view.WindowWidth = (uint)EndRow;
		view.WindowHeight = (uint)EndColumn;
		view.WindowX = StartRow;
		view.WindowY = StartColumn;
		// Hidden is tested first, so Attributes 5 (bits 1 and 4 both set) yields hidden. With
		// neither bit set, Visibility keeps the WorkbookView default.
		if ( ( Attributes & SheetFlags.Hidden ) == SheetFlags.Hidden ) {
			view.Visibility = Bytescout.Spreadsheet.Constants.VisibilityTypes.hidden;
		} else if ( ( Attributes & SheetFlags.VeryHidden ) == SheetFlags.VeryHidden ) {
			view.Visibility = Bytescout.Spreadsheet.Constants.VisibilityTypes.veryHidden;
		}
		view.Minimized = ( Attributes & SheetFlags.Locked ) == SheetFlags.Locked;
		view.ShowHorizontalScroll = ( Attributes & SheetFlags.Collapsed ) == SheetFlags.Collapsed;
		view.ShowVerticalScroll = ( Attributes & SheetFlags.Grouped ) == SheetFlags.Grouped;
		view.ShowSheetTabs = ( Attributes & SheetFlags.Tabs ) == SheetFlags.Tabs;
		// ShowStatusBar is the inverse of bit 64: Attributes 0 gives true, and 64 gives false.
		view.ShowStatusBar = ( Attributes & SheetFlags.Visible ) != SheetFlags.Visible;
		return view;
	}

	public short StartRow {
		get {
			return ReadInt16( 0 );
		}
	}

	public short StartColumn {
		get {
			return ReadInt16( 2 );
		}
	}

	public short EndRow {
		get {
			return ReadInt16( 4 );
		}
	}

	public short EndColumn {
		get {
			return ReadInt16( 6 );
		}
	}

	public SheetFlags Attributes {
		get {
			return (SheetFlags)ReadUInt16( 8 );
		}
	}

	public ushort Order {
		get {
			return ReadUInt16( 10 );
		}
		set {
			WriteUInt16( value, 10 );
		}
	}

	public ushort Padding {
		get {
			return ReadUInt16( 12 );
		}
	}

	public ushort Reserved {
		get {
			return ReadUInt16( 14 );
		}
	}

	public ushort Suffix {
		get {
			return ReadUInt16( 16 );
		}
	}

	[Flags]
	public enum SheetFlags : ushort
	{
		Hidden = 1,
		Locked = 2,
		VeryHidden = 4,
		Collapsed = 8,
		Grouped = 16,
		Tabs = 32,
		Visible = 64,
	}
}
