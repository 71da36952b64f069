using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The series document.
/// </summary>
internal class SeriesDocument : PdfExtractorBase2, IDataSource
{
    /// <summary>
    /// The _random.
    /// </summary>
    private readonly System.Random _random = Utilities.RandomFactory.CreateRandom();

    /// <summary>
    /// Initializes a new instance of the <see cref="SeriesDocument"/> class.
    /// </summary>
    public SeriesDocument()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SeriesDocument"/> class.
    /// </summary>
    /// <param name="pdfText">
    /// The pdf text.
    /// </param>
    /// <param name="fontName">
    /// The font Name.
    /// </param>
    public SeriesDocument(string pdfText, string fontName)
        : base(pdfText, fontName)
    {
    }

    /// <summary>
    /// The process.
    /// </summary>
    internal override void ProcessInput(System.IO.Stream stream, bool flag)
    {
        base.ProcessInput(stream, flag);

        Config.AddOptionalCredits(0L);
    }

    /// <summary>
    /// Selects and lays out a table.
    /// </summary>
    /// <param name="tableIndex">
    /// The table index.
    /// </param>
    public void ApplySelection(int tableIndex)
    {
        if (Config.IsTrial && !Config.IsLicensed)
        {
            throw new ExtractionException(ResourceStrings.DecodeString(""/*674121959*/, 58024));
        }

        if (document == null)
        {
            throw new ExtractionException(ResourceStrings.DecodeString(""/*419664104*/, 62242));
        }

        OnReset();

        var b = (ImageObject)Pages2[tableIndex];

        OnPagePrepared(b);
        ApplyAreaToPage(b, ExtractionArea);
        if (HasExtractionArea())
        {
            b.FilterByClip = true;
        }

        if (CustomColumns != null && CustomColumns.Length > 0)
        {
            b.BreakPositions.Clear();
            b.BreakPositions.AddRange(CustomColumns);
        }

        b.ComputeLayout(false);

        PageScale = b.MeasuredWidth;
        PageNumber = b.MeasuredWidth > 0 ? 1 : 0;
        this.DetectedColumns = b.ColumnWidths.ToArray();
    }

    /// <summary>
    /// Gets the column count of a table.
    /// </summary>
    /// <param name="tableIndex">
    /// The Table Index.
    /// </param>
    public int GetItemSize(int tableIndex)
    {
        if (document == null)
        {
            throw new ExtractionException(ResourceStrings.DecodeString(""/*426291167*/, 58857));
        }

        return Pages2[tableIndex].ColumnCount;
    }

    /// <summary>
    /// Gets the row count of a table.
    /// </summary>
    /// <param name="tableIndex">
    /// The Table Index.
    /// </param>
    /// <param name="row">
    /// The Row.
    /// </param>
    public int GetItemValueAt(int tableIndex, int row)
    {
        if (document == null)
        {
            throw new ExtractionException(ResourceStrings.DecodeString(""/*309813931*/, 57594));
        }

        return Pages2[tableIndex].GetRowCount(row);
    }

    /// <summary>
    /// The get Cell in Table.
    /// </summary>
    /// <param name="tableIndex">
    /// The Table Index.
    /// </param>
    /// <param name="row">
    /// The Row Index.
    /// </param>
    /// <param name="column">
    /// The Column Index.
    /// </param>
    public string GetItemText(int tableIndex, int row, int column)
    {
        if (document == null)
        {
            throw new ExtractionException(ResourceStrings.DecodeString(""/*509783649*/, 60621));
        }

        var d = Pages2[tableIndex].FindNode(row, column);
        var e = Pages2[tableIndex].GetLineString(d);
        return e ?? "";
    }
}
