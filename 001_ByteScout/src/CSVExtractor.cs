using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;

using System.Runtime.InteropServices;

using Bytescout.PDFExtractor;

using System.ComponentModel;

#region CsvExtractor

/// <summary>
/// Extracts document text content and tables to string in CSV format. Use these options if you are dealing with a PDF banking statement which, after extraction, you want to convert into tabular format. Extracts PDF text and tables into CSV. CSV format is can be easily imported to Excel sheet where the columns will be properly observed.
/// </summary>
/// <remarks>
/// <para>Extracts document text content to string in <a href="http://en.wikipedia.org/wiki/Comma-separated_values">comma-separated values (CSV) format</a>. So the columns are separated with comma by default. Most CSV parsers support automatic columns, so CSV format is supported by all spreadsheet tools and best suits for data extraction tasks.</para>
/// </remarks>
internal class CsvExtractor : PdfExtractorBase2, IDocumentExtractor
{
    private StringBuilder extractedTextSamples;
    private bool mAllowPunct;
    private bool mKeepColumnsCount;
    private string mPageSeparator;
    private bool mDetectUnderline;
    private bool mDetectStrikeout;
    private string mSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
    private string mQuotation = "\"";

    public CsvExtractor()
    {
    }

    public CsvExtractor(string inFile, string password)
        : base(inFile, password)
    {
        CsvSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        CsvQuote = "\"";
    }

	#region Properties

	/// <summary>
	/// Sets the CSV separator symbol. Default symbol is taken from Windows regional settings ('List Separator').
	/// </summary>
	[Description("Sets the CSV separator symbol. Default symbol is taken from Windows regional settings ('List Separator').")]
    [Category("CSV Format")]
    public string CsvSeparator
    {
        get { return mSeparator; }
        set
        {
            if (string.Compare(value, "<tab>", StringComparison.OrdinalIgnoreCase) == 0)
            {
                mSeparator = "\t";
            }
            else
            {
                mSeparator = value ?? System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            }
        }
    }
	
	/// <summary>
	/// Sets the CSV quotation symbol. Default is double quote.
	/// </summary>
	[Description("Sets the CSV quotation symbol. Default is double quote.")]
    [Category("CSV Format")]
    [DefaultValue("\"")]
    public string CsvQuote
    {
        get { return mQuotation; }
        set
        {
            mQuotation = value ?? "\"";
        }
    }

	/// <summary>
	/// Sets whether to allow standalone punctuation characters. If 'false', they will be merged with nearest text object.
	/// </summary>
	[DefaultValue(false)]
	[Description("Sets whether to allow standalone punctuation characters. If 'false', they will be merged with nearest text object.")]
	[Category("Text Extraction")]
	public bool AllowStandalonePunctuation
	{
		get { return mAllowPunct; }
		set
		{
			mAllowPunct = value;
		}
	}	
    
	/// <summary>
	/// Makes CSV data produced from multiple pages contain the same number of columns. This may be required for data export tools that do not support CSV with variable number of columns per row. 
	/// </summary>
	[Description("Makes CSV data produced from multiple pages contain the same number of columns. This may be required for data export tools that do not support CSV with variable number of columns per row. ")]
    [Category("Text Extraction")]
    [DefaultValue(false)]
    public bool SameColumnCount 
    {
		get { return mKeepColumnsCount; }
		set
		{
			mKeepColumnsCount = value;
		}
	}

	/// <summary>
	/// Sets the page separator. If not empty, the extractor will insert between pages in the generated CSV data a row that will contain specified text in the first column.
	/// </summary>
	[Description("Sets the page separator. If not empty, the extractor will insert between pages in the generated CSV data a row that will contain specified text in the first column.")]
    [Category("Text Extraction")]
    [DefaultValue(null)]
    public string PageSeparator
    {
		get { return mPageSeparator; }
		set
		{
			mPageSeparator = value;
		}
	}	

	/// <summary>
	/// Sets whether to detect the 'underline' text style.
	/// </summary>
	[DefaultValue(false)]
	[Description("Sets whether to detect the 'underline' text style.")]
	[Category("Text Extraction")]
	public bool DetectUnderline
	{
		get { return mDetectUnderline; }
		set
		{
			mDetectUnderline = value;
		}
	}

