/*
 * Serializes a ChartModel's series groups, axes and plot-area border as nested elements through
 * one XmlWriter, with every element and attribute name supplied by ResourceStrings.DecodeString.
 * WriteSeriesData is the entry point. It splits the chart's Layout into runs of consecutive series
 * that share one ChartType and passes each run through WriteChartGroup to a per-family writer. It
 * then writes the axes unless the chart is a pie, doughnut or pie-of-pie category, and writes the
 * border last. Each family writer opens its element, writes type settings, writes one element per
 * series through WriteCellRange, WriteLabel and WriteRangeReference, and usually closes with axis
 * style ids. All output goes into the shared writer in call order, so every start call must be
 * matched by its end call or the nesting breaks.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;

/// <summary>
/// Holds the chart being written and the target writer. The writer is protected, so derived classes
/// can reuse the element helpers.
/// </summary>
internal class ChartXmlWriter
{
	/// <summary>
	/// Leaves chart null, so only the helpers that touch nothing but writer (colours, line formats,
	/// labels, range references and similar) can be used. WriteSeriesData and the chart writers
	/// dereference chart.
	/// </summary>
	public ChartXmlWriter(XmlWriter writer)
	{
		this.writer = writer;
	}

	/// <summary>
	/// Needed for WriteSeriesData. The chart is used as given, and writing changes some of its
	/// Layout entries in place.
	/// </summary>
	public ChartXmlWriter(ChartModel chart, XmlWriter writer)
	{
		this.chart = chart;
		this.writer = writer;
	}

	/// <summary>
	/// Entry point for a whole chart: series groups first, then axes for non-pie categories, then
	/// the plot-area border, all in that fixed order.
	/// </summary>
	public void WriteSeriesData()
	{
		IndexList group = new IndexList();
		ChartType groupType = this.chart.ChartType;
		// When Layout is non-empty, the first entry's kind starts the current run. A Kind of 0
		// means unset and is replaced in the model by the chart's own type, so writing changes the
		// model.
		if (this.chart.Layout.Count > 0)
		{
			if (this.chart.Layout[0].Kind == 0)
			{
				this.chart.Layout[0].Kind = this.chart.ChartType;
			}
			groupType = this.chart.Layout[0].Kind;
		}
		// Index 0 starts the first run even when Layout is empty; in that case the run is written
		// with the chart's own type.
		group.Add(0);
		// A run ends wherever the kind changes. Kinds Line, Line, Bar, Line give runs {0,1} as
		// Line, {2} as Bar and {3} as Line, so equal kinds separated by another kind become
		// separate groups.
		for (int i = 1; i < this.chart.Layout.Count; i++)
		{
			if (this.chart.Layout[i].Kind == 0)
			{
				this.chart.Layout[i].Kind = this.chart.ChartType;
			}
			ChartType kind = this.chart.Layout[i].Kind;
			if (kind == groupType)
			{
				group.Add(i);
			}
			else
			{
				this.WriteChartGroup(group, groupType);
				group = new IndexList();
				group.Add(i);
				groupType = kind;
			}
		}
		// The loop only flushes a run when the kind changes, so the last run is written here.
		if (group.Count > 0)
		{
			this.WriteChartGroup(group, groupType);
		}
		// The axis decision uses the chart's overall type, not the per-run kinds.
		ChartKind category = ChartModel.GetCategory(this.chart.ChartType);
		if (category != ChartKind.Pie && category != ChartKind.Doughnut && category != ChartKind.PieOfPie)
		{
			this.WriteAxisFirst(this.chart.Components);
			this.WriteAxisSecond(this.chart.Components);
			// The third axis is written only when ZAxis is set, and the secondary pair only when
			// both secondary axes exist.
			if (this.chart.Components.ZAxis != null)
			{
				this.WriteSeriesSet(this.chart.Components);
			}
			if (this.chart.Components.SecondaryXAxis != null && this.chart.Components.SecondaryYAxis != null)
			{
				this.WriteAxisThird(this.chart.Components);
				this.WriteAxisFourth(this.chart.Components);
			}
		}
		// The border is written for every category, pie types included.
		this.WriteBorder(this.chart.Components);
	}

	/// <summary>
	/// Writes an empty element whose single attribute holds the number in invariant culture, for
	/// example 5 gives "5". The chart writers use it for axis style ids.
	/// </summary>
	protected void WriteUnsignedValue(uint value)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58386));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61629), value.ToString(CultureInfo.InvariantCulture));
		this.writer.WriteEndElement();
	}

	/// <summary>
	/// Wraps the colour in two nested elements; the value text comes from
	/// ColorUtility.FormatRgbHex.
	/// </summary>
	protected void WriteColor(Color color)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59175));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59463));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62530), ColorUtility.FormatRgbHex(color));
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	protected void WriteLineFormat(LineFormat line)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60815));
		// Weight is multiplied by 12700 and rounded: 0.25 becomes 3175 and 1.5 becomes 19050. A
		// zero or negative weight leaves the width attribute out entirely.
		if (line.Weight > 0.0)
		{
			int width = (int)Math.Round(line.Weight * 12700.0);
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58270), width.ToString());
		}
		this.WriteColor(line.Color);
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59760));
		// The line style enum name is written with its first letter lowered.
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 60184), ColorUtility.LowerFirstLetter(line.LineStyle.ToString()));
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	/// <summary>
	/// Writes X as the main axis and Y as its crossing axis. WriteAxisSecond swaps the roles, so
	/// each axis records the other's StyleId as its cross reference.
	/// </summary>
	protected void WriteAxisFirst(PlotArea plotArea)
	{
		this.WriteAxisPair(plotArea.XAxis, plotArea.YAxis);
	}

	protected void WriteAxisSecond(PlotArea plotArea)
	{
		this.WriteAxisPair(plotArea.YAxis, plotArea.XAxis);
	}

	/// <summary>
	/// Only a ChartAxis is accepted as the third axis, and it crosses the X axis. Any other ZAxis
	/// type throws NotSupportedException.
	/// </summary>
	protected void WriteSeriesSet(PlotArea plotArea)
	{
		ChartAxis seriesAxis = plotArea.ZAxis as ChartAxis;
		if (seriesAxis != null)
		{
			this.WriteSeriesAxis(seriesAxis, plotArea.XAxis);
			return;
		}
		throw new NotSupportedException();
	}

	/// <summary>
	/// Same swap pattern as the primary pair, applied to the secondary axes.
	/// </summary>
	protected void WriteAxisThird(PlotArea plotArea)
	{
		this.WriteAxisPair(plotArea.SecondaryXAxis, plotArea.SecondaryYAxis);
	}

	protected void WriteAxisFourth(PlotArea plotArea)
	{
		this.WriteAxisPair(plotArea.SecondaryYAxis, plotArea.SecondaryXAxis);
	}

	/// <summary>
	/// Chooses the element by runtime type, testing CategoryAxis first and PanelOptions second. Any
	/// other Axis2 subtype, and a null axis (both as-casts yield null), throws
	/// NotSupportedException.
	/// </summary>
	private void WriteAxisPair(Axis2 axis, Axis2 crossAxis)
	{
		CategoryAxis categoryAxis = axis as CategoryAxis;
		if (categoryAxis != null)
		{
			this.WriteCategoryAxis(categoryAxis, crossAxis);
			return;
		}
		PanelOptions valueAxis = axis as PanelOptions;
		if (valueAxis != null)
		{
			this.WriteValueAxis(valueAxis, crossAxis);
			return;
		}
		throw new NotSupportedException();
	}

	/// <summary>
	/// Writes six flag elements unconditionally, each holding FormatXmlBool of one DisplayFlags
	/// property under the same attribute name.
	/// </summary>
	protected void WriteManualLayout(DisplayFlags flags)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63323));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63421), ColorUtility.FormatXmlBool(flags.ShowLegend));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 57444));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63421), ColorUtility.FormatXmlBool(flags.ShowValue));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 57979));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63421), ColorUtility.FormatXmlBool(flags.ShowCategory));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60613));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63421), ColorUtility.FormatXmlBool(flags.ShowSeriesName));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 57726));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63421), ColorUtility.FormatXmlBool(flags.ShowBubbleSize));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58985));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63421), ColorUtility.FormatXmlBool(flags.ShowPercent));
		this.writer.WriteEndElement();
		// The leader-lines element is emitted only when its flag is true, so whenever it appears
		// its value is the true form.
		if (flags.ShowLeaderLines)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58834));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63421), ColorUtility.FormatXmlBool(flags.ShowLeaderLines));
			this.writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Writes two sibling elements that share one attribute name: index first, then order. Most
	/// series writers pass the layout index for both. WriteLineSeries passes the in-group position
	/// first, so the third series of a run at layout index 7 writes 2, then 7.
	/// </summary>
	protected void WriteCellRange(int index, int order)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58362));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58104), index.ToString(CultureInfo.InvariantCulture));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60197));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58104), order.ToString(CultureInfo.InvariantCulture));
		this.writer.WriteEndElement();
	}

	protected void WriteLabel(string text)
	{
		// Null or empty text writes nothing, so a series without a title gets no label element at
		// all.
		if (text == null || text.Length == 0)
		{
			return;
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63254));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58913));
		this.writer.WriteString(text);
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	/// <summary>
	/// Writes the range location string from ColorUtility.FormatCellLocation, followed by a cached
	/// copy of the range's numbers, inside one wrapper element.
	/// </summary>
	protected void WriteRangeReference(CellRange range)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59276));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59025));
		this.writer.WriteString(ColorUtility.FormatCellLocation(range));
		this.writer.WriteEndElement();
		this.WriteNumberCache(range);
		this.writer.WriteEndElement();
	}

	/// <summary>
	/// The cache writes a fixed text element, then a count, then one point per cell. The count is
	/// the longer dimension: a single-column range over rows 2 to 6 has 5 rows and 1 column, so the
	/// count is 5 and points 0 to 4 are read down that column.
	/// </summary>
	private void WriteNumberCache(CellRange range)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58594));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60211));
		this.writer.WriteString(ResourceStrings.DecodeString("", 57617));
		this.writer.WriteEndElement();
		int rows = range.LastRow - range.FirstRow + 1;
		int columns = range.LastColumn - range.FirstColumn + 1;
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 57854));
		int count = Math.Max(rows, columns);
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63313), count.ToString(CultureInfo.InvariantCulture));
		this.writer.WriteEndElement();
		// Taller ranges are read down their first column and wider ranges across their first row;
		// cells outside that line are not read.
		if (rows > columns)
		{
			for (int row = range.FirstRow; row <= range.LastRow; row++)
			{
				// Each cell's NumericValue is formatted in invariant culture, so 1.5 is always
				// written as "1.5" whatever the thread culture is.
				double value = range.Sheet[row, range.FirstColumn].NumericValue;
				this.WriteNumberPoint(row - range.FirstRow, value.ToString(CultureInfo.InvariantCulture));
			}
		}
		else if (rows < columns)
		{
			for (int column = range.FirstColumn; column <= range.LastColumn; column++)
			{
				double value = range.Sheet[range.FirstRow, column].NumericValue;
				this.WriteNumberPoint(column - range.FirstColumn, value.ToString(CultureInfo.InvariantCulture));
			}
		}
		else
		{
			// Equal dimensions write only the top-left cell as point 0. A single cell gives a
			// count of 1 and one point, and a larger square range also writes just that one point.
			double value = range.Sheet[range.FirstRow, range.FirstColumn].NumericValue;
			this.WriteNumberPoint(0, value.ToString(CultureInfo.InvariantCulture));
		}
		this.writer.WriteEndElement();
	}

	private void WriteNumberPoint(int index, string value)
	{
		// Each point carries its zero-based offset as an attribute and its value as child text.
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 61613));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63462), index.ToString(CultureInfo.InvariantCulture));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58222));
		this.writer.WriteString(value);
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	private void WriteCategoryAxis(CategoryAxis axis, Axis2 crossAxis)
	{
		// Shared axis content comes first, then four category-specific settings, in exactly the
		// order emitted here.
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 57910));
		this.WriteAxisCommon(axis, crossAxis);
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58363));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62878), ColorUtility.FormatXmlBool(axis.Enabled));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60031));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62878), ColorUtility.FormatTextDirectionKind(axis.Labels));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58329));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62878), axis.LabelOffset.ToString(CultureInfo.InvariantCulture));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62099));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62878), ColorUtility.FormatXmlBool(axis.IsVisible));
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	private void WriteValueAxis(PanelOptions axis, Axis2 crossAxis)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58866));
		this.WriteAxisCommon(axis, crossAxis);
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63636));
		// Visible picks one of two fixed attribute values.
		if (axis.Visible)
		{
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 60741), ResourceStrings.DecodeString("", 63619));
		}
		else
		{
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 60741), ResourceStrings.DecodeString("", 57517));
		}
		this.writer.WriteEndElement();
		// Width and Height are each written only when at least 1.0, so 0.5 is dropped and 1.0 is
		// kept.
		if (axis.Width >= 1.0)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59698));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 60741), axis.Width.ToString(CultureInfo.InvariantCulture));
			this.writer.WriteEndElement();
		}
		if (axis.Height >= 1.0)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 61187));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 60741), axis.Height.ToString(CultureInfo.InvariantCulture));
			this.writer.WriteEndElement();
		}
		this.writer.WriteEndElement();
	}

	private void WriteSeriesAxis(ChartAxis axis, Axis2 crossAxis)
	{
		// A series axis gets only the shared content, with no extra settings.
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60536));
		this.WriteAxisCommon(axis, crossAxis);
		this.writer.WriteEndElement();
	}

	/// <summary>
	/// Order of the common content: own StyleId, orientation nested one level, reversed flag,
	/// scaling, optional gridlines, optional title, optional tick element, major and minor tick
	/// marks, label position, the cross axis's StyleId, then one crossing setting. crossAxis must
	/// not be null because its StyleId is read.
	/// </summary>
	private void WriteAxisCommon(Axis2 axis, Axis2 crossAxis)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58098));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61259), axis.StyleId.ToString(CultureInfo.InvariantCulture));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59845));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63216));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61259), ColorUtility.LowerFirstLetter(axis.Orientation.ToString()));
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58993));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61259), ColorUtility.FormatXmlBool(axis.Reversed));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63362));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61259), ColorUtility.FormatFontSchemeKind(axis.Scaling));
		this.writer.WriteEndElement();
		// Gridlines are written as empty elements; their presence alone carries the setting.
		if (axis.HasMajorGridlines)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 57947));
			this.writer.WriteEndElement();
		}
		if (axis.HasMinorGridlines)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58583));
			this.writer.WriteEndElement();
		}
		// The title needs both HasTitle set and a Title object. XmlElementWriter writes it into
		// the same writer, so it nests inside the current axis element.
		if (axis.HasTitle && axis.Title != null)
		{
			XmlElementWriter.WriteElement(this.writer, axis.Title);
		}
		// A null or empty tick name skips this element. Otherwise the element holds the name plus
		// a fixed second attribute.
		if (axis.Ticks.Name != null && axis.Ticks.Name != string.Empty)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63320));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 57580), axis.Ticks.Name);
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61836), ResourceStrings.DecodeString("", 59766));
			this.writer.WriteEndElement();
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58567));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61259), ColorUtility.FormatChartLayoutKind(axis.MajorTickMark));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62979));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61259), ColorUtility.FormatChartLayoutKind(axis.MinorTickMark));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 61924));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61259), ColorUtility.LowerFirstLetter(axis.LabelPosition.ToString()));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58639));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61259), crossAxis.StyleId.ToString(CultureInfo.InvariantCulture));
		this.writer.WriteEndElement();
		// A non-zero CrossingPoint is written as its enum name with the first letter lowered. Zero
		// falls back to the numeric CrossingValue, so exactly one crossing element appears.
		if (axis.CrossingPoint != 0)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58526));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61259), ColorUtility.LowerFirstLetter(axis.CrossingPoint.ToString()));
			this.writer.WriteEndElement();
		}
		else
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58792));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61259), axis.CrossingValue.ToString(CultureInfo.InvariantCulture));
			this.writer.WriteEndElement();
		}
	}

	protected void WriteMarker(MarkerOptions marker)
	{
		// The style is always written, but the size only when the style is not None, so a marker
		// with no style carries no size.
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 61506));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59190));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61238), ColorUtility.LowerFirstLetter(marker.Style.ToString()));
		this.writer.WriteEndElement();
		if (marker.Style != Bytescout.Spreadsheet.Charts.MarkerStyle.None)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59065));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61238), marker.Size.ToString(CultureInfo.InvariantCulture));
			this.writer.WriteEndElement();
		}
		this.writer.WriteEndElement();
	}

	/// <summary>
	/// Writes a fixed three-level nested block with one fixed attribute. Stock-mode line series and
	/// bubble series insert it after their label.
	/// </summary>
	protected void WriteLayoutStub()
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58291));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62677));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58677), ResourceStrings.DecodeString("", 58685));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63092));
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	/// <summary>
	/// Writes the fill colour only for solid fills. The line element then gets a width value for
	/// the four named weights; any other weight leaves that attribute out.
	/// </summary>
	protected void WriteBorder(PlotArea plotArea)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62888));
		if (plotArea.Fill.Style == FillPattern.Solid)
		{
			this.WriteColor(plotArea.Fill.Color);
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63630));
		switch (plotArea.Border.Weight)
		{
		case BorderWeight.Medium:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58648), ResourceStrings.DecodeString("", 63440));
			break;
		case BorderWeight.Thin:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58648), ResourceStrings.DecodeString("", 59849));
			break;
		case BorderWeight.Thick:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58648), ResourceStrings.DecodeString("", 57604));
			break;
		case BorderWeight.Hairline:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58648), ResourceStrings.DecodeString("", 62589));
			break;
		}
		// With no line style, an empty element replaces the colour and dash. Otherwise the line
		// colour is written, and the dash element gets a value for five known styles, or no
		// attribute for any other style.
		if (plotArea.Border.LineStyle == Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 61186));
			this.writer.WriteEndElement();
		}
		else
		{
			this.WriteColor(plotArea.Border.LineColor);
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58589));
			switch (plotArea.Border.LineStyle)
			{
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.Dot:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61576), ResourceStrings.DecodeString("", 60690));
				break;
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.Dash:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61576), ResourceStrings.DecodeString("", 62212));
				break;
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.DashDot:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61576), ResourceStrings.DecodeString("", 57458));
				break;
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.DashDotDot:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61576), ResourceStrings.DecodeString("", 59527));
				break;
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.Continuous:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61576), ResourceStrings.DecodeString("", 58003));
				break;
			}
			this.writer.WriteEndElement();
		}
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	/// <summary>
	/// Works like WriteBorder but for a series line. When holder.Options is set, its Width and
	/// Color replace the border's weight and colour, while the dash style always comes from border.
	/// </summary>
	protected void WriteOverrideBorder(BorderFormat border, OptionsHolder holder)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59358));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58740));
		if (holder.Options != null)
		{
			// Width is multiplied by 12700 and truncated rather than rounded: 0.75 gives 9525,
			// while 0.00005 gives 0.
			int width = (int)(12700f * holder.Options.Width);
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62534), width.ToString());
		}
		else
		{
			switch (border.Weight)
			{
			case BorderWeight.Medium:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62534), ResourceStrings.DecodeString("", 63249));
				break;
			case BorderWeight.Thin:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62534), ResourceStrings.DecodeString("", 59075));
				break;
			case BorderWeight.Thick:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62534), ResourceStrings.DecodeString("", 57805));
				break;
			case BorderWeight.Hairline:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62534), ResourceStrings.DecodeString("", 63511));
				break;
			}
		}
		// LineStyleNone writes an empty element and skips the colour, even when Options supplies
		// one.
		if (border.LineStyle == Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62228));
			this.writer.WriteEndElement();
		}
		else
		{
			if (holder.Options != null)
			{
				this.WriteColor(holder.Options.Color);
			}
			else
			{
				this.WriteColor(border.LineColor);
			}
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 57609));
			switch (border.LineStyle)
			{
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.Dot:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58165), ResourceStrings.DecodeString("", 60140));
				break;
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.Dash:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58165), ResourceStrings.DecodeString("", 58572));
				break;
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.DashDot:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58165), ResourceStrings.DecodeString("", 59290));
				break;
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.DashDotDot:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58165), ResourceStrings.DecodeString("", 60854));
				break;
			case Bytescout.Spreadsheet.Constants.BorderLineStyle.Continuous:
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58165), ResourceStrings.DecodeString("", 58827));
				break;
			}
			this.writer.WriteEndElement();
		}
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	protected void WriteBoolValue(bool value)
	{
		// Chart writers other than stock and surface call this with true only when the first
		// series' IsVisible is set; otherwise the element is absent.
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59314));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 57914), ColorUtility.FormatXmlBool(value));
		this.writer.WriteEndElement();
	}

	private void WriteChartGroup(IndexList group, ChartType chartType)
	{
		// Maps each ChartType to the writer for its family. A type that matches no case writes
		// nothing for that group.
		switch (chartType)
		{
		case ChartType.Area3D:
		case ChartType.Area:
		case ChartType.AreaStacked:
		case ChartType.AreaStacked100:
		case ChartType.Area3DStacked:
		case ChartType.Area3DStacked100:
			this.WriteAreaChart(group);
			break;
		case ChartType.Column3D:
		case ChartType.ColumnClustered:
		case ChartType.ColumnStacked:
		case ChartType.ColumnStacked100:
		case ChartType.Column3DClustered:
		case ChartType.Column3DStacked:
		case ChartType.Column3DStacked100:
		case ChartType.BarClustered:
		case ChartType.BarStacked:
		case ChartType.BarStacked100:
		case ChartType.Bar3DClustered:
		case ChartType.Bar3DStacked:
		case ChartType.Bar3DStacked100:
			this.WriteBarChart(group);
			break;
		case ChartType.Doughnut:
		case ChartType.DoughnutExploded:
			this.WriteDoughnutChart(group);
			break;
		case ChartType.Line3D:
		case ChartType.Line:
		case ChartType.LineStacked:
		case ChartType.LineStacked100:
		case ChartType.LineMarkers:
		case ChartType.LineMarkersStacked:
		case ChartType.LineMarkersStacked100:
			this.WriteLineChart(group);
			break;
		case ChartType.Pie3D:
		case ChartType.Pie:
		case ChartType.PieExploded:
		case ChartType.Pie3DExploded:
			this.WritePieChart(group);
			break;
		case ChartType.PieOfPie:
		case ChartType.BarOfPie:
			this.WriteOfPieChart(group);
			break;
		case ChartType.Radar:
		case ChartType.RadarMarkers:
		case ChartType.RadarFilled:
			this.WriteRadarChart(group);
			break;
		case ChartType.XYScatter:
		case ChartType.XYScatterSmooth:
		case ChartType.XYScatterSmoothNoMarkers:
		case ChartType.XYScatterLines:
		case ChartType.XYScatterLinesNoMarkers:
			this.WriteScatterChart(group);
			break;
		case ChartType.Bubble:
		case ChartType.Bubble3DEffect:
			this.WriteBubbleChart(group);
			break;
		case ChartType.StockHLC:
		case ChartType.StockOHLC:
		case ChartType.StockVHLC:
		case ChartType.StockVOHLC:
			this.WriteStockChart(group);
			break;
		case ChartType.Surface:
		case ChartType.SurfaceWireframe:
		case ChartType.SurfaceTopView:
		case ChartType.SurfaceTopViewWireframe:
			this.WriteSurfaceChart(group);
			break;
		}
	}

	private void WriteAreaChart(IndexList group)
	{
		// As in the other family writers, the element name and grouping come from the chart's
		// overall ChartType rather than the run's own kind. SeriesList must hold at least one
		// entry because index 0 is read.
		bool is3D = ChartModel.IsValidType(this.chart.ChartType);
		if (is3D)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63217));
		}
		else
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 61614));
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58794));
		// Stacked and stacked-100 types each get their own grouping value, and every other type
		// falls to the default value.
		switch (this.chart.ChartType)
		{
		case ChartType.AreaStacked:
		case ChartType.Area3DStacked:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62507), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 57876)));
			break;
		case ChartType.AreaStacked100:
		case ChartType.Area3DStacked100:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62507), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 60460)));
			break;
		default:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62507), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 58496)));
			break;
		}
		this.writer.WriteEndElement();
		if (this.chart.SeriesList[0].IsVisible)
		{
			this.WriteBoolValue(true);
		}
		for (int i = 0; i < group.Count; i++)
		{
			this.WriteAreaSeries(this.chart.Layout[group[i]], group[i]);
		}
		// Closes with the category and value component style ids, in that order, tying the group
		// to its axes.
		this.WriteUnsignedValue(this.chart.CategoryComponent.StyleId);
		this.WriteUnsignedValue(this.chart.ValueComponent.StyleId);
		this.writer.WriteEndElement();
	}

	private void WriteAreaSeries(ChartSeries series, int index)
	{
		// A series with no Values is skipped entirely, leaving a gap in the written indices. The
		// layout index fills both index slots.
		if (series.Values == null)
		{
			return;
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63331));
		this.WriteCellRange(index, index);
		this.WriteLabel(series.Title);
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58783));
		this.WriteRangeReference(series.Values);
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	private void WriteBarChart(IndexList group)
	{
		// Writes direction, grouping, series, an optional size and axis ids. The is3D flag from
		// ChartModel.IsValidType selects the element name and adds a third axis id.
		bool is3D = ChartModel.IsValidType(this.chart.ChartType);
		if (is3D)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 61847));
		}
		else
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 61534));
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60944));
		// Direction uses the run's first kind, or the chart type when Layout is empty. The range
		// test relies on the Bar members lying between BarClustered and Bar3DStacked100 in
		// ChartType, so reordering that enum changes the result.
		ChartType kind = this.chart.Layout.Count == 0 ? this.chart.ChartType : this.chart.Layout[group[0]].Kind;
		if (kind >= ChartType.BarClustered && kind <= ChartType.Bar3DStacked100)
		{
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 59743), ResourceStrings.DecodeString("", 58087));
		}
		else
		{
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 59743), ResourceStrings.DecodeString("", 60525));
		}
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 57780));
		// Grouping, unlike direction, is taken from the chart's overall type.
		switch (this.chart.ChartType)
		{
		case ChartType.ColumnClustered:
		case ChartType.Column3DClustered:
		case ChartType.BarClustered:
		case ChartType.Bar3DClustered:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 59743), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 63071)));
			break;
		case ChartType.ColumnStacked100:
		case ChartType.Column3DStacked100:
		case ChartType.BarStacked100:
		case ChartType.Bar3DStacked100:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 59743), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 58661)));
			break;
		case ChartType.ColumnStacked:
		case ChartType.Column3DStacked:
		case ChartType.BarStacked:
		case ChartType.Bar3DStacked:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 59743), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 59374)));
			break;
		default:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 59743), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 62106)));
			break;
		}
		this.writer.WriteEndElement();
		if (this.chart.SeriesList[0].IsVisible)
		{
			this.WriteBoolValue(true);
		}
		// Series are written only when Layout has entries, which keeps the Layout[group[i]]
		// lookups in range.
		if (this.chart.Layout.Count > 0)
		{
			for (int i = 0; i < group.Count; i++)
			{
				this.WriteBarSeries(this.chart.Layout[group[i]], group[i]);
			}
		}
		// Size is written only when it differs from 150: a size of 100 is written, while 150 is
		// left out.
		if (this.chart.SeriesList[0].Size != 150)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63062));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 59743), this.chart.SeriesList[0].Size.ToString(CultureInfo.InvariantCulture));
			this.writer.WriteEndElement();
		}
		this.WriteUnsignedValue(this.chart.CategoryComponent.StyleId);
		this.WriteUnsignedValue(this.chart.ValueComponent.StyleId);
		// The third id falls back to 0 when no DataComponent exists.
		if (is3D)
		{
			if (this.chart.DataComponent != null)
			{
				this.WriteUnsignedValue(this.chart.DataComponent.StyleId);
			}
			else
			{
				this.WriteUnsignedValue(0u);
			}
		}
		this.writer.WriteEndElement();
	}

	private void WriteBarSeries(ChartSeries series, int index)
	{
		if (series.Values == null)
		{
			return;
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58331));
		this.WriteCellRange(index, index);
		this.WriteLabel(series.Title);
		// A selected series gets a fixed-value element between its label and its values.
		if (series.IsSelected)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60528));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61725), ResourceStrings.DecodeString("", 62575));
			this.writer.WriteEndElement();
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62050));
		this.WriteRangeReference(series.Values);
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	private void WriteBubbleChart(IndexList group)
	{
		// Series come before the scale element and two optional fixed-value flags, and the axis
		// ids close the group.
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63100));
		if (this.chart.SeriesList[0].IsVisible)
		{
			this.WriteBoolValue(true);
		}
		for (int i = 0; i < group.Count; i++)
		{
			this.WriteBubbleSeries(this.chart.Layout[group[i]], group[i]);
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60275));
		// Spacing from the first series is always written. IsLocked and a non-zero Theme each add
		// one more element.
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61453), this.chart.SeriesList[0].Spacing.ToString(CultureInfo.InvariantCulture));
		this.writer.WriteEndElement();
		if (this.chart.SeriesList[0].IsLocked)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 57671));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61453), ResourceStrings.DecodeString("", 59867));
			this.writer.WriteEndElement();
		}
		if (this.chart.SeriesList[0].Theme != 0)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63139));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61453), ResourceStrings.DecodeString("", 58999));
			this.writer.WriteEndElement();
		}
		this.WriteUnsignedValue(this.chart.CategoryComponent.StyleId);
		this.WriteUnsignedValue(this.chart.ValueComponent.StyleId);
		this.writer.WriteEndElement();
	}

	private void WriteBubbleSeries(ChartSeries series, int index)
	{
		// A series is written when any of Values, Categories or Names is set. Each range appears
		// only if present, in the order categories, values, names. The stub block and optional
		// selection flag come before them and the IsShown flag comes last.
		if (series.Values == null && series.Categories == null && series.Names == null)
		{
			return;
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58991));
		this.WriteCellRange(index, index);
		this.WriteLabel(series.Title);
		this.WriteLayoutStub();
		if (series.IsSelected)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60452));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 59579), ResourceStrings.DecodeString("", 61529));
			this.writer.WriteEndElement();
		}
		if (series.Categories != null)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60113));
			this.WriteRangeReference(series.Categories);
			this.writer.WriteEndElement();
		}
		if (series.Values != null)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 61455));
			this.WriteRangeReference(series.Values);
			this.writer.WriteEndElement();
		}
		if (series.Names != null)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62118));
			this.WriteRangeReference(series.Names);
			this.writer.WriteEndElement();
		}
		if (series.IsShown)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62894));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 59579), ResourceStrings.DecodeString("", 61529));
			this.writer.WriteEndElement();
		}
		this.writer.WriteEndElement();
	}

	private void WriteDoughnutChart(IndexList group)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60087));
		if (this.chart.SeriesList[0].IsVisible)
		{
			this.WriteBoolValue(true);
		}
		// For DoughnutExploded, the last Layout entry's Size is set to 25 before the series are
		// written. This changes the model, and if that series has an exploded kind, its explosion
		// element becomes 25.
		if (this.chart.ChartType == ChartType.DoughnutExploded)
		{
			this.chart.Layout[this.chart.Layout.Count - 1].Size = 25;
		}
		for (int i = 0; i < group.Count; i++)
		{
			this.WritePieSeries(this.chart.Layout[group[i]], group[i]);
		}
		// Offset and Transparency from the first series are always written after the series.
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59373));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61399), this.chart.SeriesList[0].Offset.ToString(CultureInfo.InvariantCulture));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 57931));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 61399), this.chart.SeriesList[0].Transparency.ToString(CultureInfo.InvariantCulture));
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	private void WritePieChart(IndexList group)
	{
		// Pie and doughnut both use WritePieSeries. A pie group writes only the offset setting
		// after its series.
		bool is3D = ChartModel.IsValidType(this.chart.ChartType);
		if (is3D)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 61712));
		}
		else
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63244));
		}
		if (this.chart.SeriesList[0].IsVisible)
		{
			this.WriteBoolValue(true);
		}
		for (int i = 0; i < group.Count; i++)
		{
			this.WritePieSeries(this.chart.Layout[group[i]], group[i]);
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63354));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58613), this.chart.SeriesList[0].Offset.ToString(CultureInfo.InvariantCulture));
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	private void WriteOfPieChart(IndexList group)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59904));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59601));
		// PieOfPie selects one fixed type value, and any other chart type gets the other value.
		// The two trailing elements hold fixed values.
		if (this.chart.ChartType == ChartType.PieOfPie)
		{
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58278), ResourceStrings.DecodeString("", 61459));
		}
		else
		{
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58278), ResourceStrings.DecodeString("", 63037));
		}
		this.writer.WriteEndElement();
		if (this.chart.SeriesList[0].IsVisible)
		{
			this.WriteBoolValue(true);
		}
		for (int i = 0; i < group.Count; i++)
		{
			this.WritePieSeries(this.chart.Layout[group[i]], group[i]);
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 61730));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58278), ResourceStrings.DecodeString("", 61863));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 57869));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58278), ResourceStrings.DecodeString("", 61362));
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	private void WritePieSeries(ChartSeries series, int index)
	{
		if (series.Values == null)
		{
			return;
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63166));
		this.WriteCellRange(index, index);
		this.WriteLabel(series.Title);
		// An explosion element appears only for the three exploded kinds and only when Size is
		// non-zero. A PieExploded series with Size 25 writes 25; with Size 0 it writes nothing.
		if (series.Kind == ChartType.PieExploded || series.Kind == ChartType.Pie3DExploded || series.Kind == ChartType.DoughnutExploded)
		{
			if (series.Size != 0)
			{
				this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62384));
				this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63466), series.Size.ToString(CultureInfo.InvariantCulture));
				this.writer.WriteEndElement();
			}
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63314));
		this.WriteRangeReference(series.Values);
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	private void WriteLineChart(IndexList group)
	{
		// Grouping comes from the chart type. The series follow with their in-group positions,
		// then a fixed-value element and the two axis ids.
		bool is3D = ChartModel.IsValidType(this.chart.ChartType);
		if (is3D)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58625));
		}
		else
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60530));
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 58335));
		switch (this.chart.ChartType)
		{
		case ChartType.LineStacked:
		case ChartType.LineMarkersStacked:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58133), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 62329)));
			break;
		case ChartType.LineStacked100:
		case ChartType.LineMarkersStacked100:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58133), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 58093)));
			break;
		default:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58133), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 58623)));
			break;
		}
		this.writer.WriteEndElement();
		if (this.chart.SeriesList[0].IsVisible)
		{
			this.WriteBoolValue(true);
		}
		for (int i = 0; i < group.Count; i++)
		{
			// Passes the loop counter as position separately from the layout index, unlike the
			// other family writers.
			this.WriteLineSeries(this.chart.Layout[group[i]], i, group[i], false);
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59185));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58133), ResourceStrings.DecodeString("", 57482));
		this.writer.WriteEndElement();
		this.WriteUnsignedValue(this.chart.CategoryComponent.StyleId);
		this.WriteUnsignedValue(this.chart.ValueComponent.StyleId);
		this.writer.WriteEndElement();
	}

	/// <summary>
	/// Shared by line and stock charts. Stock mode inserts the stub block, always writes a marker,
	/// and gives the trailing element a fixed value. Otherwise the trailing element appears only
	/// for smoothed series, with a different fixed value.
	/// </summary>
	private void WriteLineSeries(ChartSeries series, int position, int index, bool isStock)
	{
		if (series.Values == null)
		{
			return;
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59396));
		this.WriteCellRange(position, index);
		this.WriteLabel(series.Title);
		if (isStock)
		{
			this.WriteLayoutStub();
		}
		// A marker is written for stock series, for any series with a marker style, and for the
		// plain Line, LineStacked and LineStacked100 kinds even when their style is None;
		// WriteMarker then writes only the style.
		if (isStock || series.MarkerStyle != Bytescout.Spreadsheet.Charts.MarkerStyle.None || series.Kind == ChartType.Line || series.Kind == ChartType.LineStacked || series.Kind == ChartType.LineStacked100)
		{
			this.WriteMarker(series.Marker);
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59530));
		this.WriteRangeReference(series.Values);
		this.writer.WriteEndElement();
		if (isStock)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60564));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 60824), ResourceStrings.DecodeString("", 63235));
			this.writer.WriteEndElement();
		}
		else if (series.IsSmoothed)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60564));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 60824), ResourceStrings.DecodeString("", 61061));
			this.writer.WriteEndElement();
		}
		this.writer.WriteEndElement();
	}

	private void WriteRadarChart(IndexList group)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63478));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60448));
		// Radar and RadarMarkers share one style value and RadarFilled gets another. The last
		// value applies when the chart's overall type is none of these, as when a radar run sits
		// in a chart of another type.
		if (this.chart.ChartType == ChartType.Radar || this.chart.ChartType == ChartType.RadarMarkers)
		{
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58304), ResourceStrings.DecodeString("", 59801));
		}
		else if (this.chart.ChartType == ChartType.RadarFilled)
		{
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58304), ResourceStrings.DecodeString("", 63275));
		}
		else
		{
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 58304), ResourceStrings.DecodeString("", 61685));
		}
		this.writer.WriteEndElement();
		if (this.chart.SeriesList[0].IsVisible)
		{
			this.WriteBoolValue(true);
		}
		for (int i = 0; i < group.Count; i++)
		{
			this.WriteRadarSeries(this.chart.Layout[group[i]], group[i]);
		}
		this.WriteUnsignedValue(this.chart.CategoryComponent.StyleId);
		this.WriteUnsignedValue(this.chart.ValueComponent.StyleId);
		this.writer.WriteEndElement();
	}

	private void WriteRadarSeries(ChartSeries series, int index)
	{
		if (series.Values == null)
		{
			return;
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60561));
		this.WriteCellRange(index, index);
		this.WriteLabel(series.Title);
		// Filled radar series get no marker element.
		if (series.Kind != ChartType.RadarFilled)
		{
			this.WriteMarker(series.Marker);
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63230));
		this.WriteRangeReference(series.Values);
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	private void WriteScatterChart(IndexList group)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60714));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60353));
		// Each of the five scatter types maps to its own style value. A chart whose overall type
		// is not a scatter type, such as one holding a scatter run in a mixed chart, gets the
		// default.
		switch (this.chart.ChartType)
		{
		case ChartType.XYScatter:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63357), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 61657)));
			break;
		case ChartType.XYScatterSmooth:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63357), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 61733)));
			break;
		case ChartType.XYScatterSmoothNoMarkers:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63357), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 59914)));
			break;
		case ChartType.XYScatterLines:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63357), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 60276)));
			break;
		case ChartType.XYScatterLinesNoMarkers:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63357), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 61951)));
			break;
		default:
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 63357), ColorUtility.LowerFirstLetter(ResourceStrings.DecodeString("", 62122)));
			break;
		}
		this.writer.WriteEndElement();
		if (this.chart.SeriesList[0].IsVisible)
		{
			this.WriteBoolValue(true);
		}
		for (int i = 0; i < group.Count; i++)
		{
			this.WriteScatterSeries(this.chart.Layout[group[i]], group[i]);
		}
		this.WriteUnsignedValue(this.chart.CategoryComponent.StyleId);
		this.WriteUnsignedValue(this.chart.ValueComponent.StyleId);
		this.writer.WriteEndElement();
	}

	private void WriteScatterSeries(ChartSeries series, int index)
	{
		// Skipped only when both Categories and Values are null. The border override uses
		// series.Shadow as its options holder. The order after that is marker, categories, values,
		// then an optional smooth flag.
		if (series.Categories == null && series.Values == null)
		{
			return;
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 57580));
		this.WriteCellRange(index, index);
		this.WriteLabel(series.Title);
		this.WriteOverrideBorder(series.Border, series.Shadow);
		this.WriteMarker(series.Marker);
		if (series.Categories != null)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60344));
			this.WriteRangeReference(series.Categories);
			this.writer.WriteEndElement();
		}
		if (series.Values != null)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 57443));
			this.WriteRangeReference(series.Values);
			this.writer.WriteEndElement();
		}
		if (series.IsSmoothed)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62418));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62998), ResourceStrings.DecodeString("", 62778));
			this.writer.WriteEndElement();
		}
		this.writer.WriteEndElement();
	}

	private void WriteStockChart(IndexList group)
	{
		// Stock groups write no visibility flag, and their series are written in stock mode.
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62195));
		for (int i = 0; i < group.Count; i++)
		{
			this.WriteLineSeries(this.chart.Layout[group[i]], i, group[i], true);
		}
		// The border element appears when the first series has HasBorder set. The OHLC variants
		// also add up-down bars.
		if (this.chart.SeriesList[0].HasBorder)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60951));
			this.writer.WriteEndElement();
		}
		if (this.chart.ChartType == ChartType.StockOHLC || this.chart.ChartType == ChartType.StockVOHLC)
		{
			this.WriteUpDownBars();
		}
		// Volume variants take their axis ids from the secondary axes, which must both exist here.
		// The other variants use the category and value components.
		if (this.chart.ChartType == ChartType.StockVHLC || this.chart.ChartType == ChartType.StockVOHLC)
		{
			this.WriteUnsignedValue(this.chart.Components.SecondaryXAxis.StyleId);
			this.WriteUnsignedValue(this.chart.Components.SecondaryYAxis.StyleId);
		}
		else
		{
			this.WriteUnsignedValue(this.chart.CategoryComponent.StyleId);
			this.WriteUnsignedValue(this.chart.ValueComponent.StyleId);
		}
		this.writer.WriteEndElement();
	}

	private void WriteSurfaceChart(IndexList group)
	{
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62424));
		// Wireframe types add a fixed-value element before the series.
		if (this.chart.ChartType == ChartType.SurfaceWireframe || this.chart.ChartType == ChartType.SurfaceTopViewWireframe)
		{
			this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62522));
			this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 59396), ResourceStrings.DecodeString("", 59509));
			this.writer.WriteEndElement();
		}
		for (int i = 0; i < group.Count; i++)
		{
			this.WriteSurfaceSeries(this.chart.Layout[group[i]], group[i]);
		}
		this.WriteUnsignedValue(this.chart.CategoryComponent.StyleId);
		this.WriteUnsignedValue(this.chart.ValueComponent.StyleId);
		// DataComponent is read without a null check, so surface charts require it to be set.
		this.WriteUnsignedValue(this.chart.DataComponent.StyleId);
		this.writer.WriteEndElement();
	}

	private void WriteUpDownBars()
	{
		// Writes a fixed gap value, then two bar styles: the first filled white, the second filled
		// black, each outlined in black at weight 0.25, which WriteLineFormat turns into 3175.
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 62061));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 61359));
		this.writer.WriteAttributeString(ResourceStrings.DecodeString("", 62307), ResourceStrings.DecodeString("", 62706));
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 60086));
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 59105));
		this.WriteColor(Color.White);
		this.WriteLineFormat(new LineFormat(0.25, Color.Black));
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63739));
		this.WriteColor(Color.Black);
		this.WriteLineFormat(new LineFormat(0.25, Color.Black));
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	private void WriteSurfaceSeries(ChartSeries series, int index)
	{
		// A series without Values writes nothing; otherwise it writes index, label and values,
		// like the area series.
		if (series.Values == null)
		{
			return;
		}
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63061));
		this.WriteCellRange(index, index);
		this.WriteLabel(series.Title);
		this.writer.WriteStartElement(ResourceStrings.DecodeString("", 63129));
		this.WriteRangeReference(series.Values);
		this.writer.WriteEndElement();
		this.writer.WriteEndElement();
	}

	/// <summary>
	/// Null when the writer-only constructor is used; WriteSeriesData and every chart writer read
	/// it.
	/// </summary>
	private ChartModel chart;

	/// <summary>
	/// Shared output target. Every method appends to it in sequence, so nesting depends on matched
	/// start and end calls.
	/// </summary>
	protected XmlWriter writer;
}
