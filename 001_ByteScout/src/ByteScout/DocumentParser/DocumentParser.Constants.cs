namespace ByteScout.DocumentParser
{
    public partial class DocumentParser
    {
        // The document text has a form feed at the end of each page (the extractor's page separator).
        private const string macrosPage = "\f";

        // A line with at least one character that is not white space.
        private const string notEmptyLineRegex = @"^[^\r\n]*\S[^\r\n]*$";

        // The OCR language whose data ships with the library: the default of OCRLanguage.
        private static readonly string DefaultOCRTesseractLanguage = ResourceStrings.DecodeString("", 57734);

        // Global macros tried by Helpers.AutodetectFieldExpression, in %NAME% form (see
        // DelegateCache.ReplaceMatch).
        internal const string Macros_Date = "%std:date%";
        internal const string Macros_Money_Amount = "%std:money_amount%";
        internal const string Macros_Int = "%std:int%";
        internal const string Macros_Email = "%std:email%";
    }
}
