/*
 * Part of the document parser that turns template settings and page text into results. A
 * comma-separated option string becomes an image preprocessing filter list. Field expressions have
 * their placeholders and macros expanded by PrepareExpression and are then either parsed as typed
 * values or run as multiline regexes, adding ResultField entries to a shared ParsingResult. Header
 * values are normalized into a variables dictionary. Smaller helpers map match positions to column
 * indexes, find layout blocks by pattern and vertical position, fetch pages and read one barcode
 * from a page or area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Bytescout.BarCodeReader;

namespace ByteScout.DocumentParser
{
	public partial class DocumentParser : IDisposable
	{
		/// <summary>
		/// Returns null for a null or empty string, or one made only of commas. Otherwise it
		/// returns a list even if every entry was unknown. Each trimmed, lower-cased entry is
		/// matched by prefix, in the order checked below. Unknown or malformed entries are logged
		/// and skipped, and the rest still apply.
		/// </summary>
		private ImagePreprocessingFilterList ParseFilters(string options)
		{
			if (string.IsNullOrEmpty(options))
			{
				return null;
			}
			string[] array = options.Split(new char[]
			{
				','
			}, StringSplitOptions.RemoveEmptyEntries);
			if (array.Length == 0)
			{
				return null;
			}
			ImagePreprocessingFilterList imagePreprocessingFilterList = new ImagePreprocessingFilterList();
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i].Trim().ToLower();
				if (text.StartsWith("deskew", StringComparison.OrdinalIgnoreCase))
				{
					imagePreprocessingFilterList.AddDeskew();
				}
				else if (text.StartsWith("dilate", StringComparison.OrdinalIgnoreCase))
				{
					imagePreprocessingFilterList.AddDilate();
				}
				else if (text.StartsWith("removevert", StringComparison.OrdinalIgnoreCase))
				{
					imagePreprocessingFilterList.AddVerticalLinesRemover();
				}
				else if (text.StartsWith("removehor", StringComparison.OrdinalIgnoreCase))
				{
					imagePreprocessingFilterList.AddHorizontalLinesRemover();
				}
				else if (text.StartsWith("removeborders", StringComparison.OrdinalIgnoreCase))
				{
					imagePreprocessingFilterList.AddMedian();
				}
				else if (text.StartsWith("gamma", StringComparison.OrdinalIgnoreCase))
				{
					// The pattern takes the first signed decimal in the entry, so "gamma 1.8"
					// gives 1.8. With no number at all the parameterless overload is used.
					Match match = Regex.Match(text, "([-+]?\\d*\\.?\\d+)");
					if (match.Success && match.Groups[1].Success)
					{
						double gamma;
						if (double.TryParse(match.Groups[1].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out gamma))
						{
							imagePreprocessingFilterList.AddGammaCorrection(gamma);
						}
						else
						{
							this.Log("Failed to get gammaCorrection value from option");
						}
					}
					else
					{
						imagePreprocessingFilterList.AddGammaCorrection();
					}
				}
				else if (text.StartsWith("contrast", StringComparison.OrdinalIgnoreCase))
				{
					Match match = Regex.Match(text, "([-+]?\\d*\\.?\\d+)");
					// Contrast needs an integer. "contrast 1.5" captures "1.5", int.TryParse fails
					// and nothing is added.
					if (match.Success && match.Groups[1].Success)
					{
						int contrast;
						if (int.TryParse(match.Groups[1].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out contrast))
						{
							imagePreprocessingFilterList.AddContrast(contrast);
						}
						else
						{
							this.Log("Failed to get contrast value from option");
						}
					}
					else
					{
						this.Log("Failed to get contrast value from option");
					}
				}
				else if (text.StartsWith("grayscale", StringComparison.OrdinalIgnoreCase))
				{
					imagePreprocessingFilterList.AddGrayscale();
				}
				else if (text.StartsWith("scale:", StringComparison.OrdinalIgnoreCase))
				{
					Match match = Regex.Match(text, "([-+]?\\d*\\.?\\d+)");
					// The int overload is tried first, then the double one: "scale:3" calls
					// AddScale(3) and "scale:1.5" calls AddScale(1.5). Without a number the scale
					// defaults to 2.0. The colon is required, so a bare "scale" is logged as
					// unknown.
					if (match.Success && match.Groups[1].Success)
					{
						string value = match.Groups[1].Value;
						int intScale;
						if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intScale))
						{
							imagePreprocessingFilterList.AddScale(intScale);
						}
						else
						{
							double doubleScale;
							if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out doubleScale))
							{
								imagePreprocessingFilterList.AddScale(doubleScale);
							}
							else
							{
								this.Log("Failed to get scale value from option");
							}
						}
					}
					else
					{
						imagePreprocessingFilterList.AddScale(2.0);
					}
				}
				else if (text.StartsWith("fit", StringComparison.OrdinalIgnoreCase))
				{
					Match match = Regex.Match(text, "([-+]?\\d*\\.?\\d+)");
					if (match.Success && match.Groups[1].Success)
					{
						int dpi;
						if (int.TryParse(match.Groups[1].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out dpi))
						{
							imagePreprocessingFilterList.AddFit(dpi);
						}
						else
						{
							this.Log("Failed to get dpi value from option");
						}
					}
					else
					{
						this.Log("Failed to get dpi value from option");
					}
				}
				else if (text.StartsWith("invert", StringComparison.OrdinalIgnoreCase))
				{
					imagePreprocessingFilterList.AddInvert();
				}
				else
				{
					this.Log("Unkown option:" + array[i].Trim());
				}
			}
			return imagePreprocessingFilterList;
		}

		/// <summary>
		/// Returns true when at least one ResultField was added. A start of -1 means the whole text
		/// is searched; otherwise only the range from start up to end is used. An expression
		/// beginning with a space is parsed as a typed value. Any other expression is expanded into
		/// a regex.
		/// </summary>
		private bool TryExtractField(TemplateFieldProperties field, string name, string text, int start, int end, CultureInfo culture, int[] lineOffsets, Dictionary<string, string> variables, ParsingResult result)
		{
			DocumentParser.CoalesceFieldFilter filter = new DocumentParser.CoalesceFieldFilter();
			filter.Field = field;
			if (string.IsNullOrEmpty(field.Expression))
			{
				return false;
			}
			if (field.Expression.StartsWith(" "))
			{
				object value;
				if (start != -1)
				{
					value = ParseTypedValue(field.Expression, text.Substring(start, end - start), culture);
				}
				else
				{
					value = ParseTypedValue(field.Expression, text, culture);
				}
				if (value == null)
				{
					return false;
				}
				// Coalescing keeps an earlier non-empty result and returns false. If the earlier
				// result is empty, it is removed and this value is stored under the CoalesceWith
				// name instead.
				if (!string.IsNullOrEmpty(field.CoalesceWith))
				{
					int index = result.Objects.FindIndex(new Predicate<ResultObject>(filter.MatchesCoalesce));
					if (index != -1)
					{
						if (Convert.ToString(((ResultField)result.Objects[index]).Value).Length != 0)
						{
							return false;
						}
						result.Objects.RemoveAt(index);
						name = field.CoalesceWith;
					}
				}
				// A missing rectangle is replaced by four zeros so the result always carries a
				// rectangle.
				result.Objects.Add(new ResultField(name, value, field.PageIndex, field.Rectangle ?? new float[4]));
				return true;
			}
			string pattern = DocumentParser.PrepareExpression(field.Expression, field.Regex, variables, culture, new DocumentParser.LogHandler(this.Log));
			if (string.IsNullOrEmpty(pattern))
			{
				return false;
			}
			Regex regex = new Regex(pattern, RegexOptions.Multiline);
			Match match = (start != -1) ? regex.Match(text, start, end - start) : regex.Match(text);
			if (!match.Success)
			{
				// A failed match on a field that coalesces is not logged.
				if (string.IsNullOrEmpty(field.CoalesceWith))
				{
					this.Log("Parsing result is empty for the " + name + "  field");
				}
				return false;
			}
			if (!string.IsNullOrEmpty(field.CoalesceWith))
			{
				// This path uses MatchesFieldCoalesce, whereas the typed-value path uses
				// MatchesCoalesce.
				int index2 = result.Objects.FindIndex(new Predicate<ResultObject>(filter.MatchesFieldCoalesce));
				if (index2 != -1)
				{
					if (Convert.ToString(((ResultField)result.Objects[index2]).Value).Length != 0)
					{
						return false;
					}
					result.Objects.RemoveAt(index2);
					name = field.CoalesceWith;
				}
			}
			Group group = match.Groups[1];
			Group group2 = match.Groups[2];
			// When groups 1 and 2 both match, each match is a name/value pair: group 1 gives the
			// field name and group 2 the value. Searching resumes at the end of each match until
			// one fails, so "A: 1" and "B: 2" produce two fields.
			if (group.Success && group2.Success)
			{
				do
				{
					result.Objects.Add(new ResultField(group.Value, ConvertValue(culture, field.DataType, field.DateFormat, field.OutputDateFormat, group2.Value.Trim()), DocumentParser.FindColumnIndex(lineOffsets, group2.Index), field.Rectangle ?? new float[4]));
					if (start != -1)
					{
						start = match.Index + match.Length;
						match = regex.Match(text, start, end - start);
					}
					else
					{
						match = regex.Match(text, match.Index + match.Length);
					}
					group = match.Groups[1];
					group2 = match.Groups[2];
				}
				while (match.Success && group.Success && group2.Success);
				return true;
			}
			// With a single group, for example "Total: (\d+)", group 1 is the value. With no
			// groups the whole match is used.
			if (!group2.Success)
			{
				if (match.Groups.Count > 1 && match.Groups[1].Success)
				{
					group2 = match.Groups[1];
				}
				else
				{
					group2 = match.Groups[0];
				}
			}
			result.Objects.Add(new ResultField(name, ConvertValue(culture, field.DataType, field.DateFormat, field.OutputDateFormat, group2.Value.Trim()), DocumentParser.FindColumnIndex(lineOffsets, group2.Index), field.Rectangle ?? new float[4]));
			return true;
		}

		/// <summary>
		/// Keys are upper-cased. Because OrderedDictionary.Add throws on duplicates, two headers
		/// that differ only in case raise an ArgumentException. Variables is filled in header
		/// order, so when a value's %NAME% references are evaluated, it holds only the entries
		/// added before that one.
		/// </summary>
		private Dictionary<string, string> NormalizeHeaders(OrderedDictionary headers)
		{
			DocumentParser.HeaderNormalizer normalizer = new DocumentParser.HeaderNormalizer();
			normalizer.Variables = new OrderedDictionary();
			normalizer.Owner = this;
			if (headers != null)
			{
				foreach (DictionaryEntry dictionaryEntry in headers)
				{
					string key = dictionaryEntry.Key.ToString().ToUpper();
					string text = (string)dictionaryEntry.Value;
					text = Regex.Replace(text, "(%(?<GROUP>.+?)%)", normalizer.Evaluator ?? (normalizer.Evaluator = new MatchEvaluator(normalizer.EvaluateVariable)));
					normalizer.Variables.Add(key, text);
				}
			}
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			foreach (object obj in normalizer.Variables)
			{
				DictionaryEntry dictionaryEntry2 = (DictionaryEntry)obj;
				dictionary[(string)dictionaryEntry2.Key] = (string)dictionaryEntry2.Value;
			}
			return dictionary;
		}

		internal static string PrepareExpression(string expression, bool isRegex, Dictionary<string, string> macros, CultureInfo culture, DocumentParser.LogHandler logger)
		{
			DocumentParser.ExpressionContext context = new DocumentParser.ExpressionContext();
			context.Macros = macros;
			context.Logger = logger;
			context.Culture = culture;
			if (string.IsNullOrEmpty(expression))
			{
				return null;
			}
			if (!isRegex)
			{
				// The evaluator delegate is created once and cached in a static field for later
				// calls.
				expression = Regex.Replace(expression, "(%(?<GROUP>.+?)%)", DocumentParser.DelegateCache.ReplaceEvaluator ?? (DocumentParser.DelegateCache.ReplaceEvaluator = new MatchEvaluator(DocumentParser.DelegateCache.Instance.ReplaceMatch)));
			}
			if (context.Macros != null)
			{
				expression = Regex.Replace(expression, "(@(?<GROUP>.+?)@)", new MatchEvaluator(context.ReplaceMacro));
			}
			expression = Regex.Replace(expression, "(≡(?<GROUP>.+?)≡)", new MatchEvaluator(context.FormatNumberMacro));
			return expression;
		}

		private static string ReplaceSpecialCharacters(string text)
		{
			StringBuilder stringBuilder = new StringBuilder(text);
			stringBuilder.Replace("♠", "[").Replace("♣", "]").Replace("♣", ")").Replace("♦", "(").Replace("Â¦", "[").Replace("Â¦", "]").Replace("Â¦", "*").Replace("¦", "[").Replace("Â", "]").Replace("â", ".").Replace("♠", "[").Replace("♣", "]").Replace("♦", "^").Replace("Â", "{");
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Returns the index of the first offset greater than position, or -1 if none is. With
		/// offsets {10, 25, 40}, position 12 gives 1, position 5 gives 0 and position 40 gives -1.
		/// </summary>
		private static int FindColumnIndex(int[] offsets, int position)
		{
			int index = 0;
			while (index < offsets.Length)
			{
				if (position < offsets[index])
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// The layout search state is cleared first so each lookup starts from the first match on
		/// the page. With no minTop, the first match is returned. Otherwise the matches are walked
		/// in turn and the first whose top is strictly greater than minTop is returned, or null if
		/// none qualifies.
		/// </summary>
		private Block LocateRegion(int page, string pattern, float minTop = float.NaN)
		{
			this.PageLayout.Clear();
			if (!this.PageLayout.FindLocation(page, pattern, RegexOptions.Multiline))
			{
				return null;
			}
			if (float.IsNaN(minTop))
			{
				return this.PageLayout.CurrentPage;
			}
			do
			{
				RectangleF rectangleF = this.PageLayout.CurrentPage.Bounds;
				if (rectangleF.Top > minTop)
				{
					return this.PageLayout.CurrentPage;
				}
			}
			while (this.PageLayout.FindNextLocation());
			return null;
		}

		private RegionCollection GetPage(int page)
		{
			return this.fallbackReader.ExtractPages(page);
		}

		/// <summary>
		/// Each call reconfigures the shared scanner before reading, so settings from a previous
		/// call do not carry over into the area choice. An empty area scans the whole page.
		/// Otherwise each coordinate is multiplied by 300/72 and truncated, so an X of 72 becomes
		/// 300.
		/// </summary>
		private string ReadBarcode(int page, string barcodeTypes, RectangleF area)
		{
			if (area.IsEmpty)
			{
				this.barcodeScanner.ScanArea = ScanAreaType.WholePage;
			}
			else
			{
				this.barcodeScanner.ScanArea = default(ScanAreaType);
				int x = (int)(area.X * 300f / 72f);
				int y = (int)(area.Y * 300f / 72f);
				int width = (int)(area.Width * 300f / 72f);
				int height = (int)(area.Height * 300f / 72f);
				this.barcodeScanner.ScanRectangle = new Rectangle(x, y, width, height);
			}
			this.barcodeScanner.Orientation = OrientationType.HorizontalAndVertical;
			// Only one barcode is requested. The first found value is returned, or an empty string
			// when nothing is detected.
			this.barcodeScanner.BarcodesPerPage = 1;
			this.barcodeScanner.BarcodeTypes = BarcodeTypeSelector.FromString(barcodeTypes);
			this.barcodeScanner.ReadPage(page, 1);
			if (this.barcodeScanner.FoundBarcodes.Length != 0)
			{
				return this.barcodeScanner.FoundBarcodes[0].Value;
			}
			return string.Empty;
		}
	}
}
