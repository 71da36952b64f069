/// <summary>
/// Serializes a ChartModel into one byte stream by appending records to the inherited PacketBuilder
/// buffer, entirely from the constructor. The constructor writes fixed header records, then the
/// chart body (frame, one block per series, axis groups, optional legend), then a table of the
/// numeric cell values, and last calls SendHandshake and SendHeartbeat. Most blocks share one
/// shape: an opening record, SheetEndRecord.BuildEnd(), child records, then
/// BlankRecord.CreateEmpty(). The chartKinds field is filled while series are written and read
/// later by WriteSeriesCollection, so WriteChartBody must write all series before any axis group.
/// Series with no Values range, or spanning more than 32767 points, make the constructor throw
/// BiffChartSaveException.
/// </summary>
internal class BiffChartWriter : PacketBuilder {
    /// <summary>
    /// Distinct chart categories, in the order they first appear among the series; a series block
    /// stores its category's position here, and WriteSeriesCollection gives every category after
    /// position 0 its own entry.
    /// </summary>
    private ChartItemCollection chartKinds = new ChartItemCollection();
    public BiffChartWriter(ChartModel chart) {
        WriteHeaderRecords();
        // Fixed records between the header and the chart body; none of them depends on the chart.
        AppendBytes(IdRecord2.CreateId(3));
        AppendBytes(PaneRecord.Create(false, 5));
        AppendBytes(PaneRecord.Create(true, 6));
        AppendBytes(StateRecord.CreateState(false));
        AppendBytes(PlaceholderRecord.CreateNullBytes());
        // The body must come before the cell data, and both must be appended before the handshake
        // and heartbeat are sent.
        WriteChartBody(chart);
        WriteCellData(chart);
        SendHandshake(ChartFlags.Chart);
        SendHeartbeat();
    }
    /// <summary>
    /// Writes three records with fixed contents: an 8-byte record made of four ushorts, then two
    /// 6-byte records of three ushorts each, then an OrderRecord serialized from null.
    /// </summary>
    internal void WriteHeaderRecords() {
        byte[] header = new byte[8];
        // BitConverter writes each ushort as two bytes at the given offset, so the four values
        // fill offsets 0, 2, 4 and 6 of the 8-byte array.
        System.BitConverter.GetBytes((ushort)20).CopyTo(header, 0);
        System.BitConverter.GetBytes((ushort)0).CopyTo(header, 2);
        System.BitConverter.GetBytes((ushort)21).CopyTo(header, 4);
        System.BitConverter.GetBytes((ushort)0).CopyTo(header, 6);
        AppendBytes(header);
        byte[] record = new byte[6];
        // The first ushort differs between the two 6-byte records (131, then 132); the other two
        // values are the same in both.
        System.BitConverter.GetBytes((ushort)131).CopyTo(record, 0);
        System.BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        System.BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
        AppendBytes(record);
        record = new byte[6];
        System.BitConverter.GetBytes((ushort)132).CopyTo(record, 0);
        System.BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        System.BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
        AppendBytes(record);
        AppendBytes(OrderRecord.Serialize(null));
    }
    internal void WriteChartBody(ChartModel chart) {
        // The chart rectangle is fixed at 470 by 320 from the origin; the model's own size is not
        // used here.
        AppendBytes(CoordinateRecord.CreateCoordinateBytes(0d, 0d, 470d, 320d));
        AppendBytes(SheetEndRecord.BuildEnd());
        AppendBytes(PercentRecord.CreatePercent(100u));
        AppendBytes(PointRecord.CreatePoint(1d, 1d));
        // The preamble has no series data; it holds default line and fill records.
        WriteChartPreamble(chart);
        // Series are written in Layout order, and the loop index becomes the series index stored
        // in each block, so Layout order must stay the same as the order WriteCellData uses for
        // its columns.
        for (int index = 0; index < chart.Layout.Count; index++) {
            WriteSeries((ushort)index, chart.Layout[index], chart);
        }
        AppendBytes(MarkerRecord2.Create());
        // The frame block is written twice, with identical contents each time.
        WriteChartFrame(chart);
        WriteChartFrame(chart);
        // Only the two stock types with volume get a second axis group. The count written just
        // before matches the number of WriteSeriesCollection calls that follow, so the two must be
        // changed together.
        if (chart.ChartType == ChartType.StockVHLC || chart.ChartType == ChartType.StockVOHLC) {
            AppendBytes(UnsignedValueRecord.BuildValue(2));
            WriteSeriesCollection(chart, 1);
            WriteSeriesCollection(chart, 2);
        } else {
            AppendBytes(UnsignedValueRecord.BuildValue(1));
            WriteSeriesCollection(chart, 1);
        }
        // The legend reuses the axis title writer with kind 1; with no legend, no block is
        // written.
        if (chart.Legend != null) {
            WriteAxisTitle(chart, chart.Legend, 1);
        }
        AppendBytes(BlankRecord.CreateEmpty());
    }
    internal void WriteChartPreamble(ChartModel chart) {
        AppendBytes(SheetProtectionRecord.Create(false, false, true));
        AppendBytes(SheetEndRecord.BuildEnd());
        AppendBytes(BorderRecord.CreateBytes(null));
        AppendBytes(ColorSchemeRecord.BuildDefaultScheme());
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// Same shape as the preamble, but the border and color scheme come from the given format and
    /// style rather than defaults.
    /// </summary>
    internal void WriteLineAndFill(BorderFormat border, ChartStyle style) {
        AppendBytes(SheetProtectionRecord.Create(false, false, true));
        AppendBytes(SheetEndRecord.BuildEnd());
        AppendBytes(BorderRecord.CreateBytes(border));
        AppendBytes(ColorSchemeRecord.BuildFromCellFormat(style));
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// The first flag passed to SheetProtectionRecord.Create comes from the element's Visible
    /// property; the preamble passes false there.
    /// </summary>
    internal void WriteLabelFormat(ChartElement element) {
        AppendBytes(SheetProtectionRecord.Create(element.Visible, true, true));
        AppendBytes(SheetEndRecord.BuildEnd());
        AppendBytes(BorderRecord.CreateBytes(element.Fill));
        AppendBytes(ColorSchemeRecord.BuildFromSeries(element.Outline));
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// Writes one series block: bounds from the size of the values range, four formula records
    /// (title, values, categories, names), a style sub-block, then the index of the series' chart
    /// category. As a side effect it adds that category to chartKinds the first time it is seen.
    /// </summary>
    internal void WriteSeries(ushort index, ChartSeries series, ChartModel chart) {
        CellRange values = null;
        string title = null;
        // Each formula starts as a 2-byte array and stays that way unless a range is compiled into
        // it below. The type bytes start as 1 for title and names, 2 for values and 0 for
        // categories; an optional range that is present raises its type to 2.
        byte[] titleFormula = new byte[2];
        byte[] valuesFormula = new byte[2];
        byte[] categoriesFormula = new byte[2];
        byte[] namesFormula = new byte[2];
        byte titleType = 1;
        byte valuesType = 2;
        byte categoriesType = 0;
        byte namesType = 1;
        if (series != null) {
            title = series.Title;
            values = series.Values;
        }
        // A null series also ends here, because values stays null; the code after this point can
        // therefore use series without a null check.
        if (values == null) {
            throw new Bytescout.Spreadsheet.BiffChartSaveException();
        }
        // The point count is the longer side of the range. Example: rows 2..11 in one column give
        // rowCount 10, columnCount 1, so pointCount is 10.
        int rowCount = values.LastRow - values.FirstRow + 1;
        int columnCount = values.LastColumn - values.FirstColumn + 1;
        int pointCount = System.Math.Max(rowCount, columnCount);
        // The count is cast to ushort below; this limit keeps it within the positive short range,
        // and larger ranges throw instead.
        if (pointCount > 32767) {
            throw new Bytescout.Spreadsheet.BiffChartSaveException();
        }
        // Bubble series repeat the point count in all three bounds fields; every other kind passes
        // 0 as the third. With 10 points that is (10,10,10) versus (10,10,0).
        if (series.Kind == ChartType.Bubble || series.Kind == ChartType.Bubble3DEffect) {
            AppendBytes(BoundsRecord.Create((ushort)pointCount, (ushort)pointCount, (ushort)pointCount));
        } else {
            AppendBytes(BoundsRecord.Create((ushort)pointCount, (ushort)pointCount, 0));
        }
        AppendBytes(SheetEndRecord.BuildEnd());
        // Values are compiled against the chart's worksheet from the range address text.
        valuesFormula = FormulaParser.CompileFormula(values.GetAddress(), chart.Worksheet);
        // Categories are compiled only for the five scatter kinds and the two bubble kinds; for
        // other kinds a category range on the series is ignored and the type stays 0.
        if (series.Kind == ChartType.XYScatter || series.Kind == ChartType.XYScatterLines || series.Kind == ChartType.XYScatterLinesNoMarkers || series.Kind == ChartType.XYScatterSmooth || series.Kind == ChartType.XYScatterSmoothNoMarkers) {
            if (series.Categories != null) {
                categoriesFormula = FormulaParser.CompileFormula(series.Categories.GetAddress(), chart.Worksheet);
                categoriesType = 2;
            }
        } else if (series.Kind == ChartType.Bubble || series.Kind == ChartType.Bubble3DEffect) {
            if (series.Categories != null) {
                categoriesFormula = FormulaParser.CompileFormula(series.Categories.GetAddress(), chart.Worksheet);
                categoriesType = 2;
            }
            // Only bubble series compile the names range.
            if (series.Names != null) {
                namesFormula = FormulaParser.CompileFormula(series.Names.GetAddress(), chart.Worksheet);
                namesType = 2;
            }
        }
        // Only the title formula can carry text; its formula bytes are never compiled, so the
        // series name goes through as a literal string.
        WriteSeriesFormula(0, titleType, titleFormula, title);
        WriteSeriesFormula(1, valuesType, valuesFormula, null);
        WriteSeriesFormula(2, categoriesType, categoriesFormula, null);
        WriteSeriesFormula(3, namesType, namesFormula, null);
        // Without parentheses, && binds tighter than ||, so this reads (StockHLC and index 2) or
        // (StockVHLC and index 3): that one series per stock chart gets the extended style block.
        if (chart.ChartType == ChartType.StockHLC && index == 2 || chart.ChartType == ChartType.StockVHLC && index == 3) {
            WriteExtendedSeries(index, chart, series);
        } else {
            WriteValueSeries(index, chart, series);
        }
        // Position-based lookup: the first series of each category fixes its index. Example:
        // Column, Line, Column series give indexes 0, 1, 0, and chartKinds becomes [Column, Line].
        ChartKind kind = ChartModel.GetCategory(series.Kind);
        int kindIndex = chartKinds.IndexOf(kind);
        if (kindIndex < 0) {
            kindIndex = chartKinds.Count;
            chartKinds.Add(kind);
        }
        AppendBytes(KeyRecord.Create((ushort)kindIndex));
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// Writes one formula record with the given id and type. A string record follows only for
    /// non-empty text, so null and "" give the same output.
    /// </summary>
    internal void WriteSeriesFormula(byte id, byte type, byte[] formula, string text) {
        AppendBytes(DataBlockRecord.BuildBlob(id, type, formula));
        if (text != null && text.Length > 0) {
            AppendBytes(StringRecord3.Create(text));
        }
    }
    /// <summary>
    /// Series without default styling add border and marker records; a default-styled series writes
    /// only the range and flag records.
    /// </summary>
    internal void WriteValueSeries(ushort index, ChartModel chart, ChartSeries series) {
        AppendBytes(RangeRecord2.CreateDefaultRangeBytes(index));
        AppendBytes(SheetEndRecord.BuildEnd());
        AppendBytes(FlagRecord.CreateFlagBytes());
        if (!series.IsDefaultStyle()) {
            AppendBytes(BorderRecord.CreateBytes(series.Border));
            AppendBytes(MarkerRecord.CreateBytes(series.Marker, false));
        }
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// Unlike WriteValueSeries, this version always writes border, default color scheme, a zero
    /// offset and marker, whatever the series style is.
    /// </summary>
    internal void WriteExtendedSeries(ushort index, ChartModel chart, ChartSeries series) {
        AppendBytes(RangeRecord2.CreateDefaultRangeBytes(index));
        AppendBytes(SheetEndRecord.BuildEnd());
        AppendBytes(FlagRecord.CreateFlagBytes());
        AppendBytes(BorderRecord.CreateBytes(series.Border));
        AppendBytes(ColorSchemeRecord.BuildDefaultScheme());
        AppendBytes(OffsetRecord2.CreateOffset(0));
        AppendBytes(MarkerRecord.CreateBytes(series.Marker, false));
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// Writes the per-point format block used by WriteSeriesPoint and WriteSeriesItem; the fixed
    /// range arguments (0, 0, 65533) do not depend on the series.
    /// </summary>
    internal void WriteDataLabels(ChartModel chart, ChartSeries series) {
        AppendBytes(RangeRecord2.CreateRangeBytes(0, 0, 65533));
        AppendBytes(SheetEndRecord.BuildEnd());
        AppendBytes(FlagRecord.CreateFlagBytes());
        // The border choice checks the series kind first. A scatter series uses its own border;
        // otherwise any stock chart gets an explicit None line style, and all remaining charts
        // pass null.
        if (series.Kind == ChartType.XYScatter) {
            AppendBytes(BorderRecord.CreateBytes(series.Border));
        } else if (chart.ChartType == ChartType.StockHLC || chart.ChartType == ChartType.StockOHLC || chart.ChartType == ChartType.StockVHLC || chart.ChartType == ChartType.StockVOHLC) {
            AppendBytes(BorderRecord.CreateBytes(new BorderFormat(Bytescout.Spreadsheet.Constants.BorderLineStyle.None)));
        } else {
            AppendBytes(BorderRecord.CreateBytes(null));
        }
        AppendBytes(ColorSchemeRecord.BuildDefaultScheme());
        // Exploded pie and doughnut charts get offset 25 and skip the smoothing and marker
        // records; every other chart gets offset 0 and may add them.
        if (chart.ChartType == ChartType.DoughnutExploded || chart.ChartType == ChartType.PieExploded || chart.ChartType == ChartType.Pie3DExploded) {
            AppendBytes(OffsetRecord2.CreateOffset(25));
        } else {
            AppendBytes(OffsetRecord2.CreateOffset(0));
            // The flags record is added for smoothed series and for 3D bubble series, even when
            // the chart type itself is not smoothed.
            if (series.IsSmoothed || series.Kind == ChartType.Bubble3DEffect) {
                AppendBytes(FlagsRecord3.Build(series));
            }
            // Markers are written only for these line, radar, scatter and stock chart types, and
            // the marker record is built with its second argument set to true, unlike in the
            // series style blocks.
            if (chart.ChartType == ChartType.Line || chart.ChartType == ChartType.LineStacked || chart.ChartType == ChartType.LineStacked100 || chart.ChartType == ChartType.Radar || chart.ChartType == ChartType.XYScatter || chart.ChartType == ChartType.XYScatterSmoothNoMarkers || chart.ChartType == ChartType.XYScatterLinesNoMarkers || chart.ChartType == ChartType.StockHLC || chart.ChartType == ChartType.StockOHLC || chart.ChartType == ChartType.StockVHLC || chart.ChartType == ChartType.StockVOHLC) {
                AppendBytes(MarkerRecord.CreateBytes(series.Marker, true));
            }
        }
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// A frame is the kind record with value 2 followed by a chart area block that always includes
    /// the codepage record.
    /// </summary>
    internal void WriteChartFrame(ChartModel chart) {
        AppendBytes(KindRecord.CreateKindBytes(2));
        WriteChartArea(chart, true);
    }
    /// <summary>
    /// Writes a default pen, a fixed rect and an empty formula; the caller decides whether the
    /// codepage record goes in, and WriteChartSize leaves it out for plain and 3D pie charts.
    /// </summary>
    internal void WriteChartArea(ChartModel chart, bool withCodepage) {
        AppendBytes(PenRecord.CreatePenRecord(null, 0, 0, 0, 0, true, 0));
        AppendBytes(SheetEndRecord.BuildEnd());
        AppendBytes(RectRecord.CreateRect(2, 2, 0, 0, 0, 0));
        if (withCodepage) {
            AppendBytes(CodepageRecord.Create(0));
        }
        WriteSeriesFormula(0, 1, new byte[2], null);
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// Writes a positioned text block for the legend (kind 1), the value-axis title (kind 2) or the
    /// category-axis title (kind 3); the kind is also written into the status record at the end.
    /// </summary>
    internal void WriteAxisTitle(ChartModel chart, ChartElement element, ushort kind) {
        SpreadsheetConversions.MeasureTextWidthPixels(element.Text, element.Font.Font);
        // The element's left edge is scaled to a 0..4000 span of the chart width. Example: Left
        // 100 with XSize 400 gives round(0.25 * 4000) = 1000.
        int left = (int)System.Math.Round(element.Left / chart.Scale.XSize * 4000d);
        // Only kind 2 passes 90 as the last pen argument; the legend and category title pass 0.
        if (kind == 2) {
            AppendBytes(PenRecord.CreatePenRecord(chart, left, 77, 611, 280, element.IsAuto, 90));
        } else {
            AppendBytes(PenRecord.CreatePenRecord(chart, left, 77, 611, 280, element.IsAuto, 0));
        }
        AppendBytes(SheetEndRecord.BuildEnd());
        // Offset of the element from a horizontally centered position on the same 4000 scale.
        // Continuing the example with Width 200: (400 - 200) / 2 / 400 * 4000 = 1000, so offset =
        // 1000 - 1000 = 0.
        short offset = (short)(left - System.Math.Round((chart.Scale.XSize - element.Width) / 2d / chart.Scale.XSize * 4000d));
        AppendBytes(RectRecord.CreateRect(2, 2, offset, 0, 93, 29));
        AppendBytes(CodepageRecord.Create(0));
        // The element text goes out as a literal string in the title formula slot, the same way
        // series titles do.
        WriteSeriesFormula(0, 1, new byte[2], element.Text);
        if (element.Text != null && element.Text.Length > 0) {
            // The label format block is written only when there is text, to match the string
            // record that WriteSeriesFormula writes only in that case.
            WriteLabelFormat(element);
        }
        AppendBytes(StatusRecord2.CreateStatus(kind));
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// Writes one axis group (1 or 2). Its flag is set only for group 2, and its rect comes from
    /// the chart's page margins scaled by 4000. Example: a margin of 0.05 becomes 200.
    /// </summary>
    internal void WriteSeriesCollection(ChartModel chart, byte axisGroup) {
        AppendBytes(ProtectionFlagRecord.BuildFlag(axisGroup == 2));
        AppendBytes(SheetEndRecord.BuildEnd());
        PageMargins margins = chart.Components.Margins;
        AppendBytes(RectRecord.CreateRect(2, 2, (short)(margins.Header * 4000d), (short)(margins.Footer * 4000d), (short)(margins.Bottom * 4000d), (short)(margins.Top * 4000d)));
        ChartKind kind = ChartModel.GetCategory(chart.ChartType);
        // Pie, pie-of-pie and doughnut charts have no axis settings block.
        if (kind != ChartKind.Pie && kind != ChartKind.PieOfPie && kind != ChartKind.Doughnut) {
            WriteChartTypeSettings(chart);
        }
        // The first Layout series defines the group's main chart type, but only in the group
        // matching its Order; with an empty Layout, no entry is written for it.
        if (chart.Layout.Count > 0 && axisGroup == chart.Layout[0].Order) {
            WriteSeriesPoint(chart, chart.Layout[0], 0);
        }
        // Starts at 1 because chartKinds position 0 is the first series' category, handled just
        // above. For each further category, only the first series in this group with that category
        // is written; break stops any more for that category.
        for (int kindIndex = 1; kindIndex < chartKinds.Count; kindIndex++) {
            for (int seriesIndex = 0; seriesIndex < chart.Layout.Count; seriesIndex++) {
                if (chartKinds[kindIndex] == ChartModel.GetCategory(chart.Layout[seriesIndex].Kind) && axisGroup == chart.Layout[seriesIndex].Order) {
                    WriteSeriesItem(chartKinds, (ushort)kindIndex, chart, chart.Layout[seriesIndex]);
                    break;
                }
            }
        }
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// Scatter and bubble charts get two value-style axes (0 and 1); every other type gets a
    /// category axis block plus axis 1.
    /// </summary>
    internal void WriteChartTypeSettings(ChartModel chart) {
        if (chart.ChartType == ChartType.Bubble || chart.ChartType == ChartType.Bubble3DEffect || chart.ChartType == ChartType.XYScatter || chart.ChartType == ChartType.XYScatterLines || chart.ChartType == ChartType.XYScatterLinesNoMarkers || chart.ChartType == ChartType.XYScatterSmooth || chart.ChartType == ChartType.XYScatterSmoothNoMarkers) {
            WriteSeriesTitle(0, chart);
            WriteSeriesTitle(1, chart);
        } else {
            WriteDataFormat(chart);
            WriteSeriesTitle(1, chart);
        }
        // Surface types add a third axis marker and return early, so they skip the empty record
        // and the plot line/fill block.
        if (chart.ChartType == ChartType.Surface || chart.ChartType == ChartType.SurfaceTopView || chart.ChartType == ChartType.SurfaceTopViewWireframe || chart.ChartType == ChartType.SurfaceWireframe) {
            WriteAxisMarker(2, chart);
            return;
        }
        AppendBytes(EmptyRecord2.CreateEmpty());
        WriteLineAndFill(chart.Components.Border, chart.Components.Fill);
    }
    /// <summary>
    /// Stock types leave out the text properties block. Other charts pass the chart only when it is
    /// 3D or has two axes; otherwise they pass null, so only the brush record is written.
    /// </summary>
    internal void WriteDataFormat(ChartModel chart) {
        AppendBytes(DefaultRowHeightRecord.BuildHeight(0));
        AppendBytes(SheetEndRecord.BuildEnd());
        AppendBytes(ChartPositionRecord.BuildOffset(1, 1, 1));
        AppendBytes(SheetLayoutRecord.BuildHeader());
        if (chart.ChartType != ChartType.StockHLC && chart.ChartType != ChartType.StockOHLC && chart.ChartType != ChartType.StockVHLC && chart.ChartType != ChartType.StockVOHLC) {
            if (chart.Is3DType() || chart.IsTwoAxisType()) {
                WriteTextProperties(2, chart);
            } else {
                WriteTextProperties(2, null);
            }
        }
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// After closing the axis block, axis 0 may add the value-axis title (kind 2) and axis 1 the
    /// category-axis title (kind 3), each only when its caption is non-empty.
    /// </summary>
    internal void WriteSeriesTitle(ushort axis, ChartModel chart) {
        AppendBytes(DefaultRowHeightRecord.BuildHeight(axis));
        AppendBytes(SheetEndRecord.BuildEnd());
        AppendBytes(MatrixRecord.CreateMatrixBytes());
        if (chart != null && chart.ChartType != ChartType.StockHLC && chart.ChartType != ChartType.StockOHLC && chart.ChartType != ChartType.StockVHLC && chart.ChartType != ChartType.StockVOHLC) {
            WriteTextProperties(axis, chart);
        }
        AppendBytes(BlankRecord.CreateEmpty());
        if (axis == 0 && chart.ValueComponent.Title != null && chart.ValueComponent.Title.Caption != null && chart.ValueComponent.Title.Caption != "") {
            WriteAxisTitle(chart, chart.ValueComponent.Title, 2);
        }
        if (axis == 1 && chart.CategoryComponent.Title != null && chart.CategoryComponent.Title.Caption != null && chart.CategoryComponent.Title.Caption != "") {
            WriteAxisTitle(chart, chart.CategoryComponent.Title, 3);
        }
    }
    /// <summary>
    /// Used only for the third axis of surface charts; text properties get a null chart, so only
    /// the brush record is written inside.
    /// </summary>
    internal void WriteAxisMarker(ushort axis, ChartModel chart) {
        AppendBytes(DefaultRowHeightRecord.BuildHeight(axis));
        AppendBytes(SheetEndRecord.BuildEnd());
        AppendBytes(ChartPositionRecord.BuildOffset(0, 1, 1));
        WriteTextProperties(axis, null);
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// With a chart, axis 0 uses the category component's tick format and axis 1 uses the value
    /// component's; the index record is written only when that format name is non-empty. A null
    /// chart skips the lookup and writes only the brush record.
    /// </summary>
    internal void WriteTextProperties(ushort axis, ChartModel chart) {
        if (chart != null) {
            if (axis == 0) {
                string format = chart.CategoryComponent.Ticks.Name;
                if (format != null && format != string.Empty) {
                    AppendBytes(IndexRecord.CreateBytes(chart.CategoryComponent.Ticks.NameId));
                }
            } else if (axis == 1) {
                if (chart.ValueComponent.Ticks.Name != null && chart.ValueComponent.Ticks.Name != string.Empty) {
                    AppendBytes(IndexRecord.CreateBytes(chart.ValueComponent.Ticks.NameId));
                }
            }
        }
        AppendBytes(BrushRecord.CreateBrushBytes());
        if (chart == null) {
            return;
        }
        // Scale and border records follow only when a chart is given; the color scheme is added
        // only for 3D or two-axis charts.
        AppendBytes(ScaleRecord.BuildScale(1));
        AppendBytes(BorderRecord.CreateBytes(null));
        if (chart.Is3DType() || chart.IsTwoAxisType()) {
            AppendBytes(ColorSchemeRecord.BuildDefaultScheme());
        }
    }
    /// <summary>
    /// Writes the main chart-type entry of an axis group for the given series. The visibility flag
    /// always comes from SeriesList[0], so SeriesList must be non-empty.
    /// </summary>
    internal void WriteSeriesPoint(ChartModel chart, ChartSeries series, ushort order) {
        AppendBytes(ToggleRecord.CreateToggleBytes(chart.SeriesList[0].IsVisible, order));
        AppendBytes(SheetEndRecord.BuildEnd());
        ChartType type;
        // Zero acts as "not set" for a series kind, and the chart type is used in its place. The
        // chosen type picks the category case, but most cases still encode chart.ChartType; only
        // Radar and Surface encode the chosen type.
        if (series.Kind != 0) {
            type = series.Kind;
        } else {
            type = chart.ChartType;
        }
        ChartKind kind = ChartModel.GetCategory(type);
        switch (kind) {
        case ChartKind.Area:
            AppendBytes(FlagsRecord.EncodeChartType(chart.ChartType));
            break;
        case ChartKind.Column:
            AppendBytes(BorderStyleRecord.BuildBorder(chart.ChartType));
            break;
        case ChartKind.Bar:
            AppendBytes(BorderStyleRecord.BuildBorder(chart.ChartType));
            break;
        case ChartKind.Line:
        case ChartKind.Stock:
            AppendBytes(FlagsRecord2.CreateBytes(chart.ChartType));
            break;
        case ChartKind.Doughnut:
            // The two ListRecord cases differ only in their argument: 50 for doughnut and 0 for
            // pie.
            AppendBytes(ListRecord.CreateList(50));
            break;
        case ChartKind.Pie:
            AppendBytes(ListRecord.CreateList(0));
            break;
        case ChartKind.PieOfPie:
            AppendBytes(ChartDataRecord.BuildSeries(chart));
            break;
        case ChartKind.Radar:
            if (type == ChartType.RadarFilled) {
                AppendBytes(CodeRecord2.CreateCode());
            } else {
                AppendBytes(ModeRecord.CreateMode());
            }
            break;
        case ChartKind.Scatter:
            AppendBytes(StyleRecord2.CreateStyle(false));
            break;
        case ChartKind.Bubble:
            AppendBytes(StyleRecord2.CreateStyle(true));
            break;
        case ChartKind.Surface:
            AppendBytes(FlagsRecord4.CreateHeader(type));
            break;
        }
        AppendBytes(ResetRecord.CreateResetBytes());
        // The status record is included only when ChartModel.IsValidType accepts the chart type.
        if (ChartModel.IsValidType(chart.ChartType)) {
            AppendBytes(StatusRecord.CreateStatusBytes(chart, chart.ChartType));
        }
        WriteChartSize(chart);
        // StockOHLC gets two spacer blocks right after the chart size block.
        if (chart.ChartType == ChartType.StockOHLC) {
            WriteSeriesSpacer(chart);
            WriteSeriesSpacer(chart);
        }
        switch (chart.ChartType) {
        case ChartType.PieOfPie:
        case ChartType.BarOfPie:
            AppendBytes(SignalRecord.CreateSignalBytes(2));
            AppendBytes(BorderRecord.CreateBytes(null));
            break;
        case ChartType.StockHLC:
        case ChartType.StockOHLC:
            // For HLC and OHLC stock charts, the extra signal and border records appear only when
            // the first series has a border, and they use that series' border.
            if (chart.SeriesList[0].HasBorder) {
                AppendBytes(SignalRecord.CreateSignalBytes(1));
                AppendBytes(BorderRecord.CreateBytes(chart.SeriesList[0].Border.Border));
            }
            break;
        }
        // This check uses the chosen type rather than the chart type, so a pie-of-pie or
        // bar-of-pie series under another chart type still gets these records.
        if (type == ChartType.BarOfPie || type == ChartType.PieOfPie) {
            AppendBytes(SignalRecord.CreateSignalBytes(2));
            AppendBytes(BorderRecord.CreateBytes(null));
        }
        // Data label blocks are written only for these chart types, and then always for the series
        // passed in.
        switch (chart.ChartType) {
        case ChartType.XYScatter:
        case ChartType.Radar:
        case ChartType.Line:
        case ChartType.LineStacked:
        case ChartType.LineStacked100:
        case ChartType.PieExploded:
        case ChartType.Pie3DExploded:
        case ChartType.XYScatterSmooth:
        case ChartType.XYScatterSmoothNoMarkers:
        case ChartType.XYScatterLinesNoMarkers:
        case ChartType.DoughnutExploded:
        case ChartType.Bubble3DEffect:
        case ChartType.StockHLC:
        case ChartType.StockOHLC:
            WriteDataLabels(chart, series);
            break;
        }
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// Writes the entry for a further chart category in an axis group. The category is looked up by
    /// kindIndex in the given collection, and its records are encoded from the series' own Kind,
    /// not the chart type.
    /// </summary>
    internal void WriteSeriesItem(ChartItemCollection kinds, ushort kindIndex, ChartModel chart, ChartSeries series) {
        AppendBytes(ToggleRecord.CreateToggleBytes(false, kindIndex));
        AppendBytes(SheetEndRecord.BuildEnd());
        ChartKind kind = kinds[kindIndex];
        switch (kind) {
        case ChartKind.Area:
            AppendBytes(FlagsRecord.EncodeChartType(series.Kind));
            break;
        case ChartKind.Column:
            AppendBytes(BorderStyleRecord.BuildBorder(series.Kind));
            break;
        case ChartKind.Bar:
            AppendBytes(BorderStyleRecord.BuildBorder(series.Kind));
            break;
        case ChartKind.Line:
        case ChartKind.Stock:
            AppendBytes(FlagsRecord2.CreateBytes(series.Kind));
            break;
        case ChartKind.Doughnut:
            AppendBytes(ListRecord.CreateList(50));
            break;
        case ChartKind.Pie:
            AppendBytes(ListRecord.CreateList(0));
            break;
        case ChartKind.Radar:
            AppendBytes(ModeRecord.CreateMode());
            break;
        case ChartKind.Scatter:
            AppendBytes(StyleRecord2.CreateStyle(false));
            break;
        case ChartKind.Bubble:
            AppendBytes(StyleRecord2.CreateStyle(true));
            break;
        case ChartKind.Surface:
            AppendBytes(FlagsRecord4.CreateHeader(series.Kind));
            break;
        }
        AppendBytes(ResetRecord.CreateResetBytes());
        // Stock charts with volume add an offset table, two spacers for the OHLC variant, then a
        // signal and default border.
        if (chart.ChartType == ChartType.StockVHLC || chart.ChartType == ChartType.StockVOHLC) {
            AppendBytes(OffsetTable.Build(chart));
            if (chart.ChartType == ChartType.StockVOHLC) {
                WriteSeriesSpacer(chart);
                WriteSeriesSpacer(chart);
            }
            AppendBytes(SignalRecord.CreateSignalBytes(1));
            AppendBytes(BorderRecord.CreateBytes(null));
        }
        // For surface categories the status record uses the series kind.
        if (kinds[kindIndex] == ChartKind.Surface) {
            AppendBytes(StatusRecord.CreateStatusBytes(chart, series.Kind));
        }
        if (chart.ChartType == ChartType.StockVHLC || chart.ChartType == ChartType.StockVOHLC) {
            WriteDataLabels(chart, series);
        }
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// Fixed size and position records, then a chart area block that has the codepage record except
    /// for plain and 3D pie charts.
    /// </summary>
    internal void WriteChartSize(ChartModel chart) {
        AppendBytes(PageSetupRecord.CreateDefault());
        AppendBytes(SheetEndRecord.BuildEnd());
        AppendBytes(RectRecord.CreateRect(5, 2, 3610, 1780, 0, 0));
        WriteChartArea(chart, chart.ChartType != ChartType.Pie && chart.ChartType != ChartType.Pie3D);
        AppendBytes(BlankRecord.CreateEmpty());
    }
    /// <summary>
    /// Writes the numeric cell table: a location record sized by the tallest series and the series
    /// count, then one price record per value cell, between IndexRecord2 records 2 and 1 before and
    /// 3 after.
    /// </summary>
    internal void WriteCellData(ChartModel chart) {
        int seriesCount = chart.Layout.Count;
        int maxPoints = 0;
        for (int seriesIndex = 0; seriesIndex < chart.Layout.Count; seriesIndex++) {
            // Only rows are counted. Example: series ranges over rows 5..7 and 2..10 give 3 and 9,
            // so maxPoints is 9.
            int points = chart.Layout[seriesIndex].Values.LastRow - chart.Layout[seriesIndex].Values.FirstRow + 1;
            if (maxPoints < points) {
                maxPoints = points;
            }
        }
        AppendBytes(LocationRecord.CreateLocationBytes(0u, (uint)maxPoints, 0, (ushort)seriesCount));
        AppendBytes(IndexRecord2.Create(2));
        AppendBytes(IndexRecord2.Create(1));
        for (int seriesIndex = 0; seriesIndex < chart.Layout.Count; seriesIndex++) {
            // Each value is read from the first column of the series range. The row is stored
            // relative to the range start and the column is the series index, so rows 5..7 of
            // series 1 become cells (0,1), (1,1) and (2,1).
            for (int row = chart.Layout[seriesIndex].Values.FirstRow; row <= chart.Layout[seriesIndex].Values.LastRow; row++) {
                AppendBytes(PriceRecord.CreatePrice((ushort)(row - chart.Layout[seriesIndex].Values.FirstRow), (ushort)seriesIndex, chart.Sheet[row, chart.Layout[seriesIndex].Values.FirstColumn].NumericValue));
            }
        }
        AppendBytes(IndexRecord2.Create(3));
    }
    /// <summary>
    /// A fixed spacer block whose records do not depend on the chart; stock OHLC entries write it
    /// in pairs.
    /// </summary>
    internal void WriteSeriesSpacer(ChartModel chart) {
        AppendBytes(CodeRecord.CreateCodeBytes());
        AppendBytes(SheetEndRecord.BuildEnd());
        AppendBytes(BorderRecord.CreateBytes(null));
        AppendBytes(ColorSchemeRecord.BuildDefaultScheme());
        AppendBytes(BlankRecord.CreateEmpty());
    }
}
