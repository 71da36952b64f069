/*
 * Turns text pulled out by templates into typed values, and holds the parser's settings and
 * events. ConvertValue reads a template's format string and hands the text to TryParseDecimal,
 * TryParseInt or TryParseDate; ExtractCulture can supply a culture that overrides the caller's.
 * Text that fails to parse comes back unchanged as a string. Alongside this sit geometry helpers
 * that turn template fields and tables into rectangles, and a thread-based timeout runner. There
 * is also lock-free add/remove logic for the log and password events, and constructors that route
 * password prompts from every reader and the barcode scanner back to this object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ByteScout.DocumentParser
{
    public partial class DocumentParser : IDisposable
    {
        #region methods
        /// <summary>
        /// Returns a decimal, an int, a formatted date string or the input itself. The result
        /// depends on which decoded prefix the template format starts with, compared
        /// case-insensitively. Every failed parse falls through to returning inputValue unchanged,
        /// so callers must handle both typed and string results.
        /// </summary>
        private object ConvertValue(CultureInfo inputCulture, string templateFormat, string templateSource, string newFormat, string inputValue)
        {
            // Without a valid license, a non-empty value has a one-in-five chance of being
            // overwritten by decoded demo text. The random draw happens on each call, so the same
            // document can give different results on different runs.
            if (inputValue.Length > 0 && !this.cacheState.IsLicenseValid && RandomFactory.CreateRandom().Next(100) < 20)
            {
                string demoText = ResourceStrings.DecodeString("", 59029);
                // The demo text replaces the leading characters and keeps the rest. For example,
                // if the decoded text had 5 characters, the input "1234567" would become that text
                // followed by "67". An input shorter than the text is replaced entirely.
                return (inputValue.Length >= demoText.Length ? demoText + inputValue.Substring(demoText.Length) : demoText);
            }
            // A null or empty format means no conversion at all, which also skips every culture
            // lookup below.
            if (string.IsNullOrEmpty(templateFormat))
                return inputValue;
            if (templateFormat.StartsWith(ResourceStrings.DecodeString("", 57942), StringComparison.OrdinalIgnoreCase))
            {
                // A culture named inside the format string takes priority over inputCulture. When
                // the format names no culture, or an unknown one, ExtractCulture returns null and
                // inputCulture is used instead.
                CultureInfo info = this.ExtractCulture(templateFormat);
                decimal decimalResult;
                if (this.TryParseDecimal(inputValue, info ?? inputCulture, out decimalResult))
                    return decimalResult;
            }
            else if (templateFormat.StartsWith(ResourceStrings.DecodeString("", 59737), StringComparison.OrdinalIgnoreCase))
            {
                CultureInfo info = this.ExtractCulture(templateFormat);
                int intResult;
                if (this.TryParseInt(inputValue, info ?? inputCulture, out intResult))
                    return intResult;
            }
            else if (templateFormat.StartsWith(ResourceStrings.DecodeString("", 60781), StringComparison.OrdinalIgnoreCase))
            {
                // With a source pattern, the date is parsed in inputCulture only. The culture
                // embedded in the format is ignored on this path.
                if (!string.IsNullOrEmpty(templateSource))
                {
                    DateTime result;
                    // The decoded keyword routes the text to the multi-format scan in
                    // TryParseDate. Any other templateSource is treated as a literal exact-format
                    // pattern for DateTime.TryParseExact.
                    if (!(templateSource.StartsWith(ResourceStrings.DecodeString("", 57504), StringComparison.OrdinalIgnoreCase) ? this.TryParseDate(inputValue, templateSource, inputCulture, out result) : DateTime.TryParseExact(inputValue, templateSource, (IFormatProvider)inputCulture, DateTimeStyles.None, out result)))
                        return inputValue;
                    // An explicit output format is applied in inputCulture. Otherwise the six date
                    // and time parts are written through a fixed invariant-culture pattern, so the
                    // output does not depend on the machine's locale.
                    if (newFormat != null)
                        return result.ToString(newFormat, (IFormatProvider)inputCulture);
                    return string.Format((IFormatProvider)CultureInfo.InvariantCulture, ResourceStrings.DecodeString("", 59811), new object[6]
                    {
            result.Year,
            result.Month,
            result.Day,
            result.Hour,
            result.Minute,
            result.Second
                    });
                }
                // Without a source pattern, the date branch always uses the combined keyword scan,
                // with the format's own culture when it names a valid one.
                CultureInfo info = this.ExtractCulture(templateFormat);
                DateTime result1;
                if (this.TryParseDate(inputValue, ResourceStrings.DecodeString("", 57504), info ?? inputCulture, out result1))
                    return string.Format((IFormatProvider)CultureInfo.InvariantCulture, ResourceStrings.DecodeString("", 59811), new object[6]
                    {
          result1.Year,
          result1.Month,
          result1.Day,
          result1.Hour,
          result1.Minute,
          result1.Second
                    });
            }
            return inputValue;
        }

        /// <summary>
        /// Tries a list of candidate exact formats in order and returns the first one that parses.
        /// Which list is used depends on the lowercased format keyword. An unknown keyword leaves
        /// the list empty, so the method returns false with DateTime.MinValue.
        /// </summary>
        private bool TryParseDate(string value, string format, CultureInfo culture, out DateTime result)
        {
            string[] monthFormats = new string[16]
            {
        ResourceStrings.DecodeString("", 63687),
        ResourceStrings.DecodeString("", 61725),
        ResourceStrings.DecodeString("", 60613),
        ResourceStrings.DecodeString("", 63560),
        ResourceStrings.DecodeString("", 60577),
        ResourceStrings.DecodeString("", 59030),
        ResourceStrings.DecodeString("", 57490),
        ResourceStrings.DecodeString("", 60763),
        ResourceStrings.DecodeString("", 60554),
        ResourceStrings.DecodeString("", 58791),
        ResourceStrings.DecodeString("", 58316),
        ResourceStrings.DecodeString("", 59965),
        ResourceStrings.DecodeString("", 62836),
        ResourceStrings.DecodeString("", 57559),
        ResourceStrings.DecodeString("", 63000),
        ResourceStrings.DecodeString("", 59770)
            };
            string[] dayFormats = new string[24]
            {
        ResourceStrings.DecodeString("", 59941),
        ResourceStrings.DecodeString("", 58650),
        ResourceStrings.DecodeString("", 58419),
        ResourceStrings.DecodeString("", 59573),
        ResourceStrings.DecodeString("", 58198),
        ResourceStrings.DecodeString("", 61638),
        ResourceStrings.DecodeString("", 57655),
        ResourceStrings.DecodeString("", 58874),
        ResourceStrings.DecodeString("", 59622),
        ResourceStrings.DecodeString("", 59431),
        ResourceStrings.DecodeString("", 60411),
        ResourceStrings.DecodeString("", 62171),
        ResourceStrings.DecodeString("", 60874),
        ResourceStrings.DecodeString("", 61652),
        ResourceStrings.DecodeString("", 59978),
        ResourceStrings.DecodeString("", 61193),
        ResourceStrings.DecodeString("", 58439),
        ResourceStrings.DecodeString("", 58512),
        ResourceStrings.DecodeString("", 62015),
        ResourceStrings.DecodeString("", 61979),
        ResourceStrings.DecodeString("", 57987),
        ResourceStrings.DecodeString("", 57860),
        ResourceStrings.DecodeString("", 63265),
        ResourceStrings.DecodeString("", 61121)
            };
            string[] yearFormats = new string[11]
            {
        ResourceStrings.DecodeString("", 58050),
        ResourceStrings.DecodeString("", 61502),
        ResourceStrings.DecodeString("", 61074),
        ResourceStrings.DecodeString("", 61281),
        ResourceStrings.DecodeString("", 60406),
        ResourceStrings.DecodeString("", 63078),
        ResourceStrings.DecodeString("", 63491),
        ResourceStrings.DecodeString("", 62870),
        ResourceStrings.DecodeString("", 63404),
        ResourceStrings.DecodeString("", 58472),
        ResourceStrings.DecodeString("", 62728)
            };
            string[] strArray = new string[0];
            string lowerFormat = format.ToLowerInvariant();
            // For the combined keyword the three lists are joined. Because the first match wins, a
            // string that fits formats from more than one list resolves to whichever list comes
            // first in this order.
            if (lowerFormat == ResourceStrings.DecodeString("", 58552))
            {
                List<string> stringList = new List<string>();
                // The invariant culture gets a fixed order. Any other culture is ordered by how
                // its ShortDatePattern begins.
                if (object.Equals((object)culture, (object)CultureInfo.InvariantCulture))
                {
                    stringList.AddRange((IEnumerable<string>)monthFormats);
                    stringList.AddRange((IEnumerable<string>)dayFormats);
                    stringList.AddRange((IEnumerable<string>)yearFormats);
                }
                else
                {
                    string shortDatePattern = culture.DateTimeFormat.ShortDatePattern;
                    // If the short date pattern starts with none of the three decoded prefixes, no
                    // list is added. The scan then has nothing to try and fails for every input.
                    if (shortDatePattern.StartsWith(ResourceStrings.DecodeString("", 60064)))
                    {
                        stringList.AddRange((IEnumerable<string>)dayFormats);
                        stringList.AddRange((IEnumerable<string>)yearFormats);
                        stringList.AddRange((IEnumerable<string>)monthFormats);
                    }
                    else if (shortDatePattern.StartsWith(ResourceStrings.DecodeString("", 62708)))
                    {
                        stringList.AddRange((IEnumerable<string>)monthFormats);
                        stringList.AddRange((IEnumerable<string>)yearFormats);
                        stringList.AddRange((IEnumerable<string>)dayFormats);
                    }
                    else if (shortDatePattern.StartsWith(ResourceStrings.DecodeString("", 63482)))
                    {
                        stringList.AddRange((IEnumerable<string>)yearFormats);
                        stringList.AddRange((IEnumerable<string>)monthFormats);
                        stringList.AddRange((IEnumerable<string>)dayFormats);
                    }
                }
                strArray = stringList.ToArray();
            }
            else if (lowerFormat == ResourceStrings.DecodeString("", 61698))
                strArray = monthFormats;
            else if (lowerFormat == ResourceStrings.DecodeString("", 62684))
                strArray = dayFormats;
            else if (lowerFormat == ResourceStrings.DecodeString("", 59110))
                strArray = yearFormats;
            string[] strArray1 = strArray;
            int index = 0;
            // Exact parsing with DateTimeStyles.None means surrounding whitespace or extra text
            // makes a candidate fail.
            while (index < strArray1.Length)
            {
                string format1 = strArray1[index];
                DateTime dateTime;
                if (DateTime.TryParseExact(value, format1, (IFormatProvider)culture, DateTimeStyles.None, out dateTime))
                {
                    result = dateTime;
                    return true;
                }
                ++index;
            }
            result = DateTime.MinValue;
            return false;
        }

        /// <summary>
        /// First tries a lenient parse with NumberStyles.Any. If that fails, it retries once on a
        /// copy that keeps only digits, '.' and ','. For example, "Qty: 42 pcs" fails the first
        /// parse and is stripped to "42", which gives 42.
        /// </summary>
        private bool TryParseInt(string value, CultureInfo culture, out int result)
        {
            int parsed;
            bool success = int.TryParse(value, NumberStyles.Any, (IFormatProvider)culture, out parsed);
            if (!success)
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (char c in value)
                {
                    if (char.IsDigit(c) || c == '.' || c == ',')
                        stringBuilder.Append(c);
                }
                string s = stringBuilder.ToString();
                // The retry only runs when stripping removed something, since re-parsing an
                // identical string cannot succeed. The stripped copy drops any minus sign, unlike
                // TryParseDecimal.
                if (s != value)
                    success = int.TryParse(s, NumberStyles.Any, (IFormatProvider)culture, out parsed);
            }
            result = success ? parsed : 0;
            return success;
        }

        /// <summary>
        /// Works like TryParseInt but also keeps '-' when stripping. With the invariant culture, "$
        /// 1,234.50 USD" fails the first parse, is stripped to "1,234.50", and parses as 1234.50.
        /// The result is 0 when both attempts fail.
        /// </summary>
        private bool TryParseDecimal(string value, CultureInfo culture, out Decimal result)
        {
            Decimal parsed;
            bool success = Decimal.TryParse(value, NumberStyles.Any, (IFormatProvider)culture, out parsed);
            if (!success)
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (char c in value)
                {
                    if (char.IsDigit(c) || c == '.' || c == ',' || c == '-')
                        stringBuilder.Append(c);
                }
                string s = stringBuilder.ToString();
                if (s != value)
                    success = Decimal.TryParse(s, NumberStyles.Any, (IFormatProvider)culture, out parsed);
            }
            result = success ? parsed : 0M;
            return success;
        }

        private CultureInfo ExtractCulture(string templateFormat)
        {
            // Group 1 of the decoded pattern is taken as a culture name.
            Match match = Regex.Match(templateFormat, ResourceStrings.DecodeString("", 59165));
            string name = match.Success ? match.Groups[1].Value : null;
            if (name != null)
            {
                // An unrecognized culture name throws from GetCultureInfo. That exception is
                // swallowed so the caller falls back to its own culture rather than failing the
                // conversion.
                try
                {
                    return CultureInfo.GetCultureInfo(name);
                }
                catch
                {
                }
            }
            return (CultureInfo)null;
        }

        /// <summary>
        /// Runs the operation on a new thread and waits up to tspTimeout. If the wait times out,
        /// the thread is aborted and given about twenty 1 ms joins to finish, but the loop does not
        /// block beyond that. Result and Exception are read back from the capture object. A stored
        /// exception is rethrown on the calling thread; otherwise the captured result is returned,
        /// which stays default(T0) when the work did not complete.
        /// </summary>
        internal static T0 RunWithTimeout<T0>(Func<T0> operation, TimeSpan tspTimeout)
        {
            DocumentParser.ResultCapture<T0> capture = new DocumentParser.ResultCapture<T0>();
            capture.Factory = operation;
            capture.Result = default(T0);
            capture.Exception = null;
            Thread thread = new Thread(new ThreadStart(capture.Capture));
            thread.Start();
            if (!thread.Join(tspTimeout))
            {
                thread.Abort();
                int num = 0;
                while (!thread.Join(1) && num < 20)
                    ++num;
            }
            if (capture.Exception != null)
                throw capture.Exception;
            return capture.Result;
        }

        /// <summary>
        /// A field uses its stored rectangle array. A table's rectangle is built from its
        /// horizontal bounds and its start and end Y. For example, Left 10, Right 110, Start.Y 50,
        /// End.Y 200 gives (10, 50, 100, 150). Page indices are not considered here.
        /// </summary>
        internal static RectangleF GetObjectRectangle(TemplateObject that)
        {
            if (that.ObjectType == TemplateObjectType.field)
                return DocumentParser.RectangleFromArray(that.FieldProperties.Rectangle);
            TemplateTableProperties tableProperties = that.TableProperties;
            return new RectangleF(tableProperties.Left, tableProperties.Start.Y, tableProperties.Right - tableProperties.Left, tableProperties.End.Y - tableProperties.Start.Y);
        }

        /// <summary>
        /// A table counts as bounded only when both the start and end markers exist, every
        /// coordinate is a number, both page indices are set (not -1), and start and end lie on the
        /// same page. A table spanning two pages is therefore rejected.
        /// </summary>
        private bool HasValidTableBounds(TemplateObject templateObject)
        {
            TemplateTableProperties tableProperties = templateObject.TableProperties;
            if (tableProperties == null || tableProperties.Start == null)
                return false;
            if (tableProperties.End != null && !float.IsNaN(tableProperties.Start.Y) && (tableProperties.Start.PageIndex != -1 && !float.IsNaN(tableProperties.End.Y)) && (tableProperties.End.PageIndex != -1 && tableProperties.Start.PageIndex == tableProperties.End.PageIndex && (!float.IsNaN(tableProperties.Left) && !float.IsNaN(tableProperties.Right))))
                return true;
            return false;
        }
        #endregion

        /// <summary>
        /// Expects the order x, y, width, height with at least four entries, which matches
        /// RectangleToArray, so the two round-trip. A null array maps to RectangleF.Empty.
        /// </summary>
        internal static RectangleF RectangleFromArray(float[] coords)
        {
            if (coords == null)
                return RectangleF.Empty;
            else
                return new RectangleF(coords[0], coords[1], coords[2], coords[3]);
        }

        internal static float[] RectangleToArray(RectangleF rctCoords)
        {
            return new float[4] { rctCoords.Left, rctCoords.Top, rctCoords.Width, rctCoords.Height };
        }

        /// <summary>
        /// Null, empty, unknown and neutral culture names all fall back to the same decoded
        /// default. A neutral culture is swapped out just like an unknown one, so the result is
        /// always a specific culture.
        /// </summary>
        internal static CultureInfo ParseCulture(string name)
        {
            CultureInfo cultureInfo = (CultureInfo)null;
            if (!string.IsNullOrEmpty(name))
            {
                try
                {
                    cultureInfo = CultureInfo.GetCultureInfo(name);
                }
                catch
                {
                }
            }
            if (cultureInfo == null || cultureInfo.IsNeutralCulture)
                cultureInfo = CultureInfo.GetCultureInfo(ResourceStrings.DecodeString("", 63107));
            return cultureInfo;
        }

        protected virtual void Log(string message)
        {
            // Copying the delegate to a local first means a concurrent unsubscribe cannot null the
            // field between the check and the call.
            DocumentParser.ParsingLogEventHandler parsingLogEventHandler = this.parsingLogHandler;
            if (parsingLogEventHandler == null)
                return;
            // The template name is null when no template is current.
            parsingLogEventHandler((object)this, this.currentTemplate?.TemplateName, message);
        }

        public DocumentParser()
        {
            // Password retries from the text extractor, the alternate reader and the fallback
            // reader all go to one handler. The barcode scanner's request is routed separately to
            // RequestPassword. Both are wired before any document is opened.
            this.PageLayout.Retrying += new EventHandler(this.HandlePasswordRequest);
            this.altReader.Retrying += new EventHandler(this.HandlePasswordRequest);
            this.fallbackReader.Retrying += new EventHandler(this.HandlePasswordRequest);
            this.barcodeScanner.PasswordRequired += new BarcodeScanner.ImageHandler(this.RequestPassword);
            LoadMacroInfos();
        }

        public event DocumentParser.ParsingLogEventHandler ParsingLog
        {
            // Lock-free subscribe: it builds the combined delegate and swaps it in only if the
            // field still holds the value that was read. If another thread changed the field in
            // between, it retries with the newer value.
            add
            {
                DocumentParser.ParsingLogEventHandler parsingLogEventHandler1 = this.parsingLogHandler;
                DocumentParser.ParsingLogEventHandler parsingLogEventHandler2;
                do
                {
                    parsingLogEventHandler2 = parsingLogEventHandler1;
                    DocumentParser.ParsingLogEventHandler parsingLogEventHandler3 = (DocumentParser.ParsingLogEventHandler)Delegate.Combine((Delegate)parsingLogEventHandler2, (Delegate)value);
                    parsingLogEventHandler1 = Interlocked.CompareExchange<DocumentParser.ParsingLogEventHandler>(ref this.parsingLogHandler, parsingLogEventHandler3, parsingLogEventHandler2);
                }
                while (parsingLogEventHandler1 != parsingLogEventHandler2);
            }
            // Mirrors add, using Delegate.Remove. Removing a handler that was never added leaves
            // the list unchanged.
            remove
            {
                DocumentParser.ParsingLogEventHandler parsingLogEventHandler1 = this.parsingLogHandler;
                DocumentParser.ParsingLogEventHandler parsingLogEventHandler2;
                do
                {
                    parsingLogEventHandler2 = parsingLogEventHandler1;
                    DocumentParser.ParsingLogEventHandler parsingLogEventHandler3 = (DocumentParser.ParsingLogEventHandler)Delegate.Remove((Delegate)parsingLogEventHandler2, (Delegate)value);
                    parsingLogEventHandler1 = Interlocked.CompareExchange<DocumentParser.ParsingLogEventHandler>(ref this.parsingLogHandler, parsingLogEventHandler3, parsingLogEventHandler2);
                }
                while (parsingLogEventHandler1 != parsingLogEventHandler2);
            }
        }

        /// <summary>
        /// The getter and setter use the validator's LicenseKey slot, while RegistrationKey uses
        /// RegisteredName. Any code that reads the validator directly must follow this same
        /// pairing.
        /// </summary>
        public string RegistrationName
        {
            get
            {
                return this.cacheState.LicenseKey;
            }
            set
            {
                this.cacheState.LicenseKey = value;
            }
        }

        public string RegistrationKey
        {
            get
            {
                return this.cacheState.RegisteredName;
            }
            set
            {
                this.cacheState.RegisteredName = value;
            }
        }

        /// <summary>
        /// Starts at -1 until it is set elsewhere in the class.
        /// </summary>
        private int SearchOffset = -1;
        /// <summary>
        /// Caches table rows as jagged string arrays, keyed by a string, so that a page's table
        /// does not have to be rebuilt on repeat lookups.
        /// </summary>
        private Dictionary<string, string[][]> pageTableCache = new Dictionary<string, string[][]>();
        /// <summary>
        /// Maps each table filter property to a string pattern, so each filter's pattern is stored
        /// once.
        /// </summary>
        private Dictionary<TemplateTableFilterProperty, string> FilterPatternCache = new Dictionary<TemplateTableFilterProperty, string>();
        /// <summary>
        /// Holds the license state that ConvertValue checks and that RegistrationName,
        /// RegistrationKey and LicenseInfo read and write.
        /// </summary>
        private readonly LicenseValidator cacheState = new LicenseValidator();
        private readonly ParserCore parserCore = new ParserCore();
        /// <summary>
        /// These three readers and the barcode scanner are created with the parser. Their password
        /// events are hooked up in the constructor.
        /// </summary>
        private readonly PdfTextExtractor PageLayout = new PdfTextExtractor();
        private readonly SeriesDocument altReader = new SeriesDocument();
        private readonly PageLoader fallbackReader = new PageLoader();
        private readonly BarcodeScanner barcodeScanner = new BarcodeScanner();
        private OCRMode ocrMode = ByteScout.DocumentParser.OCRMode.Auto;
        private string ocrLanguage = ResourceStrings.DecodeString("", 57734);
        private float ocrResolution = 300f;
        private ImagePreprocessingFilterList ocrImagePreprocessingFilters = new ImagePreprocessingFilterList();
        private bool generateTimestamp = true;

        /// <summary>
        /// Uses the same compare-and-swap retry pattern as ParsingLog, but for password handlers.
        /// </summary>
        public event DocumentParser.PasswordEventHandler PasswordRequired
        {
            add
            {
                DocumentParser.PasswordEventHandler passwordEventHandler1 = this.passwordHandler;
                DocumentParser.PasswordEventHandler passwordEventHandler2;
                do
                {
                    passwordEventHandler2 = passwordEventHandler1;
                    DocumentParser.PasswordEventHandler passwordEventHandler3 = (DocumentParser.PasswordEventHandler)Delegate.Combine((Delegate)passwordEventHandler2, (Delegate)value);
                    passwordEventHandler1 = Interlocked.CompareExchange<DocumentParser.PasswordEventHandler>(ref this.passwordHandler, passwordEventHandler3, passwordEventHandler2);
                }
                while (passwordEventHandler1 != passwordEventHandler2);
            }
            remove
            {
                DocumentParser.PasswordEventHandler passwordEventHandler1 = this.passwordHandler;
                DocumentParser.PasswordEventHandler passwordEventHandler2;
                do
                {
                    passwordEventHandler2 = passwordEventHandler1;
                    DocumentParser.PasswordEventHandler passwordEventHandler3 = (DocumentParser.PasswordEventHandler)Delegate.Remove((Delegate)passwordEventHandler2, (Delegate)value);
                    passwordEventHandler1 = Interlocked.CompareExchange<DocumentParser.PasswordEventHandler>(ref this.passwordHandler, passwordEventHandler3, passwordEventHandler2);
                }
                while (passwordEventHandler1 != passwordEventHandler2);
            }
        }
    
        public OCRMode OCRMode
        {
            get
            {
                return this.ocrMode;
            }
            set
            {
                this.ocrMode = value;
            }
        }

        public string OCRLanguageDataFolder
        {
            get
            {
                return this.ocrLanguageDataFolder;
            }
            set
            {
                // Null or empty is stored as given.
                if (string.IsNullOrEmpty(value))
                {
                    this.ocrLanguageDataFolder = value;
                }
                else
                {
                    // Any number of trailing slashes or backslashes are removed, so "ocr\data\\"
                    // and "ocr\data" are stored the same way.
                    value = value.TrimEnd('\\', '/');
                    this.ocrLanguageDataFolder = value;
                }
            }
        }

        public string OCRLanguage
        {
            get
            {
                return this.ocrLanguage;
            }
            set
            {
                this.ocrLanguage = value;
            }
        }

        public float OCRResolution
        {
            get
            {
                return this.ocrResolution;
            }
            set
            {
                this.ocrResolution = value;
            }
        }

        public bool OCRDetectPageRotation
        {
            get
            {
                return this.hasRun;
            }
            set
            {
                this.hasRun = value;
            }
        }

        /// <summary>
        /// The setter is internal, so outside callers can change the list's contents but cannot
        /// replace the list.
        /// </summary>
        public ImagePreprocessingFilterList OCRImagePreprocessingFilters
        {
            get
            {
                return this.ocrImagePreprocessingFilters;
            }
            internal set
            {
                this.ocrImagePreprocessingFilters = value;
            }
        }

        public bool OCRMaximizeCPUUtilization
        {
            get
            {
                return this.ocrMaximizeCpuUtilization;
            }
            set
            {
                this.ocrMaximizeCpuUtilization = value;
            }
        }

        public bool IgnorePDFPermissions
        {
            get
            {
                return this.ignorePdfPermissions;
            }
            set
            {
                this.ignorePdfPermissions = value;
            }
        }

        public bool GenerateTimestamp
        {
            get
            {
                return this.generateTimestamp;
            }
            set
            {
                this.generateTimestamp = value;
            }
        }

        public string Version
        {
            get
            {
                // Reports the version of the assembly this class is compiled into.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public LicenseInfo LicenseInfo
        {
            get
            {
                return this.cacheState.GetLicenseInfo();
            }
        }

        /// <summary>
        /// Chains to the default constructor, so the event wiring and macro loading happen before
        /// the two registration properties are set.
        /// </summary>
        public DocumentParser(string registrationName, string registrationKey)
          : this()
        {
            this.RegistrationName = registrationName;
            this.RegistrationKey = registrationKey;
        }
    }
}
