/*
 * Extracts text from a loaded PDF and searches it for text or regex matches. The GetText overloads
 * turn their page arguments into a list of page indexes and pass it to GetText(IList<int>), which
 * configures each page object, joins the page contents and reports progress. Every
 * RecognizeText... method calls a GetText overload and then writes the result to a file or stream.
 * FindLocation records the search text and page index in shared fields, and FindNextLocation reads
 * them to continue, so it returns false until FindLocation has run. Start and a cancelled
 * extraction both clear that search state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Bytescout.PDFExtractor;

// ReSharper disable once CheckNamespace
internal class PdfTextExtractor : PdfExtractorBase2, ITextExtractor
{
    /// <summary>
    /// Search text from the last FindLocation or FindAllLocations call, which FindNextLocation
    /// reuses; it is null when no search is active.
    /// </summary>
    private string searchText;
    /// <summary>
    /// Page index that FindNextLocation searches next; -1 means no search is active, and
    /// FindNextLocation then returns false.
    /// </summary>
    private int nextTextIndex = -1;

    public PdfTextExtractor()
    {
        // Both constructors set the same backing fields, so the values match the DefaultValue
        // attributes on the overriding properties below.
        InitializeDefaults();
    }

    public PdfTextExtractor(string filePath, string password) : base(filePath, password)
    {
        InitializeDefaults();
    }

    /// <summary>
    /// Writes the inherited fields directly rather than through the virtual properties, so the
    /// defaults are in place before any caller changes them.
    /// </summary>
    private void InitializeDefaults()
    {
        trimCellText = false;
        columnSpacingRatio = 1.2f;
        considerVerticalBorders = false;
    }

    [Browsable(false)]
    public Block CurrentPage { get; private set; }

    [Browsable(false)]
    public bool WholeWordMatch { get; set; }

    [Browsable(false)]
    public bool Multiline { get; set; }

    [Browsable(false)]
    public int ResultLimit { get; set; } = 1;

    [Browsable(false)]
    public ExtractionMode TextMode { get; set; } = global::ExtractionMode.Default;

    /// <summary>
    /// Copied into each page's ClassPrefix before a search.
    /// </summary>
    [Browsable(false)]
    public string Prefix { get; set; } = "";

    /// <summary>
    /// Sets the page separator character or string. Default is '\f' (Form Feed).
    /// </summary>
    [Description("Sets the page separator character or string. Default is '\\f' (Form Feed).")]
    [DefaultValue("\f")]
    public string PageSeparator { get; set; } = "\f";

    [Description("Sets whether to remove trailing and ending spaces from the text of table cells.")]
    [DefaultValue(false)]
    public override bool TrimCellText
    {
        get => base.TrimCellText;
        set => base.TrimCellText = value;
    }

    [Description(
        "Space ratio between words. Large spacing is treated as column separator. Using this parameter you can control the column detection.")]
    [DefaultValue(1.2f)]
    public override float ColumnSpacingRatio
    {
        get => base.ColumnSpacingRatio;
        // The setter writes the backing field, while the getter reads the base property.
        set => columnSpacingRatio = value;
    }

    [Description(
        "Consider vertical borders between text objects when detecting table structure and merging objects.")]
    [DefaultValue(false)]
    public override bool ConsiderVerticalBorders
    {
        get => base.ConsiderVerticalBorders;
        set => base.ConsiderVerticalBorders = value;
    }

    /// <summary>
    /// Resets all search state, so FindNextLocation returns false until FindLocation runs again.
    /// </summary>
    private void ClearFindLocationInfo()
    {
        searchText = null;
        nextTextIndex = -1;
        CurrentPage = null;
    }

    public override void Start()
    {
        // Search state is cleared before the base session starts, so a match from an earlier
        // session cannot be continued.
        ClearFindLocationInfo();
        base.Start();
    }

    /// <summary>
    /// Get the string with the text content of the loaded document.
    /// </summary>
    public string GetText()
    {
        // A toPage of -1 means the last page; on a 5-page document this becomes pages 0 through 4.
        return GetText(0, -1);
    }

    /// <summary>
    /// Clamps the range instead of rejecting it. A negative fromPage becomes 0, and a toPage that
    /// is negative or past the end becomes the last page. For example, (2, 99) on a 5-page document
    /// gives pages 2 to 4, while (7, -1) gives fromPage 7 greater than toPage 4 and throws.
    /// </summary>
    public string GetText(int fromPage, int toPage)
    {
        if (document == null)
            throw new ExtractionException("Document is not loaded. Use the \"LoadDocument\" method.");

        var pages = new List<int>();
        if (fromPage < 0) fromPage = 0;

        if (toPage < 0 || toPage > Pages2.Count - 1) toPage = Pages2.Count - 1;
        if (fromPage > toPage) throw new ExtractionException("FromPage is greater then ToPage");

        for (var i = fromPage; i <= toPage; i++) pages.Add(i);

        return GetText(pages);
    }

    /// <summary>
    /// Get the string with the text content of the loaded document.
    /// </summary>
    public string GetText(string pageRange)
    {
        if (document == null) throw new ExtractionException("Document is not loaded. Use the \"LoadDocument\" method.");
        // The page count is passed so that Utilities.ParseRanges can resolve the range string
        // against this document.
        return GetText(Utilities.ParseRanges(pageRange, Pages2.Count));
    }

    [ComVisible(false)]
    public string GetText(IList<int> pages)
    {
        // Extraction is blocked when the configuration is a trial and is not licensed; the message
        // comes from the resource table.
        if (Config.IsTrial && !Config.IsLicensed)
            throw new ExtractionException(ResourceStrings.DecodeString("", 57611));
        if (document == null) throw new ExtractionException("Document is not loaded. Use the \"LoadDocument\" method.");
        if (pages == null) throw new ArgumentException("pages cannot be null");

        OnReset();

        // In AutoRepairFonts mode the loop may run twice. The first pass extracts and analyzes the
        // text, and if the analysis is ready, a second pass runs with repaired-font OCR.
        // origOcrMode keeps the caller's mode so it can be restored before returning.
        var needRepairPass = OcrMode == OCRMode.AutoRepairFonts;
        var origOcrMode = OcrMode;

        while (true)
        {
            var isCancelled = false;
            var sb = new StringBuilder();
            var totalWidth = 0f;
            var measuredCount = 0;
            try
            {
                for (var i = 0; i < pages.Count; i++)
                {
                    // Copies of the loop values captured by the progress delegate, so each
                    // callback reports against its own page.
                    var pageIndex = i;
                    var pageCount = pages.Count;
                    var page = (ImageObject)Pages2[pages[i]];

                    page.ProgressCallback = delegate (double progress, ref bool cancel)
                    {
                        // Maps page-local progress onto the whole request. For page index 1 of 4
                        // at 50% this is 100/4 + 50/4 = 37.5.
                        var currentPercentage = (float) (pageIndex * 100) / pageCount + progress / pageCount;
                        RaiseProgress(ProgressStage.TextExtraction, currentPercentage, ref cancel);
                        // Cancelling from the callback throws CancelledException out of
                        // GetContent; the catch below turns it into ExtractionFailedException.
                        if (cancel) UnWindSession();
                    };

                    OnPagePrepared(page);

                    // When the extraction area applies to the page, its runs are cleared so
                    // GetContent rebuilds them for that area.
                    if (ApplyAreaToPage(page, ExtractionArea))
                        page.ClearRuns();

                    // Table reconstruction turns off overflow and order preservation. Otherwise
                    // only overflow is enabled, and PreserveOrder keeps whatever value the page
                    // object already has.
                    if (ReconstructTables)
                    {
                        page.AllowOverflow = false;
                        page.PreserveOrder = false;
                    }
                    else
                    {
                        page.AllowOverflow = true;
                    }

                    // Caller-supplied column positions replace the page's break positions; a null
                    // or empty array leaves them as they are.
                    if (CustomColumns != null && CustomColumns.Length != 0)
                    {
                        page.BreakPositions.Clear();
                        page.BreakPositions.AddRange(CustomColumns);
                    }

                    var text = page.GetContent();

                    if (NormalizeText)
                        text = Utilities.NormalizeText(text);

                    // Only pages with a positive measured width count toward the average. Widths
                    // 600, 0 and 800 give measuredCount 2 and PageScale (600+0+800)/2 = 700.
                    totalWidth += page.MeasuredWidth;
                    measuredCount += page.MeasuredWidth > 0f ? 1 : 0;

                    sb.Append(text);

                    // With pages "A" and "B", the result is A, line break, separator, B, line
                    // break, separator; a single page gets no separator.
                    if (pages.Count > 1)
                    {
                        sb.AppendLine();
                        sb.Append(PageSeparator);
                    }

                    // Overwritten on every page, so after the loop it holds the columns of the
                    // last page processed.
                    DetectedColumns = page.ColumnWidths.ToArray();
                    // The callback is removed so later work on this cached page object does not
                    // report into a finished session.
                    page.ProgressCallback = null;
                }

                PageNumber = measuredCount;
                PageScale = measuredCount > 0 ? totalWidth / measuredCount : 0f;

                // Final 100% report. A cancel requested here also unwinds the session and ends as
                // ExtractionFailedException.
                RaiseProgress(ProgressStage.TextExtraction, 100d, ref isCancelled);
                if (isCancelled)
                    UnWindSession();

                var pageText = sb.ToString();

                // Scan analysis runs when temporary files are kept, or when the first repair pass
                // needs its result to decide whether to run again.
                if (KeepTemporaryFiles || needRepairPass)
                    AnalyzeScanInfo(pageText);
                if (needRepairPass && ScanInfo.Info == AutoRepairMode.Analyzed && ScanInfo.IsReady)
                {
                    // Switches OCR mode and clears needRepairPass so the second pass cannot loop
                    // again. The pages and the page cache are dropped so the pages are rebuilt
                    // under the new mode.
                    OcrMode = OCRMode.TextFromImagesAndVectorsAndRepairedFonts;
                    needRepairPass = false;
                    Pages2.DisposeAll();
                    pageCache = null;

                    continue;
                }

                // Restores the caller's OCR mode, which the repair pass may have changed.
                OcrMode = origOcrMode;

                return pageText;
            }
            catch (CancelledException)
            {
                throw new ExtractionFailedException();
            }
        }
    }

    /// <summary>
    /// Called only from progress reporting. It drops search state and page resources, then throws
    /// to abort the extraction in progress.
    /// </summary>
    private void UnWindSession()
    {
        ClearFindLocationInfo();
        ReleasePages();
        throw new CancelledException();
    }

    /// <summary>
    /// Recognize the text on specified page of the loaded document.
    /// </summary>
    public string GetTextFrom(int page)
    {
        // Wraps a single page index in an array, so the output gets no page separator.
        return GetText(new[] {page});
    }

    /// <summary>
    /// Recognize the text on page of the loaded document and save the recognized text to specified file.
    /// </summary>
    public void RecognizeTextAndSaveToFile(string outputFilePath)
    {
        RecognizeTextAndSaveToFile(outputFilePath, Encoding.UTF8);
    }

    [ComVisible(false)]
    public void RecognizeTextAndSaveToFile(string outputFilePath, Encoding encoding)
    {
        // Text is extracted before the file is opened, so an extraction failure leaves any
        // existing file untouched; only writing errors are wrapped with the save message.
        var text = GetText();
        try
        {
            using (var sw = new StreamWriter(outputFilePath, false, encoding))
            {
                sw.Write(text);
            }
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text to specified file", ex);
        }
    }

    public void RecognizeTextAndSaveToFile(int fromPage, int toPage, string outputFilePath)
    {
        RecognizeTextAndSaveToFile(fromPage, toPage, outputFilePath, Encoding.UTF8);
    }

    [ComVisible(false)]
    public void RecognizeTextAndSaveToFile(int fromPage, int toPage, string outputFilePath, Encoding encoding)
    {
        var text = GetText(fromPage, toPage);
        try
        {
            using (var sw = new StreamWriter(outputFilePath, false, encoding))
            {
                sw.Write(text);
            }
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text to specified file", ex);
        }
    }

    public void RecognizeTextAndSaveToFile(string pageRange, string outputFilePath)
    {
        RecognizeTextAndSaveToFile(pageRange, outputFilePath, Encoding.UTF8);
    }

    [ComVisible(false)]
    public void RecognizeTextAndSaveToFile(string pageRange, string outputFilePath, Encoding encoding)
    {
        var text = GetText(pageRange);
        try
        {
            using (var sw = new StreamWriter(outputFilePath, false, encoding))
            {
                sw.Write(text);
            }
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text to specified file", ex);
        }
    }

    [ComVisible(false)]
    public void RecognizeTextAndSaveToFile(IList<int> pageRange, string outputFilePath)
    {
        RecognizeTextAndSaveToFile(pageRange, outputFilePath, Encoding.UTF8);
    }

    [ComVisible(false)]
    public void RecognizeTextAndSaveToFile(IList<int> pageRange, string outputFilePath, Encoding encoding)
    {
        var text = GetText(pageRange);
        try
        {
            using (var sw = new StreamWriter(outputFilePath, false, encoding))
            {
                sw.Write(text);
            }
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text to specified file", ex);
        }
    }

    /// <summary>
    /// Recognize the text on specified page of the loaded document and save the recognized text to stream.
    /// </summary>
    public void RecognizeTextAndSaveToStream(Stream outputStream)
    {
        // The writer is flushed but not disposed, so the caller's stream stays open. The writer's
        // default encoding is used.
        var text = GetText();
        try
        {
            var sw = new StreamWriter(outputStream);
            sw.Write(text);
            sw.Flush();
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text to specified stream", ex);
        }
    }

    [ComVisible(false)]
    public void RecognizeTextAndSaveToStream(Stream outputStream, Encoding encoding)
    {
        var text = GetText();
        try
        {
            var sw = new StreamWriter(outputStream, encoding);
            sw.Write(text);
            sw.Flush();
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text to specified stream", ex);
        }
    }

    public void RecognizeTextAndSaveToStream(int fromPage, int toPage, Stream outputStream)
    {
        var text = GetText(fromPage, toPage);
        try
        {
            var sw = new StreamWriter(outputStream);
            sw.Write(text);
            sw.Flush();
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text to specified stream", ex);
        }
    }

    [ComVisible(false)]
    public void RecognizeTextAndSaveToStream(int fromPage, int toPage, Stream outputStream, Encoding encoding)
    {
        var text = GetText(fromPage, toPage);
        try
        {
            var sw = new StreamWriter(outputStream, encoding);
            sw.Write(text);
            sw.Flush();
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text to specified stream", ex);
        }
    }

    public void RecognizeTextAndSaveToStream(string pageRange, Stream outputStream)
    {
        var text = GetText(pageRange);
        try
        {
            var sw = new StreamWriter(outputStream);
            sw.Write(text);
            sw.Flush();
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text to specified stream", ex);
        }
    }

    [ComVisible(false)]
    public void RecognizeTextAndSaveToStream(string pageRange, Stream outputStream, Encoding encoding)
    {
        var text = GetText(pageRange);
        try
        {
            var sw = new StreamWriter(outputStream, encoding);
            sw.Write(text);
            sw.Flush();
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text to specified stream", ex);
        }
    }

    [ComVisible(false)]
    public void RecognizeTextAndSaveToStream(IList<int> pageRange, Stream outputStream)
    {
        var text = GetText(pageRange);
        try
        {
            var sw = new StreamWriter(outputStream);
            sw.Write(text);
            sw.Flush();
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text to specified stream", ex);
        }
    }

    [ComVisible(false)]
    public void RecognizeTextAndSaveToStream(IList<int> pageRange, Stream outputStream, Encoding encoding)
    {
        var text = GetText(pageRange);
        try
        {
            var sw = new StreamWriter(outputStream, encoding);
            sw.Write(text);
            sw.Flush();
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text to specified stream", ex);
        }
    }

    public void RecognizeTextFromPageAndSaveToFile(int page, string outputFilePath)
    {
        RecognizeTextFromPageAndSaveToFile(page, outputFilePath, Encoding.UTF8);
    }

    [ComVisible(false)]
    public void RecognizeTextFromPageAndSaveToFile(int page, string outputFilePath, Encoding encoding)
    {
        var text = GetTextFrom(page);
        try
        {
            using (var sw = new StreamWriter(outputFilePath, false, encoding))
            {
                sw.Write(text);
            }
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text to specified file", ex);
        }
    }

    public void RecognizeTextFromPageAndSaveToStream(int page, Stream outputStream)
    {
        // Unlike the other stream overloads, this one disposes the StreamWriter, which also closes
        // the caller's stream.
        var text = GetTextFrom(page);
        try
        {
            using (var sw = new StreamWriter(outputStream))
            {
                sw.Write(text);
            }
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text from page to specified stream", ex);
        }
    }

    [ComVisible(false)]
    public void RecognizeTextFromPageAndSaveToStream(int page, Stream outputStream, Encoding encoding)
    {
        var text = GetTextFrom(page);
        try
        {
            using (var sw = new StreamWriter(outputStream, encoding))
            {
                sw.Write(text);
            }
        }
        catch (Exception ex)
        {
            throw new ExtractionException("Failed to save recognized text from page to specified stream", ex);
        }
    }

    /// <summary>
    /// Starts a search on one page and returns whether a first match was found; FindNextLocation
    /// continues from here.
    /// </summary>
    public bool FindLocation(int pageIndex, string searchText, bool matchCase)
    {
        CurrentPage = null;

        if (document == null) throw new ExtractionException("Document is not loaded. Use the \"LoadDocument\" method.");

        // An empty document is rejected before the index check.
        if (document.Pages.Count == 0)
            throw new ExtractionException("No parser data found in current document, failed to search for location.");

        if (!Utilities.IsValidIndex(document.Pages, pageIndex))
            throw new IndexOutOfRangeException("PageIndex is either below 0 or above the total pages in the PDF");

        // Stored before searching, so FindNextLocation can continue even if this call finds
        // nothing.
        this.searchText = searchText;
        nextTextIndex = pageIndex;

        var data = Pages2[pageIndex];
        // Tags the page object with its index before OnPagePrepared and the search run.
        data.ContextId = pageIndex;
        OnPagePrepared(data);

        data.CaseSensitive = matchCase;
        // Singleline is always set and IgnoreCase is added when matchCase is false; case
        // sensitivity is also passed separately through CaseSensitive.
        data.RegexFlags = RegexOptions.Singleline | (matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
        data.MatchMode = (ConnectivityMode) TextMode;
        data.ClassPrefix = Prefix;
        data.UseLegacyMatch = Multiline;
        data.StartIndex = ResultLimit;
        data.SkipAnalysis = false;
        data.hasCropBox = true;

        // When the extraction area applies, results are filtered by the clip and runs are cleared
        // so they are rebuilt for the area.
        if (ApplyAreaToPage(data, ExtractionArea))
        {
            data.FilterByClip = true;
            data.ClearRuns();
        }

        if (ReconstructTables)
        {
            data.AllowOverflow = false;
            data.PreserveOrder = false;
        }
        else
        {
            data.AllowOverflow = true;
        }

        if (CustomColumns != null && CustomColumns.Length != 0)
        {
            data.BreakPositions.Clear();
            data.BreakPositions.AddRange(CustomColumns);
        }

        // The returned block, if not null, is wrapped by CreateGridSearch into the result exposed
        // through CurrentPage.
        var res = data.Search(this.searchText, false, WholeWordMatch);
        DetectedColumns = data.ColumnWidths.ToArray();

        if (res != null)
        {
            CurrentPage = CreateGridSearch(pageIndex, res);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Regex variant that uses the caller's options as given and forces CaseSensitive to true. It
    /// does not set UseLegacyMatch or StartIndex, so the page keeps the values from any earlier
    /// search.
    /// </summary>
    [ComVisible(false)]
    public bool FindLocation(int pageIndex, string searchText, RegexOptions regexOptions)
    {
        CurrentPage = null;

        if (document == null) throw new ExtractionException(ResourceStrings.DecodeString("", 59632));

        if (document.Pages.Count == 0)
            throw new ExtractionException(ResourceStrings.DecodeString("", 63309));

        if (!Utilities.IsValidIndex(document.Pages, pageIndex))
            throw new IndexOutOfRangeException(ResourceStrings.DecodeString("", 62191));

        this.searchText = searchText;
        nextTextIndex = pageIndex;

        var data = Pages2[pageIndex];
        data.ContextId = pageIndex;
        OnPagePrepared(data);

        data.CaseSensitive = true;
        data.RegexFlags = regexOptions;
        data.MatchMode = (ConnectivityMode) TextMode;
        data.ClassPrefix = Prefix;
        data.SkipAnalysis = false;
        data.hasCropBox = true;

        if (ApplyAreaToPage(data, ExtractionArea))
        {
            data.FilterByClip = true;
            data.ClearRuns();
        }

        if (ReconstructTables)
        {
            data.AllowOverflow = false;
            data.PreserveOrder = false;
        }
        else
        {
            data.AllowOverflow = true;
        }

        if (CustomColumns != null && CustomColumns.Length != 0)
        {
            data.BreakPositions.Clear();
            data.BreakPositions.AddRange(CustomColumns);
        }

        // The third argument is true here, whereas the plain-text overload passes WholeWordMatch.
        var res = data.Search(this.searchText, false, true);
        DetectedColumns = data.ColumnWidths.ToArray();

        if (res != null)
        {
            CurrentPage = CreateGridSearch(pageIndex, res);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Continues on the page stored by the last FindLocation. It returns false if no document is
    /// loaded, no search was started, or the search text is empty.
    /// </summary>
    public bool FindNextLocation()
    {
        CurrentPage = null;

        if (document == null) return false;
        if (nextTextIndex == -1) return false;
        if (string.IsNullOrEmpty(searchText)) return false;

        // Search options are not set again here, and custom columns are not applied, so FindNext
        // runs with what the page object already holds.
        var data = Pages2[nextTextIndex];
        OnPagePrepared(data);
        data.hasCropBox = true;

        if (ApplyAreaToPage(data, ExtractionArea))
        {
            data.FilterByClip = true;
            data.ClearRuns();
        }

        if (ReconstructTables)
        {
            data.AllowOverflow = false;
            data.PreserveOrder = false;
        }
        else
        {
            data.AllowOverflow = true;
        }

        var res = data.FindNext(false);

        if (res != null)
        {
            CurrentPage = CreateGridSearch(nextTextIndex, res);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Wraps a match into a GroupBlock with the match's bounds and page index. Each span becomes a
    /// TextRun2 child, numbered 0, 1, 2 and so on in span order.
    /// </summary>
    private GroupBlock CreateGridSearch(int pageIndex, TextBlock res)
    {
        GroupBlock gridSearch = new GroupBlock(res.Text, res.MinX, res.MinY, res.Width, res.Height, pageIndex);
        int resIndex = 0;

        foreach (TextSpan span in res.Spans)
        {
            TextRun2 searchRow = new TextRun2(resIndex++, span.Left, span.Top, span.Width, span.Height, span.FontSize,
                span.Content, span.IsWordStart, span.IsBold, span.IsItalic, span.FontName, span.Order, span.Color,
                span.Marks, span.Language, span.Spacing, span.GroupId);

            gridSearch.Children.Add(searchRow);
        }

        return gridSearch;
    }

    /// <summary>
    /// A pageIndex of -1 searches every page and collects every match, calling Search once per page
    /// and then FindNext until it returns null.
    /// </summary>
    public Block[] FindAllLocations(int pageIndex, string searchText, bool matchCase)
    {
        CurrentPage = null;

        if (document == null) throw new ExtractionException("Document is not loaded. Use the \"LoadDocument\" method.");

        // -1 skips the index check. On an empty document the range becomes 0 to -1, so the loop
        // does not run and an empty array is returned.
        if (pageIndex != -1 && !Utilities.IsValidIndex(document.Pages, pageIndex))
            throw new IndexOutOfRangeException("PageIndex is either below 0 or above the total pages in the PDF");

        this.searchText = searchText;
        // With -1 this leaves nextTextIndex at -1, so a following FindNextLocation returns false.
        nextTextIndex = pageIndex;

        var fromIndex = pageIndex == -1 ? 0 : pageIndex;
        // For example, a 3-page document with pageIndex -1 searches pages 0, 1 and 2, and
        // pageIndex 1 searches page 1 only.
        var toIndex = pageIndex == -1 ? document.Pages.Count - 1 : pageIndex;

        var foundedList = new List<Block>();

        for (var i = fromIndex; i <= toIndex; i++)
        {
            var data = Pages2[i];
            data.ContextId = i;
            OnPagePrepared(data);

            data.CaseSensitive = matchCase;
            data.RegexFlags = RegexOptions.Singleline | (matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            data.MatchMode = (ConnectivityMode) TextMode;
            data.ClassPrefix = Prefix;
            data.UseLegacyMatch = Multiline;
            data.StartIndex = ResultLimit;
            data.SkipAnalysis = false;
            data.hasCropBox = true;

            if (ApplyAreaToPage(data, ExtractionArea))
            {
                data.FilterByClip = true;
                data.ClearRuns();
            }

            if (ReconstructTables)
            {
                data.AllowOverflow = false;
                data.PreserveOrder = false;
            }
            else
            {
                data.AllowOverflow = true;
            }

            if (CustomColumns != null && CustomColumns.Length != 0)
            {
                data.BreakPositions.Clear();
                data.BreakPositions.AddRange(CustomColumns);
            }

            // Read before the search runs, unlike in FindLocation.
            DetectedColumns = data.ColumnWidths.ToArray();

            var res = data.Search(this.searchText, false, WholeWordMatch);

            while (res != null)
            {
                foundedList.Add(CreateGridSearch(i, res));

                res = data.FindNext(false);
            }
        }

        // CurrentPage is set to the first match overall, in page order.
        CurrentPage = foundedList.Count > 0 ? foundedList[0] : null;
        return foundedList.ToArray();
    }

    public string FindText(int pageIndex, string searchText, bool matchCase)
    {
        // Returns the matches as indented JSON built with Json.NET; an empty result serializes to
        // an empty array.
        return Newtonsoft.Json.JsonConvert.SerializeObject(FindAllLocations(pageIndex, searchText, matchCase), Newtonsoft.Json.Formatting.Indented);
    }

    internal override Newtonsoft.Json.Linq.JObject BuildParameters()
    {
        var xmlSettings = base.BuildParameters();
        // PageSeparator is written only when it differs from the form-feed default, so default
        // settings add no entry.
        if (PageSeparator != "\f") xmlSettings.Add("PageSeparator", (Newtonsoft.Json.Linq.JToken) PageSeparator);
        return xmlSettings;
    }
}