	/// <summary>
	/// Sets whether to detect the 'strikeout' text style.
	/// </summary>
	[DefaultValue(false)]
	[Description("Sets whether to detect the 'strikeout' text style.")]
	[Category("Text Extraction")]
	public bool DetectStrikeout
	{
		get { return mDetectStrikeout; }
		set
		{
			mDetectStrikeout = value;
		}
	}		
	
	#endregion

    /// <summary>
    /// Extracts entire document and returns CSV-formatted string.
    /// </summary>
    public string ExtractText()
    { 
		return ExtractRange(0, -1); 
	}

	/// <summary>
	/// Extracts specified pages and returns CSV-formatted string. First Parameter is starting page, second ending page.
	/// </summary>
	public string ExtractRange(int start, int end)
    {
		if (document == null)
			throw new ExtractionException("No Document loaded, load something first");

		List<int> pageIndexes = new List<int>();

		if (start < 0)
			start = 0;
		if (end < 0 || end > Pages2.Count - 1)
			end = Pages2.Count - 1;
		if (start > end)
			throw new ExtractionException("No pages in range; adjust range values."); 
		for (int k=start;k<=end;k++)
		{
			pageIndexes.Add(k);
		}
		return ExtractPages(pageIndexes);
    }

    public string ExtractRange(string pageNumbersList)
    {
        if (document == null)
            throw new ExtractionException("No Document loaded, load something first");

        return ExtractPages(Utilities.ParseRanges(pageNumbersList, Pages2.Count));
    }

	/// <summary>
	/// Extracts specified pages and returns CSV-formatted string.
	/// </summary>
	[ComVisible(false)]
	public string ExtractPages(IList<int> pageIndexes)
	{
		if (Config.IsTrial && !Config.IsLicensed)
			throw new ExtractionException(ResourceStrings.DecodeString("", 61469));

		if (null == document) {
			throw new ExtractionException("No Document loaded, load something first");
		}

		if (null == pageIndexes)
			throw new ArgumentException("pageIndexes is null");

		OnReset();

		bool doRepair = OcrMode == OCRMode.AutoRepairFonts;
		OCRMode textOrig = OcrMode;

		while (true)
		{
			bool cancel = false;
			System.IO.StringWriter res = new System.IO.StringWriter();

			float averageCharSpacing = 0;
			int fontsInSample = 0;

			if (KeepTemporaryFiles | doRepair)
				extractedTextSamples = new StringBuilder();

			List<List<List<object>>> rowsSequences = new List<List<List<object>>>();
			int maxRow = 0;

			var filler = new CsvOptions
							 {
								 Quotation = CsvQuote[0],
								 Separator = CsvSeparator[0],
								 LineBreakReplacement = ResourceStrings.DecodeString("", 62055),
								 QuoteSingleColumn = true
							 };

			try
			{
				// Paging through the document
				for (int i = 0; i < pageIndexes.Count; i++)
				{
					var counter = new ProgressContext();
					counter.owner = this;
					ImageObject oPage = (ImageObject) Pages2[pageIndexes[i]];
					counter.pageIndex = i;
					counter.pageCount = pageIndexes.Count;

					oPage.ProgressCallback = counter.OnProgress;

					OnPagePrepared(oPage);
					oPage.KeepNumeric = this.AllowStandalonePunctuation;

					oPage.IsTrimming = this.DetectUnderline;
					oPage.IsMerging = this.DetectStrikeout;
					ApplyAreaToPage(oPage, ExtractionArea);

					if (HasExtractionArea())
						oPage.FilterByClip = true;

					if (CustomColumns != null && CustomColumns.Length != 0)
					{
						oPage.BreakPositions.Clear();
						oPage.BreakPositions.AddRange(CustomColumns);
					}

					oPage.ComputeLayout(false);
					DetectedColumns = oPage.ColumnWidths.ToArray();

					List<List<object>> rows = BuildRows(oPage, ref maxRow);

					if (!string.IsNullOrEmpty(PageSeparator) && i < pageIndexes.Count - 1)
					{
						List<object> separatorRow = new List<object>();
						separatorRow.Add(PageSeparator);
						int columns = rows.Count > 0 ? rows[rows.Count - 1].Count : 1;
						for (int j = 1; j < columns; j++)
						{
							separatorRow.Add("");
						}
						rows.Add(separatorRow);
					}

					if (SameColumnCount)
					{
						rowsSequences.Add(rows);
					}
					else
					{
						foreach (var row in rows)
						{
							res.WriteLine(CsvWriter.ToSeparated(row, filler));
						}
					}

					averageCharSpacing += oPage.MeasuredWidth;
					fontsInSample += oPage.MeasuredWidth > 0 ? 1 : 0;

					oPage.ProgressCallback = null; // clean up

				} // for each page

				if (SameColumnCount)
				{
					foreach (List<List<object>> rows in rowsSequences)
					{
						foreach (var row in rows)
						{
							if (row.Count < maxRow)
							{
								int k = maxRow - row.Count;
								for (int j = 0; j < k; j++)
								{
									row.Add("");
								}
							}

							res.WriteLine(CsvWriter.ToSeparated(row, filler));

						}
					}
				}

				PageNumber = fontsInSample;
				PageScale = fontsInSample > 0 ? averageCharSpacing / fontsInSample : 0;

				RaiseProgress(ProgressStage.Extracting, 100d, ref cancel);
				if (cancel)
					Cancel();

				if (KeepTemporaryFiles | doRepair)
					AnalyzeScanInfo(extractedTextSamples.ToString());

				if (doRepair && ScanInfo.Info == AutoRepairMode.Analyzed && ScanInfo.IsReady)
				{
					OcrMode = OCRMode.TextFromImagesAndVectorsAndRepairedFonts;
					doRepair = false;
					Pages2.DisposeAll();
					pageCache = null;
					continue;
				}

				OcrMode = textOrig;

				return res.ToString();
			}
			catch (CancelledException)
			{
				throw new ExtractionFailedException();
			}
		}
	}

