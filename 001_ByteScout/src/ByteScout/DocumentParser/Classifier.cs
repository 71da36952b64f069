/*
 * Sorts documents into named classes by extracting their full text once through a PDF text
 * extractor and testing that text against keyword rules grouped by class name. Rules are added one
 * at a time or read row by row from a spreadsheet. OCR settings held on this object are copied
 * onto the extractor before each extraction. A password prompt from the extractor is relayed to
 * the PasswordRequired event, and each classification reports its page count to the license
 * validator. When no OCR data folder is set, bundled language data is unpacked once into a
 * temporary folder that Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace ByteScout.DocumentParser
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Classifier : IDisposable
    {
        /// <summary>
        /// Subscribers return the document password through the out parameter, and it is copied
        /// onto the extractor that raised the retry.
        /// </summary>
        public delegate void PasswordEventHandler(object sender, out string password);

        private readonly LicenseValidator _licenseValidator = new LicenseValidator();
        private PdfTextExtractor _extractor = new PdfTextExtractor();
        /// <summary>
        /// Maps each class name to every rule added under it; a class is reported once for each of
        /// its rules that matches.
        /// </summary>
        private Dictionary<string, List<KeywordRule>> _rules = new Dictionary<string, List<KeywordRule>>();
        /// <summary>
        /// Temporary folder holding unpacked OCR language data. It is created on the first OCR run
        /// without a data folder, reused afterwards and deleted by Dispose.
        /// </summary>
        private string _tempDataFolder;
        private OCRMode _ocrMode = OCRMode.Auto;
        private string _ocrLanguageDataFolder;
        private string _ocrLanguage = ResourceStrings.DecodeString("", 58704);
        private float _ocrResolution = 300f;
        private bool _ocrDetectPageRotation;
        private bool _ocrMaximizeCPUUtilization;
        private bool _ignorePdfPermissions;

        public event PasswordEventHandler PasswordRequired;

        public string RegistrationName
        {
            get { return _licenseValidator.LicenseKey; }
            set { _licenseValidator.LicenseKey = value; }
        }

        public string RegistrationKey
        {
            get { return _licenseValidator.RegisteredName; }
            set { _licenseValidator.RegisteredName = value; }
        }

        public OCRMode OCRMode
        {
            get { return _ocrMode; }
            set { _ocrMode = value; }
        }

        public string OCRLanguageDataFolder
        {
            get { return _ocrLanguageDataFolder; }
            set
            {
                string folder = value;
                if (string.IsNullOrEmpty(folder))
                {
                    _ocrLanguageDataFolder = folder;
                    return;
                }

                // Trailing slashes and backslashes are stripped, so "C:\tess\" is stored as
                // "C:\tess". Null or empty is kept as is and makes ApplyOcrSettings fall back to
                // the bundled data.
                folder = folder.TrimEnd(new char[] { '\\', '/' });
                _ocrLanguageDataFolder = folder;
            }
        }

        public string OCRLanguage
        {
            get { return _ocrLanguage; }
            set { _ocrLanguage = value; }
        }

        public float OCRResolution
        {
            get { return _ocrResolution; }
            set { _ocrResolution = value; }
        }

        public bool OCRDetectPageRotation
        {
            get { return _ocrDetectPageRotation; }
            set { _ocrDetectPageRotation = value; }
        }

        public bool OCRMaximizeCPUUtilization
        {
            get { return _ocrMaximizeCPUUtilization; }
            set { _ocrMaximizeCPUUtilization = value; }
        }

        public bool IgnorePDFPermissions
        {
            get { return _ignorePdfPermissions; }
            set { _ignorePdfPermissions = value; }
        }

        public Classifier()
        {
            // Relays the extractor's retry event so callers can supply a password; Reset repeats
            // this for each new extractor it creates.
            _extractor.Retrying += Extractor_PasswordRequired;
        }

        public Classifier(string registrationName, string registrationKey) : this()
        {
            // Runs after the default constructor has already wired the password relay.
            RegistrationName = registrationName;
            RegistrationKey = registrationKey;
        }

        /// <summary>
        /// A second call does nothing because both fields are nulled. After this the classifier can
        /// no longer classify, since its extractor is gone.
        /// </summary>
        public void Dispose()
        {
            if (_extractor != null)
            {
                _extractor.Retrying -= Extractor_PasswordRequired;
                _extractor.Dispose();
                _extractor = null;
            }

            if (!String.IsNullOrEmpty(_tempDataFolder))
            {
                try
                {
                    // Recursive delete of the unpacked language data; any failure is swallowed so
                    // Dispose does not throw from here.
                    Directory.Delete(_tempDataFolder, true);
                }
                catch
                {
                    // do not cause problems with file handles
                }
                _tempDataFolder = null;
            }
        }

        /// <summary>
        /// Handles the extractor's Retrying event. Without a PasswordRequired subscriber, the
        /// extractor's password is left unchanged.
        /// </summary>
        private void Extractor_PasswordRequired(object sender, EventArgs e)
        {
            PasswordEventHandler handler = this.PasswordRequired;
            if (handler != null)
            {
                string password;
                handler(this, out password);
                ((PdfExtractorBase2)sender).Password = password;
            }
        }

        /// <summary>
        /// Bad input is ignored rather than rejected: an empty class name or an empty phrase
        /// collection adds nothing. A further rule under an existing class name is appended to that
        /// class's list, and the phrases are copied into the rule.
        /// </summary>
        public void AddRule(string className, ClassifierRuleLogic logic, ICollection<string> keyPhrases, bool caseSensitive = true)
        {
            if (string.IsNullOrEmpty(className))
            {
                return;
            }

            if (keyPhrases == null || keyPhrases.Count == 0)
            {
                return;
            }

            if (_rules.ContainsKey(className))
            {
                _rules[className].Add(new KeywordRule(logic, keyPhrases, caseSensitive));
                return;
            }

            _rules.Add(className, new List<KeywordRule>() { new KeywordRule(logic, keyPhrases, caseSensitive) });
        }

        public void AddRulesFromSpreadsheet(string spreadsheetFileName, bool caseSensitive = true)
        {
            using (Stream stream = File.OpenRead(spreadsheetFileName))
            {
                AddRulesFromSpreadsheet(stream, caseSensitive);
            }
        }

        /// <summary>
        /// Reads only the first worksheet and treats every row from row 0 as one rule, with no
        /// header row skipped. Column 0 holds the class name, column 1 may hold a logic keyword,
        /// and the remaining columns hold key phrases.
        /// </summary>
        public void AddRulesFromSpreadsheet(Stream spreadsheetStream, bool caseSensitive = true)
        {
            CacheEvents workbook = new CacheEvents();
            workbook.LoadStream(spreadsheetStream);
            Worksheet sheet = workbook.GetSheet(0);

            for (int row = 0; row <= sheet.StoredLastRow; row++)
            {
                string className = sheet.GetCell(row, 0).ValueAsString;
                ClassifierRuleLogic logic = ClassifierRuleLogic.OR;

                string logicText = sheet.GetCell(row, 1).ValueAsString.Trim();
                int firstPhraseColumn = 1;
                // A keyword in column 1 picks AND or OR and moves the phrases to column 2.
                // Otherwise column 1 is itself a phrase and the rule defaults to OR; for example,
                // a row "Invoice | total | due" becomes an OR rule with two phrases.
                if (string.Compare(logicText, ResourceStrings.DecodeString("", 63631), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    logic = ClassifierRuleLogic.AND;
                    firstPhraseColumn = 2;
                }
                else if (string.Compare(logicText, ResourceStrings.DecodeString("", 58071), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    logic = ClassifierRuleLogic.OR;
                    firstPhraseColumn = 2;
                }

                List<string> keyPhrases = new List<string>();
                for (int column = firstPhraseColumn; column <= sheet.StoredLastColumn; column++)
                {
                    string keyPhrase = sheet.GetCell(row, column).ValueAsString.Trim();
                    // Blank cells are dropped. A row left with no phrases or no class name is then
                    // discarded by AddRule.
                    if (!string.IsNullOrEmpty(keyPhrase))
                    {
                        keyPhrases.Add(keyPhrase);
                    }
                }

                AddRule(className, logic, keyPhrases, caseSensitive);
            }
        }

        /// <summary>
        /// Clears every rule and replaces the extractor with one built from the registration
        /// values. OCR settings and the unpacked language data folder are kept.
        /// </summary>
        public void Reset()
        {
            _rules = new Dictionary<string, List<KeywordRule>>();
            _extractor?.Dispose();
            _extractor = new PdfTextExtractor(RegistrationName, RegistrationKey);
            _extractor.Retrying += Extractor_PasswordRequired;
        }

        /// <summary>
        /// Loads the file into the one extractor this object shares across calls, then classifies
        /// it.
        /// </summary>
        public string[] ClassifyDocument(string documentFileName)
        {
            _extractor.Select(documentFileName);
            return Classify(_extractor);
        }

        public string[] ClassifyDocument(Stream documentStream)
        {
            _extractor.Load(documentStream);
            return Classify(_extractor);
        }

        /// <summary>
        /// Applies the OCR settings, extracts the whole document as one string, then tests every
        /// rule of every class. A class with two matching rules appears twice in the result. Usage
        /// is reported only after matching finishes, so an exception thrown during extraction or
        /// matching skips the report.
        /// </summary>
        private string[] Classify(PdfTextExtractor extractor)
        {
            List<string> classes = new List<string>();

            ApplyOcrSettings(extractor);

            int pageCount = extractor.Count();
            string text = extractor.GetText();

            foreach (string className in _rules.Keys)
            {
                foreach (KeywordRule rule in _rules[className])
                {
                    int offset;
                    if (rule.Match(text, out offset))
                    {
                        classes.Add(className);
                    }
                }
            }

            _licenseValidator.ReportUsage(pageCount);
            _licenseValidator.WaitForRetry(0L);

            return classes.ToArray();
        }

        /// <summary>
        /// Runs before each extraction, so changes to the OCR properties take effect on the next
        /// classification.
        /// </summary>
        private void ApplyOcrSettings(PdfTextExtractor extractor)
        {
            switch (this.OCRMode)
            {
                // Maps OCR modes onto the extractor's own modes. A value with no case here leaves
                // the extractor's mode as it was.
                case OCRMode.Disabled:
                    extractor.OcrMode = Bytescout.PDFExtractor.OCRMode.Off;
                    break;
                case OCRMode.Auto:
                    extractor.OcrMode = Bytescout.PDFExtractor.OCRMode.Auto;
                    break;
                case OCRMode.Forced:
                    extractor.OcrMode = Bytescout.PDFExtractor.OCRMode.TextFromImagesAndVectorsAndFonts;
                    break;
            }

            if (this.OCRMode != OCRMode.Disabled)
            {
                // Without a custom data folder, only the bundled language is accepted. Any other
                // language raises ParserException before anything is unpacked.
                if (string.IsNullOrEmpty(OCRLanguageDataFolder))
                {
                    if (OCRLanguage != ResourceStrings.DecodeString("", 61131))
                    {
                        throw new ParserException(ResourceStrings.DecodeString("", 61030) + OCRLanguage + ResourceStrings.DecodeString("", 62482));
                    }

                    // Language data is unpacked at most once per Classifier, and later calls reuse
                    // the same folder.
                    if (string.IsNullOrEmpty(_tempDataFolder))
                    {
                        _tempDataFolder = DocumentParser.ExtractLanguageData();
                    }

                    _extractor.TessDataPath = _tempDataFolder;
                }
                else
                {
                    _extractor.TessDataPath = OCRLanguageDataFolder;
                }
            }

            extractor.OcrLanguage = OCRLanguage;
            extractor.OcrResolution = OCRResolution;
            extractor.DetectPageRotation = OCRDetectPageRotation;
            extractor.OcrAlways = OCRMaximizeCPUUtilization;
            // Clearing first stops the filter list from growing by three entries on every call,
            // since this method runs for each document.
            extractor.PreprocessingFilters.Clear();
            extractor.PreprocessingFilters.AddDeskew();
            extractor.PreprocessingFilters.AddHorizontalLinesRemover();
            extractor.PreprocessingFilters.AddVerticalLinesRemover();
        }
    }
}
