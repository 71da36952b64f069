/*
 * Exception raised for invalid data met while reading or writing BIFF8 XLS content. It derives
 * from SystemException rather than SpreadsheetException, so handlers for SpreadsheetException do
 * not catch it. The parameterless constructor supplies a default message.
 */
using System;
using System.Runtime.Serialization;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Represents exception generated in BIFF8 parser of XLS reader/writer.
    /// </summary>
    [Serializable()]
    internal class XLSInvalidDataException : System.SystemException
    {
        public XLSInvalidDataException()
            : base("Invalid data in XLS file")
        {
        }

        public XLSInvalidDataException(String message)
            : base(message)
        {
        }

        internal XLSInvalidDataException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        public XLSInvalidDataException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
