/*
 * Turns a PDF page's content into an ordered list of TextSegment results for text runs, painted
 * paths, images and form contents. ProcessPage and ProcessPageWithContext join the page's decoded
 * /Contents streams and load its fonts, XObjects, colour space names and ExtGState, pattern and
 * shading tables. They then build a ContentInterpreter and call ProcessOperators. ProcessOperators
 * pulls one command at a time from ReadCommand and either passes it to the interpreter or handles
 * colour spaces, marked content, text objects and XObjects itself. Form XObjects go back through
 * ProcessOperators with their own interpreter. ReadCommand and ProcessOperators share the
 * inTextObject and inline-image fields, which carry state from one read to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using PDFCore.Font;
using PDFCore.Rendering;

/// <summary>
/// Keeps the page geometry that it passes unchanged to every ContentInterpreter it creates, both
/// for the page and for each form XObject. It also keeps the fonts, XObjects and colour space names
/// that ProcessPageWithContext loads for the current page.
/// </summary>
internal class ContentStreamProcessor
{
	/// <summary>
	/// Copied into the page interpreter's IsRotated property by ProcessPageWithContext; the
	/// interpreters created for form XObjects in ProcessXObject do not receive it.
	/// </summary>
	public bool ShouldUseCache;

	private string fontDirectory;

	/// <summary>
	/// Copied into the page interpreter's RenderEnabled property.
	/// </summary>
	private bool renderEnabled;

	/// <summary>
	/// Set by ReadCommand when it reads BT and cleared by ProcessOperators once the text object's
	/// loop ends. While it is set, ReadCommand tries the text-object operator list instead of the
	/// general one.
	/// </summary>
	private bool inTextObject;

	/// <summary>
	/// Entries built by GetColorSpaceNames, each a resource key followed by its resolved name or
	/// definition. ProcessOperators looks a key up by prefix. It is also the fallback list for
	/// forms that have no colour space resources.
	/// </summary>
	private List<string> colorSpaces;

	/// <summary>
	/// Page fonts keyed by normalized resource name; form XObjects without their own resources fall
	/// back to this map.
	/// </summary>
	private Dictionary<string, PdfFont> fonts;

	/// <summary>
	/// Image XObjects of the current page, found by name in ProcessXObject after the forms have
	/// been searched.
	/// </summary>
	private List<PdfStream> images;

	/// <summary>
	/// Form XObjects of the current page, searched first by name when a Do command is handled.
	/// </summary>
	private List<PdfStream> forms;

	/// <summary>
	/// Passed to every interpreter and to ToDeviceMatrix when image segments are built.
	/// </summary>
	private int rotation;

	private double pageWidth;

	private double pageHeight;

	private double boxLeft;

	private double boxBottom;

	private double boxRight;

	private double boxTop;

	private double originY;

	private double originX;

	private double viewWidth;

	private double viewHeight;

	/// <summary>
	/// Inline image handed over from ReadCommand: ReadCommand stores the parsed image here and sets
	/// hasInlineImage. The next pass of the ProcessOperators loop turns it into a segment and
	/// clears the flag.
	/// </summary>
	private PdfStream inlineImage;

	private bool hasInlineImage;

	internal bool isClipped;

	/// <summary>
	/// The interpreter built by the first ProcessPageWithContext call on this instance; later calls
	/// whose interpreter has no ExtGState table borrow the table from it.
	/// </summary>
	internal ContentInterpreter rootContext;

	/// <summary>
	/// Copied into the page interpreter's IgnoreText property.
	/// </summary>
	internal bool extractText;

	/// <summary>
	/// Invoked by AddSegment with the running segment count each time the count reaches a multiple
	/// of 100.
	/// </summary>
	public ContentStreamProcessor.ProgressCallback progressCallback;

	/// <summary>
	/// Command types that ProcessOperators, outside a text object, hands straight to
	/// ContentInterpreter.ProcessCommand.
	/// </summary>
	private UniqueSet<EntryKind> graphicsOperators;

	/// <summary>
	/// Copied into the page interpreter's StrictMode property.
	/// </summary>
	internal bool strictMode;

	/// <summary>
	/// Running count of inline images; it is appended to each inline image segment's name so the
	/// names differ within this instance.
	/// </summary>
	private int inlineImageCount;

	public Dictionary<string, PdfFont> Fonts
	{
		get
		{
			return this.fonts;
		}
	}

	public double ScaleX = 1.0;

	public double ScaleY = 1.0;

	/// <summary>
	/// When true, a form XObject that has a /Group entry and is painted while a soft mask is active
	/// goes to the GroupRenderer instead of being interpreted inline.
	/// </summary>
	public bool RenderGroups = true;

	/// <summary>
	/// Only stores the geometry and fills graphicsOperators; no document data is read until
	/// ProcessPageWithContext runs.
	/// </summary>
	public ContentStreamProcessor(string fontDirectory, bool renderEnabled, int rotation, double pageWidth, double pageHeight, double originX, double boxLeft, double boxBottom, double boxRight, double boxTop, double viewWidth, double viewHeight, double originY, bool strictMode = false)
	{
		this.originY = originY;
		this.originX = originX;
		this.viewWidth = viewWidth;
		this.viewHeight = viewHeight;
		this.boxLeft = boxLeft;
		this.boxBottom = boxBottom;
		this.boxRight = boxRight;
		this.boxTop = boxTop;
		this.rotation = rotation;
		this.pageWidth = pageWidth;
		this.pageHeight = pageHeight;
		this.renderEnabled = renderEnabled;
		this.fontDirectory = fontDirectory;
		this.strictMode = strictMode;
		// Outside BT/ET, a command type that is neither in this set nor handled by a dedicated
		// branch of ProcessOperators is read and discarded. Adding a type here routes it to
		// ContentInterpreter.ProcessCommand.
		this.graphicsOperators = new UniqueSet<EntryKind>();
		this.graphicsOperators.Add(EntryKind.LineTo);
		this.graphicsOperators.Add(EntryKind.MoveTo);
		this.graphicsOperators.Add(EntryKind.ConcatMatrix);
		this.graphicsOperators.Add(EntryKind.SaveState);
		this.graphicsOperators.Add(EntryKind.RestoreState);
		this.graphicsOperators.Add(EntryKind.SetMiterLimit);
		this.graphicsOperators.Add(EntryKind.SetTextRenderMode);
		this.graphicsOperators.Add(EntryKind.SetHorizontalScaling);
		this.graphicsOperators.Add(EntryKind.SetFillColor);
		this.graphicsOperators.Add(EntryKind.SetFillColorN);
		this.graphicsOperators.Add(EntryKind.SetStrokeColor);
		this.graphicsOperators.Add(EntryKind.SetStrokeColorN);
		this.graphicsOperators.Add(EntryKind.SetFillRgb);
		this.graphicsOperators.Add(EntryKind.SetStrokeRgb);
		this.graphicsOperators.Add(EntryKind.SetFillGray);
		this.graphicsOperators.Add(EntryKind.SetStrokeGray);
		this.graphicsOperators.Add(EntryKind.SetFillCmyk);
		this.graphicsOperators.Add(EntryKind.SetStrokeCmyk);
		this.graphicsOperators.Add(EntryKind.SetLineWidth);
		this.graphicsOperators.Add(EntryKind.SetExtGState);
		this.graphicsOperators.Add(EntryKind.SetDash);
		this.graphicsOperators.Add(EntryKind.SetLineJoin);
		this.graphicsOperators.Add(EntryKind.SetLineCap);
		this.graphicsOperators.Add(EntryKind.Rectangle);
		this.graphicsOperators.Add(EntryKind.CurveTo);
		this.graphicsOperators.Add(EntryKind.CurveToInitial);
		this.graphicsOperators.Add(EntryKind.CurveToFinal);
		this.graphicsOperators.Add(EntryKind.Fill);
		this.graphicsOperators.Add(EntryKind.FillEvenOdd);
		this.graphicsOperators.Add(EntryKind.FillStroke);
		this.graphicsOperators.Add(EntryKind.CloseStroke);
		this.graphicsOperators.Add(EntryKind.Stroke);
		this.graphicsOperators.Add(EntryKind.ClosePath);
		this.graphicsOperators.Add(EntryKind.Clip);
		this.graphicsOperators.Add(EntryKind.EndPath);
		this.graphicsOperators.Add(EntryKind.CloseFillStroke);
		this.graphicsOperators.Add(EntryKind.CloseFillStrokeEvenOdd);
		this.graphicsOperators.Add(EntryKind.FillStroke);
		this.graphicsOperators.Add(EntryKind.FillStrokeEvenOdd);
		this.graphicsOperators.Add(EntryKind.ClipEvenOdd);
		this.graphicsOperators.Add(EntryKind.SetFlatness);
		this.graphicsOperators.Add(EntryKind.SetRenderingIntent);
		this.graphicsOperators.Add(EntryKind.SetGlyphWidth);
		this.graphicsOperators.Add(EntryKind.SetGlyphWidthAndBounds);
		this.graphicsOperators.Add(EntryKind.PaintShading);
		this.graphicsOperators.Add(EntryKind.SetFont);
		this.graphicsOperators.Add(EntryKind.SetWordSpacing);
	}

	/// <summary>
	/// Finds the resources that apply to page and splits its /XObject entries into form and image
	/// streams. Both output lists are always created, so callers get empty lists when there are no
	/// resources or no /XObject entry.
	/// </summary>
	public static void CollectXObjects(ref PdfDictionary page, ref PdfDocument document, out List<PdfStream> pageForms, out List<PdfStream> pageImages)
	{
		pageForms = new List<PdfStream>();
		pageImages = new List<PdfStream>();
		PdfDictionary resources = null;
		// /Resources is either an inline dictionary (text starting with '<') or an indirect
		// reference; a reference that cannot be parsed leaves resources null.
		string text = page["/Resources"];
		if (text != null)
		{
			if (PdfHelpers.StartsWithChar(text, '<'))
			{
				resources = new PdfDictionary(page["/Resources"]);
			}
			else
			{
				int num = -1;
				if (PdfHelpers.TryParseReference(text, out num))
				{
					resources = document.GetDictionary(num);
				}
			}
		}
		else if (page["/Parent"] != null)
		{
			PdfDictionary parent;
			// Resources are inherited. The loop walks up the /Parent chain and uses the first
			// ancestor that has /Resources. It stops when a node has no /Parent.
			for (string text2 = page["/Parent"]; text2 != null; text2 = parent["/Parent"])
			{
				parent = ContentStreamProcessor.GetParentDictionary(text2, ref document);
				string text3 = parent["/Resources"];
				if (text3 != null)
				{
					if (PdfHelpers.StartsWithChar(text3, '<'))
					{
						resources = new PdfDictionary(parent["/Resources"]);
						break;
					}
					int num2 = PdfHelpers.ParseReference(text3);
					resources = document.GetDictionary(num2);
					break;
				}
			}
		}
		// With no resources or no /XObject entry, both lists stay empty.
		if (resources == null || resources["/XObject"] == null)
		{
			return;
		}
		string text4 = resources["/XObject"];
		PdfDictionary xobjects;
		if (!PdfHelpers.StartsWithChar(text4, '<'))
		{
			int num3 = PdfHelpers.ParseReference(text4);
			xobjects = document.GetDictionary(num3);
		}
		else
		{
			xobjects = new PdfDictionary(text4);
		}
		// A skipNumber of -1 disables the skip check, so every entry is considered.
		ContentStreamProcessor.CollectXObjectEntries(ref document, xobjects, ref pageForms, ref pageImages, -1);
	}

	/// <summary>
	/// Each entry value is resolved as an object reference. The stream, tagged with its normalized
	/// key, is added to pageForms or pageImages according to the referenced dictionary. Entries
	/// that resolve to no dictionary, or to one that is neither a form nor an image, are ignored. A
	/// skipNumber above -1 excludes that one object number.
	/// </summary>
	private static void CollectXObjectEntries(ref PdfDocument document, PdfDictionary xobjects, ref List<PdfStream> pageForms, ref List<PdfStream> pageImages, int skipNumber)
	{
		foreach (object obj in xobjects)
		{
			DictionaryEntry dictionaryEntry = (DictionaryEntry)obj;
			int num = PdfHelpers.ParseReference((string)dictionaryEntry.Value);
			string text = PdfHelpers.NormalizeName((string)dictionaryEntry.Key);
			if (skipNumber <= -1 || skipNumber != num)
			{
				PdfDictionary dictionary = document.GetDictionary(num);
				if (dictionary != null)
				{
					if (dictionary.IsForm)
					{
						PdfStream form = document.GetStream(num);
						form.Name = text;
						pageForms.Add(form);
					}
					else if (dictionary.IsImage)
					{
						PdfStream image = document.GetStream(num);
						image.Name = text;
						pageImages.Add(image);
						// An image whose /Mask is a reference also has its mask stream collected,
						// through a one-entry dictionary keyed /Mask. Passing the image's own
						// number as skipNumber keeps the image from being added a second time if
						// the mask points back at it.
						if (dictionary["/Mask"] != null && PdfHelpers.IsReference(dictionary["/Mask"]))
						{
							PdfDictionary maskHolder = new PdfDictionary("<</Mask " + dictionary["/Mask"] + ">>");
							ContentStreamProcessor.CollectXObjectEntries(ref document, maskHolder, ref pageForms, ref pageImages, num);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Resolves a reference string to the dictionary of the object whose number ParseReference
	/// extracts.
	/// </summary>
	private static PdfDictionary GetParentDictionary(string reference, ref PdfDocument document)
	{
		int num = PdfHelpers.ParseReference(reference);
		return document.GetDictionary(num);
	}

	/// <summary>
	/// Returns null when neither the page nor its ancestors have resources, and an empty list when
	/// the resources have no /ColorSpace. Otherwise it returns one string per entry: the resource
	/// key followed by the resolved colour space name, or by the raw value when key and name
	/// coincide. Callers find key K by testing StartsWith(K + "/") or StartsWith(K + "[").
	/// </summary>
	public static List<string> GetColorSpaceNames(PdfDictionary page, PdfDocument document)
	{
		List<string> list = new List<string>();
		PdfDictionary resources = null;
		// Resources are located exactly as in CollectXObjects: the page's own /Resources, or else
		// the first ancestor that has them.
		string text = page["/Resources"];
		if (text != null)
		{
			if (PdfHelpers.StartsWithChar(text, '<'))
			{
				resources = new PdfDictionary(text);
			}
			else
			{
				int num = -1;
				if (PdfHelpers.TryParseReference(text, out num))
				{
					resources = document.GetDictionary(num);
				}
			}
		}
		else if (page["/Parent"] != null)
		{
			PdfDictionary parent;
			for (string text2 = page["/Parent"]; text2 != null; text2 = parent["/Parent"])
			{
				parent = ContentStreamProcessor.GetParentDictionary(text2, ref document);
				string text3 = parent["/Resources"];
				if (text3 != null)
				{
					if (PdfHelpers.StartsWithChar(text3, '<'))
					{
						resources = new PdfDictionary(text3);
						break;
					}
					int num2 = PdfHelpers.ParseReference(text3);
					resources = document.GetDictionary(num2);
					break;
				}
			}
		}
		if (resources == null)
		{
			return null;
		}
		if (resources["/ColorSpace"] == null)
		{
			return list;
		}
		PdfDictionary colorSpaceDictionary;
		string text4 = resources["/ColorSpace"];
		if (!PdfHelpers.StartsWithChar(text4, '<'))
		{
			int num3 = PdfHelpers.ParseReference(text4);
			colorSpaceDictionary = document.GetDictionary(num3);
		}
		else
		{
			colorSpaceDictionary = new PdfDictionary(resources["/ColorSpace"]);
		}
		foreach (object obj in colorSpaceDictionary)
		{
			DictionaryEntry dictionaryEntry = (DictionaryEntry)obj;
			string value = (string)dictionaryEntry.Value;
			string text5 = "";
			string text6 = (string)dictionaryEntry.Key;
			string[] array = value.Split(new char[]
			{
				' '
			}, StringSplitOptions.RemoveEmptyEntries);
			// A value such as "7 0 R" splits into three tokens. The referenced object's text is
			// used, or that object's /ColorSpace entry when the text is empty.
			if (array.Length == 3 && array[2] == "R")
			{
				int num4 = PdfHelpers.ParseInt(array[0]);
				PdfDictionary referenced = null;
				text5 = document.GetObjectText(num4, out referenced);
				if ((text5 == null || text5.Length == 0) && referenced.ContainsKey("/ColorSpace"))
				{
					text5 = referenced["/ColorSpace"];
				}
			}
			else if (array[0] == "[/ICCBased" && array.Length >= 4 && array[3][0] == 'R')
			{
				// An inline array such as "[/ICCBased 12 0 R]" splits into "[/ICCBased", "12", "0"
				// and "R]". The stream number is therefore the second token, and the colour space
				// comes from that stream's dictionary.
				int num5 = PdfHelpers.ParseInt(array[1]);
				text5 = PdfHelpers.GetIccColorSpace(document.GetStream(num5).Dictionary);
			}
			else if (array[0] == "[/Indexed")
			{
				// Indexed arrays are kept whole so the entry still carries the base space and
				// lookup data.
				text5 = value;
			}
			else
			{
				// Any other value is resolved through the key itself.
				text5 = (string)dictionaryEntry.Key;
			}
			// Wraps the candidate in a throwaway stream dictionary so the document's own colour
			// space resolution can be reused. A separation name, or an empty result, falls back to
			// the name extracted from the candidate.
			PdfDictionary colorSpaceHolder = new PdfDictionary("<</ColorSpace " + text5 + ">>");
			PdfStream stream = new PdfStream(0L, 0, colorSpaceHolder, null);
			string text7 = document.GetColorSpaceName(ref stream);
			text5 = PdfHelpers.ExtractColorSpaceName(text5);
			if (PdfHelpers.StartsWith(text5, "/Sep") || text7.Length == 0)
			{
				text7 = text5;
			}
			// Drops an entry only when its key equals the resolved name and that name is /CSpg or
			// /CSp. When key and name match otherwise, the raw value is appended instead of
			// repeating the name.
			if (text6 != text7 || (!(text7 == "/CSpg") && !(text7 == "/CSp")))
			{
				if (text6 == text7)
				{
					text6 += value;
				}
				else
				{
					text6 += text7;
				}
				list.Add(text6);
			}
		}
		return list;
	}

	/// <summary>
	/// Builds a map from normalized font resource names to PdfFont objects for a page, form or
	/// parent dictionary. Returns null when no resources are found, which ProcessXObject treats as
	/// a signal to use the page fonts. Fonts given by reference go through document.FontCache,
	/// keyed by object reference, so a font already cached as a PdfFont is reused instead of
	/// rebuilt.
	/// </summary>
	public static Dictionary<string, PdfFont> LoadFonts(PdfDictionary page, ref PdfDocument document, string fontDirectory)
	{
		Dictionary<string, PdfFont> dictionary = new Dictionary<string, PdfFont>();
		PdfDictionary resources = null;
		// Resources are located the same way as in CollectXObjects, including the walk up the
		// /Parent chain.
		string text = page["/Resources"];
		if (text != null)
		{
			if (PdfHelpers.StartsWithChar(text, '<'))
			{
				resources = new PdfDictionary(text);
			}
			else
			{
				int num = -1;
				if (PdfHelpers.TryParseReference(text, out num))
				{
					resources = document.GetDictionary(num);
				}
			}
		}
		else if (page["/Parent"] != null)
		{
			PdfDictionary parent;
			for (string text2 = page["/Parent"]; text2 != null; text2 = parent["/Parent"])
			{
				parent = ContentStreamProcessor.GetParentDictionary(text2, ref document);
				string text3 = parent["/Resources"];
				if (text3 != null)
				{
					if (PdfHelpers.StartsWithChar(text3, '<'))
					{
						resources = new PdfDictionary(text3);
						break;
					}
					int num2 = PdfHelpers.ParseReference(text3);
					resources = document.GetDictionary(num2);
					break;
				}
			}
		}
		if (resources == null)
		{
			return null;
		}
		if (resources["/Font"] != null)
		{
			PdfDictionary fontDictionary;
			string text4 = resources["/Font"];
			if (!PdfHelpers.StartsWithChar(text4, '<'))
			{
				int num3 = PdfHelpers.ParseReference(text4);
				fontDictionary = document.GetDictionary(num3);
			}
			else
			{
				fontDictionary = new PdfDictionary(resources["/Font"]);
			}
			foreach (object obj in fontDictionary)
			{
				DictionaryEntry dictionaryEntry = (DictionaryEntry)obj;
				string text5 = PdfHelpers.NormalizeName((string)dictionaryEntry.Key);
				// An inline font dictionary is wrapped in a stream with no data and is not cached.
				if (PdfHelpers.StartsWith((string)dictionaryEntry.Value, "<<") && PdfHelpers.EndsWith((string)dictionaryEntry.Value, ">>"))
				{
					PdfFont font = new PdfFont(new PdfStream(0L, 0, new PdfDictionary((string)dictionaryEntry.Value), null), document, fontDirectory);
					font.Name = text5;
					dictionary.Add(text5, font);
				}
				else
				{
					PdfFont font2;
					ObjectReference reference;
					if (PdfHelpers.TryParseObjectReference((string)dictionaryEntry.Value, out reference))
					{
						// A cached entry that is not a PdfFont is wrapped in a new PdfFont on
						// every call. That wrapper is not written back to the cache and is not
						// given a Name here.
						if (document.FontCache.ContainsKey(reference))
						{
							PdfStream cached = document.FontCache[reference];
							if (cached is PdfFont)
							{
								font2 = (cached as PdfFont);
							}
							else
							{
								font2 = new PdfFont(cached, document, fontDirectory);
							}
						}
						else
						{
							// Object number 0 and references that resolve to no stream are
							// skipped, so those fonts are simply absent from the map.
							if (reference.Number == 0)
							{
								continue;
							}
							PdfStream fontStream = document.ResolveStream(reference);
							if (fontStream == null)
							{
								continue;
							}
							font2 = new PdfFont(fontStream, document, fontDirectory);
							font2.Name = text5;
							document.FontCache.Add(reference, font2);
						}
						// Dictionary.Add throws if two resource keys normalize to the same name.
						dictionary.Add(text5, font2);
					}
				}
			}
		}
		// The compliance checks run only when the document requests them. Each failed rule sets
		// IsCompliant to false and adds one warning, and one font can trigger several warnings.
		if (document.CheckCompliance)
		{
			foreach (PdfFont font3 in dictionary.Values)
			{
				// A CIDFontType2 font, whether it is the font itself or its descendant, must carry
				// a CIDToGIDMap entry.
				if ((font3.Type == FontType.CIDFontType2 && !font3.Dictionary.Contains("CIDToGIDMap")) || (font3.DescendantFont != null && font3.DescendantFont.Type == FontType.CIDFontType2 && !font3.DescendantFont.Dictionary.Contains("CIDToGIDMap")))
				{
					document.IsCompliant = false;
					document.AddWarning(FontErrorMessages.MissingCidToGidMap);
				}
				// For CID-keyed fonts, reached directly or through the descendant, a font without
				// an embedded CMap stream must use /Identity-H or /Identity-V as its /Encoding. A
				// font with a CMap stream has its /WMode checked against the CMap data.
				if (font3.Type == FontType.CIDFontType0 || font3.Type == FontType.CIDFontType2 || (font3.DescendantFont != null && (font3.DescendantFont.Type == FontType.CIDFontType0 || font3.DescendantFont.Type == FontType.CIDFontType2)))
				{
					if (font3.CMapStream == null)
					{
						if (font3.Dictionary["/Encoding"] != "/Identity-H" && font3.Dictionary["/Encoding"] != "/Identity-V")
						{
							document.IsCompliant = false;
							document.AddWarning(FontErrorMessages.UnsupportedCMapEncoding);
						}
					}
					else if (font3.CMapDictionary.Contains("/WMode"))
					{
						string value = font3.CMapDictionary["/WMode"];
						string[] array = Encoding.ASCII.GetString(StreamDecoder.Decode(font3.CMapStream, document)).Split(new char[]
						{
							'\n'
						});
						for (int i = 0; i < array.Length; i++)
						{
							if (array[i].Contains("/WMode"))
							{
								// A line such as "/WMode 1 def" trims and splits into "/WMode",
								// "1" and "def", so the second token is compared with the
								// dictionary value. Every matching line is checked.
								string[] array2 = array[i].Trim().Split(new char[]
								{
									' '
								});
								if (value != array2[1])
								{
									document.IsCompliant = false;
									document.AddWarning(FontErrorMessages.WModeMismatch);
								}
							}
						}
					}
				}
				if (font3.Type == FontType.TrueType || font3.Type == FontType.CIDFontType0 || font3.Type == FontType.CIDFontType2)
				{
					// A TrueType or CID font counts as not embedded only when all of these hold:
					// neither it nor its descendant carries data, and its descriptor has no
					// /FontFile, /FontFile2 or /FontFile3. The warning names the descriptor's
					// /FontName, or else BaseFont.
					if (font3.Data == null && (font3.DescendantFont == null || font3.DescendantFont.Data == null) && (font3.FontDescriptor == null || (!font3.FontDescriptor.Contains("/FontFile") && !font3.FontDescriptor.Contains("/FontFile2") && !font3.FontDescriptor.Contains("/FontFile3"))))
					{
						document.IsCompliant = false;
						string value2;
						if (font3.FontDescriptor != null && font3.FontDescriptor.Contains("/FontName"))
						{
							value2 = font3.FontDescriptor["/FontName"];
						}
						else
						{
							value2 = font3.BaseFont;
						}
						document.AddWarning(string.Format(FontErrorMessages.FontNotEmbedded, value2));
					}
				}
				// A Type1 font that has a descriptor must list /CharSet in it.
				if (font3.Type == FontType.Type1 && font3.FontDescriptor != null && !font3.FontDescriptor.Contains("/CharSet"))
				{
					document.IsCompliant = false;
					document.AddWarning(FontErrorMessages.MissingCharSet);
				}
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Decodes every stream of the page's /Contents and concatenates them into one MemoryStream,
	/// positioned at 0 on return. For each non-empty stream it adds to ranges the object number and
	/// the start and end offsets of that stream's bytes in the buffer. For example, two streams of
	/// 300 and 200 bytes give (first, 0, 300) and (second, 300, 500). With no /Contents, the
	/// returned stream is empty.
	/// </summary>
	private MemoryStream GetContentStream(PdfDictionary page, ref PdfDocument document, ref List<GridPosition> ranges)
	{
		MemoryStream memoryStream = new MemoryStream();
		string text = page["/Contents"];
		if (text != null)
		{
			PdfStream contents = null;
			// A single reference may point to an array object rather than a stream. An object
			// without a dictionary has its raw text used as the array, and one with /ObjectAsArray
			// uses that entry. Otherwise the reference is wrapped into a one-element array.
			if (!PdfHelpers.StartsWithChar(text, '['))
			{
				int num = PdfHelpers.ParseReference(text);
				contents = document.GetStream(num);
				if (contents.Dictionary == null)
				{
					text = PdfHelpers.BytesToString(contents.Data);
					text = PdfHelpers.NormalizeWhitespace(text).Trim();
				}
				else if (contents.Dictionary["/ObjectAsArray"] != null)
				{
					text = contents.Dictionary["/ObjectAsArray"];
				}
				else
				{
					text = "[" + text + "]";
				}
			}
			foreach (IndirectRef indirectRef in PdfHelpers.ParseReferenceArray(text, document))
			{
				PdfStream part = document.GetStream(indirectRef.Reference.Number);
				// Reuses the object already fetched when an array element is that same single
				// reference.
				if (contents != null && contents.ObjectNumber == indirectRef.Reference.Number)
				{
					part = contents;
				}
				else
				{
					part = document.GetStream(indirectRef.Reference.Number);
				}
				// Streams with no data contribute neither bytes nor a range.
				if (part.Data != null && part.Data.Length != 0)
				{
					byte[] array = StreamDecoder.Decode(part, document);
					GridPosition item = new GridPosition(part.ObjectNumber, (int)memoryStream.Length, (int)(memoryStream.Length + (long)array.Length));
					ranges.Add(item);
					memoryStream.Write(array, 0, array.Length);
				}
			}
		}
		memoryStream.Seek(0L, SeekOrigin.Begin);
		return memoryStream;
	}

	/// <summary>
	/// Equivalent to ProcessPageWithContext with no starting matrix and no fill or stroke colour
	/// override.
	/// </summary>
	public List<TextSegment> ProcessPage(ref PdfDictionary page, ref PdfDocument document, bool preview, bool collectPaths, ContentStreamProcessor.GroupRenderer groupRenderer, ContentInterpreter parent = null)
	{
		return this.ProcessPageWithContext(ref page, ref document, preview, null, null, null, collectPaths, groupRenderer, parent);
	}

	/// <summary>
	/// Loads the page's content and resources into the fields, configures a fresh interpreter and
	/// runs ProcessOperators over the joined content. When not null, matrix, fillColor and
	/// strokeColor seed the interpreter; the colours are cast to System.Drawing.Color. A parent
	/// interpreter supplies its GraphicsState and ExtGState table.
	/// </summary>
	public List<TextSegment> ProcessPageWithContext(ref PdfDictionary page, ref PdfDocument document, bool preview, Matrix2 matrix, object fillColor, object strokeColor, bool collectPaths, ContentStreamProcessor.GroupRenderer groupRenderer, ContentInterpreter parent = null)
	{
		List<GridPosition> list = new List<GridPosition>();
		MemoryStream memoryStream = this.GetContentStream(page, ref document, ref list);
		this.fonts = ContentStreamProcessor.LoadFonts(page, ref document, this.fontDirectory);
		this.forms = new List<PdfStream>();
		this.images = new List<PdfStream>();
		ContentStreamProcessor.CollectXObjects(ref page, ref document, out this.forms, out this.images);
		this.colorSpaces = ContentStreamProcessor.GetColorSpaceNames(page, document);
		ContentInterpreter interpreter = new ContentInterpreter(ref document, this.fontDirectory, this.fonts, this.rotation, this.pageWidth, this.pageHeight, this.originX, this.originY, this.boxLeft, this.boxBottom, this.boxRight, this.boxTop, this.viewWidth, this.viewHeight, preview);
		interpreter.IsRotated = this.ShouldUseCache;
		interpreter.IgnoreText = this.extractText;
		interpreter.StrictMode = this.strictMode;
		interpreter.RenderEnabled = this.renderEnabled;
		if (matrix != null)
		{
			interpreter.SetCurrentMatrix(matrix);
		}
		if (parent != null)
		{
			interpreter.GraphicsState = parent.GraphicsState;
			interpreter.ExtGStates = parent.ExtGStates;
		}
		// ExtGState, Pattern and Shading tables from the page's resources replace anything taken
		// from parent. Without page /Resources, only the immediate /Parent is consulted here, not
		// the whole chain as in LoadFonts.
		if (page["/Resources"] != null)
		{
			string text = page["/Resources"];
			PdfDictionary resources = null;
			int num = 0;
			// The value counts as a reference when it splits on spaces and newlines into exactly
			// three tokens whose first is an integer, as in "14 0 R". Anything else is parsed as
			// an inline dictionary.
			if (text.Split(new char[]
			{
				' ',
				'\n'
			}).Length == 3 && PdfHelpers.TryParseInt(text.Split(new char[]
			{
				' ',
				'\n'
			})[0], ref num))
			{
				resources = document.GetDictionary(num);
			}
			else
			{
				resources = new PdfDictionary(page["/Resources"]);
			}
			if (resources["/ExtGState"] != null)
			{
				interpreter.ExtGStates = PdfHelpers.LoadResourceTable(resources["/ExtGState"], ref document);
			}
			if (resources["/Pattern"] != null)
			{
				interpreter.Patterns = PdfHelpers.LoadResourceTable(resources["/Pattern"], ref document);
			}
			if (resources["/Shading"] != null)
			{
				interpreter.Shadings = PdfHelpers.LoadResourceTable(resources["/Shading"], ref document);
			}
		}
		else if (page["/Parent"] != null)
		{
			// Only the direct parent's /Resources are read in this branch; grandparents are not
			// searched.
			int num2 = PdfHelpers.ParseReference(page["/Parent"]);
			PdfDictionary parentDictionary = document.GetDictionary(num2);
			if (parentDictionary["/Resources"] != null)
			{
				string text2 = parentDictionary["/Resources"];
				PdfDictionary parentResources = null;
				int num3 = 0;
				if (text2.Split(new char[]
				{
					' ',
					'\n'
				}).Length == 3 && PdfHelpers.TryParseInt(text2.Split(new char[]
				{
					' ',
					'\n'
				})[0], ref num3))
				{
					parentResources = document.GetDictionary(num3);
				}
				else
				{
					parentResources = new PdfDictionary(parentDictionary["/Resources"]);
				}
				if (parentResources["/ExtGState"] != null)
				{
					interpreter.ExtGStates = PdfHelpers.LoadResourceTable(parentResources["/ExtGState"], ref document);
				}
				if (parentResources["/Pattern"] != null)
				{
					interpreter.Patterns = PdfHelpers.LoadResourceTable(parentResources["/Pattern"], ref document);
				}
				if (parentResources["/Shading"] != null)
				{
					interpreter.Shadings = PdfHelpers.LoadResourceTable(parentResources["/Shading"], ref document);
				}
			}
		}
		// The colour overrides are applied after any GraphicsState taken from parent, so they take
		// precedence over the parent's colours.
		if (strokeColor != null)
		{
			interpreter.GraphicsState.StrokeColor = (Color)strokeColor;
		}
		if (fillColor != null)
		{
			interpreter.GraphicsState.FillColor = (Color)fillColor;
		}
		// The first interpreter built by this instance becomes rootContext; later calls whose
		// resources give no ExtGState table fall back to its table.
		if (this.rootContext != null)
		{
			if (interpreter.ExtGStates == null)
			{
				interpreter.ExtGStates = this.rootContext.ExtGStates;
			}
		}
		else if (interpreter != null)
		{
			this.rootContext = interpreter;
		}
		return this.ProcessOperators(ref memoryStream, ref this.fonts, ref interpreter, ref this.images, ref this.forms, ref this.colorSpaces, ref document, preview, collectPaths, groupRenderer, list);
	}

	/// <summary>
	/// Looks up name in the ExtGState table and applies that entry; table values are either inline
	/// dictionaries or references. When name is not found, an empty dictionary is applied, which
	/// changes nothing. A null table returns without touching state.
	/// </summary>
	public static void ApplyNamedGraphicsState(ref GraphicsState state, ref Hashtable extGStates, ref PdfDocument document, string name)
	{
		if (extGStates == null)
		{
			return;
		}
		PdfDictionary dictionary = new PdfDictionary("<<>>");
		foreach (object obj in extGStates)
		{
			DictionaryEntry dictionaryEntry = (DictionaryEntry)obj;
			// object.Equals compares the table key with name exactly, with no normalization.
			if (object.Equals(dictionaryEntry.Key, name))
			{
				if (PdfHelpers.StartsWith((string)dictionaryEntry.Value, "<<"))
				{
					dictionary = new PdfDictionary((string)dictionaryEntry.Value);
				}
				else
				{
					dictionary = document.GetDictionary(PdfHelpers.ParseReference((string)dictionaryEntry.Value));
				}
				break;
			}
		}
		ContentStreamProcessor.ApplyGraphicsStateDictionary(ref state, ref document, dictionary);
	}

	/// <summary>
	/// Copies each recognised ExtGState entry onto state. Absent keys leave the current values as
	/// they are, and unrecognised keys are ignored.
	/// </summary>
	public static void ApplyGraphicsStateDictionary(ref GraphicsState state, ref PdfDocument document, PdfDictionary dictionary)
	{
		if (dictionary["/OP"] != null)
		{
			// /OP sets stroke overprint when its lower-cased value starts with "t". It also sets
			// fill overprint, unless /op is present, in which case /op decides fill overprint
			// further down.
			state.StrokeOverprint = PdfHelpers.StartsWithChar(dictionary["/OP"].ToLower(), 't');
			if (dictionary["/op"] == null)
			{
				state.FillOverprint = PdfHelpers.StartsWithChar(dictionary["/OP"].ToLower(), 't');
			}
		}
		if (dictionary["/SMask"] != null)
		{
			state.SoftMask = dictionary["/SMask"];
		}
		if (dictionary["/op"] != null)
		{
			state.FillOverprint = PdfHelpers.StartsWith(dictionary["/op"].ToLower(), "true");
		}
		if (dictionary["/OPM"] != null)
		{
			state.OverprintMode = PdfHelpers.ParseInt(dictionary["/OPM"]);
		}
		if (dictionary["/CA"] != null)
		{
			state.StrokeAlpha = PdfHelpers.ParseFloat(dictionary["/CA"]);
		}
		if (dictionary["/ca"] != null)
		{
			state.FillAlpha = PdfHelpers.ParseFloat(dictionary["/ca"]);
		}
		if (dictionary["/LW"] != null)
		{
			state.LineWidth = PdfHelpers.ParseFloat(dictionary["/LW"]);
		}
		if (dictionary["/LC"] != null)
		{
			state.LineCap = PdfHelpers.ParseInt(dictionary["/LC"]);
		}
		if (dictionary["/SA"] != null)
		{
			state.StrokeAdjustment = PdfHelpers.StartsWith(dictionary["/SA"].ToLower(), "true");
		}
		if (dictionary["/SM"] != null)
		{
			state.Smoothness = PdfHelpers.ParseFloat(dictionary["/SM"]);
		}
		// /TR2 is applied after /TR, so when both are present /TR2 wins.
		if (dictionary["/TR"] != null)
		{
			state.TransferFunction = dictionary["/TR"];
		}
		if (dictionary["/TR2"] != null)
		{
			state.TransferFunction = dictionary["/TR2"];
		}
		if (dictionary["/LJ"] != null)
		{
			state.LineJoin = PdfHelpers.ParseInt(dictionary["/LJ"]);
		}
		if (dictionary["/ML"] != null)
		{
			state.MiterLimit = PdfHelpers.ParseFloat(dictionary["/ML"]);
		}
		// /D is parsed by position. The last two characters are dropped and the rest is trimmed.
		// The number after the first "]" becomes the phase, and the tokens between the first
		// character and that "]" become the dash lengths. For a remainder of "[3 0] 2", the
		// lengths are 3 and 0 and the phase is 2.
		if (dictionary["/D"] != null)
		{
			string text = dictionary["/D"];
			text = text.Substring(0, text.Length - 2).Trim();
			double num = PdfHelpers.ParseFloat(text.Substring(text.IndexOf("]", StringComparison.Ordinal) + 1).Trim());
			text = text.Substring(1, text.IndexOf("]", StringComparison.Ordinal) - 1).Trim();
			string[] array = text.Split(new char[]
			{
				' '
			}, StringSplitOptions.RemoveEmptyEntries);
			state.DashPattern = new float[array.Length + 1];
			for (int i = 0; i < array.Length; i++)
			{
				// A dash length of zero is stored as 1, so the remainder above yields a
				// DashPattern of {3, 1, 2}.
				if (array[i] == "0")
				{
					array[i] = "1";
				}
				state.DashPattern[i] = PdfHelpers.ParseFloat(array[i]);
			}
			// The phase goes into the extra last slot, so DashPattern is always one element longer
			// than the dash array.
			state.DashPattern[array.Length] = (float)num;
		}
		if (dictionary["/BM"] != null)
		{
			try
			{
				// The blend mode name without its leading slash must equal a PDFBlendModes member
				// name; any parse failure falls back to Normal instead of throwing.
				state.BlendMode = (PDFBlendModes)Enum.Parse(typeof(PDFBlendModes), dictionary["/BM"].Substring(1));
			}
			catch (Exception)
			{
				state.BlendMode = PDFBlendModes.Normal;
			}
		}
	}

	/// <summary>
	/// Reads commands from stream until ReadCommand returns null and returns the segments produced,
	/// in order, each with Index set to its position in the list. sourceRanges, built like
	/// GetContentStream's ranges, lets each segment record the object number and offsets of the
	/// command that produced it. Any exception other than CancelledException is wrapped in a
	/// PdfException that carries the failing command's text. The stream is closed only when reading
	/// completes normally.
	/// </summary>
	public List<TextSegment> ProcessOperators(ref MemoryStream stream, ref Dictionary<string, PdfFont> pageFonts, ref ContentInterpreter interpreter, ref List<PdfStream> pageImages, ref List<PdfStream> pageForms, ref List<string> pageColorSpaces, ref PdfDocument document, bool preview, bool collectPaths, ContentStreamProcessor.GroupRenderer groupRenderer, List<GridPosition> sourceRanges)
	{
		List<TextSegment> list = new List<TextSegment>();
		bool inMarkedContent = false;
		long position = 0L;
		long length = 0L;
		// A non-null placeholder so the loop can start before anything has been read.
		ContentCommand command = new NameToken();
		try
		{
			while (command != null)
			{
				// ReadCommand has just parsed an inline image. It becomes a segment with the
				// current matrix converted by ToPageMatrix, named after the document file and the
				// running count, and then the next command is read directly.
				if (this.hasInlineImage)
				{
					this.hasInlineImage = false;
					this.inlineImageCount++;
					TextSegment item = new TextSegment(interpreter.GetCurrentMatrix().ToPageMatrix(), this.inlineImage, document.FileName + ".inlineimage" + this.inlineImageCount.ToString() + ".", interpreter.TextState.Clone(), interpreter.GraphicsState.Clone());
					item.Index = list.Count;
					this.AddSegment(list, item);
					command = this.ReadCommand(ref stream, ref pageColorSpaces);
				}
				else
				{
					// Leaving marked content clears the interpreter's CurrentStream. While
					// CurrentStream is set, the position bookkeeping at the end of the loop keeps
					// the earlier start offset.
					if (inMarkedContent && command.Type == EntryKind.EndMarkedContent)
					{
						inMarkedContent = false;
						interpreter.CurrentStream = null;
					}
					// Marked-point commands produce nothing; marked-content starts only set the
					// flag.
					if (command.Type != EntryKind.MarkedPointProperties && command.Type != EntryKind.MarkedPoint)
					{
						if (command.Type == EntryKind.BeginMarkedContent || command.Type == EntryKind.BeginMarkedContentProperties)
						{
							inMarkedContent = true;
						}
						else if (this.graphicsOperators.Contains(command.Type))
						{
							// Operands are whitespace-normalized before the interpreter sees them.
							command.Text = PdfHelpers.NormalizeWhitespace(command.Text).Trim();
							try
							{
								TextSegment segment = interpreter.ProcessCommand(command, preview, collectPaths);
								if (segment != null)
								{
									// Finds the content stream object that contains position and
									// records the command's offsets relative to that object's
									// start. With ranges (10, 0, 500) and (11, 500, 900) and a
									// position of 620, the segment gets (11, 120, length minus
									// 500).
									if (sourceRanges != null)
									{
										for (int j = 0; j < sourceRanges.Count; j++)
										{
											if (position >= (long)sourceRanges[j].Column && position < (long)sourceRanges[j].Depth)
											{
												segment.SourceRanges.Add(new GridPosition(sourceRanges[j].Row, (int)position - sourceRanges[j].Column, (int)length - sourceRanges[j].Column));
												break;
											}
										}
									}
									segment.Index = list.Count;
									this.AddSegment(list, segment);
								}
							}
							catch (Exception exception)
							{
								// document.ReportError decides through rethrow whether the failure
								// aborts the page. If it clears the flag, the command is skipped
								// and reading continues.
								bool rethrow = true;
								document.ReportError(exception.ToString(), ref rethrow);
								if (rethrow)
								{
									throw;
								}
							}
						}
						else if (command.Type == EntryKind.SetFillColorSpace || command.Type == EntryKind.SetStrokeColorSpace)
						{
							// Takes the last name in the operands, up to the following space;
							// "/CS0 cs" gives "/CS0". /Pattern is stored as it is. Any other name
							// is looked up in pageColorSpaces, and a name not found there leaves
							// the state unchanged.
							string text = command.Text.Substring(command.Text.LastIndexOf("/", StringComparison.Ordinal));
							text = text.Substring(0, text.IndexOf(" ", StringComparison.Ordinal));
							if (text == "/Pattern")
							{
								if (command.Type == EntryKind.SetFillColorSpace)
								{
									interpreter.GraphicsState.FillColorSpace = text;
								}
								else
								{
									interpreter.GraphicsState.StrokeColorSpace = text;
								}
							}
							else
							{
								foreach (string text2 in pageColorSpaces)
								{
									if (text2.StartsWith(text + "/") || text2.StartsWith(text + "["))
									{
										// The part after the key, from its first slash and with
										// trailing ']' removed, becomes the colour space; the
										// entry "/CS0/DeviceRGB" gives "/DeviceRGB".
										string text3 = text2.Substring(text.Length);
										text3 = text3.Substring(text3.IndexOf("/", StringComparison.Ordinal));
										text3 = text3.Trim(new char[]
										{
											']'
										});
										if (command.Type == EntryKind.SetFillColorSpace)
										{
											interpreter.GraphicsState.FillColorSpace = text3;
											break;
										}
										interpreter.GraphicsState.StrokeColorSpace = text3;
										break;
									}
								}
							}
						}
						else if (command.Type == EntryKind.PaintXObject)
						{
							// A Do outside a text object takes its source offsets from position
							// and length.
							this.ProcessXObject(command, list, ref position, ref length, interpreter, pageImages, pageForms, document, preview, groupRenderer, sourceRanges);
						}
						else
						{
							// Any other command that is not BT is discarded. The continue skips
							// the position bookkeeping at the bottom of the loop.
							if (command.Type != EntryKind.BeginText)
							{
								command = this.ReadCommand(ref stream, ref pageColorSpaces);
								continue;
							}
							// BT: the whole text object, up to ET or the end of the stream, is
							// consumed here before control returns to the outer loop.
							interpreter.BeginText();
							// textStart and textEnd bracket each command read inside the text
							// object and become its source offsets.
							long textStart = stream.Position;
							command = this.ReadCommand(ref stream, ref pageColorSpaces);
							long textEnd = stream.Position;
							if (command != null && command.Text != null)
							{
								command.Text = PdfHelpers.NormalizeWhitespace(command.Text).Trim();
							}
							// ActualText from a preceding /Span replaces the text of the next
							// segment of equal length. tabShift totals the extra advance added for
							// tabs so that it can be undone.
							string actualText = "";
							bool hasActualText = false;
							double tabShift = 0.0;
							while (command != null && command.Type != EntryKind.EndText)
							{
								if (command.Type == EntryKind.PaintXObject)
								{
									// A Do inside a text object still uses the outer loop's
									// position and length, not textStart and textEnd.
									this.ProcessXObject(command, list, ref position, ref length, interpreter, pageImages, pageForms, document, preview, groupRenderer, sourceRanges);
								}
								else if (command.Type == EntryKind.SetFillColorSpace || command.Type == EntryKind.SetStrokeColorSpace)
								{
									string text5 = command.Text.Substring(command.Text.LastIndexOf("/", StringComparison.Ordinal));
									text5 = text5.Substring(0, text5.IndexOf(" ", StringComparison.Ordinal));
									if (text5 == "/Pattern")
									{
										if (command.Type == EntryKind.SetFillColorSpace)
										{
											interpreter.GraphicsState.FillColorSpace = text5;
										}
										else
										{
											interpreter.GraphicsState.StrokeColorSpace = text5;
										}
									}
									else
									{
										foreach (string text6 in pageColorSpaces)
										{
											if (text6.StartsWith(text5 + "/") || text6.StartsWith(text5 + "["))
											{
												// Inside text objects, the value after the key is
												// reduced with ExtractColorSpaceName instead of the
												// slash-and-bracket trimming used outside.
												string text7 = PdfHelpers.ExtractColorSpaceName(text6.Substring(text5.Length));
												if (command.Type == EntryKind.SetFillColorSpace)
												{
													interpreter.GraphicsState.FillColorSpace = text7;
													break;
												}
												interpreter.GraphicsState.StrokeColorSpace = text7;
												break;
											}
										}
									}
								}
								else if (PdfHelpers.StartsWith(command.Text, "/Span"))
								{
									// /Span commands arrive from ReadCommand as one piece. They
									// carry ActualText as a literal (...) or hex <...> string.
									// hasActualText records that the key was present even if
									// decoding yields nothing.
									int num2 = command.Text.IndexOf("/ActualText");
									if (num2 > -1)
									{
										hasActualText = true;
										// Skips the 11 characters of "/ActualText" so text8 starts
										// right after the key.
										string text8 = command.Text.Substring(num2 + 11);
										if (text8.IndexOf("(") > -1 && text8.IndexOf(")") > 0)
										{
											text8 = text8.Substring(0, text8.IndexOf(")"));
											// Splits the literal on backslashes, since ReadCommand
											// rewrites escapes in strings as a backslash plus
											// three octal digits. From index 3 on, a three-digit
											// numeric piece is read as octal and appended in
											// decimal, and any other piece of a different length
											// contributes only its last character.
											string[] array = text8.Split(new char[]
											{
												'\\'
											});
											StringBuilder stringBuilder = new StringBuilder();
											for (int index = 3; index < array.Length; index++)
											{
												if (array[index].Length == 3)
												{
													if (char.IsDigit(array[index][0]) && char.IsDigit(array[index][1]) && char.IsDigit(array[index][2]))
													{
														int num3 = Convert.ToInt32(array[index], 8);
														stringBuilder.Append(num3.ToString());
													}
													else
													{
														stringBuilder.Append(array[index]);
													}
												}
												else
												{
													stringBuilder.Append(array[index][array[index].Length - 1]);
												}
											}
											actualText = stringBuilder.ToString();
										}
										else if (text8.IndexOf("<") > -1 && text8.IndexOf(">") > 0)
										{
											// For "<FEFF0041>", the hex digits become "FEFF0041".
											// The FEFF mark selects big-endian UTF-16, the
											// four-digit mark is dropped and decoding stops before
											// any FFFD, which gives "A". FFFE selects
											// little-endian. Any other hex string leaves
											// actualText empty.
											text8 = text8.Substring(1, text8.IndexOf(">") - 1);
											if (text8.IndexOf("FEFF", StringComparison.InvariantCultureIgnoreCase) == 0)
											{
												int num4 = text8.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
												num4 = ((num4 == -1) ? text8.Length : num4);
												text8 = text8.Substring(4, num4 - 4);
												byte[] bytes = PdfHelpers.HexToBytes(text8);
												actualText = Encoding.BigEndianUnicode.GetString(bytes);
											}
											else if (text8.IndexOf("FFFE", StringComparison.InvariantCultureIgnoreCase) == 0)
											{
												int num5 = text8.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
												num5 = ((num5 == -1) ? text8.Length : num5);
												text8 = text8.Substring(4, num5 - 4);
												byte[] bytes2 = PdfHelpers.HexToBytes(text8);
												actualText = Encoding.Unicode.GetString(bytes2);
											}
										}
									}
								}
								else
								{
									// Every other command inside the text object goes to the
									// interpreter with path collection off.
									TextSegment textSegment = interpreter.ProcessCommand(command, preview, false);
									if (textSegment != null)
									{
										if (sourceRanges != null)
										{
											for (int l = 0; l < sourceRanges.Count; l++)
											{
												if (textStart >= (long)sourceRanges[l].Column && textStart < (long)sourceRanges[l].Depth)
												{
													textSegment.SourceRanges.Add(new GridPosition(sourceRanges[l].Row, (int)textStart - sourceRanges[l].Column, (int)textEnd - sourceRanges[l].Column));
													break;
												}
											}
										}
										// A /Span whose ActualText decoded to nothing cancels the
										// tab advances accumulated so far by translating the text
										// matrix back.
										if (actualText == "" && hasActualText)
										{
											hasActualText = false;
											interpreter.TextMatrix = interpreter.TextMatrix.Translate(-tabShift);
											tabShift = 0.0;
										}
										// ActualText replaces the segment text only when the
										// lengths match. When a space stands for a tab, the text
										// matrix instead advances by font size times horizontal
										// scaling over 100; size 12 at 100 moves 12 units.
										if (actualText != "" && textSegment.Text.Length == actualText.Length)
										{
											if (textSegment.Text == " " && actualText == "\t")
											{
												if (textSegment.TextState.FontSize != 0.0)
												{
													double num6 = textSegment.TextState.FontSize * textSegment.TextState.HorizontalScaling / 100.0;
													interpreter.TextMatrix = interpreter.TextMatrix.Translate(num6);
													tabShift += num6;
												}
											}
											else
											{
												textSegment.Text = actualText;
											}
											actualText = "";
											textSegment.Index = list.Count;
										}
										else if (actualText != "" && textSegment.Text.Length > 0)
										{
											actualText = "";
										}
										textSegment.Index = list.Count;
										this.AddSegment(list, textSegment);
									}
								}
								textStart = stream.Position;
								command = this.ReadCommand(ref stream, ref pageColorSpaces);
								textEnd = stream.Position;
								if (command != null && command.Text != null)
								{
									// Commands after the first in the text object are cleaned with
									// CollapseWhitespace rather than NormalizeWhitespace.
									command.Text = PdfHelpers.CollapseWhitespace(command.Text).Trim();
								}
							}
							// Clears the flag that ReadCommand set at BT, so later reads use the
							// general operator list again.
							this.inTextObject = false;
						}
					}
					// position becomes the start offset of the next command; it stays frozen while
					// the interpreter reports a CurrentStream.
					if (interpreter.CurrentStream == null)
					{
						position = stream.Position;
					}
					command = this.ReadCommand(ref stream, ref pageColorSpaces);
					// length is the end offset of the command just read.
					length = stream.Position;
				}
			}
		}
		catch (CancelledException)
		{
			// Cancellation passes through without being wrapped.
			throw;
		}
		catch (Exception ex)
		{
			throw new PdfException(string.Concat(new object[]
			{
				"Failed during extraction, line value = \"",
				command,
				"\", (",
				ex.Message,
				"|",
				ex.InnerException,
				")\r\n",
				ex.StackTrace,
				"\r\n"
			}));
		}
		stream.Close();
		return list;
	}

	/// <summary>
	/// Handles Do by taking the name before the operator, so "/Im1 Do" gives "/Im1" and a bare "1
	/// Do" gives "/Im1". Forms are searched first, then images. A matched form is either sent to
	/// groupRenderer or interpreted recursively. A matched image adds one segment, plus one more
	/// for a referenced /Mask. A name found in neither list adds nothing.
	/// </summary>
	private void ProcessXObject(ContentCommand command, List<TextSegment> segments, ref long start, ref long end, ContentInterpreter interpreter, List<PdfStream> pageImages, List<PdfStream> pageForms, PdfDocument document, bool preview, ContentStreamProcessor.GroupRenderer groupRenderer, List<GridPosition> sourceRanges)
	{
		string name = command.Text.Substring(0, command.Text.LastIndexOf(" ", StringComparison.Ordinal)).Trim();
		int slash = name.LastIndexOf("/", StringComparison.Ordinal);
		if (slash <= -1)
		{
			name = "/Im" + name;
		}
		else
		{
			name = name.Substring(slash);
		}
		bool handled = false;
		foreach (PdfStream form in pageForms)
		{
			if (form.Name == name)
			{
				// Skips a form whose object number is already one of the source ranges, that is,
				// the stream currently being processed. A form that paints itself is therefore not
				// entered again, and the search moves on to the next form.
				if (sourceRanges != null)
				{
					int j;
					for (j = 0; j < sourceRanges.Count; j++)
					{
						if (form.ObjectNumber == sourceRanges[j].Row)
						{
							break;
						}
					}
					if (j < sourceRanges.Count)
					{
						continue;
					}
				}
				// Transparency groups painted under a soft mask go to groupRenderer while
				// RenderGroups is on. Without a renderer the form produces nothing but still
				// counts as handled.
				if (this.RenderGroups && form.Dictionary["/Group"] != null && interpreter.GraphicsState.SoftMask != null)
				{
					if (groupRenderer != null)
					{
						// Segments returned without a graphics state get a copy of the state as it
						// was at the Do.
						GraphicsState graphicsState = interpreter.GraphicsState.Clone();
						TextSegment[] array = groupRenderer(this, form.Dictionary, form.ObjectNumber, ref document, interpreter);
						if (array != null)
						{
							int m = segments.Count;
							foreach (TextSegment groupSegment in array)
							{
								if (groupSegment.GraphicsState == null)
								{
									groupSegment.GraphicsState = graphicsState.Clone();
								}
								// The form /Matrix text, with its brackets removed and " cm"
								// added, is run through the caller's interpreter. Each returned
								// segment's matrix is then multiplied by that interpreter's
								// current matrix.
								if (form.Dictionary["/Matrix"] != null)
								{
									string text = form.Dictionary["/Matrix"];
									if (text.Length > 2)
									{
										text = text.Substring(1, text.Length - 2).Trim();
										text += " cm";
										ContentCommand matrixCommand = new TagToken();
										matrixCommand.Text = text;
										interpreter.ProcessCommand(matrixCommand, false, false);
									}
								}
								groupSegment.Matrix = groupSegment.Matrix * interpreter.GetCurrentMatrix();
								groupSegment.Index = m;
								m++;
								this.AddSegment(segments, groupSegment);
							}
						}
					}
				}
				else
				{
					// A form without resources makes LoadFonts return null, so the page fonts are
					// used.
					Dictionary<string, PdfFont> dictionary = ContentStreamProcessor.LoadFonts(form.Dictionary, ref document, this.fontDirectory);
					if (dictionary == null)
					{
						dictionary = this.fonts;
					}
					// Each form gets a new interpreter with the same geometry, the caller's
					// patterns and a clone of its graphics state. Matrix changes made inside the
					// form stay in this interpreter.
					ContentInterpreter formInterpreter = new ContentInterpreter(ref document, this.fontDirectory, dictionary, this.rotation, this.pageWidth, this.pageHeight, this.originX, this.originY, this.boxLeft, this.boxBottom, this.boxRight, this.boxTop, this.viewWidth, this.viewHeight, preview);
					formInterpreter.Patterns = interpreter.Patterns;
					formInterpreter.GraphicsState = interpreter.GraphicsState.Clone();
					PdfDictionary formDictionary;
					if (form.Dictionary["/Resources"] != null)
					{
						string text2 = form.Dictionary["/Resources"];
						PdfDictionary resources = null;
						int num = 0;
						string[] parts = text2.Split(new char[]
						{
							' '
						});
						// Same reference test as for pages, except that the split is on spaces
						// only.
						if (parts.Length == 3 && PdfHelpers.TryParseInt(parts[0], ref num))
						{
							resources = document.GetDictionary(num);
						}
						else
						{
							resources = new PdfDictionary(form.Dictionary["/Resources"]);
						}
						if (resources["/ExtGState"] != null)
						{
							formInterpreter.ExtGStates = PdfHelpers.LoadResourceTable(resources["/ExtGState"], ref document);
						}
						if (resources["/Pattern"] != null)
						{
							formInterpreter.Patterns = PdfHelpers.LoadResourceTable(resources["/Pattern"], ref document);
						}
						if (resources["/Shading"] != null)
						{
							formInterpreter.Shadings = PdfHelpers.LoadResourceTable(resources["/Shading"], ref document);
						}
					}
					// The form starts from the caller's current matrix. A /Matrix of "[1 0 0 1 50
					// 50]" becomes "1 0 0 1 50 50 cm" and is concatenated on top of it.
					if (form.Dictionary["/Matrix"] != null)
					{
						formInterpreter.SetCurrentMatrix(interpreter.GetCurrentMatrix());
						string text3 = form.Dictionary["/Matrix"];
						if (text3.Length > 2)
						{
							text3 = text3.Substring(1, text3.Length - 2).Trim();
							text3 += " cm";
							ContentCommand matrixCommand2 = new TagToken();
							matrixCommand2.Text = text3;
							formInterpreter.ProcessCommand(matrixCommand2, false, false);
						}
					}
					else
					{
						formInterpreter.SetCurrentMatrix(interpreter.GetCurrentMatrix());
					}
					formDictionary = form.Dictionary;
					// A form without data produces no segments but still counts as handled.
					if (form.Data != null)
					{
						List<PdfStream> formImages = new List<PdfStream>();
						List<PdfStream> formForms = new List<PdfStream>();
						// A form without its own colour space resources uses the page's names.
						List<string> formColorSpaces = ContentStreamProcessor.GetColorSpaceNames(form.Dictionary, document);
						if (formColorSpaces == null)
						{
							formColorSpaces = this.colorSpaces;
						}
						ContentStreamProcessor.CollectXObjects(ref formDictionary, ref document, out formForms, out formImages);
						// The form's own XObjects come first in the combined lists, so they are
						// found before the page's XObjects of the same name.
						if (pageImages != null)
						{
							formImages.AddRange(pageImages);
						}
						if (pageForms != null)
						{
							formForms.AddRange(pageForms);
						}
						byte[] array2 = StreamDecoder.Decode(form, document);
						List<GridPosition> formRanges = new List<GridPosition>();
						// The form's decoded bytes form a single range under its object number;
						// that range is also what stops the form from being entered again from
						// inside itself.
						GridPosition item = new GridPosition(form.ObjectNumber, 0, array2.Length);
						formRanges.Add(item);
						MemoryStream formStream = new MemoryStream(array2);
						// Path collection is off for form content, and nested forms recurse
						// further through the same groupRenderer.
						List<TextSegment> formSegments = this.ProcessOperators(ref formStream, ref dictionary, ref formInterpreter, ref formImages, ref formForms, ref formColorSpaces, ref document, preview, false, groupRenderer, formRanges);
						int index = segments.Count;
						// Renumbers the form's segments so they continue after the caller's list.
						foreach (TextSegment formSegment in formSegments)
						{
							formSegment.Index = index;
							index++;
						}
						for (int k = 0; k < formSegments.Count; k++)
						{
							// Only form segments that have a graphics state are kept.
							if (formSegments[k].GraphicsState != null)
							{
								this.AddSegment(segments, formSegments[k]);
							}
						}
						formStream.Close();
					}
				}
				handled = true;
				break;
			}
		}
		if (handled)
		{
			return;
		}
		foreach (PdfStream image in pageImages)
		{
			if (image.Name.Trim() == name)
			{
				// Image segments use the current matrix converted by ToDeviceMatrix for this
				// page's size and rotation. Their source offsets come from start and end, which
				// are the caller's position and length.
				TextSegment imageSegment = new TextSegment(interpreter.GetCurrentMatrix().ToDeviceMatrix(this.pageWidth, this.pageHeight, this.rotation), image.ObjectNumber, name, interpreter.TextState.Clone(), interpreter.GraphicsState.Clone());
				if (sourceRanges != null)
				{
					for (int j = 0; j < sourceRanges.Count; j++)
					{
						if (start >= (long)sourceRanges[j].Column && start < (long)sourceRanges[j].Depth)
						{
							imageSegment.SourceRanges.Add(new GridPosition(sourceRanges[j].Row, (int)start - sourceRanges[j].Column, (int)end - sourceRanges[j].Column));
							break;
						}
					}
				}
				imageSegment.Index = segments.Count;
				this.AddSegment(segments, imageSegment);
				handled = true;
				// Only a /Mask given as a reference adds a second segment, named "/Mask", with the
				// same matrix. With no mask, or one that is not a parsable reference, processing
				// stops after the image.
				if (image.Dictionary["/Mask"] == null)
				{
					break;
				}
				int maskNumber = -1;
				if (!PdfHelpers.TryParseReference(image.Dictionary["/Mask"], out maskNumber))
				{
					break;
				}
				PdfStream mask = document.GetStream(maskNumber);
				this.AddSegment(segments, new TextSegment(interpreter.GetCurrentMatrix().ToDeviceMatrix(this.pageWidth, this.pageHeight, this.rotation), mask.ObjectNumber, "/Mask", interpreter.TextState.Clone(), interpreter.GraphicsState.Clone()));
				return;
			}
		}
	}

	/// <summary>
	/// Reports progress only when the new count is a multiple of 100, so the callback fires at 100,
	/// 200 and so on.
	/// </summary>
	private void AddSegment(IList segments, TextSegment segment)
	{
		segments.Add(segment);
		if (this.progressCallback != null && segments.Count % 100 == 0)
		{
			this.progressCallback(segments.Count);
		}
	}

	/// <summary>
	/// Reads bytes until a complete operator is recognised. Returns a command whose Text holds the
	/// operands and the operator, or null at the end of data. Outside strings, whitespace and
	/// control bytes become single spaces, comments are dropped and names are read with #xx escapes
	/// decoded. String contents are normalized to octal escapes. inTextObject selects which
	/// operator list is tried, and the command object chosen for an operator determines how
	/// ProcessOperators dispatches it.
	/// </summary>
	private ContentCommand ReadCommand(ref MemoryStream stream, ref List<string> colorSpaceNames)
	{
		ContentCommand command = null;
		if (stream.Position >= stream.Length)
		{
			return null;
		}
		// A single remaining space, CR or LF is treated as end of data.
		if (stream.Position == stream.Length - 1L)
		{
			byte last = (byte)stream.ReadByte();
			if (last == 32 || last == 13 || last == 10)
			{
				return null;
			}
			stream.Seek(-1L, SeekOrigin.Current);
		}
		StringBuilder stringBuilder = new StringBuilder();
		// escape holds '\\' right after a backslash inside a string. stringDepth counts nested
		// parentheses so that balanced pairs inside a string do not end it. arrayDepth keeps
		// operators inside [...] from being recognised.
		char escape = ' ';
		int stringDepth = 0;
		int arrayDepth = 0;
		int current = stream.ReadByte();
		while (true)
		{
			if (current == -1)
			{
				return null;
			}
			byte value = (byte)current;
			char character = Convert.ToChar(value);
			// A '%' outside a string starts a comment. Bytes are skipped through the next CR or
			// LF, and the loop resumes on that line-end byte, which then becomes a space.
			if (value == 37 && stringDepth == 0)
			{
				current = stream.ReadByte();
				while (current != 13 && current != 10)
				{
					current = stream.ReadByte();
					if (current == -1)
					{
						break;
					}
				}
				continue;
			}
			if (stringDepth == 0)
			{
				if (character == '[')
				{
					arrayDepth++;
				}
				else if (character == ']')
				{
					arrayDepth--;
				}
				else if (character == '(')
				{
					stringDepth++;
				}
				if (character == '\n')
				{
					stringBuilder.Append(' ');
				}
				else if ((byte)character >= 0 && (byte)character < 32)
				{
					if (stream.Position < stream.Length && Convert.ToChar(stream.ReadByte()) != '\n')
					{
						stream.Seek(-1L, SeekOrigin.Current);
					}
					stringBuilder.Append(' ');
				}
				else
				{
					stringBuilder.Append(character);
				}
				// After '/', the name is read directly up to a delimiter, and #xx hex pairs are
				// decoded, so "/A#20B" appends "A B". The byte that ended the name is then pushed
				// back for the main loop.
				if (character == '/')
				{
					char nameChar = Convert.ToChar(stream.ReadByte());
					for (; nameChar != ']' && nameChar != '[' && nameChar != '>' && nameChar != ' ' && nameChar != '\r' && nameChar != '\n' && stream.Position < stream.Length; nameChar = Convert.ToChar(stream.ReadByte()))
					{
						if (nameChar == '#')
						{
							char x = Convert.ToChar(stream.ReadByte());
							char y = Convert.ToChar(stream.ReadByte());
							nameChar = Convert.ToChar(byte.Parse(new string(new char[]
							{
								x,
								y
							}), NumberStyles.AllowHexSpecifier));
						}
						stringBuilder.Append(nameChar);
					}
					// /Span reads through the end of its property dictionary ">>" and returns
					// everything read as one command. If BMC or BDC shows up first, the stream
					// backs up four bytes and a bare "/Span" is returned.
					if (stringBuilder.ToString() == "/Span")
					{
						stringBuilder.Append(' ');
						do
						{
							nameChar = Convert.ToChar(stream.ReadByte());
							if (nameChar == '>')
							{
								stringBuilder.Append(nameChar);
								nameChar = Convert.ToChar(stream.ReadByte());
								if (nameChar == '>')
								{
									stringBuilder.Append(nameChar);
									command = new StringEntry24();
									command.Text = stringBuilder.ToString().Trim();
									return command;
								}
							}
							stringBuilder.Append(nameChar);
						}
						while (!PdfHelpers.EndsWithOperator(stringBuilder.ToString(), "BMC") && !PdfHelpers.EndsWithOperator(stringBuilder.ToString(), "BDC"));
						stream.Seek(-4L, SeekOrigin.Current);
						command = new StringEntry24();
						command.Text = "/Span";
						return command;
					}
					// /Text reads until ">>" followed by a line end, or until ">> BMC" or ">> BDC"
					// with or without the space, and returns everything read as one command.
					if (stringBuilder.ToString() == "/Text")
					{
						stringBuilder.Append(' ');
						do
						{
							nameChar = Convert.ToChar(stream.ReadByte());
							stringBuilder.Append(nameChar);
							if (PdfHelpers.EndsWithOperator(stringBuilder.ToString(), ">>") && stream.Position < stream.Length)
							{
								byte next = (byte)stream.ReadByte();
								if (next == 13 || next == 10)
								{
									command = new StringEntry24();
									command.Text = stringBuilder.ToString().Trim();
									return command;
								}
								nameChar = Convert.ToChar(next);
								stringBuilder.Append(nameChar);
							}
						}
						while (!PdfHelpers.EndsWithOperator(stringBuilder.ToString(), ">> BMC") && !PdfHelpers.EndsWithOperator(stringBuilder.ToString(), ">> BDC") && !PdfHelpers.EndsWithOperator(stringBuilder.ToString(), ">>BMC") && !PdfHelpers.EndsWithOperator(stringBuilder.ToString(), ">>BDC"));
						command = new StringEntry24();
						command.Text = stringBuilder.ToString().Trim();
						return command;
					}
					stream.Seek(-1L, SeekOrigin.Current);
				}
			}
			else
			{
				// Escaped characters in strings are rewritten as three-digit octal escapes, so
				// "\(" becomes "\050" and "\n" becomes "\012". A backslash before a line end is
				// dropped along with that line-end byte. Any other escaped character keeps its
				// backslash.
				if (escape == '\\')
				{
					if (character == ')')
					{
						stringBuilder.Append("\\051");
					}
					else if (character == '(')
					{
						stringBuilder.Append("\\050");
					}
					else if (character == 't')
					{
						stringBuilder.Append("\\011");
					}
					else if (character == 'b')
					{
						stringBuilder.Append("\\010");
					}
					else if (character == 'f')
					{
						stringBuilder.Append("\\014");
					}
					else if (character == 'r')
					{
						stringBuilder.Append("\\015");
					}
					else if (character == 'n')
					{
						stringBuilder.Append("\\012");
					}
					else if (character == '\\')
					{
						stringBuilder.Append("\\134");
					}
					else if (character != '\n' && character != '\r')
					{
						stringBuilder.Append("\\").Append(character);
					}
					escape = ' ';
					current = stream.ReadByte();
					continue;
				}
				if (character == ')')
				{
					stringDepth--;
				}
				else if (character == '(')
				{
					stringDepth++;
				}
				else if (character == '\\')
				{
					escape = '\\';
					current = stream.ReadByte();
					continue;
				}
				// Bytes outside printable ASCII are written as octal escapes: byte 8 is 10 in
				// octal and is formatted as "\010", and byte 200 becomes "\310".
				if (character < ' ' || character > '~')
				{
					stringBuilder.Append(string.Format("\\{0:000}", int.Parse(Convert.ToString((int)character, 8))));
				}
				else
				{
					stringBuilder.Append(character);
				}
			}
			// Operators are tried only outside strings and arrays, and only right after a
			// non-space character has been appended.
			if (stringDepth == 0 && arrayDepth == 0 && stringBuilder[stringBuilder.Length - 1] != ' ')
			{
				string str = stringBuilder.ToString();
				if (!this.inTextObject)
				{
					if (PdfHelpers.EndsWithOperator(str, "BT"))
					{
						this.inTextObject = true;
						command = new ValueToken();
						break;
					}
					// BI counts only as a whole word, so an operand that merely ends in "BI" does
					// not start an inline image. The image is parsed at once and handed over
					// through inlineImage and hasInlineImage, and the returned command's text is
					// empty.
					if (PdfHelpers.EndsWithOperator(str, "BI") && (str.Length == 2 || (str.Length > 2 && (char.IsWhiteSpace(str[str.Length - 2]) || char.IsControl(str[str.Length - 2]) || !char.IsLetterOrDigit(str[str.Length - 2])))))
					{
						this.inlineImage = this.ReadInlineImage(ref stream, ref colorSpaceNames);
						this.hasInlineImage = true;
						stringBuilder = new StringBuilder();
						command = new StringToken();
						break;
					}
					// Several operators share a prefix, so the next byte is peeked. After "c", an
					// 'm' gives cm and an 's' gives cs; anything else is pushed back and c itself
					// is used.
					if (PdfHelpers.EndsWithOperator(str, "c"))
					{
						char c = Convert.ToChar(stream.ReadByte());
						if (c == 'm')
						{
							command = new TagToken();
							stringBuilder.Append(c);
						}
						else if (c == 's')
						{
							command = new EscapeToken();
							stringBuilder.Append(c);
						}
						else
						{
							stream.Seek(-1L, SeekOrigin.Current);
							command = new SymbolToken();
						}
						break;
					}
					// h, S, n, s and F match only when they are the whole accumulated text,
					// meaning no operands, and are followed by whitespace or end of data.
					// Otherwise the peeked byte is pushed back and reading continues.
					if (str == "h" || str == "S" || str == "n" || str == "s" || str == "F")
					{
						bool atEnd = false;
						char c;
						if (stream.Position < stream.Length)
						{
							c = Convert.ToChar(stream.ReadByte());
						}
						else
						{
							c = '\n';
							atEnd = true;
						}
						if (c == ' ' || c == '\r' || c == '\n')
						{
							switch (str[0])
							{
							case 'h':
								command = new ReferenceToken();
								break;
							case 'S':
								command = new StringEntry3();
								break;
							case 'n':
								command = new StringEntry11();
								break;
							case 's':
								command = new StringEntry4();
								break;
							case 'F':
								command = new StringEntry5();
								break;
							}
							if (!atEnd)
							{
								stream.Seek(-1L, SeekOrigin.Current);
							}
							break;
						}
						stream.Seek(-1L, SeekOrigin.Current);
					}
					else if (str == "f" || str == "b" || str == "B" || str == "W")
					{
						bool atEnd2 = false;
						char c;
						if (stream.Position < stream.Length)
						{
							c = Convert.ToChar(stream.ReadByte());
						}
						else
						{
							c = '\n';
							atEnd2 = true;
						}
						if (c == ' ' || c == '\r' || c == '\n')
						{
							switch (str[0])
							{
							case 'b':
								command = new StringEntry9();
								break;
							case 'B':
								command = new StringEntry7();
								break;
							case 'W':
								command = new StringEntry12();
								break;
							case 'f':
								command = new StringEntry5();
								break;
							}
							if (!atEnd2)
							{
								stream.Seek(-1L, SeekOrigin.Current);
							}
							break;
						}
						if (c == '*')
						{
							switch (str[0])
							{
							case 'b':
								command = new StringEntry10();
								break;
							case 'B':
								command = new StringEntry8();
								break;
							case 'W':
								command = new StringEntry13();
								break;
							case 'f':
								command = new StringEntry6();
								break;
							}
							stringBuilder.Append(c);
							break;
						}
						stream.Seek(-1L, SeekOrigin.Current);
					}
					else if (PdfHelpers.EndsWithOperator(str, "l"))
					{
						command = new PunctuationToken();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "m"))
					{
						command = new KeywordToken();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "M"))
					{
						// M followed by whitespace is the miter limit, and M followed by 'P'
						// becomes MP.
						char c = Convert.ToChar(stream.ReadByte());
						if (c == ' ' || c == '\r' || c == '\n')
						{
							stream.Seek(-1L, SeekOrigin.Current);
							command = new StringEntry17();
							break;
						}
						if (c == 'P')
						{
							command = new StringEntry22();
							stringBuilder.Append(c);
							break;
						}
						stream.Seek(-1L, SeekOrigin.Current);
					}
					else if (PdfHelpers.EndsWithOperator(str, "sh"))
					{
						command = new StringEntry27();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "re"))
					{
						command = new DirectiveToken();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "v"))
					{
						command = new BlockToken();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "y"))
					{
						command = new LabelToken();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "d"))
					{
						// After "d", a '0' or '1' selects d0 or d1. At end of data or before
						// whitespace it is the dash operator.
						if (stream.Position == stream.Length)
						{
							command = new StringEntry18();
							break;
						}
						char c = Convert.ToChar(stream.ReadByte());
						if (c == ' ' || c == '\r' || c == '\n')
						{
							stream.Seek(-1L, SeekOrigin.Current);
							command = new StringEntry18();
							break;
						}
						if (c == '0')
						{
							stringBuilder.Append(c);
							command = new StringEntry28();
							break;
						}
						if (c == '1')
						{
							stringBuilder.Append(c);
							command = new StringEntry29();
							break;
						}
						stream.Seek(-1L, SeekOrigin.Current);
					}
					else if (PdfHelpers.EndsWithOperator(str, "w"))
					{
						command = new StringEntry14();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "J"))
					{
						command = new StringEntry15();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "j"))
					{
						command = new StringEntry16();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "CS"))
					{
						command = new AttributeToken();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "re"))
					{
						command = new DirectiveToken();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "i"))
					{
						command = new StringEntry20();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "ri"))
					{
						command = new StringEntry19();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "q"))
					{
						command = new SpacingToken();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "Q") || str == "Q")
					{
						command = new LiteralToken();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "Do"))
					{
						command = new StringEntry30();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "Tc"))
					{
						command = new StringEntry31();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "Tf"))
					{
						command = new StringEntry35();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "Tr"))
					{
						command = new StringEntry36();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "Tw"))
					{
						command = new StringEntry32();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "Tz"))
					{
						command = new StringEntry33();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "TL"))
					{
						command = new StringEntry34();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "SC"))
					{
						// SC followed by 'N' becomes SCN. In the whitespace case the peeked byte
						// is not pushed back; the trailing-whitespace loop would have skipped it
						// anyway.
						char c = Convert.ToChar(stream.ReadByte());
						if (c == ' ' || c == '\r' || c == '\n')
						{
							command = new ErrorToken();
							break;
						}
						if (c == 'N')
						{
							stringBuilder.Append('N');
							command = new ExpressionToken();
							break;
						}
						stream.Seek(-1L, SeekOrigin.Current);
					}
					else if (PdfHelpers.EndsWithOperator(str, "sc"))
					{
						char c = Convert.ToChar(stream.ReadByte());
						if (c == ' ' || c == '\r' || c == '\n')
						{
							command = new StatementToken();
							break;
						}
						if (c == 'n')
						{
							stringBuilder.Append('n');
							command = new ParameterToken();
							break;
						}
						stream.Seek(-1L, SeekOrigin.Current);
					}
					else if (PdfHelpers.EndsWithOperator(str, "RG"))
					{
						command = new ConstantToken();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "rg"))
					{
						command = new MarkerToken();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "K"))
					{
						command = new StringEntry1();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "k"))
					{
						command = new StringEntry2();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "g"))
					{
						// g followed by 's' becomes gs. A g at end of data returns at once and
						// skips the trailing-whitespace step.
						current = stream.ReadByte();
						if (current == -1)
						{
							command = new TerminatorToken();
							return command;
						}
						char c = Convert.ToChar(current);
						if (c == 's')
						{
							command = new StringEntry21();
							stringBuilder.Append(c);
							break;
						}
						command = new TerminatorToken();
						stream.Seek(-1L, SeekOrigin.Current);
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "G"))
					{
						current = stream.ReadByte();
						if (current == -1)
						{
							command = new ArgumentToken();
							break;
						}
						char c = Convert.ToChar(current);
						if (c == 'S')
						{
							stringBuilder.Append(c);
							break;
						}
						command = new ArgumentToken();
						stream.Seek(-1L, SeekOrigin.Current);
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "BMC"))
					{
						command = new StringEntry24();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "BDC"))
					{
						command = new StringEntry25();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "EMC"))
					{
						command = new StringEntry26();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "BX"))
					{
						command = new StringEntry46();
						break;
					}
					else if (PdfHelpers.EndsWithOperator(str, "EX"))
					{
						command = new StringEntry47();
						break;
					}
				}
				else if (PdfHelpers.EndsWithOperator(str, "ET"))
				{
					command = new CommentToken();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "q"))
				{
					command = new SpacingToken();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "Q") || str == "Q")
				{
					command = new LiteralToken();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "Do"))
				{
					command = new StringEntry30();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "Tm"))
				{
					command = new StringEntry40();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "Tj"))
				{
					command = new StringEntry42();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "TJ"))
				{
					command = new StringEntry43();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "Td"))
				{
					command = new StringEntry38();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "TD"))
				{
					command = new StringEntry39();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "Tr"))
				{
					command = new StringEntry36();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "Tf"))
				{
					command = new StringEntry35();
					break;
				}
				else if (PdfHelpers.EndsWith(str, "T*"))
				{
					command = new StringEntry41();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "Tc"))
				{
					command = new StringEntry31();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "Tw"))
				{
					command = new StringEntry32();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "Tz"))
				{
					command = new StringEntry33();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "TL"))
				{
					command = new StringEntry34();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "Ts"))
				{
					command = new StringEntry37();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "DP"))
				{
					command = new StringEntry23();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "MP"))
				{
					command = new StringEntry22();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "BMC"))
				{
					command = new StringEntry24();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "BDC"))
				{
					command = new StringEntry25();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "EMC"))
				{
					command = new StringEntry26();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "SCN"))
				{
					command = new ExpressionToken();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "scn"))
				{
					command = new ParameterToken();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "w"))
				{
					command = new StringEntry14();
					break;
				}
				else if (PdfHelpers.EndsWith(str, "'"))
				{
					command = new StringEntry44();
					break;
				}
				else if (PdfHelpers.EndsWith(str, "\""))
				{
					command = new StringEntry45();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "c"))
				{
					char next = Convert.ToChar(stream.ReadByte());
					if (next == 'm')
					{
						stringBuilder.Append(next);
						command = new TagToken();
						break;
					}
					if (next == 's')
					{
						stringBuilder.Append(next);
						command = new EscapeToken();
						break;
					}
					stream.Seek(-1L, SeekOrigin.Current);
					command = new SymbolToken();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "CS"))
				{
					command = new AttributeToken();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "SC"))
				{
					char next = Convert.ToChar(stream.ReadByte());
					if (next == ' ' || next == '\r' || next == '\n')
					{
						command = new ErrorToken();
						break;
					}
					if (next == 'N')
					{
						stringBuilder.Append('N');
						command = new ExpressionToken();
						break;
					}
					stream.Seek(-1L, SeekOrigin.Current);
				}
				else if (PdfHelpers.EndsWithOperator(str, "sc"))
				{
					char next = Convert.ToChar(stream.ReadByte());
					if (next == ' ' || next == '\r' || next == '\n')
					{
						command = new StatementToken();
						break;
					}
					if (next == 'n')
					{
						stringBuilder.Append('n');
						command = new ParameterToken();
						break;
					}
					stream.Seek(-1L, SeekOrigin.Current);
				}
				else if (PdfHelpers.EndsWithOperator(str, "RG"))
				{
					command = new ConstantToken();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "rg"))
				{
					command = new MarkerToken();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "K"))
				{
					command = new StringEntry1();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "k"))
				{
					command = new StringEntry2();
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "g"))
				{
					char next = Convert.ToChar(stream.ReadByte());
					if (next == 's')
					{
						command = new StringEntry21();
						stringBuilder.Append(next);
						break;
					}
					command = new TerminatorToken();
					stream.Seek(-1L, SeekOrigin.Current);
					break;
				}
				else if (PdfHelpers.EndsWithOperator(str, "G"))
				{
					char next = Convert.ToChar(stream.ReadByte());
					if (next == 'S')
					{
						stringBuilder.Append(next);
						break;
					}
					command = new ArgumentToken();
					stream.Seek(-1L, SeekOrigin.Current);
					break;
				}
			}
			current = stream.ReadByte();
		}
		// After an operator, following spaces, CRs and LFs are consumed so that the next read
		// starts at a token.
		if (stream.Position < stream.Length)
		{
			while (true)
			{
				byte trailing = (byte)stream.ReadByte();
				if (trailing != 32 && trailing != 13 && trailing != 10)
				{
					stream.Seek(-1L, SeekOrigin.Current);
					break;
				}
			}
		}
		command.Text = stringBuilder.ToString().Trim();
		return command;
	}

	/// <summary>
	/// Parses the inline image after BI. The key-value pairs up to ID become a PdfStream dictionary
	/// with abbreviations expanded, and the bytes up to the EI search bound become its data.
	/// Unknown keys and unknown filters throw, as does reaching the end before ID. The stream is
	/// left just past the last copied byte.
	/// </summary>
	private PdfStream ReadInlineImage(ref MemoryStream stream, ref List<string> colorSpaceNames)
	{
		StringBuilder stringBuilder = new StringBuilder("<<");
		// Two delimiter sets for the EI search; only the first also includes 'ÿ'.
		char[] paddedDelimiters = new char[]
		{
			'\n',
			'\r',
			' ',
			'ÿ'
		};
		char[] delimiters = new char[]
		{
			'\n',
			'\r',
			' '
		};
		// Collects the dictionary text byte by byte until it ends with "ID". Those two letters are
		// then removed and ">>" appended, so "BI /W 4 /H 4 ID" leaves "<< /W 4 /H 4 >>".
		while (!PdfHelpers.BuilderEndsWith(stringBuilder, "ID"))
		{
			int next = stream.ReadByte();
			if (next == -1)
			{
				throw new PdfException("inline image data was not found, interrupting");
			}
			stringBuilder.Append(Convert.ToChar((object)(byte)next, CultureInfo.InvariantCulture));
		}
		stringBuilder.Remove(stringBuilder.Length - 2, 2);
		PdfDictionary rawDictionary = new PdfDictionary(PdfHelpers.NormalizeWhitespace(stringBuilder.ToString() + ">>"));
		// Starts from DeviceGray, so an image without /ColorSpace is treated as gray.
		PdfDictionary imageDictionary = new PdfDictionary("<</ColorSpace /DeviceGray>>");
		foreach (object obj in rawDictionary)
		{
			DictionaryEntry dictionaryEntry = (DictionaryEntry)obj;
			string text = (string)dictionaryEntry.Key;
			// Abbreviated keys are expanded to their full names. /Length, /L and /Lr are dropped
			// because /Length is recomputed from the copied bytes, and any other key throws.
			switch (text)
			{
			case "/Intent":
				imageDictionary.Add("/Intent", dictionaryEntry.Value);
				break;
			case "/BitsPerComponent":
			case "/BPC":
				imageDictionary.Add("/BitsPerComponent", dictionaryEntry.Value);
				break;
			case "/ImageMask":
			case "/IM":
				imageDictionary.Add("/ImageMask", dictionaryEntry.Value);
				break;
			case "/Interpolate":
			case "/I":
				imageDictionary.Add("/Interpolate", dictionaryEntry.Value);
				break;
			case "/Width":
			case "/W":
				imageDictionary.Add("/Width", dictionaryEntry.Value);
				break;
			case "/Height":
			case "/H":
				imageDictionary.Add("/Height", dictionaryEntry.Value);
				break;
			case "/ColorSpace":
			case "/CS":
			{
				string colorSpace = (string)dictionaryEntry.Value;
				switch (colorSpace)
				{
				case "/DeviceGray":
				case "/G":
					imageDictionary["/ColorSpace"] = "/DeviceGray";
					break;
				case "/DeviceRGB":
				case "/RGB":
					imageDictionary["/ColorSpace"] = "/DeviceRGB";
					break;
				case "/DeviceCMYK":
				case "/CMYK":
					imageDictionary["/ColorSpace"] = "/DeviceCMYK";
					break;
				default:
					// A named colour space is looked up in the resource list by key prefix, and
					// the remainder after the key is used: the entry "/CS0/DeviceRGB" for "/CS0"
					// gives "/DeviceRGB". A name not found there leaves the DeviceGray default in
					// place.
					if (PdfHelpers.StartsWith(colorSpace, "/"))
					{
						foreach (string text4 in colorSpaceNames)
						{
							if (PdfHelpers.StartsWith(text4, colorSpace + "/") || PdfHelpers.StartsWith(text4, colorSpace + "["))
							{
								string str = text4.Substring(colorSpace.Length);
								imageDictionary["/ColorSpace"] = str;
								break;
							}
						}
					}
					else if (PdfHelpers.StartsWith(colorSpace, "[/Indexed"))
					{
						imageDictionary["/ColorSpace"] = colorSpace.Trim(new char[]
						{
							'[',
							']'
						});
					}
					if (imageDictionary["/ColorSpace"] == null)
					{
						throw new Exception("unknown colorspace in inline image");
					}
					break;
				}
				break;
			}
			case "/Decode":
			case "/D":
				imageDictionary.Add("/Decode", dictionaryEntry.Value);
				break;
			case "/DecodeParms":
			case "/DP":
				imageDictionary.Add("/DecodeParms", dictionaryEntry.Value);
				break;
			case "/Length":
			case "/L":
			case "/Lr":
				break;
			case "/Filter":
			case "/F":
			{
				string text5 = (string)dictionaryEntry.Value;
				StringBuilder filterBuilder = new StringBuilder();
				// A filter array such as "[/AHx/Fl]" is unwrapped, spaced at each slash, split and
				// rebuilt with full names as "[/ASCIIHexDecode/FlateDecode]". A single filter
				// stays unbracketed.
				if (PdfHelpers.StartsWithChar(text5, '['))
				{
					text5 = text5.Substring(1, text5.Length - 2).Trim();
					text5 = text5.Replace("/", " /").Trim();
					filterBuilder.Append("[");
				}
				foreach (string text6 in text5.Split(new char[]
				{
					' '
				}, StringSplitOptions.RemoveEmptyEntries))
				{
					switch (text6)
					{
					case "/ASCIIHexDecode":
					case "/AHx":
						filterBuilder.Append("/ASCIIHexDecode");
						break;
					case "/ASCII85Decode":
					case "/A85":
						filterBuilder.Append("/ASCII85Decode");
						break;
					case "/LZWDecode":
					case "/LZW":
						filterBuilder.Append("/LZWDecode");
						break;
					case "/FlateDecode":
					case "/Fl":
						filterBuilder.Append("/FlateDecode");
						break;
					case "/RunLengthDecode":
					case "/RL":
						filterBuilder.Append("/RunLengthDecode");
						break;
					case "/CCITTFaxDecode":
					case "/CCF":
						filterBuilder.Append("/CCITTFaxDecode");
						break;
					case "/DCTDecode":
					case "/DCT":
						filterBuilder.Append("/DCTDecode");
						break;
					default:
						throw new Exception("unknown compression filter in inline image");
					}
				}
				if (PdfHelpers.BuilderStartsWith(filterBuilder, '['))
				{
					filterBuilder.Append("]");
				}
				imageDictionary.Add("/Filter", filterBuilder.ToString());
				break;
			}
			default:
				throw new Exception("unhandled inline image dictionary entry");
			}
		}
		// Skips the whitespace after ID: CR, CR LF, LF or space. When the first byte is not CR, an
		// LF is consumed if present and then a space if present.
		if (Convert.ToChar((byte)stream.ReadByte()) != '\r')
		{
			stream.Seek(-1L, SeekOrigin.Current);
			if (Convert.ToChar((byte)stream.ReadByte()) != '\n')
			{
				stream.Seek(-1L, SeekOrigin.Current);
			}
			if (Convert.ToChar((byte)stream.ReadByte()) != ' ')
			{
				stream.Seek(-1L, SeekOrigin.Current);
			}
		}
		else if (Convert.ToChar((byte)stream.ReadByte()) != '\n')
		{
			stream.Seek(-1L, SeekOrigin.Current);
		}
		MemoryStream memoryStream = new MemoryStream();
		StringBuilder endBuilder = new StringBuilder();
		long length = stream.Length;
		long position = stream.Position;
		long imageEnd = -1L;
		bool found = true;
		// First pass: scan for EI or "EI Q" under the delimiter rules, giving up three bytes
		// before the end.
		while (!PdfHelpers.EndsWithDelimited(endBuilder, "EI", paddedDelimiters, delimiters) && !PdfHelpers.EndsWithDelimited(endBuilder, "EI Q", null, delimiters))
		{
			if (stream.Position > length - 3L)
			{
				found = false;
				break;
			}
			byte b2 = (byte)stream.ReadByte();
			endBuilder.Append(Convert.ToChar(b2));
		}
		// Second pass, restarted from the data start, looks for EI only. On success the position
		// backs up two bytes, or three when the scanned text ends with "EI\r\nQ".
		if (!found)
		{
			endBuilder.Length = 0;
			stream.Position = position;
			found = true;
			while (!PdfHelpers.EndsWithDelimited(endBuilder, "EI", paddedDelimiters, delimiters))
			{
				if (stream.Position > length - 3L)
				{
					found = false;
					break;
				}
				byte b2 = (byte)stream.ReadByte();
				endBuilder.Append(Convert.ToChar(b2));
			}
			if (found)
			{
				if (PdfHelpers.BuilderEndsWith(endBuilder, "EI\r\nQ"))
				{
					stream.Seek(-3L, SeekOrigin.Current);
				}
				else
				{
					stream.Seek(-2L, SeekOrigin.Current);
				}
			}
		}
		// Third pass scans for EI up to the very end of the stream and stops there either way.
		if (!found)
		{
			endBuilder.Length = 0;
			stream.Position = position;
			found = true;
			while (stream.Position < length && !PdfHelpers.EndsWithDelimited(endBuilder, "EI", paddedDelimiters, delimiters))
			{
				byte b2 = (byte)stream.ReadByte();
				endBuilder.Append(Convert.ToChar(b2));
			}
		}
		endBuilder.Length = 0;
		endBuilder = null;
		if (!found)
		{
			throw new PdfException("inline image ending was not found, interrupting");
		}
		byte b = 0;
		// Walks backward from where the scan stopped to the nearest 'I' byte (73); that position
		// becomes the inclusive end of the copy.
		while (stream.Position > 0L && b != 73)
		{
			stream.Seek(-1L, SeekOrigin.Current);
			b = (byte)stream.ReadByte();
			stream.Seek(-1L, SeekOrigin.Current);
		}
		imageEnd = stream.Position;
		stream.Position = position;
		while (stream.Position <= imageEnd && stream.Position < length)
		{
			byte b2 = (byte)stream.ReadByte();
			memoryStream.WriteByte(b2);
		}
		// /Length is set to the number of bytes actually copied.
		imageDictionary.Add("/Length", ((int)memoryStream.Length).ToString(CultureInfo.InvariantCulture));
		PdfStream result = new PdfStream(-1L, -1, imageDictionary, memoryStream.ToArray());
		memoryStream.Close();
		memoryStream.Dispose();
		memoryStream = null;
		return result;
	}

	/// <summary>
	/// Receives the running segment count from AddSegment.
	/// </summary>
	public delegate void ProgressCallback(double count);

	/// <summary>
	/// Called by ProcessXObject for a soft-masked group form, with the form dictionary, its object
	/// number and the caller's interpreter. A null result adds nothing, and each returned segment
	/// has its matrix combined with the interpreter's current matrix.
	/// </summary>
	public delegate TextSegment[] GroupRenderer(ContentStreamProcessor processor, PdfDictionary dictionary, int objectNumber, ref PdfDocument document, ContentInterpreter interpreter);
}
