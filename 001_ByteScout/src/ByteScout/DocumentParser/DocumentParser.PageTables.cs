/*
 * Turns template table definitions into table results, either by cutting a rectangle between a
 * start anchor and an optional end anchor on each page, or by taking an auto-detected layout
 * region by index. Both paths read rows through ReadTable, name each cell after its template
 * column or a 1-based "ColumnN" fallback, and convert the text with ConvertValue. Each row then
 * passes through EvaluateFilters, whose regex patterns are cached per filter object in
 * FilterPatternCache. ParseTypedValue separately pulls a single typed value out of free text, and
 * its string branch reads and advances the shared SearchOffset state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace ByteScout.DocumentParser
{
	public partial class DocumentParser : IDisposable
	{
		#region Methods

		/// <summary>
		/// Builds one ResultTable that gathers rows from every scanned page, so a multipage table
		/// comes back as a single result. Returns null when the template has no Start element.
		/// </summary>
		private List<ResultObject> ExtractBoundedTable(TemplateTableProperties table, string tableName, int firstPage, int lastPage, Bytescout.PDFExtractor.OCRMode? ocrMode, int ocrResolution, string ocrLanguage, string ocrLanguageDataFolder, string ocrOptions, ImagePreprocessingFilterList preprocessingFilters, CultureInfo culture, Dictionary<string, string> macros)
		{
			TemplateTableBoundProperty start = table.Start;
			if (start == null)
			{
				Log($"Specified table \"{tableName}\" doesn't contain \"Start\" element. Template format is not supported.");
				return null;
			}
			string startPattern = PrepareExpression(table.Start.Expression, table.Start.Regex, macros, culture, Log);
			string endPattern = table.End != null ? PrepareExpression(table.End.Expression, table.End.Regex, macros, culture, Log) : null;
			string searchPattern = null;
			ResultTable result = new ResultTable(tableName);
			result.Rows = new List<OrderedDictionary>();
			// A PageIndex of 0 or more offsets from firstPage (firstPage 0 and PageIndex 2 give
			// page 2), -2 means the last page only, and -1 scans from firstPage to lastPage.
			int startPage = firstPage + (table.Start.PageIndex >= 0  ? table.Start.PageIndex : 0);
			if (table.Start.PageIndex == -2)
			{
				startPage = lastPage;
			}
			int endPage = table.Multipage || table.Start.PageIndex == -1 ? lastPage : startPage;
			int page = startPage;
			while (page <= endPage)
			{
				// NaN marks a bound that is not yet known, so later steps can tell "not found"
				// apart from a real coordinate of 0.
				float top = float.NaN;
				float bottom = float.NaN;
				if (!float.IsNaN(table.Start.Y))
				{
					top = table.Start.Y;
				}
				searchPattern = startPattern;
				if (searchPattern != null)
				{
					Block startBlock = LocateRegion(page, searchPattern, float.NaN);
					if (startBlock != null)
					{
						// The table starts half a point below the start anchor, so the anchor text
						// itself is not read as a row.
						top = startBlock.Bounds.Bottom + 0.5f;
					}
				}
				if (table.End != null)
				{
					if (!float.IsNaN(table.End.Y))
					{
						bottom = table.End.Y;
					}
					if (endPattern != null)
					{
						// The current top is passed in, and the end edge is placed half a point
						// above the matched block.
						Block endBlock = LocateRegion(page, endPattern, top);
						if (endBlock != null)
						{
							bottom = endBlock.Bounds.Top - 0.5f;
						}
					}
				}
				if (float.IsNaN(top))
				{
					// A page with no start anchor is skipped, except on a continuation page of a
					// multipage table: if rows were already collected and an end bound is known,
					// reading begins at the top of the page.
					if (!table.Multipage || searchPattern == null || result.Rows.Count <= 0 || float.IsNaN(bottom))
					{
						page++;
						continue;
					}
					top = 0.0f;
				}
				RectangleF pageRect = PageLayout.GetPageRectangle(page);
				if (float.IsNaN(bottom))
				{
					bottom = pageRect.Bottom;
				}
				float  left = 0.0f;
				float right = pageRect.Width;
				if (!float.IsNaN(table.Left))
				{
					left = table.Left;
				}
				if (!float.IsNaN(table.Right))
				{
					right = table.Right;
				}
				double[] columnPositions = null;
				if (table.Columns != null)
				{
					int definedColumns = 0;
					columnPositions = new double[table.Columns.Count];
					for (int index = 0; index < columnPositions.Length - 1; index++)
					{
						columnPositions[index] = double.NaN;
					}
					for (int index = 0; index < table.Columns.Count; index++)
					{
						columnPositions[index] = table.Columns[index].X;
					}
					Array.ForEach(columnPositions, new Action<double>(
						(position) =>
						{
							if (!double.IsNaN(position))
							{
								definedColumns++;
								return;
							}
						}));
					// Column positions are used only if every template column has an X. If none
					// do, ReadTable gets null; if only some do, they are all dropped and a message
					// is logged.
					if (definedColumns == 0)
					{
						columnPositions = null;
					}
					if (definedColumns > 0 && definedColumns < table.Columns.Count)
					{
						columnPositions = null;
						Log($"Number of specified columns in table \"{tableName}\" is invalid. It should be equal to 0 or equal to number of defined columns in this table. Columns are ignored.");
					}
				}
				// The region is given as a width and height, so right must be at least left and
				// bottom at least top for a non-empty area.
				var rows = ReadTable(new RectangleF(left, top, right - left, bottom - top), columnPositions, page, table.RowMergingRule, ocrMode, ocrResolution, ocrLanguage, ocrLanguageDataFolder, ocrOptions, preprocessingFilters);
				foreach (string[] cells in rows)
				{
					OrderedDictionary row = new OrderedDictionary();
					bool removeRow = false;
					List<bool> keepResults = table.Filters != null ? new List<bool>() : null;
					for (int cellIndex = 0; cellIndex < cells.Length; cellIndex++)
					{
						// Cells at or beyond the template column count fall through to the else
						// branch and are named Column1, Column2 and so on. Index 3, for example,
						// becomes "Column4".
						string cellText = cells[cellIndex].Trim();
						if (table.Columns != null && cellIndex < table.Columns.Count)
						{
							TemplateTableColumnProperty column = table.Columns[cellIndex];
							string columnName = column.Name ?? string.Format("Column{0}", cellIndex + 1);
							if (table.Filters != null)
							{
								bool keep;
								bool remove;
								EvaluateFilters(table.Filters, columnName, cellText, macros, culture, Log, out keep, out remove);
								keepResults.Add(keep);
								if (remove)
								{
									removeRow = true;
								}
							}
							row.Add(columnName, new ResultTableCell(ConvertValue(culture, column.DataType, column.DateFormat, column.OutputDateFormat, cellText), page));
						}
						else
						{
							string columnName = $"Column{cellIndex + 1}";
							if (table.Filters != null)
							{
								bool keep;
								bool remove;
								EvaluateFilters(table.Filters, columnName, cellText, macros, culture, Log, out keep, out remove);
								keepResults.Add(keep);
								if (remove)
								{
									removeRow = true;
								}
							}
							row.Add(columnName, new ResultTableCell(ConvertValue(culture, null, null, null, cellText), page));
						}
					}
					// A row is kept when there are no filters, or when at least one cell's keep
					// result passes the cached predicate. In either case no cell may have set
					// remove.
					if ((table.Filters == null || table.Filters != null && keepResults.Exists((DocumentParser.DelegateCache.BoolPredicateE ?? (DocumentParser.DelegateCache.BoolPredicateE = new Predicate<bool>(DocumentParser.DelegateCache.Instance.IsTrueTest)))))&& !removeRow)
					{
						result.Rows.Add(row);
					}
				}
				// Rows.Count is the total across all pages read so far, so this message appears
				// only while nothing at all has been collected.
				if (result.Rows.Count == 0)
				{
					Log(string.Format("The results for table \"{0}\" are empty on page {1}.", tableName, page + 1));
				}
				page++;
			}
			return new List<ResultObject>((new ResultObject[]
			{
				result
			}));
		}

		/// <summary>
		/// Returns one ResultTable for each page where the region index exists, even when that
		/// table has no rows. Pages with too few regions add nothing and log nothing. The page
		/// range follows the same PageIndex scheme as ExtractBoundedTable.
		/// </summary>
		private List<ResultObject> ExtractDetectedTables(TemplateTableProperties table, string tableName, int  firstPage, int lastPage, CultureInfo culture, Dictionary<string, string> macros)
		{
			List<ResultObject> results = new List<ResultObject>();
			int startPage = firstPage + (table.AutoDetection.PageIndex >= 0 ? table.AutoDetection.PageIndex : 0);
			if (table.AutoDetection.PageIndex == -2)
			{
				startPage = lastPage;
			}
			int endPage = table.Multipage || table.AutoDetection.PageIndex == -1 ? lastPage : startPage;
			int page = startPage;
			while (page <= endPage)
			{
				RegionCollection regions = GetPage(page);
				// TableIndex is zero-based, so it needs at least TableIndex + 1 regions on the
				// page.
				if (regions.Count > table.AutoDetection.TableIndex)
				{
					LayoutRegion region = regions[table.AutoDetection.TableIndex];
					ResultTable resultTable = new ResultTable(tableName);
					resultTable.Rows = new List<OrderedDictionary>();
					results.Add(resultTable);
					// The region's float Values become the column positions passed to ReadTable.
					double[] columnPositions = Array.ConvertAll(region.Values, DocumentParser.DelegateCache.FloatConverter ?? (DocumentParser.DelegateCache.FloatConverter = new Converter<float, double>(DocumentParser.DelegateCache.Instance.AsDouble)));
					// Detected tables are always read with OCR off and no preprocessing filters.
					var rows = ReadTable(new RectangleF(region.Bounds.Left, region.Bounds.Top, region.Bounds.Width, region.Bounds.Height), columnPositions, page, table.RowMergingRule, Bytescout.PDFExtractor.OCRMode.Off, 0, "", "", "", null);
					foreach (string[] cells in rows)
					{
						OrderedDictionary row = new OrderedDictionary();
						bool removeRow = false;
						List<bool> keepResults = table.Filters != null ? new List<bool>() : null;
						for (int cellIndex = 0; cellIndex < cells.Length; cellIndex++)
						{
							string cellText = cells[cellIndex].Trim();
							if (table.Columns != null && cellIndex < table.Columns.Count)
							{
								TemplateTableColumnProperty column = table.Columns[cellIndex];
								string columnName = column.Name ?? string.Format("Column{0}", cellIndex + 1);
								if (table.Filters != null)
								{
									bool keep;
									bool remove;
									EvaluateFilters(table.Filters, columnName, cellText, macros, culture, Log, out keep, out remove);
									keepResults.Add(keep);
									if (remove)
									{
										removeRow = true;
									}
								}
								row.Add(columnName, new ResultTableCell(ConvertValue(culture, column.DataType, column.DateFormat, column.OutputDateFormat, cellText), page));
							}
							else
							{
								string columnName = $"Column{cellIndex + 1}";
								if (table.Filters != null)
								{
									bool keep;
									bool remove;
									EvaluateFilters(table.Filters, columnName, cellText, macros, culture, Log, out keep, out remove);
									keepResults.Add(keep);
									if (remove)
									{
										removeRow = true;
									}
								}
								row.Add(columnName, new ResultTableCell(ConvertValue(culture, null, null, null, cellText), page));
							}
						}
						if ((table.Filters == null || table.Filters != null && keepResults.Exists((DocumentParser.DelegateCache.BoolPredicateG ?? (DocumentParser.DelegateCache.BoolPredicateG = new Predicate<bool>(DocumentParser.DelegateCache.Instance.IsTrueProbe)))))&& !removeRow)
						{
							resultTable.Rows.Add(row);
						}
					}
					if (resultTable.Rows.Count == 0)
					{
						Log(string.Format("The results for auto-detected table \"{0}\" are empty on page {1}.", tableName, page + 1));
					}
				}
				page++;
			}
			return results;
		}

		/// <summary>
		/// Works out keep and remove for one cell. Any filter whose Action is not "keep"
		/// (case-insensitive), including a null Action, is treated as a remove filter.
		/// </summary>
		private void EvaluateFilters(List<TemplateTableFilterProperty> filters, string columnName, string cellText, Dictionary<string, string> macros, CultureInfo culture, DocumentParser.LogHandler log, out bool keep, out bool remove)
		{
			bool hasKeepFilters = false;
			keep = false;
			remove = false;
			foreach (TemplateTableFilterProperty filter in filters)
			{
				string pattern;
				// The cache key is the filter object alone, so the macros and culture from the
				// first call stay baked into its pattern for all later calls.
				if (!FilterPatternCache.TryGetValue(filter, out pattern))
				{
					pattern = PrepareExpression(filter.Expression, filter.Regex, macros, culture, log);
					FilterPatternCache[filter] = pattern;
				}
				string filterColumn = filter.Column;
				if (filter.Action?.ToLower() == "keep")
				{
					hasKeepFilters = true;
					// Once one keep filter matches, the remaining keep filters are not evaluated.
					// The same short-circuit applies to remove below.
					if (!keep)
					{
						if (!string.IsNullOrEmpty(filterColumn))
						{
							// A filter with a column name only tests the cell of that column. A
							// filter without one tests every cell.
							if (filterColumn == columnName && Regex.Match(cellText, pattern, RegexOptions.Multiline).Success)
							{
								keep = true;
							}
						}
						else
						{
							if (Regex.Match(cellText, pattern, RegexOptions.Multiline).Success)
							{
								keep = true;
							}
						}
					}
				}
				else if (!remove)
				{
					if (!string.IsNullOrEmpty(filterColumn))
					{
						if (filterColumn == columnName && Regex.Match(cellText, pattern, RegexOptions.Multiline).Success)
						{
							remove = true;
						}
					}
					else
					{
						if (Regex.Match(cellText, pattern, RegexOptions.Multiline).Success)
						{
							remove = true;
						}
					}
				}
			}
			// With no keep filters at all, every cell counts as kept, so only remove filters can
			// drop a row.
			if (!hasKeepFilters)
			{
				keep = true;
			}
		}

		/// <summary>
		/// Returns null for an unknown type or when nothing matches. dataType must not be null,
		/// because ToLower is called on it directly.
		/// </summary>
		internal object ParseTypedValue(string dataType, string text, CultureInfo culture)
		{
			string typeName = dataType.ToLower();
			switch (typeName)
			{
				case "string":
				case "text":
				{
					Assembly assembly = Assembly.GetExecutingAssembly();
					string resourceName = "ByteScout.DocumentParser.import-phrases.txt";
					// The phrase list is loaded once into ResourceLines, trimmed, with blank lines
					// skipped, and reused by later calls.
					if (ResourceLines == null)
					{
						ResourceLines = new List<string>();
						using (Stream stream = assembly.GetManifestResourceStream(resourceName))
						{
							if (stream == null)
							{
								throw new ParserException("Invalid format of import template. Could not read 'string' object.");
							}
							using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
							{
								string line;
								while ((line = reader.ReadLine()) != null)
								{
									line = line.Trim();
									if (line.Length > 0)
									{
										ResourceLines.Add(line);
									}
								}
							}
						}
					}
					foreach (string phrase in ResourceLines)
					{
						// Backslash-escaped metacharacters in a phrase become single-character
						// classes, for example "\." becomes "[.]", so the phrase can still be used
						// as a regex.
						string escapedPhrase = phrase.Replace("\\.", "[.]").Replace("\\*", "[*]").Replace("\\?", "[?]").Replace("\\{", "[{]").Replace("\\}", "[}]").Replace("\\[", "[[]").Replace("\\]", "[]]").Replace("\\(", "[(]").Replace("\\)", "[)]");
						Regex phraseRegex = new Regex($"({escapedPhrase})", RegexOptions.IgnoreCase);
						// The search starts at SearchOffset when it has been set, and at 0 when it
						// is -1.
						Match phraseMatch = phraseRegex.Match(text, SearchOffset != -1 ? SearchOffset : 0);
						if (phraseMatch.Success)
						{
							// SearchOffset is set only on the first successful match, to the end
							// of that match. After that it is never advanced here.
							if (SearchOffset == -1)
							{
								SearchOffset = phraseMatch.Index + phraseMatch.Length;
							}
							// The phrase from the list is returned, not the matched text, so the
							// casing comes from the resource line.
							return phrase;
						}
					}
					// If no phrase matches, the code falls back to the first run that starts with
					// a digit, searched from the same offset.
					Regex fallbackRegex = new Regex("(\\d+(?:\\w+|\\W+\\d+|\\W\\.)*)");
					Match fallbackMatch = fallbackRegex.Match(text, SearchOffset != -1 ? SearchOffset : 0);
					if (!fallbackMatch.Success)
					{
						break;
					}
					if (SearchOffset == -1)
					{
						SearchOffset = fallbackMatch.Index + fallbackMatch.Length;
					}
					return fallbackMatch.Value;
				}
				case "currency":
				{
					Regex currencyRegex = new Regex(PrepareExpression(DefaultPattern.CurrencyPattern, true, null, culture, Log), RegexOptions.Singleline);
					MatchCollection matches = currencyRegex.Matches(text);
					// decimal.MinValue acts as a "nothing parsed" sentinel. For text containing
					// "10.00" and "250.00" the result is 250.00.
					decimal maxAmount = decimal.MinValue;
					foreach (Match match in matches)
					{
						if (match.Success)
						{
							decimal  amount;
							if (TryParseDecimal(match.Value, culture, out amount))
							{
								if (amount > maxAmount)
								{
									maxAmount = amount;
								}
							}
						}
					}
					if (maxAmount != decimal.MinValue)
					{
						return maxAmount;
					}
					break;
				}
				case "date":
				{
					Regex dateRegex = new Regex(PrepareExpression(DefaultPattern.DatePattern, true, null, culture, Log), RegexOptions.Singleline);
					MatchCollection matches = dateRegex.Matches(text);
					DateTime maxDate = DateTime.MinValue;
					foreach (Match match in matches)
					{
						if (match.Success)
						{
							DateTime date;
							if (TryParseDate(match.Value, "max", culture, out date))
							{
								if (date > maxDate)
								{
									maxDate = date;
								}
							}
						}
					}
					if (maxDate != DateTime.MinValue)
					{
						// The latest date is returned as invariant year-month-day
						// hour:minute:second text, with no zero padding on any field.
						return string.Format(CultureInfo.InvariantCulture, "{0}-{1}-{2} {3}:{4}:{5}", maxDate.Year, maxDate.Month, maxDate.Day, maxDate.Hour, maxDate.Minute, maxDate.Second);
					}
					break;
				}
				case "mindate":
				{
					Regex dateRegex = new Regex(PrepareExpression(DefaultPattern.DatePattern, true, null, culture, Log), RegexOptions.Singleline);
					MatchCollection matches = dateRegex.Matches(text);
					// This case mirrors "date" but keeps the earliest parsed date, using
					// DateTime.MaxValue as its sentinel. It still passes "max" to TryParseDate.
					DateTime minDate = DateTime.MaxValue;
					foreach (Match match in matches)
					{
						if (match.Success)
						{
							DateTime date;
							if (TryParseDate(match.Value, "max", culture, out date))
							{
								if (date < minDate)
								{
									minDate = date;
								}
							}
						}
					}
					if (minDate != DateTime.MaxValue)
					{
						return string.Format(CultureInfo.InvariantCulture, "{0}-{1}-{2} {3}:{4}:{5}", minDate.Year, minDate.Month, minDate.Day, minDate.Hour, minDate.Minute, minDate.Second);
					}
					break;
				}
				default:
				{
					// Unknown types are only logged, and the method then returns null.
					Log($"Unsupported import data type \"{dataType}\".");
					break;
				}
			}
			return null;
		}
		#endregion
	}
}
