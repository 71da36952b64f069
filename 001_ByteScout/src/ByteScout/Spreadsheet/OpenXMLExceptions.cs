using System;
using System.Runtime.Serialization;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Represents general exception for Office 2007/2010 parser exception
    /// </summary>
    [Serializable]
    internal class SpreadsheetException : Exception
    {
        public SpreadsheetException()
            : base()
        {
        }
        public SpreadsheetException(string message)
            : base(message)
        {
        }
        public SpreadsheetException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SpreadsheetException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Represents general exception for Office 2007/2010 parser exception which related to charts
    /// </summary>
    [Serializable]
    internal class SpreadsheetChartException : SpreadsheetException
    {
        public SpreadsheetChartException()
            : base()
        {
        }
        public SpreadsheetChartException(string message)
            : base(message)
        {
        }
        public SpreadsheetChartException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SpreadsheetChartException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Represents Office 97-2003 (BIFF8) format error related to charts.
    /// </summary>
    [Serializable]
    internal class BiffChartSaveException : SpreadsheetException
    {
        public BiffChartSaveException()
            : base()
        {
        }
        public BiffChartSaveException(string message)
            : base(message)
        {
        }
        public BiffChartSaveException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected BiffChartSaveException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Represents general cell or worksheet protection errors.
    /// </summary>
    [Serializable]
    internal class SpreadsheetProtectionException : SpreadsheetException
    {
        public SpreadsheetProtectionException()
            : base()
        {
        }
        public SpreadsheetProtectionException(string message)
            : base(message)
        {
        }
        public SpreadsheetProtectionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SpreadsheetProtectionException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Represents invalid passoword exception generated while accessing protected information in Office 2007/2010 files.
    /// </summary>
    [Serializable]
    internal class InvalidPasswordException : SpreadsheetProtectionException
    {
        public InvalidPasswordException()
            : base()
        {
        }
        public InvalidPasswordException(string message)
            : base(message)
        {
        }
        public InvalidPasswordException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected InvalidPasswordException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Represents protection errors in Office 2007/2010 format related to password-protected sheets and artifacts.
    /// </summary>
    [Serializable]
    internal class SpreadsheetProtectionPasswordRequired : SpreadsheetProtectionException
    {
        public SpreadsheetProtectionPasswordRequired()
            : base()
        {
        }
        public SpreadsheetProtectionPasswordRequired(string message)
            : base(message)
        {
        }
        public SpreadsheetProtectionPasswordRequired(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SpreadsheetProtectionPasswordRequired(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Represents errors in XLS formulas.
    /// </summary>
    [Serializable]
    internal class SpreadsheetFormulaException : SpreadsheetException
    {
        public SpreadsheetFormulaException()
            : base()
        {
        }
        public SpreadsheetFormulaException(string message)
            : base(message)
        {
        }
        public SpreadsheetFormulaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SpreadsheetFormulaException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
    /// <summary>
    /// Represents exception while using Defined NAMES in Workbook
    /// </summary>
    [Serializable]
    internal class DefinedNameException : SpreadsheetFormulaException
    {
        public DefinedNameException()
            : base()
        {
        }
        public DefinedNameException(string message)
            : base(message)
        {
        }
        public DefinedNameException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected DefinedNameException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    internal class SpreadsheetReferenceException : SpreadsheetFormulaException
    {
        public SpreadsheetReferenceException()
            : base(StringTable.Text11)
        {
        }
        public SpreadsheetReferenceException(string message)
            : base(message)
        {
        }
        public SpreadsheetReferenceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SpreadsheetReferenceException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Represents Spreadsheet formula reference error.
    /// </summary>
    [Serializable]
    internal class FormulaReferenceException : SpreadsheetFormulaException
    {
        /// <summary>
        /// Formula has no references
        /// </summary>
        public FormulaReferenceException()
            : base("Formula has no references.")
        {
        }
        /// <summary>
        /// Represents spreadsheet formula referece exception with custom mesage
        /// </summary>
        /// <param name="message">Exception message</param>
        public FormulaReferenceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Represents spreadsheet formula referece exception with custom message and inner exception
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception</param>
        public FormulaReferenceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Represents spreadsheet exception with custom info and context
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context</param>
        protected FormulaReferenceException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Represents formula calculation error
    /// </summary>
    [Serializable]
    internal class FormulaCalculationException : SpreadsheetFormulaException
    {
        public FormulaCalculationException()
            : base()
        {
        }
        public FormulaCalculationException(string message)
            : base(message)
        {
        }
        public FormulaCalculationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FormulaCalculationException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Represents spreadsheet built-in function (standard function library) exception
    /// </summary>
    [Serializable]
    internal class BuiltInFuncException : SpreadsheetFormulaException
    {
        public BuiltInFuncException()
            : base()
        {
        }
        public BuiltInFuncException(string message)
            : base(message)
        {
        }
        public BuiltInFuncException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected BuiltInFuncException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Represents Formula NotSupportedException
    /// </summary>
    [Serializable]
    internal class FuncNotSupportedException : BuiltInFuncException
    {
        /// <summary>
        /// Generates default message: "Function is not supported."
        /// </summary>
        public FuncNotSupportedException()
            : base("Function is not supported.")
        {
        }
        /// <summary>
        /// Generates Not Supported Error with custom message
        /// </summary>
        /// <param name="message"></param>
        public FuncNotSupportedException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// Generates Not Supported Error with custom message and inner exception
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception</param>
        public FuncNotSupportedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Exception with custom serialization info and context
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context</param>
        protected FuncNotSupportedException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Represents Office 2007/2010 SpreadSheet general parsing exception
    /// </summary>
    [Serializable]
    internal class OpenXMLParserException : SpreadsheetException
    {
        public OpenXMLParserException()
            : base()
        {
        }
        public OpenXMLParserException(string message)
            : base(message)
        {
        }
        public OpenXMLParserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected OpenXMLParserException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Represents Office 2007/2010 SpreadSheet general parser or code exception
    /// </summary>
    [Serializable]
    internal class SpreadsheetProtectionXLSSheetLimitationsException : SpreadsheetException
    {
        public SpreadsheetProtectionXLSSheetLimitationsException()
            : base()
        {
        }
        public SpreadsheetProtectionXLSSheetLimitationsException(string message)
            : base(message)
        {
        }
        public SpreadsheetProtectionXLSSheetLimitationsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SpreadsheetProtectionXLSSheetLimitationsException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Represents Office OLE Automation Date error.
    /// </summary>
    [Serializable]
    internal class IncorrectOLEAutomationDateException : SpreadsheetException
    {
        public IncorrectOLEAutomationDateException()
            : base()
        {
        }
        public IncorrectOLEAutomationDateException(string message)
            : base(message)
        {
        }
        public IncorrectOLEAutomationDateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected IncorrectOLEAutomationDateException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
