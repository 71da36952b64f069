/*
 * Parses a PDF stream with a set of reader objects that this instance keeps and reuses. The Parse
 * entry points can first cut the input down to a page range, a list of pages or a copy opened with
 * a password. They then pass the stream to ParseDocument2, which restarts and loads each reader,
 * applies the instance's OCR and permission settings, and runs ParseTemplates. The text and table
 * helpers change settings on the same PageLayout and altReader on every call and restore only the
 * OCR mode afterwards, so each setting stays in place until a later call overwrites it. Whole-page
 * table reads are cached per document, and library exceptions are rethrown as parser exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Drawing;

namespace ByteScout.DocumentParser
{
    public partial class DocumentParser : IDisposable
    {
        /// <summary>
        /// Filled on the first read of MacroInfos and then shared by every instance.
        /// </summary>
        private static Dictionary<string, MacroInfo> macroInfoCache;
        internal static Dictionary<string, MacroInfo> MacroInfos
        {
            get { return macroInfoCache ?? (macroInfoCache = LoadMacroInfos()); }
        }

        /// <summary>
        /// Reads the embedded Macros.json resource as UTF-8 text and deserializes it into a
        /// dictionary keyed by string; throws ParserException if the resource is not in the
        /// assembly.
        /// </summary>
        private static Dictionary<string, MacroInfo> LoadMacroInfos()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // The manifest resource name is the default namespace prefix joined to the resource
            // path.
            using (Stream stream = executingAssembly.GetManifestResourceStream("ByteScout.DocumentParser." + "Macros/Macros.json"))
            {
                if (stream == null)
                    throw new ParserException("Internal error: macros list is not found");
                using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                {
                    string json = reader.ReadToEnd();
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, MacroInfo>>(json);
                }
            }
        }

        private List<string> ResourceLines;
        private string userText;
        private string sourcePath;
        private Template currentTemplate;
        private ParsingLogEventHandler parsingLogHandler;
        private PasswordEventHandler passwordHandler;

        private string defaultLanguageData;
        private string ocrLanguageDataFolder;

        private bool hasRun;
        private bool ocrMaximizeCpuUtilization;
        private bool ignorePdfPermissions;

        /// <summary>
        /// PageExtractor builds a new stream holding count pages starting at index; the extractor
        /// and that stream are disposed once ParseDocument2 returns.
        /// </summary>
        internal ParsingResult[] ParseRange(Stream input, int index, int count)
        {
            using (PageExtractor inputSubset = new PageExtractor(passwordHandler))
            using (Stream subsetStream = inputSubset.Create(input, index, count))
                return ParseDocument2(subsetStream);
        }

        /// <summary>
        /// Extract with password
        /// </summary>
        /// <param name="input"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        internal ParsingResult[] ParseProtected(Stream input, string password)
        {
            // A null or empty password skips extraction, and the caller's stream is parsed as
            // given.
            if (!string.IsNullOrEmpty(password))
            {
                using (PageExtractor inputSubset = new PageExtractor(passwordHandler))
                using (Stream subsetStream = inputSubset.Create(input, password))
                    return ParseDocument2(subsetStream);
            }
            else
                return ParseDocument2(input);
        }

        internal ParsingResult[] ParsePages(Stream input, IList<int> pageIndexes)
        {
            // A null page list means the whole document is parsed without building a subset.
            if (pageIndexes != null)
            {
                using (PageExtractor inputSubset = new PageExtractor(passwordHandler))
                using (Stream subsetStream = inputSubset.Create(input, pageIndexes))
                    return ParseDocument2(subsetStream);
            }    
            return ParseDocument2(input);
        }

        internal ParsingResult[] ParseDocument2(Stream input)
        {
            // Cache keys do not identify the document, so clearing here stops tables from the
            // previous input being returned for this one.
            pageTableCache.Clear();
            try
            {
                // Each reader is restarted before strict mode is set and the input is loaded, so
                // nothing carries over from the previous document.
                PageLayout.Start();
                altReader.Start();
                fallbackReader.Start();
                barcodeScanner.Reset();
                // Access to document
                PageLayout.StrictMode = !IgnorePDFPermissions;
                // Strict mode applies PDF permissions unless IgnorePDFPermissions is set;
                // fallbackReader gets this flag but none of the OCR settings below.
                altReader.StrictMode = !IgnorePDFPermissions;
                fallbackReader.StrictMode = !IgnorePDFPermissions;

                PageLayout.Load(input);
                altReader.Load(input);
                fallbackReader.Load(input);
                barcodeScanner.Load(input);

                // OCR properties
                switch (OCRMode)
                {
                    // Maps the parser's OCR mode onto the extractor's mode for PageLayout and
                    // altReader only; Forced also runs OCR on vectors and repaired fonts, and a
                    // value not listed leaves the readers' modes as they are.
                    case OCRMode.Disabled:
                        PageLayout.OcrMode = Bytescout.PDFExtractor.OCRMode.Off;
                        altReader.OcrMode = Bytescout.PDFExtractor.OCRMode.Off;
                        break;
                    case OCRMode.Auto:
                        PageLayout.OcrMode = Bytescout.PDFExtractor.OCRMode.Auto;
                        altReader.OcrMode = Bytescout.PDFExtractor.OCRMode.Auto;
                        break;
                    case OCRMode.Forced:
                        PageLayout.OcrMode = Bytescout.PDFExtractor.OCRMode.TextFromImagesAndVectorsAndRepairedFonts;
                        altReader.OcrMode = Bytescout.PDFExtractor.OCRMode.TextFromImagesAndVectorsAndRepairedFonts;
                        break;
                }
                if (OCRMode != OCRMode.Disabled)
                {
                    // With no data folder given, only the default language can be used, from data
                    // extracted once and kept in defaultLanguageData for later documents; any
                    // other language throws.
                    if (string.IsNullOrEmpty(OCRLanguageDataFolder))
                    {
                        if (OCRLanguage != DefaultOCRTesseractLanguage)
                            throw new ParserException("TesseractOCRDataFolder must be specified for OCR in " + OCRLanguage + ResourceStrings.DecodeString("", 57853));
                        if (string.IsNullOrEmpty(defaultLanguageData))
                            defaultLanguageData = ExtractLanguageData();
                        PageLayout.TessDataPath = defaultLanguageData;
                        altReader.TessDataPath = defaultLanguageData;
                    }
                    else
                    {
                        PageLayout.TessDataPath = OCRLanguageDataFolder;
                        altReader.TessDataPath = OCRLanguageDataFolder;
                    }
                }
                // Language, resolution and rotation detection are set even when OCR is disabled.
                PageLayout.OcrLanguage = OCRLanguage;
                altReader.OcrLanguage = OCRLanguage;
                PageLayout.OcrResolution = OCRResolution;
                altReader.OcrResolution = OCRResolution;
                PageLayout.DetectPageRotation = OCRDetectPageRotation;
                altReader.DetectPageRotation = OCRDetectPageRotation;
                // OcrAlways is driven by the CPU-utilization option.
                PageLayout.OcrAlways = OCRMaximizeCPUUtilization;
                altReader.OcrAlways = OCRMaximizeCPUUtilization;

                PageLayout.DetectRightToLeft = true;
                altReader.DetectRightToLeft = true;

                // ParseTemplates works on the readers configured above.
                return ParseTemplates();
            }
            catch (InternalPasswordException)
            {
                throw new ParserInvalidPasswordException("PDF file is protected by password and can't be recognized");
            }
            catch (PdfPermissionsException exception)
            {
                throw new ParserPermissionsException(exception.Message);
            }
            catch (DamagedDocumentException exception)
            {
                throw new ParserDamagedDocumentException(exception.Message);
            }
            catch (Exception exception)
            {
                // Password, permission and damaged-document errors map to their own exception
                // types above; every other exception is wrapped here with the original kept as the
                // inner exception.
                throw new ParserException(exception.Message, exception);
            }
        }

        /// <summary>
        /// Passes an empty rectangle as the extraction area and no OCR config file.
        /// </summary>
        private string RecognizeText(int page, Bytescout.PDFExtractor.OCRMode? ocr, int resolution, string language, 
            string whitelistChars,
            string blacklistChars, 
            ImagePreprocessingFilterList imagePreprocessing)
        {
            return RecognizeTextCore(RectangleF.Empty, page, ocr, resolution, language, whitelistChars, blacklistChars, imagePreprocessing, null);
        }

        private string RecognizeTextInArea(float left, float top, float width, float height, int page, Bytescout.PDFExtractor.OCRMode? ocr, int resolution, string language,
            string whitelistChars,
            string blacklistChars, 
            ImagePreprocessingFilterList imagePreprocessing,
            string ocrConfigFile)
        {
            RectangleF rectangle = new RectangleF(left, top, width, height);
            return RecognizeTextCore(rectangle, page, ocr, resolution, language, whitelistChars, blacklistChars, imagePreprocessing, ocrConfigFile);
        }

        /// <summary>
        /// Sets up PageLayout for this call and reads text. Annotation text is turned off, and
        /// column detection is heuristic. The call's filter list replaces the current filters,
        /// falling back to the instance default when none is given. A null ocr keeps the current
        /// mode. A resolution of 0 falls back to OCRResolution, so 0 with OCRResolution 300 reads
        /// at 300. Only OcrMode is restored afterwards; the area, language and character lists stay
        /// set on PageLayout.
        /// </summary>
        private string RecognizeTextCore(RectangleF rectangle, int page, Bytescout.PDFExtractor.OCRMode? ocr, int resolution, 
            string language, 
            string whitelistChars,
            string blacklistChars, 
            ImagePreprocessingFilterList imagePreprocessing,
            string ocrConfigFile)
        {
            PageLayout.SetExtractionArea(rectangle);
            PageLayout.ExtractAnnotationText = false;
            PageLayout.ColumnDetectionMode = Bytescout.PDFExtractor.ColumnDetectionMode.Heuristic;
            PageLayout.PreprocessingFilters.Clear();
            PageLayout.PreprocessingFilters.GetCollection().AddRange(imagePreprocessing != null ? imagePreprocessing.GetFilters() : OCRImagePreprocessingFilters.GetFilters());
            PageLayout.OcrLanguage = language;
            var oldocr = PageLayout.OcrMode;
            if (ocr.HasValue)
            {
                PageLayout.OcrMode = ocr.Value;
            }
            PageLayout.OcrResolution = resolution != 0 ? resolution : OCRResolution;
            PageLayout.WhitelistChars = whitelistChars;
            PageLayout.BlacklistChars = blacklistChars;

            PageLayout.ocrConfigFile = ocrConfigFile;

            string pageText;
            // A page of -1 reads text from the whole document instead of one page.
            if (page != -1)
            {
                pageText = PageLayout.GetTextFrom(page).Replace("\x0А", "");
            }
            else
            {
                pageText = PageLayout.GetText().Replace("\x0А", "");
            }
            PageLayout.OcrMode = oldocr;

            return pageText;
        }

        /// <summary>
        /// Reads table cells from altReader as rows of strings. Rows can hold different numbers of
        /// cells. When area is empty, the page is read as a whole, and the result is cached for the
        /// current document.
        /// </summary>
        private string[][] ReadTable(RectangleF area, double[] columnPositions, int page, string linesGroppingMode, Bytescout.PDFExtractor.OCRMode? ocr, int resolution,
            string language, 
            string whitelistChars,
            string blacklistChars, 
            ImagePreprocessingFilterList imagePreprocessing)
        {
            // Joins page, columns, grouping mode, ocr, resolution, language and both character
            // lists with '|', and null items become empty. Page 2, columns {10.5, 80},
            // "GroupByRows", null ocr, resolution 0 and "eng" give
            // "2|10.5;80|GroupByRows||0|eng||". Area and preprocessing are not part of the key.
            string cacheKey = string.Join("|", page, columnPositions != null ? string.Join(";", columnPositions) : null, linesGroppingMode, ocr, resolution, language, whitelistChars, blacklistChars);
            if (area.IsEmpty)
            {
                if (pageTableCache.ContainsKey(cacheKey))
                {
                    return pageTableCache[cacheKey];
                }
            }
            // A non-empty area limits extraction to it; otherwise Clear is called before the
            // whole-page read.
            if (!area.IsEmpty)
            {
                altReader.SetExtractionArea(area);
            }
            else
            {
                altReader.Clear();
            }

            altReader.PreprocessingFilters.Clear();
            altReader.PreprocessingFilters.GetCollection().AddRange(imagePreprocessing != null ? imagePreprocessing.GetFilters() : OCRImagePreprocessingFilters.GetFilters());
            altReader.OcrLanguage = language;
            Bytescout.PDFExtractor.OCRMode oldocr = altReader.OcrMode;
            if (ocr.HasValue)
            {
                altReader.OcrMode = ocr.Value;
            }
            altReader.OcrResolution = resolution != 0 ? resolution : OCRResolution;
            altReader.WhitelistChars = whitelistChars;
            altReader.BlacklistChars = blacklistChars;

            // An empty column array is treated like null here and clears any custom columns.
            if (columnPositions != null && columnPositions.Length > 0)
            {
                altReader.CustomColumns = columnPositions;
            }
            else
                altReader.CustomColumns = null;

            // Matches the mode name ignoring case; any other value, including null, turns line
            // grouping off.
            if (string.Compare(linesGroppingMode, "JoinOrphanedRows", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                altReader.LineGroupingMode = Bytescout.PDFExtractor.LineGroupingMode.JoinOrphanedRows;
            }
            else
            if (string.Compare(linesGroppingMode, "GroupByRows", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                altReader.LineGroupingMode = Bytescout.PDFExtractor.LineGroupingMode.GroupByRows;
            }
            else
                altReader.LineGroupingMode = Bytescout.PDFExtractor.LineGroupingMode.None;

            // When IsEnabled(page) is true and no column array was passed, grouping is turned off
            // whatever mode was asked for.
            if (altReader.IsEnabled(page) && columnPositions == null)
                altReader.LineGroupingMode = Bytescout.PDFExtractor.LineGroupingMode.None;

            // UnwrapCells is only ever set to true here, so once grouping has been used it stays
            // on for later reads.
            if (altReader.LineGroupingMode != Bytescout.PDFExtractor.LineGroupingMode.None)
            {
                altReader.UnwrapCells = true;
            }

            // The selection is applied before GetItemSize and GetItemValueAt give the row count
            // and each row's cell count.
            altReader.ApplySelection(page);

            int rows = altReader.GetItemSize(page);

            string[][] result = new string[rows][];

            for (int i = 0; i < rows; i++)
            {
                int cols = altReader.GetItemValueAt(page, i);
                string[] row = new string[cols];

                for (int cellCount = 0; cellCount < cols; cellCount++)
                {
                    row[cellCount] = altReader.GetItemText(page, i, cellCount);
                }
                result[i] = row;
            }

            // Only the OCR mode is put back; the area, columns, grouping and filters stay as this
            // call left them.
            altReader.OcrMode = oldocr;
            if (area.IsEmpty)
            {
                // Later cache hits for the same key return this same array instance.
                pageTableCache[cacheKey] = result;
            }
            return result;
        }

        /// <summary>
        /// Reads and writes userText directly.
        /// </summary>
        internal string Annotation
        {
            get { return userText; }
            set { userText = value; }
        }
    }
}
