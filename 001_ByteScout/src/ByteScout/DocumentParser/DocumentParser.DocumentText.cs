/*
 * Extracts text from a PDF stream through a PdfTextExtractor configured from this parser's OCR
 * settings, then post-processes the result before returning it. When the cached license state is
 * not valid, the text is interleaved with a decoded resource string and followed by a user-agent
 * line. Library exceptions are translated into the parser's own exception types. Internal helpers
 * unpack bundled OCR language data to a temp folder on first use, load an embedded template chosen
 * by file suffix, and find the n-th regex match within a range.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace ByteScout.DocumentParser
{
    public partial class DocumentParser : IDisposable
    {
        #region Public

        #region Get Document Text

        /// <summary>
        /// Get document text
        /// </summary>
        /// <param name="inputStream">Input stream</param>
        /// <param name="pageIndex">Optional page index (zero-based)</param>
        /// <returns>Document text</returns>
        public string GetDocumentText(Stream inputStream, int pageIndex = -1)
        {
            // A fresh extractor is created per call and disposed in the finally block, so no
            // extractor state carries over between calls.
            var extractor = new PdfTextExtractor();

            try
            {
                // The handler is attached before Load so password prompts raised while opening the
                // document reach HandlePasswordRequest; the finally block detaches it on success
                // and on failure.
                extractor.Retrying += HandlePasswordRequest;

                extractor.Load(inputStream);

                #region Set OCR Parameters

                switch (OCRMode)
                {
                    case OCRMode.Disabled:
                        extractor.OcrMode = Bytescout.PDFExtractor.OCRMode.Off;
                        break;

                    case OCRMode.Auto:
                        extractor.OcrMode = Bytescout.PDFExtractor.OCRMode.Auto;
                        break;

                    case OCRMode.Forced:
                        extractor.OcrMode = Bytescout.PDFExtractor.OCRMode.Forced;
                        break;
                }

                // Only the empty-string language can fall back to the bundled data; any other
                // language with no data folder set throws. The unpacked folder is cached in
                // defaultLanguageData, so extraction from resources runs at most once while that
                // field stays set.
                if (OCRMode != OCRMode.Disabled)
                {
                    if (string.IsNullOrEmpty(OCRLanguageDataFolder))
                    {
                        if (OCRLanguage != "")
                            throw new ParserException("Could not find OCR Language Data folder for specified OCR language \"" + OCRLanguage + "\"");

                        if (String.IsNullOrEmpty(defaultLanguageData))
                            defaultLanguageData = ExtractLanguageData();

                        extractor.TessDataPath = defaultLanguageData;
                    }
                    else
                        extractor.TessDataPath = OCRLanguageDataFolder;
                }

                extractor.OcrLanguage = OCRLanguage;
                extractor.OcrResolution = OCRResolution;
                extractor.DetectPageRotation = OCRDetectPageRotation;
                extractor.OcrAlways = OCRMaximizeCPUUtilization;

                #endregion

                extractor.ExtractAnnotationText = false;
                extractor.DetectRightToLeft = true;

                extractor.Clear();
                // The filter collection is filled after Clear, so the filters from
                // OCRImagePreprocessingFilters are added once the extractor has been cleared.
                extractor.PreprocessingFilters.GetCollection().AddRange(OCRImagePreprocessingFilters.GetFilters());

                string result;

                // A pageIndex of -1, the default, extracts every page; any other value is passed
                // to GetTextFrom as a zero-based page index.
                if (pageIndex != -1)
                {
                    result = extractor.GetTextFrom(pageIndex);
                }
                else
                {
                    result = extractor.GetText();
                }

                string pageNumberPattern = null;

                // A null pattern marks the licensed case, in which the text passes through
                // unchanged apart from the NUL stripping below.
                if (!cacheState.IsLicenseValid)
                    pageNumberPattern = ResourceStrings.DecodeString("", 61118);

                if (pageNumberPattern != null)
                {
                    using (var inputTextReader = new StringReader(result))
                    using (var outputTextReader = new StringWriter())
                    {
                        var lineNumber = 0;

                        while (true)
                        {
                            var line = inputTextReader.ReadLine();

                            if (line == null)
                                break;

                            outputTextReader.WriteLine(line);

                            if ((lineNumber % 10) == 0)
                                outputTextReader.WriteLine(pageNumberPattern);

                            lineNumber++;
                        }

                        // A blank line separates the body from the trailing user-agent line.
                        outputTextReader.WriteLine();
                        outputTextReader.WriteLine(LicenseValidator.BuildUserAgent());

                        result = outputTextReader.ToString();
                    }
                }

                // Embedded NUL characters are removed from the result in both the licensed and
                // unlicensed paths.
                result = result.Replace("\0", "");

                return result;
            }
            catch (InternalPasswordException)
            {
                // The specific catches come before the general one so password, permission and
                // damage errors keep their own parser exception types; everything else is wrapped
                // in ParserException with the original as inner exception.
                throw new ParserInvalidPasswordException(ResourceStrings.DecodeString("", 60930));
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
                throw new ParserException(exception.Message, exception);
            }
            finally
            {
                extractor.Retrying -= HandlePasswordRequest;
                extractor.Dispose();
            }
        }

        #endregion

        #region Cached Document Text

        /// <summary>
        /// Get Document Text cache.
        /// </summary>
        /// <returns>Cached text</returns>
        public string GetCashedDocumentText()
        {
            // Returns the Annotation value only when the cached license state is valid, otherwise
            // an empty string.
            if (cacheState.IsLicenseValid)
                return Annotation;

            return String.Empty;
        }

        #endregion

        #endregion

        #region Internal

        /// <summary>
        /// Reads the whole embedded resource into memory, gunzips it into languageData.cab inside a
        /// bytescout-ocr temp folder, and returns the folder path rather than the file path, which
        /// is what TessDataPath receives.
        /// </summary>
        internal static string ExtractLanguageData()
        {
            string srcResourceName = ResourceStrings.DecodeString("", 59578);
            string tempDir = Path.Combine(Path.GetTempPath(), "bytescout-ocr");
            string tempFilePath = Path.Combine(tempDir, "languageData.cab");

            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(srcResourceName);

            try
            {
                if (stream == null)
                {
                    throw new ParserException("Could not instantiate resource stream");
                }

                using (BinaryReader binaryReader = new BinaryReader(stream))
                {
                    using (
                        GZipStream gzipStream = new GZipStream(new MemoryStream(binaryReader.ReadBytes((int) stream.Length)), CompressionMode.Decompress)
                        )
                    {
                        var buffer = new byte[8192];
                        int r = 0;

                        if (!Directory.Exists(tempDir))
                            Directory.CreateDirectory(tempDir);

                        try
                        {
                            // FileMode.Create overwrites any file left by an earlier run.
                            using (FileStream fileStream = File.Open(tempFilePath, FileMode.Create))
                            {
                                // Copies in 8192-byte chunks; Read returns 0 at the end of the
                                // decompressed data, which ends the loop.
                                while ((r = gzipStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    fileStream.Write(buffer, 0, r);
                                }
                            }
                        }
                        catch
                        {
                            // ignore errors
                        }
                    }
                }
            }
            finally
            {
                if (stream != null)
                    stream.Dispose();
            }

            return tempDir;
        }

        internal void LoadTemplateResource(string path)
        {
            // The whole argument is compared, not just its ending, so ".JSON" selects the JSON
            // template while "a.json" falls to the default case and throws.
            var caseSafeLower = path.ToLowerInvariant();

            string resourceName;

            switch (caseSafeLower)
            {
                case ".json":
                    resourceName = "ByteScout.DocumentParser.Templates.Templates.JSON";
                    break;

                case ".cfg":
                    resourceName = "ByteScout.DocumentParser.Templates.Templates.CFG";
                    break;

                default:
                    throw new ParserException("Could not find template for suffix");

            }

            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);

            try
            {
                if (stream == null)
                {
                    throw new ParserException("Could not instantiate resource stream");
                }

                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    // The full UTF-8 text of the chosen resource is handed to
                    // AddTemplateFromString in one call.
                    AddTemplateFromString(reader.ReadToEnd());
                }
            }
            finally
            {
                if (stream != null)
                    stream.Dispose();
            }
        }

        /// <summary>
        /// Searches only input[start, end) and returns the count-th match, or null if fewer matches
        /// exist or count is 0 or less. Each search resumes right after the previous match, so
        /// matches never overlap. For count 2, pattern \d, input "a1b2c3", start 0, end 6: the
        /// first match "1" at index 1 moves start to 2, and the second match "2" at index 3 is
        /// returned.
        /// </summary>
        internal static Match FindNthMatch(int count, Regex regex, string input, int start, int end)
        {
            for (int i = 0; i < count; i++)
            {
                Match match = regex.Match(input, start, end - start);
                if (!match.Success)
                    break;
                if (i == count - 1)
                    return match;
                // The window shrinks from the left only; end stays fixed, so the length passed to
                // Match is recomputed each pass.
                start = match.Index + match.Length;
            }
            return null;
        }
        #endregion

        #region Types

        /// <summary>
        /// Holds a regular expression together with a friendlier written form and a description.
        /// </summary>
        internal class MacroInfo
        {
            public string Regex
            {
                get;
                set;
            }

            public string FriendlyWriting
            {
                get;
                set;
            }

            public string Description
            {
                get;
                set;
            }
        }

        public delegate void ParsingLogEventHandler(object sender, string templateId, string message);

        /// <summary>
        /// The handler supplies the password through its out parameter rather than a return value.
        /// </summary>
        public delegate void PasswordEventHandler(object sender, out string password);

        internal delegate void LogHandler(string message);

        #endregion
    }
}
