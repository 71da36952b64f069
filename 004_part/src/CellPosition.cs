/*
 * Describes a slot in a grid by row, starting column and column span, plus the cell that occupies
 * it. The properties read and write the fields directly with no range checks, so any int is kept
 * as given.
 */
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

internal class CellPosition
{
	private int row;
	private int column;
	private int columnSpan;
	/// <summary>
	/// Null until set through Occupant, since the constructor leaves it unassigned.
	/// </summary>
	private Cell occupant;

	public CellPosition(int row, int column, int columnSpan)
	{
		this.row = row;
		this.column = column;
		this.columnSpan = columnSpan;
	}

	public int Row
	{
		get
		{
			return row;
		}
		set
		{
			this.row = value;
		}
	}

	public int Column
	{
		get
		{
			return column;
		}
		set
		{
			this.column = value;
		}
	}

	public int ColumnSpan
	{
		get
		{
			return columnSpan;
		}
		set
		{
			this.columnSpan = value;
		}
	}

	public Cell Occupant
	{
		get
		{
			return occupant;
		}
		set
		{
			this.occupant = value;
		}
	}
}
