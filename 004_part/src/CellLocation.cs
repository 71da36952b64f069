/*
 * Pairs a table row with a rendering cell and a secondary cell, plus an index that starts at -1
 * until a caller assigns one.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

internal class CellLocation
{
	public TableRow Row;
	public Cell RenderingCell;
	public Cell SecondaryCell;
	public override string ToString()
	{
		return string.Format((Row != null ? Row.ToString() : "") + ", RenderingCell: " + RenderingCell.ToString());
	}
	public int Index = -1;

	public CellLocation(TableRow row, Cell renderingCell, Cell secondaryCell)
	{
		SecondaryCell = secondaryCell;
		RenderingCell = renderingCell;
		// Row stores whatever ajut returns for the argument, so a null row throws here.
		Row = row.ajut();
		Index = -1;
	}
}