	private void Cancel()
	{
		ReleasePages();
		throw new CancelledException();
	}

	private List<List<object>> BuildRows(ImageObject page, ref int maxRow)
	{
		List<List<object>> rows = new List<List<object>>();
		int count = page.ColumnCount;
		bool leading = true;

		for (int i = 0; i < count; i++)
		{
			int cells = page.GetRowCount(i);
			List<object> row = new List<object>();
			bool hasText = false;

			if (cells > maxRow)
				maxRow = cells;

			for (int j = 0; j < cells; j++)
			{
				string text = page.GetText(i, j) ?? "";
				if (TrimCellText)
					text = text.Trim();
				if (NormalizeText)
					text = Utilities.NormalizeText(text);

				if (PreserveFormatting || text.Trim().Length != 0)
				{
					extractedTextSamples?.Append(text).Append(' ');
					if (!hasText && text.Length > 0)
						hasText = true;
					row.Add(text);
				}
			}

			bool keep = true;
			if (TrimCellText & leading)
			{
				if (hasText)
					leading = false;
				else
					keep = false;
			}

			if (keep)
				rows.Add(row);
		}

		return rows;
	}

	/// <summary>
	/// Extracts a page with specified number and returns CSV-formatted text.
	/// </summary>
	public string ExtractPage2(int page)
	{
		return ExtractRange(page, page);
	}

	/// <summary>
	/// Extracts entire document and outputs CSV-formatted text into specified file.
	/// </summary>
	public void SaveText(string outfile)
	{
		SaveText(outfile, Encoding.UTF8);
	}

	/// <summary>
	/// Extracts entire document and outputs CSV-formatted text into specified file.
	/// </summary>
	[ComVisible(false)]
	public void SaveText(string outfile, Encoding encoding)
	{
		string result = ExtractText();
		try
		{
			using (StreamWriter writer = new StreamWriter(outfile, false, encoding))
			{
				writer.Write(result);
			}
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to file", e);
		}
	}	
	
