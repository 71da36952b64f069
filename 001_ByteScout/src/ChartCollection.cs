/*
 * Keeps an ordered list of charts for either a whole workbook or a single worksheet, and creates
 * new charts. Every creation path goes through Register, which links the chart to its workbook and
 * sheet, gives it a default placement and a numbered title, and appends it. AddChart and
 * CreateChartAt then overwrite some or all of the anchor indexes that Register set.
 */
using System;
using System.Collections;

internal class ChartCollection : ICollection, IEnumerable
{
	private const int DefaultLeft = 0;

	private const int DefaultTop = 0;

	private const int DefaultWidth = 800;

	private const int DefaultHeight = 600;

	private const int DefaultColumn = 5;

	private const int DefaultRow = 12;

	private const int DefaultColumnSpan = 10;

	private const int DefaultRowSpan = 24;

	private CacheEvents document;

	private Workbook workbook;

	private Worksheet worksheet;

	private ArrayList charts = new ArrayList();

	internal ChartCollection(Workbook workbook)
	{
		this.workbook = workbook;
		this.document = this.workbook.Cache;
	}

	/// <summary>
	/// With worksheet set, Register anchors new charts to cells instead of placing them in points.
	/// </summary>
	internal ChartCollection(Worksheet worksheet)
	{
		this.worksheet = worksheet;
		this.workbook = worksheet.Workbook;
		this.document = this.worksheet.Workbook.Cache;
	}

	public IEnumerator GetEnumerator()
	{
		return this.charts.GetEnumerator();
	}

	public ChartModel this[int index]
	{
		get
		{
			// Valid indexes run from 0 to Count - 1; anything else throws
			// IndexOutOfRangeException.
			if (index < 0 || index >= this.charts.Count)
			{
				throw new IndexOutOfRangeException();
			}
			return this.charts[index] as ChartModel;
		}
	}

	public int Count
	{
		get
		{
			return this.charts.Count;
		}
	}

	public bool IsSynchronized
	{
		get
		{
			return this.charts.IsSynchronized;
		}
	}

	public object SyncRoot
	{
		get
		{
			return this.charts.SyncRoot;
		}
	}

	public void CopyTo(Array array, int arrayIndex)
	{
		this.charts.CopyTo(array, arrayIndex);
	}

	public ChartModel AddChart(int row, int column, ChartType type)
	{
		ChartModel chart = new ChartModel(this.document, type);
		this.Register(chart);
		// Runs after Register, so these two values replace its start indexes while YStartIndex and
		// YEndIndex keep its defaults.
		chart.Scale.XStartIndex = row;
		chart.Scale.XEndIndex = column;
		return chart;
	}

	public ChartModel CreateChart(ChartType type)
	{
		ChartModel chart = new ChartModel(this.document, type);
		this.Register(chart);
		return chart;
	}

	public ChartModel CreateChartAt(int firstRow, int firstColumn, int lastRow, int lastColumn, ChartType type)
	{
		ChartModel chart = this.CreateChart(type);
		chart.Scale.XStartIndex = firstRow;
		chart.Scale.XEndIndex = firstColumn;
		chart.Scale.YStartIndex = lastRow;
		chart.Scale.YEndIndex = lastColumn;
		return chart;
	}

	private void Register(ChartModel chart)
	{
		chart.Worksheet = this.workbook;
		chart.Sheet = this.worksheet;
		// Without a worksheet the chart is placed at (0, 0), 800 by 600 points, with position set
		// before size because the size setters add to the current position. With a worksheet the
		// four scale indexes become 12, 5, 36 and 15.
		if (this.worksheet == null)
		{
			chart.Scale.YPosition = DefaultTop;
			chart.Scale.XPosition = DefaultLeft;
			chart.Scale.YSize = DefaultHeight;
			chart.Scale.XSize = DefaultWidth;
			chart.SeriesSource = Scale2.FreeFloating;
		}
		else
		{
			chart.Scale.XStartIndex = DefaultRow;
			chart.Scale.XEndIndex = DefaultColumn;
			chart.Scale.YStartIndex = DefaultRow + DefaultRowSpan;
			chart.Scale.YEndIndex = DefaultColumn + DefaultColumnSpan;
			chart.SeriesSource = Scale2.MoveAndSize;
		}
		// The number is Count + 1, read before the Add below, so the first chart gets 1 and the
		// second gets 2.
		chart.Title = string.Format(ResourceStrings.DecodeString("", 59174), this.charts.Count + 1);
		this.charts.Add(chart);
	}
}
