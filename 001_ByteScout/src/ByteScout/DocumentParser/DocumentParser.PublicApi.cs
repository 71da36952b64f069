using ByteScout.DocumentParser;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace ByteScout.DocumentParser
{
	public partial class DocumentParser: IDisposable
	{
		public void Dispose()
		{
			PageLayout.Retrying -= HandlePasswordRequest;
			PageLayout.Dispose();

			altReader.Retrying -= HandlePasswordRequest;
			altReader.Dispose();

			fallbackReader.Retrying -= HandlePasswordRequest;
			fallbackReader.Dispose();

			barcodeScanner.PasswordRequired -= RequestPassword;
			barcodeScanner.Dispose();

			if (!String.IsNullOrEmpty(defaultLanguageData))
			{
				try
				{
					Directory.Delete(defaultLanguageData, true);
				}
				catch
				{
				}

				defaultLanguageData = null;
			}
		}

        private void HandlePasswordRequest(object sender, EventArgs e)
		{
            var passwordEventHandler = passwordHandler;
            if (passwordEventHandler != null)
            {
                string password;
                passwordEventHandler(this, out password );
                ((PdfExtractorBase)sender).Password = password;
            }
        }

        private void RequestPassword(object sender, out string password)
        {
            var passwordEventHandler = passwordHandler;
            if (passwordEventHandler != null)
            {
                passwordEventHandler(this, out password);
            }
            else
            {
                password = null;
            }
        }

        /// Adds a parsing template from a specified file
        /// Filename or URL of the template file
        public void AddTemplate(string templateFilename)
		{
		    if (templateFilename.ToLowerInvariant().StartsWith("http://"))
		    {
		        LoadTemplateResource(templateFilename);
		    }
		    else
		    {
		        AddTemplateFromString(File.ReadAllText(templateFilename), Path.GetFileName(templateFilename));
		    }
		}


		/// Adds a parsing template from a string with default id
		/// The template string in JSON, YAML or XML format
		public void AddTemplateFromString( string templateString )
		{
			AddTemplateFromString( templateString, null );
		}

		/// Adds a parsing template from a string with a specified id
		/// The template string in JSON, YAML or XML format
		/// Unique template identifier
		public void AddTemplateFromString( string templateString, string templateId )
		{
			Template[] templates = Template.LoadFromString( templateString );
			parserCore.AddRange( templates );
		}

		/// Adds a parsing template
		/// The template to add
		public void AddTemplate( Template template )
		{
			parserCore.Add( template );
		}

		public int AddTemplates( string folderName )
		{
			int cntLoaded = 0;

			if ( Directory.Exists( folderName ) != false )
			{
				string[]	ymlFiles = Directory.GetFiles( folderName, "*.yml", SearchOption.AllDirectories );

				foreach ( string yml in ymlFiles )
				{
					AddTemplate(yml);
					cntLoaded++;
				}

				string[]	jsonFiles = Directory.GetFiles( folderName, "*.json", SearchOption.AllDirectories );

				foreach ( string json in jsonFiles )
				{
					AddTemplate(json);
					cntLoaded++;
				}
			}

			return cntLoaded;
		}

		public void ClearTemplates()
		{
			parserCore.Clear();
		}

		public int GetPageCount( string fileName )
		{
			if ( File.Exists( fileName ) == false )
                throw new ArgumentException( "File doesn't exist", "fileName" );

		    using ( var stream = File.OpenRead( fileName ) )
		    {
		        return GetPageCount( stream );
		    }
		}

        /// Returns page count of a PDF or OOXML document in the stream
        [ComVisible(false)]
        public int GetPageCount(System.IO.Stream stream)
        {
            if (stream == null)
                throw new ArgumentException("Stream is invalid", "stream");
            if (!stream.CanRead)
                throw new ArgumentException("Stream is invalid", "stream");
            if (!stream.CanSeek)
                throw new ArgumentException("Stream is invalid", "stream");
            {
                var startPosition = stream.Position;
                var header = new Byte[4];
                stream.Read(header, 0, 4);
                stream.Position = startPosition;

                string magic = Encoding.ASCII.GetString(header);

                bool isPDF = magic == "%PDF";
                bool isOOXML = magic == "PK\x3\x4" || magic == "PK\x5\x6";

                if (isPDF)
                {
                    PdfDocument2 document = null;
                    try
                    {
                        try
                        {
                            document = new PdfDocument2(stream);
                        }
                        catch (EncryptionException)
                        {
                            if (passwordHandler != null)
                            {
                                string password;
                                passwordHandler(this, out password);
                                
                                document = new PdfDocument2(stream, password);
                            }
                        }
                        catch (StreamException)
                        {
                            throw new ParserDamagedDocumentException("Document is invalid or damaged");
                        }

                        if (document == null)
                        {
                            throw new ParserInvalidPasswordException("The document is encrypted, but didn't ask the user for the password. " +
                                "You can supply the password using the PasswordEventHandler or use the DocumentParser.GetDocumentReader() method to open the document and get the IDocumentReader interface to access the password property directly");
                        }
                        return document.Pages.Count;
                    }
                    finally
                    {
                        if (document != null)
                            document.Dispose();
                        stream.Position = startPosition;
                    }
                }
                else if (isOOXML)
                {
                    try 
                    {
                        using (var parser = BitMiracle.LibTiff.Classic.Tiff.ClientOpen("application/ymn", "application/x-pdf", stream, new EmptyStreamAdapter()))
                            return parser.NumberOfDirectories();
                    }
                    finally
                    {
                        stream.Position = startPosition;
                    }
                }
                
                throw new ParserDamagedDocumentException("Document is not PDF or OOXML");
            }
        }

		/// Parses a PDF document from a file
		/// Filename of the PDF document
		/// A list of parsing result - one for each of the matched templates (zero or more)
		[ComVisible(false)]
		public ParsingResult[] ParseDocument( string inputFileName )
		{
			using ( FileStream inputStream = File.OpenRead( inputFileName ) )
			{
				return ParseDocument( inputStream );
			}
		}

        /// Parses a PDF document from a stream
        /// The stream to read the PDF document from
        /// A list of parsing result - one for each of the matched templates (zero or more)
        [ComVisible(false)]
        public ParsingResult[] ParseDocument(Stream inputStream)
        {
            return ParseDocument2(inputStream);
        }

		/// Parses a PDF document file and outputs the result to another file using the specified output format (default format is JSON)
		/// The filename of the PDF document
		/// The filename where the parsing results will be saved
		/// The desired output format
		/// For CSV format only - CSV output parameters
		/// true if parsing is successful, false otherwise
		public bool ParseDocument( string inputFileName, string outputFileName, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null )
		{
			bool success;

			using ( FileStream inputStream = File.OpenRead( inputFileName ) )
			using ( FileStream outputStream = File.Create( outputFileName ) )
			{
				success = ParseDocument( inputStream, outputStream, outputFormat, csvOptions );
			}

			if ( success == false )
			{
				try
				{
					if (File.Exists( outputFileName ) )
					{
						File.Delete( outputFileName );
					}
				}
				catch
				{
				}
			}

			return success;
		}


		/// Parses a PDF document from a stream and outputs the result to another stream using the specified output format (default format is JSON)
		/// The stream to read the PDF document from
		/// The stream to write the parsing results to
		/// The desired output format
		/// For CSV format only - CSV output parameters
		/// true if parsing is successful, false otherwise
		[ComVisible(false)]
		public bool ParseDocument( Stream inputStream, Stream outputStream, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null )
		{
			string result = ParseDocument( inputStream, outputFormat, csvOptions );

			if ( result != null )
			{
				StreamWriter writer = csvOptions == null ? new StreamWriter(outputStream) : new StreamWriter(outputStream, csvOptions.Encoding);
				writer.WriteLine(result);
				writer.Flush();

				return true;
			}

			return false;
		}

		/// Parses a PDF document from a file and returns the parsing output in a text format
		/// Filename of the PDF document
		/// The output format to be used (default is JSON)
		/// For CSV format only - CSV output parameters
		/// PDF document parsing result in a text format - JSON, YAML, XML or CSV. Null if not matched.
		public string ParseDocument( string inputFileName, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null )
		{
			using ( FileStream inputStream = File.OpenRead( inputFileName ) )
			{
				return ParseDocument( inputStream, outputFormat, csvOptions );
			}
		}

		/// Parses a PDF document from a stream and returns the parsing output in a text format
		/// The stream to read the PDF document from
		/// The output format to be used (default is JSON)
		/// For CSV format only - CSV output options
		/// PDF document parsing result in a text format - JSON, YAML, XML or CSV. Null if not matched.
		[ComVisible(false)]
		public string ParseDocument( Stream inputStream, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null )
		{
			ParsingResult[] result = ParseDocument2( inputStream );

			if ( result != null )
			{
				switch ( outputFormat )
				{
					case OutputFormat.JSON:
						return ExportResultsToJSON( result );

					case OutputFormat.YAML:
						return ExportResultsToYAML( result );

					case OutputFormat.XML:
						return ExportResultsToXML( result );

					case OutputFormat.CSV:
						return ExportResultsToCSV( result, csvOptions );

					default:
						throw new ArgumentOutOfRangeException( "outputFormat", outputFormat, null );
				}
			}

			return null;
		}

        /// Parses a PDF document page range from a file
        /// Filename of the PDF document
        /// Start page index, zero-based
        /// End page, exclusive. Pass -1 for end page to parse until the end of document
        /// A list of parsing result - one for each of the matched templates (zero or more)
        [ComVisible(false)]
        public ParsingResult[] ParseDocumentPageRange(string inputFileName, int startPage, int endPage)
        {
            using (FileStream inputStream = File.OpenRead(inputFileName))
            {
                return ParseDocumentPageRange(inputStream, startPage, endPage);
            }
        }

        /// Parses a PDF document page range from a file
        /// Filename of the PDF document
        /// Page range string, e.g "1-3,5,7-9" will parse pages 1, 2, 3, 5, 7, 8 and 9
        /// A list of parsing result - one for each of the matched templates (zero or more)
        [ComVisible(false)]
        public ParsingResult[] ParseDocumentPageRange(string inputFileName, string ranges)
        {
            using (FileStream inputStream = File.OpenRead(inputFileName))
            {
                return ParseDocumentPageRange(inputStream, ranges);
            }
        }

        /// Parses a PDF document page range from a file
        /// Filename of the PDF document
        /// A list of page indices to parse
        /// A list of parsing result - one for each of the matched templates (zero or more)
        [ComVisible(false)]
        public ParsingResult[] ParseDocumentPageRange(string inputFileName, IList<int> pageIndices)
        {
            using (FileStream inputStream = File.OpenRead(inputFileName))
            {
                return ParseDocumentPageRange(inputStream, pageIndices);
            }
        }

        /// Parses a PDF document page range from a stream
        /// The stream to read the PDF document from
        /// Start page index, zero-based
        /// End page, exclusive. Pass -1 for end page to parse until the end of document
        /// A list of parsing result - one for each of the matched templates (zero or more)
        [ComVisible(false)]
        public ParsingResult[] ParseDocumentPageRange(Stream inputStream, int startPage, int endPage)
        {
            return ParseRange(inputStream, startPage, endPage);
        }

        /// Parses a PDF document page range from a stream
        /// The stream to read the PDF document from
        /// Page range string, e.g "1-3,5,7-9" will parse pages 1, 2, 3, 5, 7, 8 and 9
        /// A list of parsing result - one for each of the matched templates (zero or more)
        [ComVisible(false)]
        public ParsingResult[] ParseDocumentPageRange(Stream inputStream, string ranges)
        {
            return ParseProtected(inputStream, ranges);
        }

        /// Parses a PDF document page range from a stream
        /// The stream to read the PDF document from
        /// A list of page indices to parse
        /// A list of parsing result - one for each of the matched templates (zero or more)
        [ComVisible(false)]
        public ParsingResult[] ParseDocumentPageRange(Stream inputStream, IList<int> pageIndices)
        {
            return ParsePages(inputStream, pageIndices);
        }

        /// Parses a PDF document page range and outputs the result to another file using the specified output format (default format is JSON)
        /// The filename of the PDF document
        /// Start page index, zero-based
        /// End page, exclusive. Pass -1 for end page to parse until the end of document
        /// The filename where the parsing results will be saved
        /// The desired output format
        /// For CSV format only - CSV output parameters
        /// true if parsing is successful, false otherwise
        public bool ParseDocumentPageRange(string inputFileName, int startPage, int endPage, string outputFileName, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null)
        {
            bool success;

            using (FileStream inputStream = File.OpenRead(inputFileName))
            using (FileStream outputStream = File.Create(outputFileName))
            {
                success = ParseDocumentPageRange(inputStream, startPage, endPage, outputStream, outputFormat, csvOptions );
            }

            if (success == false)
            {
                try
                {
                    if (File.Exists(outputFileName))
                    {
                        File.Delete(outputFileName);
                    }
                }
                catch
                {
                }
            }

            return success;
        }

        /// Parses a PDF document page range and outputs the result to another file using the specified output format (default format is JSON)
        /// The filename of the PDF document
        /// Page range string, e.g "1-3,5,7-9" will parse pages 1, 2, 3, 5, 7, 8 and 9
        /// The filename where the parsing results will be saved
        /// The desired output format
        /// For CSV format only - CSV output parameters
        /// true if parsing is successful, false otherwise
        public bool ParseDocumentPageRange(string inputFileName, string ranges, string outputFileName, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null)
        {
            bool success;

            using (FileStream inputStream = File.OpenRead(inputFileName))
            using (FileStream outputStream = File.Create(outputFileName))
            {
                success = ParseDocumentPageRange(inputStream, ranges, outputStream, outputFormat, csvOptions);
            }

            if (success == false)
            {
                try
                {
                    if (File.Exists(outputFileName))
                    {
                        File.Delete(outputFileName);
                    }
                }
                catch
                {
                }
            }

            return success;
        }

        /// Parses a PDF document page range and outputs the result to another file using the specified output format (default format is JSON)
        /// The filename of the PDF document
        /// A list of page indices to parse
        /// The filename where the parsing results will be saved
        /// The desired output format
        /// For CSV format only - CSV output parameters
        /// true if parsing is successful, false otherwise
        public bool ParseDocumentPageRange(string inputFileName, IList<int> pageIndices, string outputFileName, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null)
        {
            bool success;

            using (FileStream inputStream = File.OpenRead(inputFileName))
            using (FileStream outputStream = File.Create(outputFileName))
            {
                success = ParseDocumentPageRange(inputStream, pageIndices, outputStream, outputFormat, csvOptions);
            }

            if (success == false)
            {
                try
                {
                    if (File.Exists(outputFileName))
                    {
                        File.Delete(outputFileName);
                    }
                }
                catch
                {
                }
            }

            return success;
        }

        /// Parses a PDF document page range from a stream and outputs the result to another stream using the specified output format (default format is JSON)
        /// The stream to read the PDF document from
        /// Start page index, zero-based
        /// End page, exclusive. Pass -1 for end page to parse until the end of document
        /// The stream to write the parsing results to
        /// The desired output format
        /// For CSV format only - CSV output parameters
        /// true if parsing is successful, false otherwise
        [ComVisible(false)]
        public bool ParseDocumentPageRange(Stream inputStream, int startPage, int endPage, Stream outputStream, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null)
        {
            string result = ParseDocumentPageRange(inputStream, startPage, endPage, outputFormat, csvOptions);

            if (result != null)
            {
                StreamWriter writer = csvOptions == null ? new StreamWriter(outputStream) : new StreamWriter(outputStream, csvOptions.Encoding);
                writer.WriteLine(result);
                writer.Flush();

                return true;
            }

            return false;
        }

        /// Parses a PDF document page range from a stream and outputs the result to another stream using the specified output format (default format is JSON)
        /// The stream to read the PDF document from
        /// Page range string, e.g "1-3,5,7-9" will parse pages 1, 2, 3, 5, 7, 8 and 9
        /// The stream to write the parsing results to
        /// The desired output format
        /// For CSV format only - CSV output parameters
        /// true if parsing is successful, false otherwise
        [ComVisible(false)]
        public bool ParseDocumentPageRange(Stream inputStream, string ranges, Stream outputStream, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null)
        {
            string result = ParseDocumentPageRange(inputStream, ranges, outputFormat, csvOptions);

            if (result != null)
            {
                StreamWriter writer = csvOptions == null ? new StreamWriter(outputStream) : new StreamWriter(outputStream, csvOptions.Encoding);
                writer.WriteLine(result);
                writer.Flush();

                return true;
            }

            return false;
        }

        /// Parses a PDF document page range from a stream and outputs the result to another stream using the specified output format (default format is JSON)
        /// The stream to read the PDF document from
        /// A list of page indices to parse
        /// The stream to write the parsing results to
        /// The desired output format
        /// For CSV format only - CSV output parameters
        /// true if parsing is successful, false otherwise
        [ComVisible(false)]
        public bool ParseDocumentPageRange(Stream inputStream, IList<int> pageIndices, Stream outputStream, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null)
        {
            string result = ParseDocumentPageRange(inputStream, pageIndices, outputFormat, csvOptions);

            if (result != null)
            {
                StreamWriter writer = csvOptions == null ? new StreamWriter(outputStream) : new StreamWriter(outputStream, csvOptions.Encoding);
                writer.WriteLine(result);
                writer.Flush();

                return true;
            }

            return false;
        }

        /// Parses a PDF document page range from a file and returns the parsing output in a text format
        /// Filename of the PDF document
        /// Start page index, zero-based
        /// End page, exclusive. Pass -1 for end page to parse until the end of document
        /// The output format to be used (default is JSON)
        /// For CSV format only - CSV output parameters
        /// PDF document parsing result in a text format - JSON, YAML, XML or CSV. Null if not matched.
        public string ParseDocumentPageRange(string inputFileName, int startPage, int endPage, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null)
        {
            using (FileStream inputStream = File.OpenRead(inputFileName))
            {
                return ParseDocumentPageRange(inputStream, startPage, endPage, outputFormat, csvOptions);
            }
        }

        /// Parses a PDF document page range from a file and returns the parsing output in a text format
        /// Filename of the PDF document
        /// Page range string, e.g "1-3,5,7-9" will parse pages 1, 2, 3, 5, 7, 8 and 9
        /// The output format to be used (default is JSON)
        /// For CSV format only - CSV output parameters
        /// PDF document parsing result in a text format - JSON, YAML, XML or CSV. Null if not matched.
        public string ParseDocumentPageRange(string inputFileName, string ranges, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null)
        {
            using (FileStream inputStream = File.OpenRead(inputFileName))
            {
                return ParseDocumentPageRange(inputStream, ranges, outputFormat, csvOptions);
            }
        }

        /// Parses a PDF document page range from a file and returns the parsing output in a text format
        /// Filename of the PDF document
        /// A list of page indices to parse
        /// The output format to be used (default is JSON)
        /// For CSV format only - CSV output parameters
        /// PDF document parsing result in a text format - JSON, YAML, XML or CSV. Null if not matched.
        public string ParseDocumentPageRange(string inputFileName, IList<int> pageIndices, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null)
        {
            using (FileStream inputStream = File.OpenRead(inputFileName))
            {
                return ParseDocumentPageRange(inputStream, pageIndices, outputFormat, csvOptions);
            }
        }


        /// Parses a PDF document page range from a stream and returns the parsing output in a text format
        /// The stream to read the PDF document from
        /// Start page index, zero-based
        /// End page, exclusive. Pass -1 for end page to parse until the end of document
        /// The output format to be used (default is JSON)
        /// For CSV format only - CSV output parameters
        /// PDF document parsing result in a text format - JSON, YAML, XML or CSV. Null if not matched.
        [ComVisible(false)]
        public string ParseDocumentPageRange(Stream inputStream, int startPage, int endPage, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null)
        {
            ParsingResult[] result = ParseRange(inputStream, startPage, endPage);

            if (result != null)
            {
                switch (outputFormat)
                {
                    case OutputFormat.JSON:
                        return ExportResultsToJSON(result);

                    case OutputFormat.YAML:
                        return ExportResultsToYAML(result);

                    case OutputFormat.XML:
                        return ExportResultsToXML(result);

                    case OutputFormat.CSV:
                        return
                            ExportResultsToCSV(result, csvOptions);

                    default:
                        throw new ArgumentOutOfRangeException("outputFormat", outputFormat, null);
                }
            }

            return null;
        }

        /// Parses a PDF document page range from a stream and returns the parsing output in a text format
        /// The stream to read the PDF document from
        /// A page range, e.g "1-3,5,7-9" will select pages 1, 2, 3, 5, 7, 8 and 9
        /// The output format to be used (default is JSON)
        /// For CSV format only - CSV output parameters
        /// PDF document parsing result in a text format - JSON, YAML, XML or CSV. Null if not matched.
        [ComVisible(false)]
        public string ParseDocumentPageRange(Stream inputStream, string ranges, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null)
        {
            ParsingResult[] result = ParseProtected(inputStream, ranges);

            if (result != null)
            {
                switch (outputFormat)
                {
                    case OutputFormat.JSON:
                        return ExportResultsToJSON(result);

                    case OutputFormat.YAML:
                        return ExportResultsToYAML(result);

                    case OutputFormat.XML:
                        return ExportResultsToXML(result);

                    case OutputFormat.CSV:
                        return
                            ExportResultsToCSV(result, csvOptions);

                    default:
                        throw new ArgumentOutOfRangeException("outputFormat", outputFormat, null);
                }
            }

            return null;
        }

        /// Parses a PDF document page range from a stream and returns the parsing output in a text format
        /// The stream to read the PDF document from
        /// A list of page indices to parse
        /// The output format to be used (default is JSON)
        /// For CSV format only - CSV output parameters
        /// PDF document parsing result in a text format - JSON, YAML, XML or CSV. Null if not matched.
        [ComVisible(false)]
        public string ParseDocumentPageRange(Stream inputStream, IList<int> pageIndices, OutputFormat outputFormat = OutputFormat.JSON, CSVOptions csvOptions = null)
        {
            ParsingResult[] result = ParsePages(inputStream, pageIndices);

            if (result != null)
            {
                switch (outputFormat)
                {
                    case OutputFormat.JSON:
                        return ExportResultsToJSON(result);

                    case OutputFormat.YAML:
                        return ExportResultsToYAML(result);

                    case OutputFormat.XML:
                        return ExportResultsToXML(result);

                    case OutputFormat.CSV:
                        return
                            ExportResultsToCSV(result, csvOptions);

                    default:
                        throw new ArgumentOutOfRangeException("outputFormat", outputFormat, null);
                }
            }

            return null;
        }


        /// Exports a collection of parsing results in JSON format
        /// The parsing result array
        /// Resulting string in JSON format
        public static string ExportResultsToJSON( ParsingResult[] parsingResults )
		{
			var result = parsingResults.Length == 1 ? (object)parsingResults [ 0 ] : parsingResults;

			return
				Helpers.SerializeToJSON(result);
		}

		/// Exports a collection of parsing results in YAML format
		/// The parsing result array
		/// Resulting string in YAML format
		public static string ExportResultsToYAML( ParsingResult[] parsingResults )
		{
			var result = parsingResults.Length == 1 ? (object)parsingResults[ 0 ] : parsingResults;

			return Helpers.SerializeToYAML(result);
		}

		/// Exports a collection of parsing results in XML format
		/// The parsing result array
		/// Resulting string in XML format
		public static string ExportResultsToXML(ParsingResult[] parsingResults)
		{
			var result = parsingResults.Length == 1 ? (object)parsingResults[ 0 ] : parsingResults;

			return Helpers.SerializeToXML(result);
		}

		public static string ExportResultsToCSV( ParsingResult[] parsingResults, CSVOptions csvOptions = null)
		{
			if ( csvOptions == null )
			{
				csvOptions = new CSVOptions();
			}

			using ( StringWriter writer = new StringWriter() )
			{
				CsvDialect configuration = new CsvDialect
					{
						Separator = csvOptions.SeparatorCharacter [ 0 ],
						Quote = csvOptions.QuotationCharacter [ 0 ],
						WillThrowOnMissingField = true,
						TrimFields = @"Fields(.[^\[\]]\[?\]?)",
					};

				for ( int index = 0 ; index < parsingResults.Length ; index++ )
				{
					var result = parsingResults [ index ];
					var resultFields = result.Fields;
					var resultTables = result.Tables;

					List<object> values = new List<object>();

					if ( csvOptions.GenerateColumnHeaders )
					{
						if ( index == 0 )
						{
							List<object> names = new List<object>();

							for ( int fieldIndex = 0 ; fieldIndex < resultFields?.Length ; fieldIndex++ )
							{
								names.Add( resultFields[ fieldIndex ].Name );
							}

							if ( resultTables != null && resultTables.Length != 0 )
							{
								names.Add("Tables");
								names.Add("");
							}

							if ( names.Count > 0 )
							{
								writer.WriteLine(CsvFormatter.FormatLine(names, configuration));
							}
						}
					}

					for ( int fieldIndex = 0 ; fieldIndex < resultFields?.Length ; fieldIndex++ )
					{
						values.Add(Convert.ToString(resultFields[ fieldIndex ].Value, System.Globalization.CultureInfo.InvariantCulture));
					}

					if ( resultTables != null && resultTables.Length != 0 )
					{
						for ( var tableIndex = 0 ; tableIndex < resultTables.Length ; tableIndex++ )
						{
							var resultTable = resultTables[ tableIndex ];

							values.Add(resultTable.Name);

							using ( StringWriter sw = new StringWriter() )
							{
								for ( int rowIndex = 0 ; rowIndex < resultTable.Rows.Count ; rowIndex++ )
								{
									OrderedDictionary row = resultTable.Rows[ rowIndex ];

									if ( row.Count == 0 )
									{
										break;
									}

									if ( csvOptions.GenerateColumnHeaders )
									{
										if ( rowIndex == 0 )
										{
											List<object> names = new List<object>();

											foreach ( string rowKey in row.Keys )
											{
												names.Add(rowKey);
											}

											sw.WriteLine(CsvFormatter.FormatLine(names, configuration));
										}
									}

									List<object> rowValues = new List<object>();

									foreach ( ResultTableCell rowValue in row.Values )
									{
										rowValues.Add(Convert.ToString(rowValue.Value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty );
									}

									sw.WriteLine(CsvFormatter.FormatLine(rowValues, configuration));
								}

								values.Add( sw.ToString() );
							}

							writer.WriteLine(CsvFormatter.FormatLine(values, configuration));

							values = new List<object>();

							for ( int i = 0 ; i < resultFields?.Length ; i++ )
							{
								values.Add(null);
							}
						}
					}
					else
					{
						if ( values.Count > 0 )
						{
							writer.WriteLine(CsvFormatter.FormatLine(values, configuration));
						}
					}
				}

				return writer.ToString();
			}
		}

		/// Extracts text from a PDF document
		/// Filename of the PDF document
		/// The filename for text output 
		/// Zero-based index of the page to extract text from; omit to convert the whole document
		public void GetDocumentText(string inputFileName, string outputFileName, int pageIndex = -1)
		{
			using (FileStream inputStream = File.OpenRead( inputFileName ))
			using ( FileStream outputStream = File.Create(outputFileName) )
			{
				GetDocumentText( inputStream, outputStream, pageIndex);
			}
		}

		/// Extracts text from a PDF document
		/// The stream for reading of the PDF document 
		/// The stream for text output 
		/// Zero-based index of the page to extract text from; omit to convert the whole document
		public void GetDocumentText(Stream inputStream, Stream outputStream, int pageIndex = -1)
		{
			string result = GetDocumentText( inputStream, pageIndex );

			StreamWriter writer = new StreamWriter(outputStream);
			writer.Write(result);
			writer.Flush();
		}

		/// Extracts text from a PDF document
		/// Filename of the PDF document
		/// Zero-based index of the page to extract text from; omit to convert the whole document
		/// Extracted text as a string
		public string GetDocumentText(string inputFileName, int pageIndex = -1)
		{
			using (FileStream inputStream = File.OpenRead( inputFileName ))
			{
				return GetDocumentText( inputStream, pageIndex );
			}
		}
	}
}
