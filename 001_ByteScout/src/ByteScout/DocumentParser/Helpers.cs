/*
 * Builds and tests document-parsing templates on top of the PDF extractor library. It serializes
 * results to JSON, YAML or XML, lists the macros, reads a page's block and line text, suggests
 * macros for a selected area, detects common invoice fields on the first page, and runs a template
 * against a document. Each file-name overload opens a read stream, disposes it afterwards and
 * delegates to the matching stream overload. The stream overloads create and dispose their own
 * extractor or parser on every call, so calls share only the static rule list and the two strings
 * handed to each parser. Extractor-based methods turn the library's password and damaged-document
 * exceptions into parser exceptions, while TestTemplate writes parsing failures into its log text
 * instead.
 */
using Bytescout.PDFExtractor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace ByteScout.DocumentParser
{
    public static class Helpers
    {
        /// <summary>
        /// Passed as the first constructor argument of every DocumentParser created in this class;
        /// the second field below is passed as the second.
        /// </summary>
        private static readonly string _sqlDriver = "";
        private static readonly string _sqlConnection = "";

        /// <summary>
        /// Rules tried by AutodetectStandardFields, in list order, so detected fields come back in
        /// this order. Arguments are key, display name, candidate patterns tried in order until one
        /// matches, a suffix appended to the matched text to form the field expression, the regex
        /// flag, the static flag, and a value copied into the field's DataType. The regex flag is
        /// checked before the static flag, so an entry with both set would become a macros field.
        /// With neither set, the field becomes a rectangle field.
        /// </summary>
        private static List<StandardFieldDefinition> StandardFieldsDetectionRules = new List<StandardFieldDefinition>
        {
            #region Invoice number

            new StandardFieldDefinition("INVOICE_NUMBER", "Invoice Number", new string[] { @"(?<=([Ii]nvoice:)[\s])[\b|\w-]+", @"[\b\w-]+(?=[\s]Date:)", @"(?<=[Ii]nvoice[\s-]+[NnUu][UuMmBbRr][:\s]+)[^\r\n]+[^\s]" }, @"(?<=:)[^$]*(?= Date)", false, false, null),

            #endregion
            #region Invoice date

            new StandardFieldDefinition("INVOICE_DATE", "Invoice Date", new string[] { @"(?<=(Invoice Date:|Date:|[Ii]nvoice\s[Dd]ate)[\s])[0-9\/\-]*[0-9]{2}[\s]", @"(?<=(Invoice Date:|Date:|[Ii]nvoice\s[Dd]ate)[\s])[0-9A-Za-z, ]+" }, "", false, false, null),

            #endregion
            #region Payment Date

            new StandardFieldDefinition("PAYMENT_DATE", "Payment Date", new string[] { @"(?<=(Ship Date:|Versand:)[\s]+|Erhalten am:[\s]+)[0-9]+\/[0-9]+\/[0-9]+(?=(\s+[^a-zA-Z0-9]|$))" }, "", false, false, null),

            #endregion
            #region Total Amount

            new StandardFieldDefinition("TOTAL_AMOUNT", "Total Amount", new string[] { @"(?<=([Tt]otal Amount:?)[^$]*)%std:money_amount%([\r\n]|$)", @"[0-9.,\-\s]+(?<!\s)(USD|EUR)\s*(?=[\r\n]\s*Customer PO Terms Ponumber)" }, "", true, false, @"((?<=: \$)|(?<=^\$)|(?<=: \$)|(?<==\$)|(?<=\$))[\s]*%std:money_amount%([\r]?[\n]|$)"),

            #endregion
            #region Tax

            new StandardFieldDefinition("TAX", "Tax", new string[] { @"(?<=(Sales Tax|Tax):?[^\r\n$]*)[\$][\s]*%std:money_amount%([\r\n]+|$)" }, "", true, false, @"(?<=(Sales Tax|Tax):?[^\r\n$]*)[\$][\s]*%money%([\r\n]+|$)"),

            new StandardFieldDefinition("VAT", "VAT", new string[] { @"(?<=(VAT):?[^\r\n$]*)[\$][\s]*%std:money_amount%([\r\n]+|$)", @"(?<=(V\.A\.T:?)[^\r\n$]*)([\$]|[\s]*EUR?|[\s]*USD?)[\s]*%std:money_amount%(?=[\r\n])" }, "", true, false, @"(?<=(VAT):?[^\r\n$]*)[\$][\s]*%money%([\r\n]+|$)"),

            #endregion
            #region VAT Code

            new StandardFieldDefinition("VAT_CODE", "VAT Code", new string[] { @"(?<=Value Added Tax Reg\.?[\s-]*No:?[\s]*)[\w\d]+" }, "", false, false, null),

            #endregion
            #region E-mail Address

            new StandardFieldDefinition("EMAIL_ADDRESS", "E-mail Address", new string[] { @"(?<=(E-mail:|Contact Email Address:|E\-Mail:)[\s]*)([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+)\.))+([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)", @"(?<=OR VIA EMAIL:[\s]{0,})[-0-9a-zA-Z:_\/.]+" }, "", false, false, null),

            #endregion
            #region Terms of sale (Credit Card, COD)

            new StandardFieldDefinition("TERMS_CREDIT_CARD", "Terms of sale (Credit Card)", new string[] { @"Customer PO Terms:[^\r\n]+(CREDIT CARD)\s+" }, "", false, true, null),
            new StandardFieldDefinition("TERMS_CASH_ON_DELIVERY", "Terms of sale (COD)", new string[] { @"Customer PO Terms:.+(COD)[\s]+" }, "", false, true, null),

            #endregion
        };

        /// <summary>
        /// The contract resolver decides member order, so JSON and XML output, which share these
        /// settings, list properties the same way.
        /// </summary>
        public static string SerializeToJSON(object serializationObject)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(serializationObject, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new OrderedPropertyProvider() });
        }

        public static string SerializeToYAML(object serializationObject)
        {
            // Members are written with camelCase names, and the default type inspector is wrapped
            // so the ordered member provider controls which members appear and in what order.
            return
                new YamlDotNet.Serialization.SerializerBuilder()
                    .WithNamingConvention(new YamlDotNet.Serialization.NamingConventions.CamelCaseNamingConvention())
                    .WithTypeInspector<OrderedMemberProvider>(inner => new OrderedMemberProvider(inner))
                    .Build()
                    .Serialize(serializationObject);
        }

        public static string SerializeToXML(object serializationObject)
        {
            // The XML is produced from the same JSON as SerializeToJSON and then converted with
            // Json.NET, so the XML tree mirrors the JSON structure.
            string serialized = Newtonsoft.Json.JsonConvert.SerializeObject(serializationObject, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new OrderedPropertyProvider() });

            // WORKAROUND: begins

            // Several results are written under the xml root node root, each one under template
            // as a single result or template is, whose xml root node is set to template
            XmlDocument doc;
            string serializedImproved=null;
            // Indented JSON of a collection starts with '['. Wrapping it as the value of a
            // "template" property makes Json.NET write one template element per array item under
            // the root element. For example, [a,b] becomes a root element holding two template
            // elements.
            if (serialized.StartsWith("[", StringComparison.Ordinal))//several results
            {
                serializedImproved = $"{{\"template\":{serialized}}}";
                doc = (XmlDocument)Newtonsoft.Json.JsonConvert.DeserializeXmlNode(serializedImproved, "root");                
            }
            else//or form field based file template
            {
                // A single object is converted with "template" as its root element name, so a
                // single result and each item of a collection share one element name.
                doc = (XmlDocument)Newtonsoft.Json.JsonConvert.DeserializeXmlNode(serialized, "template");
            }

            // WORKAROUND: ended


            using (var writer = new StringWriter())
            using (var xmlWriter = new XmlTextWriter(writer) { Formatting = Formatting.Indented })
            {
                // The XmlTextWriter writes into the StringWriter, so the StringWriter holds the
                // full indented document when it is read on the next line.
                doc.Save(xmlWriter);
                return writer.ToString();
            }

        }

        /// <summary>
        /// Maps each macro's display writing to its description. Dictionary.Add throws
        /// ArgumentException if two macros share the same friendly writing, so those writings must
        /// be unique in DocumentParser.MacroInfos.
        /// </summary>
        public static Dictionary<string /* friendly writing */, string /* description */> GetGlobalMacros()
        {
            Dictionary<string, string> macrosDescriptionByWriting = new Dictionary<string, string>();
            foreach (var kvp in DocumentParser.MacroInfos)
            {
                macrosDescriptionByWriting.Add(kvp.Value.FriendlyWriting, kvp.Value.Description);
            }

            return macrosDescriptionByWriting;
        }

        /// <summary>
        /// The file is opened read-only and closed when the stream overload returns or throws.
        /// </summary>
        public static string[][] GetPageStructure(string fileName, int pageIndex, string ocrLanguageDataFolder, string ocrLanguage = null, string documentPassword = null)
        {
            using (FileStream inputStream = File.OpenRead(fileName))
                return GetPageStructure(inputStream, pageIndex, ocrLanguageDataFolder, ocrLanguage, documentPassword);
        }

        /// <summary>
        /// Returns the page's text as a jagged array indexed by block, then by line within the
        /// block. The caller's stream is read but not disposed here; only the extractor is
        /// disposed.
        /// </summary>
        public static string[][] GetPageStructure(Stream inputStream, int pageIndex, string ocrLanguageDataFolder, string ocrLanguage = null, string documentPassword = null)
        {
            try
            {
                using (var extractor = CreateSeriesDocument(ocrLanguageDataFolder, ocrLanguage, documentPassword))
                {
                    extractor.Load(inputStream);
                    // Selects the page before the item queries, because the following calls read
                    // their counts and text from the chosen page.
                    extractor.ApplySelection(pageIndex);

                    // Number of blocks on the page; each block's line count comes from
                    // GetItemValueAt, and each line's text from GetItemText. For example, two
                    // blocks holding three and one lines give arrays of length 3 and 1.
                    int blocksCount = extractor.GetItemSize(pageIndex);
                    var lines = new string[blocksCount][];
                    for (int blockIndex = 0; blockIndex < blocksCount; blockIndex++)
                    {
                        int lineCount = extractor.GetItemValueAt(pageIndex, blockIndex);
                        var line = new string[lineCount];
                        for (int lineIndex = 0; lineIndex < lineCount; lineIndex++)
                        {
                            line[lineIndex] = extractor.GetItemText(pageIndex, blockIndex, lineIndex);
                        }

                        lines[blockIndex] = line;
                    }

                    return lines;
                }
            }
            catch (InternalPasswordException)
            {
                // The library's exception type is replaced, so callers only handle parser
                // exception types. The original exception is not kept as the inner exception.
                throw new ParserInvalidPasswordException("Failed to parse the document, document password is invalid or was not specified");
            }
            catch (DamagedDocumentException ex)
            {

                // Only the message of the damaged-document exception is carried over.
                throw new ParserDamagedDocumentException(ex.Message);
            }
        }

        /// <summary>
        /// The file overload opens the file read-only and disposes it after the stream overload
        /// finishes.
        /// </summary>
        public static string[][] AutodetectFieldExpression(string fileName, int pageIndex, RectangleF fieldRectangle, string templateCulture = null, string ocrLanguageDataFolder = null,
            string ocrLanguage = null, string documentPassword = null)
        {
            using (FileStream inputStream = File.OpenRead(fileName))
                return AutodetectFieldExpression(inputStream, pageIndex, fieldRectangle, templateCulture, ocrLanguageDataFolder, ocrLanguage, documentPassword);
        }


        /// <summary>
        /// Suggests macros for the text inside a field rectangle. It returns one two-item array per
        /// macro whose pattern matches: the macro text, then the name of the output filter to pair
        /// with it.
        /// </summary>
        public static string[][] AutodetectFieldExpression(Stream inputStream, int pageIndex, RectangleF fieldRectangle, string templateCulture = null, string ocrLanguageDataFolder = null,
            string ocrLanguage = null, string documentPassword = null)
        {
            // The lookup order fixes the order of the suggestions. Every matching macro is added,
            // so text that matches several macros yields several entries, in this order.
            string[] macrosLookupSequence =
            {
                DocumentParser.Macros_Date,
                DocumentParser.Macros_Money_Amount,
                DocumentParser.Macros_Int,
                DocumentParser.Macros_Email
            };

            List<string[]> possibleExpression = new List<string[]>();

            try
            {
                using (var extractor = CreatePDFExtractorWithTrial(ocrLanguageDataFolder, ocrLanguage, documentPassword))
                {
                    extractor.Load(inputStream);

                    // An empty rectangle clears any extraction area, so the whole page's text is
                    // examined instead.
                    if (!fieldRectangle.IsEmpty)
                        extractor.SetExtractionArea(fieldRectangle);
                    else
                        extractor.Clear();

                    var culture = DocumentParser.ParseCulture(templateCulture);
                    var text = extractor.GetTextFrom(pageIndex);

                    // Null or empty text skips all checks, and an empty array is returned.
                    if (!string.IsNullOrEmpty(text))
                    {
                        foreach (string macros in macrosLookupSequence)
                        {
                            // Each macro is expanded into a regular expression for the template
                            // culture. Multiline lets ^ and $ anchors match at every line of the
                            // extracted text.
                            Regex regex = new Regex(DocumentParser.PrepareExpression(macros, true, null,  culture, null), RegexOptions.Multiline);
                            if (regex.Match(text).Success)
                            {
                                // Money amounts get the separator-formatting filter, integer and
                                // e-mail matches get "ClearCrap", and dates get "KeepCrap".
                                var pipePriority = macros == DocumentParser.Macros_Money_Amount
                                    ? StringFilter.FormatMoneyAmountAlwaysSeparator.ToString()
                                    : macros == DocumentParser.Macros_Int || macros == DocumentParser.Macros_Email
                                    ? "ClearCrap"
                                    : "KeepCrap";
                                possibleExpression.Add(new[] { macros, pipePriority });
                            }
                        }
                    }
                }
            }
            catch (InternalPasswordException)
            {
                throw new ParserInvalidPasswordException("Failed to parse the document, document password is invalid or was not specified");
            }
            catch (DamagedDocumentException ex)
            {

                throw new ParserDamagedDocumentException(ex.Message);
            }

            return possibleExpression.ToArray();
        }

        /// <summary>
        /// The file overload opens the file read-only, delegates, and closes the file afterwards.
        /// </summary>
        public static TemplateObject[] AutodetectStandardFields(string fileName, string templateCulture = null, string ocrLanguageDataFolder = null,
            string ocrLanguage = null, string documentPassword = null)
        {
            using (FileStream inputStream = File.OpenRead(fileName))
                return AutodetectStandardFields(inputStream, templateCulture, ocrLanguageDataFolder, ocrLanguage, documentPassword);
        }


        /// <summary>
        /// Scans only the first page and creates at most one template field per rule in
        /// StandardFieldsDetectionRules. Rules whose patterns all fail produce nothing.
        /// </summary>
        public static TemplateObject[] AutodetectStandardFields(Stream inputStream, string templateCulture = null, string ocrLanguageDataFolder = null,
            string ocrLanguage = null, string documentPassword = null)
        {
            List<TemplateObject> templateFields = new List<TemplateObject>();

            try
            {
                using (var extractor = CreatePDFExtractorWithTrial(ocrLanguageDataFolder, ocrLanguage, documentPassword))
                {
                    extractor.Load(inputStream);

                    // The first page's bounds are kept so rectangle fields can later be widened to
                    // that page's right edge.
                    RectangleF firstPageRectangle = extractor.GetPageRectangle(0);

                    string text = extractor.GetTextFrom(0);

                    var culture = DocumentParser.ParseCulture(templateCulture);

                    foreach (var standardField in StandardFieldsDetectionRules)
                    {
                        // Reset for each rule. After the inner loop it holds the result of the
                        // pattern that ended the loop, or the last pattern tried when none
                        // matched.
                        bool regexSuccess = false;
                        string expression = string.Empty;
                        foreach (var rule in standardField.Patterns)
                        {
                            // A pattern equal to the money macro is evaluated by a temporary
                            // DocumentParser on the whole first-page text. The loop ends after
                            // this pattern whether or not a value was found.
                            if (rule == DocumentParser.Macros_Money_Amount)
                            {
                                DocumentParser parser = new DocumentParser(_sqlDriver, _sqlConnection);
                                // Set before parsing so the temporary parser also accepts PDFs
                                // whose permissions forbid text extraction.
                                parser.IgnorePDFPermissions = true; // be lenient here, allow to parse PDFs that does not allow text extraction
                                using (parser)
                                {
                                    expression = (parser.ParseTypedValue(rule, text, culture) as string);
                                    regexSuccess = !string.IsNullOrEmpty(expression);
                                    break;
                                }
                            }
                            else
                            {
                                // Other patterns are searched on page 0, ignoring case and in
                                // multiline mode. On success the extractor's CurrentPage holds the
                                // found text and its bounds, which later steps read.
                                regexSuccess = extractor.FindLocation(0, rule, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);
                                if (regexSuccess)
                                {
                                    // The found text becomes the start of the field expression;
                                    // the rule's own suffix is appended when the field is built.
                                    expression = extractor.CurrentPage.Text;
                                    break;
                                }

                            }

                        }

                        if (regexSuccess)
                        {
                            TemplateObject templateObjectField = new TemplateObject
                            {
                                Name = standardField.Name,
                                ObjectType = TemplateObjectType.field,
                            };

                            // Regex rules become macros fields whose expression is the found text
                            // plus the rule suffix, with regex matching turned on.
                            if (standardField.UseRegex)
                            {
                                templateObjectField.FieldProperties = new TemplateFieldProperties
                                {
                                    FieldType = TemplateFieldType.macros,
                                    Expression = expression + standardField.Expression,
                                    Regex = true,
                                    DataType = standardField.DataType
                                };
                            }
                            else if (standardField.IsStatic)
                            {
                                templateObjectField.FieldProperties = new TemplateFieldProperties
                                {
                                    FieldType = TemplateFieldType.@static,
                                    Expression = expression + standardField.Expression,
                                    DataType = standardField.DataType
                                };
                            }
                            else
                            {
                                // expand rectangle width to page's full width, since not only single word could be extracted, but a full line of the text, or the full row of the word box
                                RectangleF expandedRectangle = extractor.CurrentPage.Bounds;
                                // Only the width changes: the rectangle keeps its left, top and
                                // height and now ends at the first page's right edge. For example,
                                // a match at left 100 on a page whose right is 612 gets width 512.
                                expandedRectangle.Width = firstPageRectangle.Right - expandedRectangle.Left;

                                templateObjectField.FieldProperties = new TemplateFieldProperties
                                {
                                    FieldType = TemplateFieldType.rectangle,
                                    Rectangle = DocumentParser.RectangleToArray(expandedRectangle),
                                    PageIndex = 0,
                                    Expression = expression + standardField.Expression,
                                    Regex = true,

                                    DataType = standardField.DataType,
                                };
                            }

                            templateFields.Add(templateObjectField);
                        }
                    }
                }
            }
            catch (InternalPasswordException)
            {
                throw new ParserInvalidPasswordException("Failed to parse the document, document password is invalid or was not specified");
            }
            catch (DamagedDocumentException ex)
            {

                throw new ParserDamagedDocumentException(ex.Message);
            }

            return templateFields.ToArray();
        }

        /// <summary>
        /// The file is opened read-only and closed once the stream overload returns.
        /// </summary>
        public static ParsingResult[] TestTemplate(Template template, string fileName, string pdfPassword, string ocrLanguageDataFolder, out string documentText, out string parsingLog)
        {
            using (FileStream inputStream = File.OpenRead(fileName))
                return TestTemplate(template, inputStream, pdfPassword, ocrLanguageDataFolder, out documentText, out parsingLog);
        }

        /// <summary>
        /// The cast to object sends the call to the private overload, which checks the template's
        /// runtime type.
        /// </summary>
        public static ParsingResult[] TestTemplate(Template template, Stream inputStream, string pdfPassword, string ocrLanguageDataFolder, out string documentText, out string parsingLog)
        {
            return TestTemplate((object)template, inputStream, pdfPassword, ocrLanguageDataFolder, out documentText, out parsingLog);
        }

        /// <summary>
        /// Same flow as the Template overload, with the template given as text.
        /// </summary>
        public static ParsingResult[] TestTemplate(string template, string fileName, string pdfPassword, string ocrLanguageDataFolder, out string documentText, out string parsingLog)
        {

            using (FileStream inputStream = File.OpenRead(fileName))
                return TestTemplate(template, inputStream, pdfPassword, ocrLanguageDataFolder, out documentText, out parsingLog);
        }

        /// <summary>
        /// The cast to object picks the private implementation instead of calling this overload
        /// again.
        /// </summary>
        public static ParsingResult[] TestTemplate(string template, Stream inputStream, string pdfPassword, string ocrLanguageDataFolder, out string documentText, out string parsingLog)
        {
            return TestTemplate((object)template, inputStream, pdfPassword, ocrLanguageDataFolder, out documentText, out parsingLog);
        }

        /// <summary>
        /// Runs the given template against the document. It returns the parser's results, the
        /// cached document text through documentText, and every log line and exception message
        /// through parsingLog. On failure the results are null, and documentText is null when the
        /// parser could not be created.
        /// </summary>
        private static ParsingResult[] TestTemplate(object template, Stream inputStream, string pdfPassword, string ocrLanguageDataFolder, out string documentText, out string parsingLog)
        {
            // Copied into a local so the PasswordRequired handler can capture it; out and ref
            // parameters cannot be captured by lambdas.
            string password2 = pdfPassword;

            var builder = new StringBuilder();

            DocumentParser parser = null;
            ParsingResult[] parsingResult = null;

            try
            {
                parser = new DocumentParser(_sqlDriver, _sqlConnection);

                // The handler supplies the same password each time the parser asks for one.
                parser.PasswordRequired += (object sender, out string password) => password = password2;
                // Each log message becomes one line of the parsingLog output, together with any
                // exception message added in the catch block.
                parser.ParsingLog += (sender, logType, logText) => builder.AppendLine(logText);

                parser.OCRMaximizeCPUUtilization = true;
                parser.IgnorePDFPermissions = true;


                // An explicit folder wins. Otherwise the first existing folder among OCR/eng,
                // OCR/eng_fast and OCR next to the executing assembly is used, and if none exists
                // the parser's default is left unchanged.
                if (!string.IsNullOrEmpty(ocrLanguageDataFolder))
                {
                    parser.OCRLanguageDataFolder = ocrLanguageDataFolder;
                }
                else
                {
                    // GetDirectoryName can return null for a root or missing path, so the current
                    // directory is used instead.
                    string appFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? ".";
                    var tryOCRLanguageDataFolder = Path.Combine(appFolder, "OCR", "eng");
                    if (Directory.Exists(tryOCRLanguageDataFolder))
                    {
                        parser.OCRLanguageDataFolder = tryOCRLanguageDataFolder;
                    }
                    else
                    {
                        tryOCRLanguageDataFolder = Path.Combine(appFolder, "OCR", "eng_fast");
                        if (Directory.Exists(tryOCRLanguageDataFolder))
                        {
                            parser.OCRLanguageDataFolder = tryOCRLanguageDataFolder;
                        }
                        else
                        {
                            tryOCRLanguageDataFolder = Path.Combine(appFolder, "OCR");
                            if (Directory.Exists(tryOCRLanguageDataFolder))
                            {
                                parser.OCRLanguageDataFolder = tryOCRLanguageDataFolder;
                            }
                        }
                    }
                }

                // A null string template matches neither check, so no template is added before
                // parsing.
                if (template is string)
                    parser.AddTemplateFromString((string)template);
                else if (template is Template)
                    parser.AddTemplate((Template)template);

                // Parses the stream with the templates added above; the stream is not disposed
                // here.
                parsingResult = parser.ParseDocument(inputStream);

                // Read after parsing so the text reflects the document just parsed.
                documentText = parser.GetCashedDocumentText();
            }
            catch (Exception ex)
            {
                builder.AppendLine(ex.Message);
                // The null-conditional call covers a failure in the constructor, when no parser
                // exists yet.
                documentText = parser?.GetCashedDocumentText();
            }
            finally
            {
                // The parser is disposed on both paths, before the log text is built.
                parser?.Dispose();
            }

            parsingLog = builder.ToString();
            return parsingResult;
        }


        /// <summary>
        /// Creates a lenient text extractor with OCR mode Auto and the given password. The OCR data
        /// folder is chosen with the same fallback order as TestTemplate, and the language is set
        /// only when one is given. The caller owns the extractor and must dispose it.
        /// </summary>
        private static PdfTextExtractor CreatePDFExtractorWithTrial(string ocrLanguageDataFolder = null, string ocrLanguage = null, string documentPassword = null)
        {
            PdfTextExtractor parser = new PdfTextExtractor();
            parser.Password = documentPassword;
            parser.StrictMode = false;
            parser.OcrMode = Bytescout.PDFExtractor.OCRMode.Auto;

            if (!string.IsNullOrEmpty(ocrLanguageDataFolder))
            {
                // A folder given by the caller is used as is; the fallback folders are checked
                // with Directory.Exists first.
                parser.TessDataPath = ocrLanguageDataFolder;
            }
            else
            {
                string appFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? ".";
                var tryOCRLanguageDataFolder = Path.Combine(appFolder, "OCR", "eng");
                if (Directory.Exists(tryOCRLanguageDataFolder))
                {
                    parser.TessDataPath = tryOCRLanguageDataFolder;
                }
                else
                {
                    tryOCRLanguageDataFolder = Path.Combine(appFolder, "OCR", "eng_fast");
                    if (Directory.Exists(tryOCRLanguageDataFolder))
                    {
                        parser.TessDataPath = tryOCRLanguageDataFolder;
                    }
                    else
                    {
                        tryOCRLanguageDataFolder = Path.Combine(appFolder, "OCR");
                        if (Directory.Exists(tryOCRLanguageDataFolder))
                        {
                            parser.TessDataPath = tryOCRLanguageDataFolder;
                        }
                    }
                }
            }



            // Without a language the extractor keeps its own default OCR language.
            if (!string.IsNullOrEmpty(ocrLanguage))
            {
                parser.OcrLanguage = ocrLanguage;
            }

            return parser;
        }

        /// <summary>
        /// Builds the page-structure reader with the same password, strictness, OCR mode, folder
        /// fallback and language rules as CreatePDFExtractorWithTrial. The caller must dispose it.
        /// </summary>
        private static SeriesDocument CreateSeriesDocument(string ocrLanguageDataFolder = null, string ocrLanguage = null, string documentPassword = null)
        {
            SeriesDocument parser = new SeriesDocument();
            parser.Password = documentPassword;
            parser.StrictMode = false;
            parser.OcrMode = Bytescout.PDFExtractor.OCRMode.Auto;

            if (!string.IsNullOrEmpty(ocrLanguageDataFolder))
            {
                parser.TessDataPath = ocrLanguageDataFolder;
            }
            else
            {
                string appFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? ".";
                var tryOCRLanguageDataFolder = Path.Combine(appFolder, "OCR", "eng");
                if (Directory.Exists(tryOCRLanguageDataFolder))
                {
                    parser.TessDataPath = tryOCRLanguageDataFolder;
                }
                else
                {
                    tryOCRLanguageDataFolder = Path.Combine(appFolder, "OCR", "eng_fast");
                    if (Directory.Exists(tryOCRLanguageDataFolder))
                    {
                        parser.TessDataPath = tryOCRLanguageDataFolder;
                    }
                    else
                    {
                        tryOCRLanguageDataFolder = Path.Combine(appFolder, "OCR");
                        if (Directory.Exists(tryOCRLanguageDataFolder))
                        {
                            parser.TessDataPath = tryOCRLanguageDataFolder;
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(ocrLanguage))
            {
                parser.OcrLanguage = ocrLanguage;
            }

            return parser;
        }


        /// <summary>
        /// Replaces the listed control characters with the literal text \xNN, where NN is two hex
        /// digits. For example, "a\r\nb" becomes a, \x0D, \x0A, b on one line. In a .NET regular
        /// expression \xNN stands for that character, so the result still matches the original
        /// text. Other characters are left unchanged.
        /// </summary>
        public static string EscapeString(string s)
        {
            var builder = new StringBuilder(s);
            builder.Replace("\r", "\\x0D");
            builder.Replace("\n", "\\x0A");
            builder.Replace("\t", "\\x09");
            builder.Replace("\v", "\\x0B");
            builder.Replace("\f", "\\x0C");
            builder.Replace("\b", "\\x08");
            builder.Replace("\x07", "\\x07");
            builder.Replace("\x0E", "\\x0E");
            return builder.ToString();
        }

        /// <summary>
        /// Immutable holder for one detection rule. The constructor sets all values once, and the
        /// read-only properties expose them.
        /// </summary>
        internal class StandardFieldDefinition
        {
            private readonly string key;
            private readonly string name;
            /// <summary>
            /// Candidate patterns in priority order; AutodetectStandardFields stops at the first
            /// one that matches.
            /// </summary>
            private readonly string[] patterns;
            /// <summary>
            /// Suffix appended to the matched text when the field expression is built; it may be
            /// empty.
            /// </summary>
            private readonly string expression;
            private readonly bool useRegex;
            private readonly bool isStatic;
            /// <summary>
            /// Copied unchanged into the created field's DataType.
            /// </summary>
            private readonly string dataType;

            internal string Key
            {
                get { return key; }
            }

            internal string Name
            {
                get { return name; }
            }

            internal string[] Patterns
            {
                get { return patterns; }
            }

            internal string Expression
            {
                get { return expression; }
            }

            internal bool UseRegex
            {
                get { return useRegex; }
            }

            internal bool IsStatic
            {
                get { return isStatic; }
            }

            internal string DataType
            {
                get { return dataType; }
            }

            public StandardFieldDefinition(string key, string name, string[] patterns, string expression, bool useRegex, bool isStatic, string dataType)
            {
                this.key = key;
                this.name = name;
                this.patterns = patterns;
                this.expression = expression;
                this.useRegex = useRegex;
                this.isStatic = isStatic;
                this.dataType = dataType;
            }
        }
    }
}