	/// <summary>
	/// Extracts specified pages (start-end) and outputs CSV-formatted text into specified file.
	/// </summary>
	public void SaveText(int start, int end, string outfile)
	{
		SaveText(start, end, outfile, Encoding.UTF8);
	}

	/// <summary>
	/// Extracts specified pages (start-end) and outputs CSV-formatted text into specified file.
	/// </summary>
	[ComVisible(false)]
	public void SaveText(int start, int end, string outfile, Encoding encoding)
	{
		string result = ExtractRange(start, end);
		try
		{
			using (StreamWriter writer = new StreamWriter(outfile, false, encoding))
			{
				writer.Write(result);	
			}
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to file", e);
		}
	}

	/// <summary>
	/// Extracts specified pages (separated with ;, like "1;2;3-10") and outputs CSV-formatted text into specified file.
	/// </summary>
	public void SaveText(string pageNumbersList, string outfile)
	{
		SaveText(pageNumbersList, outfile, Encoding.UTF8);
	}

	/// <summary>
	/// Extracts  pages (separated with ;, like "1;2;3-10") and outputs CSV-formatted text into specified file.
	/// </summary>
	[ComVisible(false)]
	public void SaveText(string pageNumbersList, string outfile, Encoding encoding)
	{
		string result = ExtractRange(pageNumbersList);
		try
		{
			using (StreamWriter writer = new StreamWriter(outfile, false, encoding))
			{
				writer.Write(result);
			}
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to file", e);
		}
	}		

	/// <summary>
	/// Extracts specified pages (pagesList) and outputs CSV-formatted text into specified file.
	/// </summary>
	[ComVisible(false)]
	public void SaveText(IList<int> pageIndexesList, string outfile)
	{
		SaveText(pageIndexesList, outfile, Encoding.UTF8);
	}

	/// <summary>
	/// Extracts specified pages (pagesList) and outputs CSV-formatted text into specified file.
	/// </summary>
	[ComVisible(false)]   
	public void SaveText(IList<int> pageIndexesList, string outfile, Encoding encoding)
	{
		string result = ExtractPages(pageIndexesList);
		
		try
		{
			using (StreamWriter writer = new StreamWriter(outfile, false, encoding))
			{
				writer.Write(result);
			}
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to file", e);
		}
	}	

	/// <summary>
	/// Extracts entire document and returns result as Stream.
	/// </summary>
	[ComVisible(false)]
	public void SaveToStream(Stream output)
	{
		string result = ExtractText();
        
		try
		{
			StreamWriter wri = new StreamWriter(output);
			wri.Write(result);
			wri.Flush();
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to stream ", e);
		}
	}

	/// <summary>
	/// Extracts entire document and returns result as Stream.
	/// </summary>
	[ComVisible(false)]   
	public void SaveToStream(Stream output, Encoding encoding)
	{
		string result = ExtractText();
        
		try
		{
			StreamWriter wri = new StreamWriter(output, encoding);
			wri.Write(result);
			wri.Flush();
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to stream ", e);
		}
	}

	/// <summary>
	/// Extracts specified pages (start-end) and returns result as Stream.
	/// </summary>
	[ComVisible(false)]
	public void SaveToStream(int start, int end, Stream output)
	{

		string result = ExtractRange(start, end);
		
		try
		{
			StreamWriter wri = new StreamWriter(output);
			wri.Write(result);
			wri.Flush();
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to stream ", e);
		}
		
	}

	/// <summary>
	/// Extracts specified pages (start-end) and returns result as Stream.
	/// </summary>
	[ComVisible(false)]   
	public void SaveToStream(int start, int end, Stream output, Encoding encoding)
	{

		string result = ExtractRange(start, end);
		
		try
		{
			StreamWriter wri = new StreamWriter(output, encoding);
			wri.Write(result);
			wri.Flush();
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to stream ", e);
		}
    
	}			

	/// <summary>
	/// Extracts specified pages (pagesList) and returns result as Stream.
	/// </summary>
	[ComVisible(false)]
	public void SaveToStream(string pageNumbersList, Stream output)
	{

		string result = ExtractRange(pageNumbersList);
					
		try
		{
			StreamWriter wri = new StreamWriter(output);
			wri.Write(result);
			wri.Flush();
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to stream ", e);
		}
		
	}

