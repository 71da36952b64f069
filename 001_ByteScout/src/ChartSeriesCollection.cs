/// <summary>
/// Ordered list of chart series for one chart model. Add fills in a series' kind from the model
/// when it is unset and, for stock chart types, restyles the series by how many were added before
/// it. Because styling depends on the current count, series must be added in their intended order.
/// The indexer setter stores a series without any of this styling.
/// </summary>
internal class ChartSeriesCollection : System.Collections.ICollection, System.Collections.IEnumerable {
    private ChartModel model;
    protected System.Collections.ArrayList items = new System.Collections.ArrayList();
    internal ChartSeriesCollection(ChartModel model) {
        this.model = model;
    }
    public int Count {
        get {
            return items.Count;
        }
    }
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public ChartSeries this[int index] {
        get {
            return (ChartSeries)items[index];
        }
        set {
            items[index] = value;
        }
    }
    public void Add(ChartSeries item) {
        // A zero Kind means none was set; assigning through the Kind setter also applies that
        // kind's marker and border defaults.
        if (item.Kind == 0) {
            item.Kind = model.ChartType;
        }
        // In an HLC stock chart the third series (index 2) loses its line and gets a dot marker.
        if (model.ChartType == ChartType.StockHLC && items.Count == 2) {
            item.Border.LineStyle = Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone;
            item.Marker.Style = Bytescout.Spreadsheet.Charts.MarkerStyle.Dot;
        } else if (model.ChartType == ChartType.StockOHLC && items.Count < 3) {
            item.Border.LineStyle = Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone;
            item.Marker.Style = Bytescout.Spreadsheet.Charts.MarkerStyle.None;
        } else if (model.ChartType == ChartType.StockVHLC || model.ChartType == ChartType.StockVOHLC) {
            switch (items.Count) {
                case 0: {
                        // This goes through the Kind setter, so the column defaults replace the
                        // kind assigned just above.
                        item.Kind = ChartType.ColumnClustered;
                        break;
                    }
                case 3: {
                        item.Border.LineStyle = Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone;
                        if (model.ChartType == ChartType.StockVHLC) {
                            item.Marker.Style = Bytescout.Spreadsheet.Charts.MarkerStyle.Dot;
                        }
                        item.Order = 2;
                        break;
                    }
                default: {
                        item.Border.LineStyle = Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone;
                        item.Order = 2;
                        break;
                    }
            }
        }
        items.Add(item);
    }
    public System.Collections.IEnumerator GetEnumerator() {
        return items.GetEnumerator();
    }
    public bool IsSynchronized {
        get {
            return items.IsSynchronized;
        }
    }
    public object SyncRoot {
        get {
            return items.SyncRoot;
        }
    }
    public void CopyTo(System.Array array, int arrayIndex) {
        items.CopyTo(array, arrayIndex);
    }
}
