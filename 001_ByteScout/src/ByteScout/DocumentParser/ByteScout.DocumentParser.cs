/*
 * Turns a folder of scanned images and PDFs into one CSV table, and also holds a small general CSV
 * reader and writer. BatchProcessing.Internal walks the folder's top-level files and hands each
 * file with a matching extension to the DocumentParser. It gathers every ParsingResult and reports
 * progress and errors through an optional callback that can cancel the run. ParseFolderToCSV then
 * pivots those results into a DataTable, with one row per result and one column per distinct,
 * possibly renamed, field name, and writes it as fully quoted CSV. CsvFormatter splits and builds
 * CSV lines under the rules of a CsvDialect, and its static Default instance stands in whenever
 * null is passed.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Stateless helpers. Every public method falls back to CsvDialect.Default when given a null
/// dialect, so setting a property on Default changes all such calls.
/// </summary>
internal static class CsvFormatter
{
    public const string TargetFrameworkTag = "NET20";

    /// <summary>
    /// These match the CsvDialect constructor's separator and quote and TabDelimited's separator.
    /// The methods below read the dialect, not these constants.
    /// </summary>
    public const char DefaultSeparator = ',';

    public const char DefaultQuote = '"';

    public const char TabSeparator = '\t';

    public const char SecondaryQuote = '"';

    /// <summary>
    /// Reads physical lines until they form a complete record. A line that ends inside an open
    /// quoted field makes TryParseLine return false, so the dialect's NewLine replaces the break
    /// that ReadLine consumed, and the next line is joined on. Example: the lines a,"x and y",b
    /// give a, then x NewLine y, then b.
    /// </summary>
    public static string[] ParseStream(StreamReader sr, CsvDialect configuration = null)
    {
        StringBuilder stringBuilder = new StringBuilder();
        // Stays null when the reader is already at its end. If the stream ends inside an open
        // quote, the partial fields from the last attempt are returned.
        string[] result = null;
        while (!sr.EndOfStream)
        {
            stringBuilder.Append(sr.ReadLine());
            if (CsvFormatter.TryParseLine(stringBuilder.ToString(), out result, configuration))
            {
                break;
            }
            stringBuilder.Append((configuration ?? CsvDialect.Default).NewLine);
        }
        return result;
    }

    /// <summary>
    /// Ignores the completeness flag, so an unterminated quoted field comes back holding the rest
    /// of the line as its last value.
    /// </summary>
    public static string[] ParseLine(string input, CsvDialect configuration = null)
    {
        string[] result;
        CsvFormatter.TryParseLine(input, out result, configuration);
        return result;
    }

    /// <summary>
    /// Returns false only when a quoted field has no closing quote; result then still holds the
    /// fields read so far plus the unterminated one. An empty input gives a single empty field, and
    /// a trailing separator gives a trailing empty field, so "a," yields a and "".
    /// </summary>
    public static bool TryParseLine(string input, out string[] result, CsvDialect configuration = null)
    {
        if (configuration == null)
        {
            configuration = CsvDialect.Default;
        }
        List<string> list = new List<string>();
        StringBuilder field = new StringBuilder();
        // num is the scan index. The quoted branch leaves it on the closing quote so that the
        // shared num++ at the bottom steps past it.
        int num = 0;
        while (num < input.Length)
        {
            char c = input[num];
            // A quote opens a quoted field only as the field's first character. A quote anywhere
            // else falls through to the literal branch, and text after a closing quote joins the
            // same field, so "ab"cd reads as abcd.
            if (c == configuration.Quote && field.Length == 0)
            {
                while (true)
                {
                    int num2 = input.IndexOf(configuration.Quote, num + 1);
                    if (num2 < 0)
                    {
                        field.Append(input.Substring(num + 1));
                        list.Add(field.ToString());
                        result = list.ToArray();
                        return false;
                    }
                    field.Append(input.Substring(num + 1, num2 - num - 1));
                    num = num2;
                    // Two quotes in a row inside a quoted field stand for one literal quote. num
                    // moves onto the second one and the search resumes after it, so "a""b" yields
                    // a"b.
                    if (num2 + 1 >= input.Length || input[num2 + 1] != configuration.Quote)
                    {
                        break;
                    }
                    field.Append(configuration.Quote);
                    num++;
                }
            }
            else if (c != configuration.Separator)
            {
                field.Append(c);
            }
            else
            {
                CsvFormatter.AppendField(list, field, configuration);
                // After a separator, a single space before an opening quote is skipped, so a,
                // "b,c" splits into a and b,c. A space before unquoted text is kept, so a, b gives
                // " b".
                if (num + 2 <= input.Length - 1 && input[num + 1].Equals(' ') && input[num + 2].Equals(configuration.Quote))
                {
                    num++;
                }
            }
            num++;
        }
        CsvFormatter.AppendField(list, field, configuration);
        result = list.ToArray();
        return true;
    }

    /// <summary>
    /// Moves the buffered text into the list and clears the buffer for the next field. Text equal
    /// to NullValue under ordinal comparison becomes null only when UseNullValue is set. Quotes are
    /// already stripped by this point, so under NullTokenDialect both (null) and "(null)" read as
    /// null.
    /// </summary>
    private static void AppendField(List<string> splitInput, StringBuilder cleanInput, CsvDialect config)
    {
        string text = cleanInput.ToString();
        string text2 = text;
        if (string.Equals(text2, config.NullValue, StringComparison.Ordinal) && config.UseNullValue)
        {
            splitInput.Add(null);
        }
        else
        {
            splitInput.Add(text2);
        }
        cleanInput.Length = 0;
    }

    /// <summary>
    /// Builds one record; no line terminator is appended.
    /// </summary>
    public static string FormatLine(IEnumerable<object> row, CsvDialect configuration = null)
    {
        StringBuilder stringBuilder = new StringBuilder();
        CsvFormatter.AppendRow(stringBuilder, row, configuration);
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Writes a header row of public field names followed by public property names, in the order
    /// reflection returns them. AppendValues uses the same fields-then-properties order, so headers
    /// and values line up when both work from the same type.
    /// </summary>
    public static void AppendMemberNames(StringBuilder sb, Type type, CsvDialect configuration = null)
    {
        if (configuration == null)
        {
            configuration = CsvDialect.Default;
        }
        List<object> list = new List<object>();
        FieldInfo[] fields = type.GetFields();
        FieldInfo[] array = fields;
        for (int i = 0; i < array.Length; i++)
        {
            FieldInfo fieldInfo = array[i];
            list.Add(fieldInfo.Name);
        }
        PropertyInfo[] properties = type.GetProperties();
        PropertyInfo[] array2 = properties;
        for (int i = 0; i < array2.Length; i++)
        {
            PropertyInfo propertyInfo = array2[i];
            list.Add(propertyInfo.Name);
        }
        CsvFormatter.AppendRow(sb, list, configuration);
    }

    /// <summary>
    /// Reflects over typeof(T), the static type argument, not obj's runtime type, so members that
    /// only a subclass declares are not written. A null obj appends nothing, not even an empty row.
    /// </summary>
    public static void AppendValues<T>(StringBuilder sb, T obj, CsvDialect configuration = null) where T : class, new()
    {
        if (obj == null)
        {
            return;
        }
        if (configuration == null)
        {
            configuration = CsvDialect.Default;
        }
        Type type = typeof(T);
        FieldInfo[] fields = type.GetFields();
        PropertyInfo[] properties = type.GetProperties();
        List<object> list = new List<object>();
        FieldInfo[] array = fields;
        for (int i = 0; i < array.Length; i++)
        {
            FieldInfo fieldInfo = array[i];
            list.Add(fieldInfo.GetValue(obj));
        }
        PropertyInfo[] array2 = properties;
        for (int i = 0; i < array2.Length; i++)
        {
            PropertyInfo propertyInfo = array2[i];
            list.Add(propertyInfo.GetValue(obj, null));
        }
        CsvFormatter.AppendRow(sb, list, configuration);
    }

    /// <summary>
    /// Writes each value followed by the separator, then drops the final separator by shortening
    /// the builder by one character. Null becomes NullValue when UseNullValue is set and nothing
    /// otherwise, and empty strings are never quoted, so under Default both null and "" read back
    /// as "". Quoting doubles inner quotes, so say "hi" is written as "say ""hi""".
    /// </summary>
    private static void AppendRow(StringBuilder sb, IEnumerable<object> row, CsvDialect configuration = null)
    {
        if (configuration == null)
        {
            configuration = CsvDialect.Default;
        }
        string text = configuration.Quote.ToString();
        foreach (object current in row)
        {
            if (current == null)
            {
                if (configuration.UseNullValue)
                {
                    sb.Append(configuration.NullValue);
                }
                sb.Append(configuration.Separator);
            }
            else
            {
                string text2 = current.ToString();
                if (text2.Length > 0)
                {
                    // Only the full NewLine sequence triggers quoting on its own: with NewLine set
                    // to \r\n, a value holding a lone \n is written unquoted unless something else
                    // forces quotes.
                    if (configuration.AlwaysQuote || text2.IndexOf(configuration.Separator) >= 0 || text2.IndexOf(configuration.Quote) >= 0 || text2.Contains(configuration.NewLine))
                    {
                        sb.Append(text);
                        sb.Append(text2.Replace(text, text + text));
                        sb.Append(text);
                    }
                    else
                    {
                        sb.Append(text2);
                    }
                }
                sb.Append(configuration.Separator);
            }
        }
        sb.Length -= 1;
    }
}

/// <summary>
/// A mutable settings object passed by reference. The static instances below are single shared
/// objects, so setting a property on one affects every caller that uses it.
/// </summary>
internal class CsvDialect
{
    private char separator;

    private char quote;

    private string newLine;

    private bool alwaysQuote;

    private bool useNullValue;

    private string nullValue;

    private bool ignoreEmptyLines;

    private List<string> headers;

    private bool allowQuotedFields;

    private bool trimValues;

    private bool willThrowOnMissingField;

    private string trimFields;

    public char Separator
    {
        get
        {
            return this.separator;
        }

        set
        {
            this.separator = value;
        }
    }

    public char Quote
    {
        get
        {
            return this.quote;
        }

        set
        {
            this.quote = value;
        }
    }

    public string NewLine
    {
        get
        {
            return this.newLine;
        }

        set
        {
            this.newLine = value;
        }
    }

    public bool AlwaysQuote
    {
        get
        {
            return this.alwaysQuote;
        }

        set
        {
            this.alwaysQuote = value;
        }
    }

    public bool UseNullValue
    {
        get
        {
            return this.useNullValue;
        }

        set
        {
            this.useNullValue = value;
        }
    }

    public string NullValue
    {
        get
        {
            return this.nullValue;
        }

        set
        {
            this.nullValue = value;
        }
    }

    public bool IgnoreEmptyLines
    {
        get
        {
            return this.ignoreEmptyLines;
        }

        set
        {
            this.ignoreEmptyLines = value;
        }
    }

    public List<string> Headers
    {
        get
        {
            return this.headers;
        }

        set
        {
            this.headers = value;
        }
    }

    public bool AllowQuotedFields
    {
        get
        {
            return this.allowQuotedFields;
        }

        set
        {
            this.allowQuotedFields = value;
        }
    }

    public bool TrimValues
    {
        get
        {
            return this.trimValues;
        }

        set
        {
            this.trimValues = value;
        }
    }

    /// <summary>
    /// Reading options, like TrimValues; writing a line (FormatLine) does not use them.
    /// </summary>
    public bool WillThrowOnMissingField
    {
        get
        {
            return this.willThrowOnMissingField;
        }

        set
        {
            this.willThrowOnMissingField = value;
        }
    }

    public string TrimFields
    {
        get
        {
            return this.trimFields;
        }

        set
        {
            this.trimFields = value;
        }
    }

    /// <summary>
    /// Fields not set here keep their type defaults: TrimValues and WillThrowOnMissingField start
    /// false and TrimFields starts null.
    /// </summary>
    public CsvDialect()
    {
        this.Separator = ',';
        this.Quote = '"';
        this.AlwaysQuote = false;
        this.NewLine = Environment.NewLine;
        this.NullValue = null;
        this.UseNullValue = false;
        this.AllowQuotedFields = true;
        this.Headers = null;
        this.IgnoreEmptyLines = true;
    }

    /// <summary>
    /// CsvFormatter substitutes this instance whenever it receives a null dialect.
    /// </summary>
    public static readonly CsvDialect Default = new CsvDialect();

    /// <summary>
    /// Starts from the constructor's defaults, then sets the backing fields directly. Writing turns
    /// null into (null), and reading turns (null) back into null.
    /// </summary>
    public static readonly CsvDialect NullTokenDialect = new CsvDialect
    {
        useNullValue = true,
        nullValue = "(null)"
    };

    /// <summary>
    /// Same settings as Default apart from a tab separator.
    /// </summary>
    public static readonly CsvDialect TabDelimited = new CsvDialect
    {
        separator = '\t'
    };
}

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// AutoDual exposes the public methods to COM clients through a generated dual interface. The
    /// Stream overload is hidden from COM, which leaves the file-name overload as the COM entry
    /// point.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class BatchProcessing
    {
        /// <summary>
        /// Invoked once per matching file, either after it is parsed or after it throws. progress
        /// is a percentage, and setting cancel to true stops the scan while the results gathered so
        /// far are still written.
        /// </summary>
        public delegate void ProcessingCallback(string fileName, bool parsingResult, double progress, Exception innerException, ref bool cancel);

        /// <summary>
        /// File.Create overwrites any existing file. The file is created even when no results are
        /// found, which leaves it empty, and the using block closes the stream that the Stream
        /// overload leaves open.
        /// </summary>
        public void ParseFolderToCSV(DocumentParser documentParser, string folderName, string outputFileName, CSVOptions csvOptions = null, BatchProcessing.ProcessingCallback callback = null)
        {
            using (FileStream fileStream = File.Create(outputFileName))
            {
                ParseFolderToCSV(documentParser, folderName, fileStream, csvOptions, callback);
            }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void ParseFolderToCSV(DocumentParser documentParser, string folderName, Stream outputStream, CSVOptions csvOptions = null, BatchProcessing.ProcessingCallback callback = null)
        {
            // Nothing is written to the stream when no document produced a result.
            List<ParsingResult> list = Internal(documentParser, folderName, callback);
            if (list == null)
            {
                return;
            }
            if (list.Count == 0)
            {
                return;
            }
            if (csvOptions == null)
            {
                csvOptions = new CSVOptions();
            }
            // Each ParsingResult becomes one row, so one file can yield several rows, and columns
            // appear in the order their names are first seen. A column added for a later result
            // leaves earlier rows holding DBNull there, which Convert.ToString writes as an empty
            // string.
            DataTable dataTable = new DataTable("Parsing Result");
            foreach (ParsingResult current in list)
            {
                DataRow dataRow = dataTable.Rows.Add(new object[0]);
                ResultField[] fields = current.Fields;
                for (int i = 0; i < fields.Length; i++)
                {
                    ResultField resultField = fields[i];
                    string text = resultField.Name;
                    string text2 = null;
                    // ColumnNamesMapping renames a field by its original name, and unmapped names
                    // are kept. If two fields in one result map to the same column, the later
                    // value overwrites the earlier one.
                    if (csvOptions != null && csvOptions.ColumnNamesMapping != null)
                    {
                        csvOptions.ColumnNamesMapping.TryGetValue(text, out text2);
                    }
                    if (text2 != null)
                    {
                        text = text2;
                    }
                    if (!dataTable.Columns.Contains(text))
                    {
                        dataTable.Columns.Add(text);
                    }
                    dataRow[text] = resultField.Value;
                }
            }
            // Only the first character of the separator and quotation strings is used.
            char c = csvOptions.SeparatorCharacter[0];
            char c2 = csvOptions.QuotationCharacter[0];
            Encoding encoding = ((csvOptions != null) ? csvOptions.Encoding : null) ?? Encoding.UTF8;
            bool flag = (csvOptions != null) ? csvOptions.UnwrapMultilineValues : true;
            // Matches any run of whitespace, line breaks included, so with UnwrapMultilineValues a
            // value of a, a line break and two spaces, then b is written as "a b".
            Regex regex = new Regex("\\s+", RegexOptions.Multiline);
            Regex regex2 = new Regex("[({\\\\[].*[]})]", RegexOptions.Multiline);
            StringBuilder stringBuilder = new StringBuilder();
            // Header names are wrapped in the quote character as they are. The trailing separator
            // is then swapped for Environment.NewLine by a Replace limited to the builder's last
            // character.
            foreach (DataColumn dataColumn in dataTable.Columns)
            {
                stringBuilder.Append(c2).Append(dataColumn.ColumnName).Append(c2).Append(c);
            }
            stringBuilder.Replace(c.ToString(), Environment.NewLine, stringBuilder.Length - 1, 1);
            foreach (object current2 in dataTable.Rows)
            {
                object[] values = ((DataRow)current2).ItemArray;
                for (int i = 0; i < values.Length; i++)
                {
                    // Every value is quoted, and embedded quote characters are doubled before
                    // whitespace is collapsed. With quote " the value 5" wide becomes "5"" wide".
                    string text3 = Convert.ToString(values[i]).Replace(c2.ToString(), c2.ToString() + c2.ToString());
                    if (flag)
                    {
                        text3 = regex.Replace(text3, " ");
                    }
                    regex2.Replace(text3, "");
                    stringBuilder.Append(c2).Append(text3).Append(c2).Append(c);
                }
                // ItemArray has an entry for every column that exists by the end, so every row
                // writes the same number of cells and ends with the separator being replaced.
                stringBuilder.Replace(c.ToString(), Environment.NewLine, stringBuilder.Length - 1, 1);
            }
            // The writer is flushed but not disposed, so outputStream stays open. Output starts at
            // the stream's current position.
            StreamWriter streamWriter = new StreamWriter(outputStream, encoding);
            streamWriter.Write(stringBuilder);
            streamWriter.Flush();
        }

        /// <summary>
        /// Scans only the folder's top level and keeps files whose lowercased extension is in the
        /// list. It returns every ParsingResult, in the order GetFiles lists the files.
        /// </summary>
        private List<ParsingResult> Internal(DocumentParser documentParser, string folderName, BatchProcessing.ProcessingCallback callback)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(folderName);
            FileInfo[] files = directoryInfo.GetFiles();
            List<string> list = new List<string>
        {
            ".jpg",
            ".jpeg",
            ".gif",
            ".bmp",
            ".tif",
            ".tiff",
            ".pdf"
        };
            List<ParsingResult> list2 = new List<ParsingResult>();
            for (int i = 0; i < files.Length; i++)
            {
                FileInfo fileInfo = files[i];
                string item = fileInfo.Extension.ToLower();
                if (list.Contains(item))
                {
                    try
                    {
                        using (FileStream fileStream = File.OpenRead(fileInfo.FullName))
                        {
                            ParsingResult[] array = documentParser.ParseDocument2(fileStream);
                            if (array != null)
                            {
                                list2.AddRange(array);
                            }
                            if (callback != null)
                            {
                                bool flag = false;
                                // parsingResult checks the accumulated list, not only this file's
                                // array, so after an earlier file has produced results, a later
                                // file that returns an empty array still reports true. Progress
                                // divides by all files in the folder, skipped ones included: with
                                // four files whose last is .txt, the final report is 75.
                                callback(fileInfo.FullName, array != null && list2.Count > 0, Math.Round((i + 1) / (double)files.Length, 2, MidpointRounding.AwayFromZero) * 100.0, null, ref flag);
                                // Cancelling returns the results collected so far, and
                                // ParseFolderToCSV still writes them.
                                if (flag)
                                {
                                    return list2;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from opening or parsing the file, or one thrown by the
                        // callback in the success path, lands here. The file is then reported as
                        // failed along with the exception; with no callback it is skipped
                        // silently, and any results it already added stay in the list.
                        if (callback != null)
                        {
                            bool flag2 = false;
                            callback(fileInfo.FullName, false, Math.Round((i + 1) / (double)files.Length, 2, MidpointRounding.AwayFromZero) * 100.0, ex, ref flag2);
                            if (flag2)
                            {
                                return list2;
                            }
                        }
                    }
                }
            }
            return list2;
        }
    }
}