	/// <summary>
	/// Extracts specified pages (pagesList) and returns result as Stream.
	/// </summary>
	[ComVisible(false)]   
	public void SaveToStream(string pageNumbersList, Stream output, Encoding encoding)
	{

		string result = ExtractRange(pageNumbersList);
		try
		{
			StreamWriter wri = new StreamWriter(output, encoding);
			wri.Write(result);
			wri.Flush();
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to stream ", e);
		}
    
	}			

	[ComVisible(false)]
	public void SaveToStream(IList<int> pageIndexesList, Stream output)
	{

		string result = ExtractPages(pageIndexesList);
		try
		{
			StreamWriter wri = new StreamWriter(output);
			wri.Write(result);
			wri.Flush();
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to stream ", e);
		}
		
	}

	[ComVisible(false)]   
	public void SaveToStream(IList<int> pageIndexesList, Stream output, Encoding encoding)
	{

		string result = ExtractPages(pageIndexesList);
		try
		{
			StreamWriter wri = new StreamWriter(output, encoding);
			wri.Write(result);
			wri.Flush();
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to stream ", e);
		}
    
	}			


	/// <summary>
	/// Extracts specified page and outputs CSV-formatted text into specified file.
	/// </summary>
	public void SavePage(int page, string outfile)
	{
		SavePage(page, outfile, Encoding.UTF8);
	}

	/// <summary>
	/// Extracts specified page and outputs CSV-formatted text into specified file.
	/// </summary>
	[ComVisible(false)]   
	public void SavePage(int page, string outfile, Encoding encoding)
	{
		string result = ExtractPage2(page);
		try
		{
			using (StreamWriter writer = new StreamWriter(outfile, false, encoding))
			{
				writer.Write(result);
			}
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to file", e);
		}
	}

	/// <summary>
	/// Extracts specified page and returns result as Stream.
	/// </summary>
	[ComVisible(false)]
	public void SavePageToStream(int page, Stream output)
	{
		string result = ExtractPage2(page);
		try
		{
			StreamWriter wri = new StreamWriter(output);
			wri.Write(result);
			wri.Flush();
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to stream ", e);
		}
	}

	/// <summary>
	/// Extracts specified page and returns result as Stream.
	/// </summary>
	[ComVisible(false)]   
	public void SavePageToStream(int page, Stream output, Encoding encoding)
	{
		string result = ExtractPage2(page);
		try
		{
			StreamWriter wri = new StreamWriter(output, encoding);
			wri.Write(result);
			wri.Flush();
		}
		catch (Exception e)
		{
			throw new ExtractionException("Failed to write to stream ", e);
		}
	}

	#region Internal stuff

	internal override Newtonsoft.Json.Linq.JObject BuildParameters()
	{
		Newtonsoft.Json.Linq.JObject data = base.BuildParameters();
		
		data.Add("Separator", CsvSeparator);
		if (CsvQuote != "\"")
			data.Add("QuotationChar", CsvQuote);
		if (AllowStandalonePunctuation)
			data.Add("AllowStandalonePunctuation", AllowStandalonePunctuation);
		if (SameColumnCount)
			data.Add("KeepColumnsCount", SameColumnCount);
		if (PageSeparator != null)
			data.Add("PageSeparator", PageSeparator);
		if (DetectUnderline)
            data.Add("DetectUnderlineStyle", DetectUnderline);
        if (DetectStrikeout)
            data.Add("DetectStrikeoutStyle", DetectStrikeout);
		
		return data;
	}

	private sealed class ProgressContext
	{
		public int pageIndex;
		public int pageCount;
		public CsvExtractor owner;

		internal void OnProgress(double progress, ref bool cancel)
		{
			double value = pageIndex * 100f / pageCount + progress / pageCount;
			owner.RaiseProgress(ProgressStage.Extracting, value, ref cancel);
			if (cancel)
				owner.Cancel();
		}
	}

	#endregion

}

#endregion
