using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace ByteScout.DocumentParser
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class CSVOptions
    {
        /// <summary>
        /// document encoding, UTF-8 by default
        /// </summary>
        private Encoding _encoding = Encoding.UTF8;

        /// <summary>
        /// generate column headers
        /// </summary>
        private bool _generateColumnHeaders = true;

        /// <summary>
        /// csv spreadsheet header column separator
        /// </summary>
        private string _seporatorCharacter = ",";

        /// <summary>
        /// Quotation character for csv cells where spaces or commas and separator characters included.
        /// </summary>
        private string _quotationCHaracter = "\"";

        /// <summary>
        /// Unwrap data that wrapped to multiple lines or attempt to unwrap multiline values.
        /// </summary>
        private bool _unwrapMultilineValues = true;

        /// <summary>
        /// Defines mapping for column names, for example <c>"DOC/INFO/URL" => "Website Address"</c>
        /// </summary>
        private Dictionary<string, string> _columnNamesMapping = new Dictionary<string, string>();

        /// <summary>
        /// Generate column headers
        /// </summary>
        public bool GenerateColumnHeaders
        {
            get { return _generateColumnHeaders; }
            set { _generateColumnHeaders = value; }
        }

        /// <summary>
        /// CSV Column Seporator Character
        /// </summary>
        public string SeparatorCharacter
        {
            get { return _seporatorCharacter; }
            set { _seporatorCharacter = value; }
        }

        /// <summary>
        /// CSV Column Quotation Character
        /// </summary>
        public string QuotationCharacter
        {
            get { return _quotationCHaracter; }
            set { _quotationCHaracter = value; }
        }

        /// <summary>
        /// Output document encoding
        /// </summary>
        [ComVisible(false)]
        public Encoding Encoding
        {
            get { return _encoding; }
            set { _encoding = value; }
        }

        /// <summary>
        /// Output document encoding name
        /// </summary>
        public string EncodingName
        {
            get { return _encoding.WebName; }
            set { _encoding = Encoding.GetEncoding(value); }
        }

        /// <summary>
        /// Unwrap data that wrapped to multiple lines or attempt to unwrap multiline values.
        /// </summary>
        public bool UnwrapMultilineValues
        {
            get { return _unwrapMultilineValues; }
            set { _unwrapMultilineValues = value; }
        }

        /// <summary>
        /// Column names mapping dictionary. Defines mapping for column names, for example <c>"DOC/INFO/URL" => "Website Address"</c>
        /// </summary>
        [ComVisible(false)]
        public Dictionary<string, string> ColumnNamesMapping
        {
            get { return _columnNamesMapping; }
            set { _columnNamesMapping = value; }
        }
    }
}
