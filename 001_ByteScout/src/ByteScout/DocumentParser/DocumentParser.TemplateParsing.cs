/*
 * Runs each parsing template, in sorted order, against the loaded document and returns the results
 * of the first template that is not skipped by its detection keywords. For each template it
 * resolves culture, OCR language, mode, resolution and filters. It obtains the whole-document text
 * and caches it in Annotation, so later templates with the same OCR language reuse it, then splits
 * that text into pieces at DocumentStart matches. Each piece becomes one ParsingResult, filled by
 * walking the template's objects in order: fields come from page rectangles, table cells,
 * keyword-relative lines or expressions, and tables come from auto-detection, start/end/row
 * expressions or page bounds. Fields that name CoalesceWith can replace or yield to an earlier
 * result of that name, so object order matters.
 */
using Bytescout.PDFExtractor;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ByteScout.DocumentParser
{
	public partial class DocumentParser : IDisposable
	{
		/// <summary>
		/// Returns null when no template passes its keyword check, or as soon as a template's
		/// culture resolves to a neutral culture; otherwise returns the array for the first passing
		/// template, one entry per document piece.
		/// </summary>
		private ParsingResult[] ParseTemplates()
		{
			// Sorting fixes the order templates are tried in, and so which one wins when several
			// would match.
			parserCore.Sort();
			int pageCount = PageLayout.Count();
			// Annotation caches the recognized whole-document text across templates; clearing it
			// here forces fresh recognition for the first template of each call.
			Annotation = null;
			FilterPatternCache.Clear();

			// Started once for all templates, so each result's Elapsed also counts time spent on
			// earlier, skipped templates.
			Stopwatch swGlobal = Stopwatch.StartNew();
			foreach (Template template in parserCore)
			{
				currentTemplate = template;

				string templateCulture = null;
				var templateMacros = NormalizeHeaders(template.TemplateMacros);

				if (!string.IsNullOrEmpty(template.Culture))
				{
					templateCulture = template.Culture;
				}

				// resolve culture
				CultureInfo culture = null;
				if (!string.IsNullOrEmpty(templateCulture))
				{
					try
					{
						// System.Globalization.CultureInfo.GetCultureInfo can throw the following exceptions:
						// System.ArgumentException:
						//    name is longer than MaxCultureNameLength.
						// System.ArgumentNullException:
						//     name is null.
						// System.Globalization.CultureNotFoundException:
						//     name is not a valid culture name.
						culture = System.Globalization.CultureInfo.GetCultureInfo(templateCulture);
					}
					catch { }
				}
				// An empty, missing or unrecognized culture name falls back to en-US, and this
				// culture is what ConvertValue and PrepareExpression receive.
				if (culture == null)
				{
					culture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
				}

				// A neutral name such as a bare language code resolves without error but is
				// rejected here, ending the whole parse with null rather than trying the next
				// template.
				if (culture.IsNeutralCulture)
				{
					Log("Failed to use template '" + culture.Name + "': invalid culture");
					return null;
				}

				// The template's OcrLanguage overrides the parser-wide OCRLanguage only when it is
				// non-empty.
				var readyOcrLanguage = OCRLanguage;
				if (template.Options != null && !string.IsNullOrEmpty(template.Options.OcrLanguage))
				{
					readyOcrLanguage = template.Options.OcrLanguage;
				}

				// sourcePath holds the language the cached text was recognized with; a different
				// language clears Annotation so the text is recognized again below.
				if (sourcePath != readyOcrLanguage)
				{
					sourcePath = readyOcrLanguage;
					Annotation = null;
				}

				Bytescout.PDFExtractor.OCRMode? readyOcrMode = null;
				// Matching is case-insensitive, several spellings map to the same mode, and an
				// empty or unlisted value leaves the mode null.
				switch ((template.Options?.OcrMode ?? "").ToLower())
				{
					case "auto":
						readyOcrMode = Bytescout.PDFExtractor.OCRMode.Auto;
						break;
					case "imageandvectoronly":
						readyOcrMode = Bytescout.PDFExtractor.OCRMode.TextFromImagesAndVectorsOnly;
						break;
					case "imageandvectoronlyrepairfonts":
						readyOcrMode = Bytescout.PDFExtractor.OCRMode.TextFromImagesAndVectorsAndRepairedFonts;
						break;
					case "imageandvectoronlyandrepairfonts":
						readyOcrMode = Bytescout.PDFExtractor.OCRMode.TextFromImagesAndVectorsAndRepairedFonts;
						break;
					case "imageandrepairfonts":
						readyOcrMode = Bytescout.PDFExtractor.OCRMode.TextFromRepairedFontsOnly;
						break;
					case "imagefontrepair":
						readyOcrMode = Bytescout.PDFExtractor.OCRMode.TextFromImagesAndVectorsAndFonts;
						break;
					case "imageandrepairedfonts":
						readyOcrMode = Bytescout.PDFExtractor.OCRMode.TextFromImagesAndRepairedFonts;
						break;
					case "imageandfonts":
						readyOcrMode = Bytescout.PDFExtractor.OCRMode.TextFromImagesAndFonts;
						break;
					case "imageonly":
						readyOcrMode = Bytescout.PDFExtractor.OCRMode.TextFromImagesOnly;
						break;
					case "vectoronly":
						readyOcrMode = Bytescout.PDFExtractor.OCRMode.TextFromVectorsOnly;
						break;
					case "textfromimagesandvectors":
						readyOcrMode = Bytescout.PDFExtractor.OCRMode.TextFromImagesAndVectorsOnly;
						break;
					case "textfromvectorsandrepairfonts":
						readyOcrMode = Bytescout.PDFExtractor.OCRMode.TextFromVectorsAndRepairedFonts;
						break;
					case "textfromvectorsandfonts":
						readyOcrMode = Bytescout.PDFExtractor.OCRMode.TextFromVectorsAndFonts;
						break;
				}

				// Zero, whether from missing options or an explicit 0, is passed through unchanged
				// to the recognition calls.
				int readyOcrResolution = 0;
				if (template.Options != null && template.Options.OcrResolution != 0)
				{
					readyOcrResolution = template.Options.OcrResolution;
				}

				var readOcrPreprocessingFilters = ParseFilters(template.Options?.OcrImageFilters);

				// init global text filters
				PageLayout.ClearFilters(); altReader.ClearFilters();
				// Filters were just cleared on both readers, so each template's global text
				// filters replace the previous template's rather than stacking; entries with empty
				// expressions are ignored.
				if (template.Options != null && template.Options.GlobalTextFilters != null)
				{
					foreach (TemplateGlobalTextFilterProperty textFilter in template.Options.GlobalTextFilters)
					{
						if (!string.IsNullOrEmpty(textFilter.Expression))
						{
							PageLayout.AddPatternFilter(textFilter.Expression, true, textFilter.Regex);
							altReader.AddPatternFilter(textFilter.Expression, true, textFilter.Regex);
						}
					}
				}

				#region [ Page/doc-level text building ]

				// obtain text from each doc page (or from page text cache)
				string pageText = Annotation;
				// Recognition runs only when no cached text survived the checks above.
				if (pageText == null)
				{
					// pseudo-graphical
					bool pseudographical = true;
					// The template is treated as pseudographical, and whole-document recognition
					// skipped, only when it has no keywords, no DocumentStart, every field is
					// static or has a rectangle, and every table passes HasValidTableBounds.
					if (pseudographical && template.DetectionRules.Keywords.Count > 0)
					{
						pseudographical = false;
					}
					if (pseudographical && !string.IsNullOrEmpty(template.DocumentStart))
					{
						pseudographical = false;
					}
					if (pseudographical)
					{
						foreach (TemplateObject obj in template.Objects)
						{
							if (obj.ObjectType == TemplateObjectType.field)
							{
								if (obj.FieldProperties.Rectangle == null 
									&& obj.FieldProperties.FieldType != TemplateFieldType.@static) // only rectangle 
								{ 
									pseudographical = false;
								}
							}
							else
							{
								if (!HasValidTableBounds(obj))
								{
									pseudographical = false;
								}
							}
						}
					}

					// Whitelist and blacklist fall back to their allow/deny counterparts when
					// null; -1 requests text for the whole document.
					pageText = (pseudographical) ? string.Empty : RecognizeText(-1, readyOcrMode, readyOcrResolution, readyOcrLanguage, template.Options?.OcrWhiteList ?? template.Options?.OcrAllowList, template.Options?.OcrBlackList ?? template.Options?.OcrDenyList, readOcrPreprocessingFilters);

					cacheState.ReportUsage(pageCount);
					cacheState.WaitForRetry(0L);
				}
				
				Annotation = pageText;

				// macrosPage marks page boundaries in the text; indexesPages collects the
				// character offset of each match so FindColumnIndex can turn a text offset into
				// the page index used below.
				MatchCollection mcPages = Regex.Matches(pageText, macrosPage, RegexOptions.Multiline);
				int[] indexesPages;
				if (mcPages.Count > 0)
				{
					indexesPages = new int[mcPages.Count];

					for (int i = 0; i < mcPages.Count; i++)
					{
						indexesPages[i] = mcPages[i].Index;
					}
				}
				else
				{
					// Without any page marks the array holds one entry, the last character offset;
					// for the empty text of a pseudographical template that is -1.
					indexesPages = new int[1]{ pageText.Length - 1 };
				}
			
				#endregion
				
				// Every keyword must occur in the text (ordinal, case-sensitive Contains); a
				// failing template is skipped, but the recognized text stays cached for the next
				// one.
				if (template.DetectionRules?.Keywords?.Count > 0 && !template.DetectionRules.Keywords.TrueForAll(keyword => pageText.Contains(keyword)))
				{
					continue;
				}
				
				#region [ Break text for pieces by DocumentStart marks ]
				
				// Defaults describe a single piece starting at offset 0 with page offset 0, used
				// when DocumentStart is null or never matches.
				int[] indexes = new int[1];
				int[] increments = new int[1];

				if (template.DocumentStart != null)
				{
					// Each DocumentStart match opens a new piece, and its page offset comes from
					// where the match falls among the page marks.
					MatchCollection mcDocumentStart = Regex.Matches(pageText, PrepareExpression(template.DocumentStart, true, templateMacros, culture, Log), RegexOptions.Multiline);
					if (mcDocumentStart.Count > 0)
					{
						indexes = new int[mcDocumentStart.Count];
						increments = new int[mcDocumentStart.Count];

						for (int i = 0; i < mcDocumentStart.Count; i++)
						{
							indexes[i] = mcDocumentStart[i].Index;
							increments[i] = FindColumnIndex(indexesPages, mcDocumentStart[i].Index);
						}
					}
				}

				#endregion

				// going throw each text pieces - each piece - one response group
				ParsingResult[] allResults = new ParsingResult[indexes.Length];
				// Example: starts at 0, 500 and 1200 in 2000 characters give pieces 0–500,
				// 500–1200 and 1200–2000, each producing its own ParsingResult; text before the
				// first match belongs to no piece.
				for (int resultIndex = 0; resultIndex < indexes.Length; resultIndex++)
				{
					allResults[resultIndex] = new ParsingResult { TemplateName = template.TemplateName, TemplateVersion = template.TemplateVersion };
					allResults[resultIndex].Objects = new List<ResultObject>();
					
					int docStartIndex = indexes[resultIndex];
					int docEndIndex = (resultIndex < indexes.Length - 1) ? indexes[resultIndex + 1] : pageText.Length;
					int inc = increments[resultIndex];
					// incNext is the page where the next piece starts, or the last page for the
					// final piece; it serves as the last page (-2) and as the end page of repeated
					// and table reads.
					int incNext = (resultIndex < increments.Length - 1) ? increments[resultIndex + 1] : (pageCount - 1);
					
					SearchOffset = -1;

					int resId = 0;
					foreach (TemplateObject tObj in template.Objects)
					{
						string name = tObj.Name;
						TemplateObjectType tObjType = tObj.ObjectType;
						resId++;

						switch (tObjType)
						{
							case TemplateObjectType.field:

								#region [ Field ]

								TemplateFieldProperties field = tObj.FieldProperties;

								bool found = true;

								// Unknown field types default to macros; the assignment changes
								// the template object itself, so later runs see macros too.
								if (field.FieldType == TemplateFieldType.unknown)
								{
									field.FieldType = TemplateFieldType.macros;
								}

								// Static fields emit their Expression verbatim, with no page or
								// rectangle.
								if (field.FieldType == TemplateFieldType.@static) // static text field
								{
									allResults[resultIndex].Objects.Add(new ResultField(name, field.Expression));
								}

								else if (field.FieldType == TemplateFieldType.rectangle)
								{

									if (field.Rectangle == null)
									{
										Log("Failed to get value of the '" + name + "': rectangle is not set");
										found = false;
									}
									else
									{
										// Extract from a specific page or from all pages in a row
										int pageIndex = 0;
										// PageIndex -2 means the piece's last page, other negative
										// values fall back to the piece's first page, and
										// non-negative values count from it; e.g. inc 3 and
										// PageIndex 1 read page 4.
										if (field.PageIndex == -2) // last page
										{
											pageIndex = incNext;
										}
										else
										{
											pageIndex = inc + ((field.PageIndex >= 0) ? field.PageIndex : 0);
										}

										bool isRepeat = (field.Repeat != null);
										int repeatTimes = 1;

										int pageFrom = pageIndex;
										int pageTo = pageIndex;
										int itemIndex = 0; // for naming response items - adding index 1 2 3

										// Times sets how many rectangles are read per page, each
										// shifted down by StepY; ForEveryPage extends the read
										// from pageIndex through incNext.
										if (isRepeat)
										{
											repeatTimes = field.Repeat.Times;
													
											if (field.Repeat.ForEveryPage)
											{
												pageTo = incNext;
											}
										}

										// The do-while makes at least one pass, covering the
										// single-page case where pageFrom equals pageTo.
										do
										{
											// get step
											float yStep = (field.Repeat?.StepY ?? 0);

											// get further pages offset
											float pageOffset = 0;
											// FurtherPagesOffsetY applies only on pages after the
											// first one read, shifting the rectangle's Y there.
											if (( field.Repeat?.FurtherPagesOffsetY == null || field.Repeat?.FurtherPagesOffsetY != 0 )
												&& pageFrom > pageIndex)
											{
												pageOffset = field.Repeat.FurtherPagesOffsetY;
											}

											// values for each cycle
											for (int cycle = 0; cycle < repeatTimes; cycle++)
											{
												string cycleResult = "", macros = field.Expression;

												// An "allpages:" prefix (nine characters, matched
												// case-insensitively) passes the rest of the
												// expression to ReadBarcode over the area; macros is
												// then cleared so the barcode result is stored
												// directly below.
												if (!string.IsNullOrEmpty(macros) && macros.StartsWith("allpages:", StringComparison.OrdinalIgnoreCase))
												{
													string prefExpr = macros.Substring(9).TrimStart();

													// Rectangle is read as x, y, width, height; e.g. y
													// 100, StepY 20 and cycle 2 give 140, plus any
													// further-pages offset.
													RectangleF area = new RectangleF(field.Rectangle[0], pageOffset + field.Rectangle[1] + yStep * cycle,
														field.Rectangle[2], field.Rectangle[3]);

													cycleResult = ReadBarcode(pageFrom, prefExpr, area);

													macros = null;
												}
												else
												{
													float x = field.Rectangle[0];
													float y = pageOffset + field.Rectangle[1] + yStep * cycle;
													float w = field.Rectangle[2];
													float h = field.Rectangle[3];

													int p = pageFrom;

													var r = RecognizeTextInArea(x, y, w, h, p, readyOcrMode, readyOcrResolution, readyOcrLanguage, template.Options?.OcrWhiteList ?? template.Options?.OcrAllowList, template.Options?.OcrBlackList ?? template.Options?.OcrDenyList, readOcrPreprocessingFilters, field.OcrSegmentationModeOverride).Trim();

													cycleResult = r;
												}
													
												// build answer name
												var answerName = name;
												// Repeated fields are numbered from 1 across all
												// cycles and pages, e.g. Times 2 over 3 pages yields
												// name(1) through name(6).
												if (isRepeat)
												{
													answerName = string.Format("{0}({1})", name, itemIndex + 1);
												}

												// With no expression left, the area text is
												// converted and stored as-is; otherwise
												// TryExtractField applies the expression to the area
												// text with -1 bounds.
												if (string.IsNullOrEmpty(macros))
												{
													// If an earlier result named CoalesceWith exists and
													// is empty, it is removed and this value takes its
													// name; if it has a value, this cycle adds nothing
													// and skips itemIndex++; if it is absent, the value
													// keeps its own name.
													if (!string.IsNullOrEmpty(field.CoalesceWith))
													{
														int idx = allResults[resultIndex].Objects.FindIndex(resultObject => resultObject.Name == field.CoalesceWith);
														if (idx != -1)
														{
															if (Convert.ToString(((ResultField)allResults[resultIndex].Objects[idx]).Value).Length <= 0)
															{
																allResults[resultIndex].Objects.RemoveAt(idx);
																answerName = field.CoalesceWith;
															}
															else
															{
																continue; // key exists and has a value, proceeding with next key
															}
														}
													}

													allResults[resultIndex].Objects.Add(new ResultField(
														answerName, 
														ConvertValue(culture, field.DataType, field.DateFormat, field.OutputDateFormat, cycleResult), 
														pageFrom, 
														field.Rectangle));
												}
												else
												{
													found = TryExtractField(field, answerName, cycleResult, -1, -1, culture, indexesPages, templateMacros, allResults[resultIndex]);
												}
												itemIndex++;
											} // cycles

											pageFrom += 1;

										} while (pageFrom <= pageTo);

									}
								}

								else if (field.FieldType == TemplateFieldType.structure) // structure  
								{
									if (field.StructureCoordinates == null)
									{
										Log("Failed to get value of the '" + name + "': point coordinates is not set");
										found = false;
									}
									else
									{
										// Structure fields read a page directly: -2 is the
										// document's last page and other values are used as they
										// stand, without the piece's page offset.
										int page = (field.PageIndex == -2) ? pageCount - 1 : field.PageIndex ;
										
										RectangleF area = RectangleF.Empty;
										int p = page;

										// An empty area passes the whole page to ReadTable; the
										// result is indexed by row (Y) then column (X).
										var data = ReadTable(area, null, p, null, readyOcrMode, readyOcrResolution, readyOcrLanguage, template.Options?.OcrWhiteList ?? template.Options?.OcrAllowList, template.Options?.OcrBlackList ?? template.Options?.OcrDenyList, readOcrPreprocessingFilters);

										// Coordinates beyond the table's rows, or beyond the
										// chosen row's cells, log an error and lead to the empty
										// placeholder below.
										if (field.StructureCoordinates.Y >= data.Length 
											|| field.StructureCoordinates.X >= data[field.StructureCoordinates.Y].Length)
										{
											Log("Failed to get value of the '" + name + "': wrong indexes");
											found = false;
										}
										else
										{
											var result = data[field.StructureCoordinates.Y][field.StructureCoordinates.X]?.Trim();

											allResults[resultIndex].Objects.Add(new ResultField(
												name,
												ConvertValue(culture, field.DataType, field.DateFormat, field.OutputDateFormat, result), 
												page, 
												field.Rectangle ?? new float[4]));
										}
									}

								}
								else if (field.FieldType == TemplateFieldType.direction) // direction
								{
									if (string.IsNullOrEmpty(field.Expression))
									{
										if (!found)
										{
											Log("Failed to get value of the '" + name + "': expression is not set");
										}

										found = false;
									}
									else
									{
										if (field.KeywordOrdinalNumber < 1)
										{
											Log("Failed to get value of the '" + name + "': ordinal number of the keyword occurrence is lower than 1");
											found = false; // wrong ordinal number of the keyword occurrence
										}
										else
										{
											if (field.ValueOrdinalNumber < 1)
											{
												Log("Failed to get value of the '" + name + "': value ordinal number is lower than 1");
												found = false;
											}
											else
											{
												// Direction fields find the KeywordOrdinalNumber-th
												// key match within the piece, then the
												// ValueOrdinalNumber-th match of notEmptyLineRegex
												// after the key's end; e.g. 2 and 1 take the first
												// match after the key's second occurrence.
												string expression = ReplaceSpecialCharacters(field.Expression);
												int keyOccurrence = Math.Max(1, field.KeywordOrdinalNumber);
												int valueOccurrence = Math.Max(1, field.ValueOrdinalNumber);

												Regex keyRegex = new Regex(expression, RegexOptions.Multiline);
												Match keyMatch = FindNthMatch(keyOccurrence, keyRegex, pageText, docStartIndex, docEndIndex);

												if (keyMatch == null) // key or occurrence of this key is not found
												{
													Log(string.Format(CultureInfo.InvariantCulture, "Failed to get value of the '{0}': key '{1}' is not found", name, keyOccurrence));
													found = false;
												}
												else
												{
													Regex valueRegex = new Regex(notEmptyLineRegex, RegexOptions.Multiline);
													Match valueMatch = FindNthMatch(valueOccurrence, valueRegex, pageText, keyMatch.Index + keyMatch.Length, docEndIndex);

													if (valueMatch == null) // value after key is not found
													{
														Log(string.Format(CultureInfo.InvariantCulture, "Failed to get value of the '{0}': value after key '{1}' is not found", name, valueOccurrence));
														found = false;
													}
													else
													{
														// Same coalescing rule as for rectangles, except
														// that a filled target skips to the next template
														// object, so no empty placeholder is added either.
														if (!string.IsNullOrEmpty(field.CoalesceWith))
														{
															int idx = allResults[resultIndex].Objects.FindIndex(resultObject => resultObject.Name == field.CoalesceWith);
															if (idx != -1)
															{
																if (Convert.ToString(((ResultField)allResults[resultIndex].Objects[idx]).Value).Length <= 0)
																{
																	allResults[resultIndex].Objects.RemoveAt(idx);
																	name = field.CoalesceWith;
																}
																else
																{
																	continue; // key exists and has a value, proceeding with next key
																}
															}
														}

														// The page comes from the value's own text offset,
														// not from the piece's start.
														allResults[resultIndex].Objects.Add(new ResultField(
															name, 
															ConvertValue(culture, field.DataType, field.DateFormat, field.OutputDateFormat, valueMatch.Value.Trim()), 
															FindColumnIndex(indexesPages, valueMatch.Index), 
															field.Rectangle ?? new float[4]));
													}
												}
											}
										}
									}
								}

								else if (field.FieldType == TemplateFieldType.macros || field.FieldType == TemplateFieldType.regex)
								{
									// Macros and regex fields search only the piece's character
									// range of the full text.
									found = TryExtractField(field, name, pageText, docStartIndex, docEndIndex, culture, indexesPages, templateMacros, allResults[resultIndex]);
								}

								// A failed field still yields an empty entry under its name,
								// unless it coalesces with another name.
								if (!found && string.IsNullOrEmpty(field.CoalesceWith))
								{
									allResults[resultIndex].Objects.Add(new ResultField (name, ""));
								}

								#endregion

								break;

							case TemplateObjectType.table:
								
								#region [ Table ]
								
								TemplateTableProperties tableProps = tObj.TableProperties;
								
								// Auto-detection wins when TableIndex is non-negative; otherwise
								// all three of Start, End and Row expressions select text-based
								// parsing, and anything else reads the table from page bounds with
								// OCR.
								List<ResultObject> tableResult = null;
								
								// if auto -> ignore start/end/row
								if (tableProps.AutoDetection != null && tableProps.AutoDetection.TableIndex >= 0)
								{
									tableResult = ExtractDetectedTables(tableProps, name, inc, incNext, culture, templateMacros);
								}
								else if (tableProps.Start?.Expression != null
										 && tableProps.End?.Expression != null
										 && tableProps.Row?.Expression != null)
								{
									tableResult = ParseTable(tableProps, name, pageText, docStartIndex, docEndIndex, culture, indexesPages, templateMacros);
								}
								else
								{
									tableResult = ExtractBoundedTable(
										tableProps, 
										name, 
										inc, incNext, 
										readyOcrMode, 
										readyOcrResolution, 
										readyOcrLanguage, 
										template.Options?.OcrWhiteList ?? template.Options?.OcrAllowList, 
										template.Options?.OcrBlackList ?? template.Options?.OcrDenyList, 
										readOcrPreprocessingFilters,
										culture,
										templateMacros);
								}

								// A null result adds nothing, not even an empty entry.
								if (tableResult != null)
								{
									allResults[resultIndex].Objects.AddRange(tableResult);
								}
								break;
								#endregion
						}
					} // for each template object
					
					// Timestamp is local time written as fourteen digits, year through second,
					// using the invariant culture.
					if (GenerateTimestamp)
					{
						DateTime now = DateTime.Now;
						allResults[resultIndex].Elapsed = swGlobal.Elapsed.TotalSeconds;
						allResults[resultIndex].Timestamp = String.Format(CultureInfo.InvariantCulture, "{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
					}
				}
				// The first template that passes the keyword check ends the loop, and the
				// remaining templates are not tried.
				return allResults;
			}

			return null;
		}
	}
}
