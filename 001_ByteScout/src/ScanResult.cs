using System;
using System.Drawing;
using System.Linq;

using Bytescout.BarCodeReader;

/// <summary>
/// Result of a barcode recognition.
/// </summary>    
[System.Diagnostics.DebuggerDisplay("{Page}, {Rect}, {Value}")]
internal class ScanResult
{
	private int mRowIndex = -1, mColumnIndex = -1;

	/// <summary>
	/// Corner points of barcode.
	/// </summary>        
	internal Point[] Corners { get; set; }

	/// <summary>
	/// Barcode rectangle without position shift.
	/// </summary>        
	internal Rectangle Bounds { get; set; }

	/// <summary>
	/// Position shift of barcode rectangle.
	/// </summary>        
	internal Point Origin { get; set; }

	/// <summary>
	/// Source object of the result.
	/// </summary>        
	internal object Source { get; set; }

	/// <summary>
	/// Row index
	/// </summary>
	internal int RowIndex
	{
		get { return mRowIndex; }
		set { mRowIndex = value; }
	}

	/// <summary>
	/// Column index
	/// </summary>
	internal int ColumnIndex
	{
		get { return mColumnIndex; }
		set { mColumnIndex = value; }
	}

	/// <summary>
	/// Value from the barcode.
	/// </summary>        
	public string Value { get; internal set; }

	/// <summary>
	/// Raw data of the barcode.
	/// </summary>
	public int[] Data { get; internal set; }

	/// <summary>
	/// Type of the barcode.
	/// </summary>        
	public SymbologyType Symbology { get; internal set; }

	/// <summary>
	/// Rectangle of the symbol with absolute position in a file (page).
	/// </summary>        
	public Rectangle Rect
	{
		get
		{
			var rect = Bounds;
			rect.X += Origin.X;
			rect.Y += Origin.Y;
			return rect;
		}
	}

	/// <summary>
	/// Page index where symbol was found.
	/// </summary>        
	public int Page { get; internal set; }

	/// <summary>
	/// Supplementary value.
	/// </summary>
	public string Supplement { get; internal set; } = string.Empty;

	/// <summary>
	/// Normalized confidence value
	/// </summary>
	public float Confidence { get; internal set; } = 1;

	/// <summary>
	/// User data attached to the result.
	/// </summary>
	public object Tag { get; internal set; }


	/// <summary>
	/// Init new instance.
	/// </summary>
	public ScanResult() { }

	/// <summary>
	/// Copy the given result
	/// </summary>
	/// <param name="other"></param>
	public ScanResult(ScanResult other)
	{
		Value = other.Value;
		Data = other.Data;
		Symbology = other.Symbology;
		Corners = other.Corners;
		Bounds = other.Bounds;
		Origin = other.Origin;
		Supplement = other.Supplement;
		Page = other.Page;
		Confidence = other.Confidence;
		Source = other.Source;
		Tag = other.Tag;
	}

	internal ScanResult(DecodeResult other)
	{
		this.Value = other.Text;
		this.Data = other.Data;
		this.Symbology = (SymbologyType)other.Kind;
		this.Corners = other.Points;
		this.Bounds = other.Bounds;
		this.Confidence = other.Confidence;
		this.Source = other.Source;
	}

	public override string ToString()
	{
		return string.Format(ResourceStrings.DecodeString("", 60114), Value, Page, Rect);
	}
}
