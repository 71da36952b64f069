/*
 * Turns a page's or form's content into TextSegment lists and plain text. ExtractElements parses
 * the content stream through PageContentReader and hands each nested form XObject to
 * HandleFormXObject, which builds a child BlockLayout and extracts it recursively. The parsed list
 * is cached in currentItems, can be extended with widgets and recognized items, and is then
 * filtered by layer rules. Annotation text comes from BuildAnnotationText and GetAnnotations, with
 * StripRichText reducing rich text and ReadAppearance reading appearance streams. The geometry
 * members compute a cached rotated box size and keep ClipLeft, ClipTop, ClipRight and ClipBottom
 * in page coordinates, which ResetClip sets and CoversFullPage compares against the box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

internal partial class BlockLayout : IDisposable
{
	#region Methods

	/// <summary>
	/// Looks up the named dictionary, follows its /N entry and returns the first segment list that
	/// CollectXObjectElements produces for it. It returns null when the name does not resolve, when
	/// there is no /N entry, or when no list was parsed. excludedKeys is upper-cased here because
	/// the child loop compares upper-cased keys against it.
	/// </summary>
	protected List<TextSegment> GetXObjectElements(string name, string excludedKeys)
	{
		PdfDictionary xObject = Document.ResolveDictionary(name);
		if (xObject == null)
			return null;
		string normal = xObject["/N"];
		if (normal == null)
			return null;
		excludedKeys = excludedKeys.ToUpper();
		string reference = xObject["/N"];
		List<List<TextSegment>> results = CollectXObjectElements(reference, excludedKeys);
		// Only the first list is returned, so when the /N target holds several forms, the lists
		// after the first are dropped.
		if (results != null && results.Count > 0)
			return results[0];
		return null;
	}

	/// <summary>
	/// Returns one segment list per content stream parsed. If the resolved object is itself a form
	/// (subtype /Form or a /BBox entry), its own stream is parsed and at most one list results.
	/// Otherwise each entry of the dictionary is read as a reference to a possible form, and every
	/// child of subtype /Form adds a list.
	/// </summary>
	private List<List<TextSegment>> CollectXObjectElements(string reference, string excludedKeys)
	{
		List<List<TextSegment>> results = new List<List<TextSegment>>();
		PdfDictionary xObject = Document.ResolveDictionary(reference);

		#region Form xobject

		if (xObject.HasSubtype("/Form") || xObject["/BBox"] != null)
		{
			PageContentReader reader = new PageContentReader(ResourceTag, AlternateOrder, Rotation2, Width, Height, RotatedHeight, BoxLeft, BoxRight, BoxHeight, BoxBottom, ScaleX, ScaleY, PageScale, false);
			// Fonts and color-space names fall back to the page's resources when the form declares
			// none, so text in a form without its own font resources can still be decoded.
			Dictionary<string, PdfFont> fonts = PageContentReader.LoadFonts(xObject, ref Document, ResourceTag);
			if (fonts == null)
				fonts = PageContentReader.LoadFonts(PageDictionary, ref Document, ResourceTag);
			ContentInterpreter interpreter = new ContentInterpreter(ref Document, ResourceTag, fonts, Rotation2, Width, Height, RotatedHeight, PageScale, BoxLeft, BoxRight, BoxHeight, BoxBottom, ScaleX, ScaleY, true);
			if (xObject["/Resources"] != null)
			{
				string resourcesValue = xObject["/Resources"];
				PdfDictionary resources = null;
				int resourcesNumber = 0;
				// A value with three space-separated tokens whose first parses as an integer, such
				// as "12 0 R", is taken as a reference to object 12. Anything else is parsed as an
				// inline dictionary.
				if (resourcesValue.Split(new char[] { ' ' }).Length == 3 && PdfUtil.TryParseInt(resourcesValue.Split(new char[] { ' ', '\n' })[0], ref resourcesNumber))
					resources = Document.GetObject(resourcesNumber);
				else
					resources = new PdfDictionary(xObject["/Resources"]);
				// Graphics states, patterns and shadings from the form's resources are installed
				// on the interpreter before parsing, so operators in the stream can look them up
				// by name.
				if (resources["/ExtGState"] != null)
					interpreter.GraphicsStates = Document.ResolveDictionary(resources["/ExtGState"]);
				if (resources["/Pattern"] != null)
					interpreter.Patterns = Document.ResolveDictionary(resources["/Pattern"]);
				if (resources["/Shading"] != null)
					interpreter.Shadings = Document.ResolveDictionary(resources["/Shading"]);
			}
			List<StreamObject> extraStreams = new List<StreamObject>();
			List<StreamObject> resourceStreams = new List<StreamObject>();
			List<string> colorSpaces = PageContentReader.GetColorSpaceNames(xObject, Document);
			if (colorSpaces == null)
				colorSpaces = PageContentReader.GetColorSpaceNames(PageDictionary, Document);
			PageContentReader.ResolveResources(ref xObject, ref Document, out resourceStreams, out extraStreams);
			// The stream is located by the object number in the first token of the reference, so
			// "15 0 R" decodes object 15. A null result from decoding skips the form and adds no
			// list.
			byte[] data = PdfFilterDecoder.DecodeStreamData(Document.GetStreamByNumber(PdfUtil.ParseInt(reference.Split(new char[] { ' ', '\n' })[0])), Document);
			if (data != null)
			{
				System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
				// HandleFormXObject is passed as the handler, so forms nested inside this stream
				// are expanded recursively through a child BlockLayout.
				List<TextSegment> segments = reader.ParseOperators(ref stream, ref fonts, ref interpreter, ref extraStreams, ref resourceStreams, ref colorSpaces, ref Document, true, false, new PageContentReader.FormXObjectHandler(HandleFormXObject), null);
				results.Add(segments);
			}
		}

		#endregion
		#region Other types of handle

		else
		{
			foreach (DictionaryEntry entry in xObject)
			{
				// The test is a substring search on the upper-cased key, so a key matches when it
				// appears anywhere in excludedKeys. With "/OFF" listed, the key "/Off" is skipped.
				if (excludedKeys.IndexOf(entry.Key.ToString().ToUpper()) > -1)
					continue;
				string value = xObject[(string)entry.Key];
				int objectNumber = -1;
				// Values whose first token is not an integer, such as names or inline arrays, are
				// ignored.
				if (PdfUtil.TryParseInt(value.Split(new char[] { ' ', '\n' })[0], ref objectNumber))
				{
					PdfDictionary child = Document.GetObject(objectNumber);
					if (child.HasSubtype("/Form"))
					{
						PageContentReader reader = new PageContentReader(ResourceTag, AlternateOrder, Rotation2, Width, Height, RotatedHeight, BoxLeft, BoxRight, BoxHeight, BoxBottom, ScaleX, ScaleY, PageScale, false);
						Dictionary<string, PdfFont> fonts = PageContentReader.LoadFonts(child, ref Document, ResourceTag);
						if (fonts == null)
							fonts = PageContentReader.LoadFonts(PageDictionary, ref Document, ResourceTag);
						ContentInterpreter interpreter = new ContentInterpreter(ref Document, ResourceTag, fonts, Rotation2, Width, Height, RotatedHeight, PageScale, BoxLeft, BoxRight, BoxHeight, BoxBottom, ScaleX, ScaleY, true);
						List<StreamObject> extraStreams = new List<StreamObject>();
						List<StreamObject> resourceStreams = new List<StreamObject>();
						List<string> colorSpaces = PageContentReader.GetColorSpaceNames(child, Document);
						if (colorSpaces == null)
							colorSpaces = PageContentReader.GetColorSpaceNames(PageDictionary, Document);
						PageContentReader.ResolveResources(ref child, ref Document, out resourceStreams, out extraStreams);
						byte[] data = PdfFilterDecoder.DecodeStreamData(Document.GetStreamByNumber(PdfUtil.ParseInt(value.Split(new char[] { ' ', '\n' })[0])), Document);

						if (data != null)
						{
							System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
							List<TextSegment> segments = reader.ParseOperators(ref stream, ref fonts, ref interpreter, ref extraStreams, ref resourceStreams, ref colorSpaces, ref Document, true, false, new PageContentReader.FormXObjectHandler(HandleFormXObject), null);
							results.Add(segments);
						}
					}
				}
			}
		}

		#endregion
		return results;
	}

	/// <summary>
	/// Reduces rich text to plain text. Tags are dropped, and each closing paragraph tag adds a
	/// line break unless EndsWithNewLine reports the text already ends in one.
	/// </summary>
	private string StripRichText(string richText)
	{
		StringBuilder text = new StringBuilder();
		bool insideTag = false;
		// An indirect reference "n g R" is first replaced by the text of object n. A parenthesised
		// string is decoded with its CR and LF removed, so the only line breaks left are those
		// added for closing paragraph tags.
		string[] parts = richText.Split(new char[] { ' ' });
		if (parts.Length == 3 && parts[2] == "R")
			richText = Document.FormatReference(PdfUtil.ParseInt(parts[0]));
		if (PdfUtil.StartsWithChar(richText, '('))
			richText = Document.DecodeText(richText)
				.Replace("\r", "").Replace("\n", "").Trim();
		richText = PdfUtil.NormalizeSpaces(richText);
		// Spaces around angle brackets are collapsed so that tag text compares exactly. "< /p >"
		// becomes "</p>", whose name "/p" then matches below.
		richText = richText.Replace("< ", "<").Replace(" >", ">")
			.Replace("> <", "><").Replace(" <", "<").Replace("> ", ">");
		string tag = "";
		// Characters between '<' and '>' build up in tag and are discarded, and only text outside
		// tags is copied. For "<p>Hi</p><p>There</p>" the output is "Hi", a line break, "There"
		// and a line break.
		for (int i = 0; i < richText.Length; i++)
		{
			if (!insideTag && richText[i] == '<')
			{
				tag = "";
				insideTag = true;
				continue;
			}
			if (insideTag)
			{
				if (richText[i] == '>')
				{
					insideTag = false;
					if ((tag == "/p" || tag == "/ p" || tag == "p /") && !PdfUtil.EndsWithNewLine(text))
						text.AppendLine();
					continue;
				}
				tag += richText[i].ToString();
				continue;
			}
			text.Append(richText[i]);
		}
		return text.ToString();
	}

	/// <summary>
	/// When IncludeAnnotations is set, writes one block of text per annotation. Markup subtypes and
	/// stamps print a bracketed marker when titles or appearances are requested. That is followed
	/// by /T if IncludeTitles is set, then /Contents or else the rich text from /RC, then the
	/// appearance text if IncludeAppearance is set.
	/// </summary>
	protected virtual string BuildAnnotationText()
	{
		StringBuilder text = new StringBuilder();
		if (IncludeAnnotations)
		{
			foreach (PdfDictionary annotation in Annotations)
			{
				if (annotation.HasSubtype("/Text") || annotation.HasSubtype("/Line") || annotation.HasSubtype("/Square") || annotation.HasSubtype("/Circle")
					|| annotation.HasSubtype("/Polygon") || annotation.HasSubtype("/PolyLine")
					|| annotation.HasSubtype("/Highlight") || annotation.HasSubtype("/Underline") || annotation.HasSubtype("/Squiggly") || annotation.HasSubtype("/Strikeout"))
				{
					if (IncludeTitles || IncludeAppearance)
						text.Append("[Annotation]");
					if (annotation["/T"] != null && IncludeTitles)
					{
						text.Append(" ");
						text.Append(Document.DecodeText(annotation["/T"]));
					}
					if (annotation["/Contents"] != null)
					{
						text.AppendLine();
						text.Append(Document.DecodeText(annotation["/Contents"]));
					}
					else if (annotation["/RC"] != null)
					{
						text.AppendLine();
						text.Append(StripRichText(annotation["/RC"]));
					}
					if (annotation["/AP"] != null && IncludeAppearance)
					{
						text.AppendLine();
						text.Append(ReadAppearance(annotation["/AP"]));
					}
				}
				else if (annotation.HasSubtype("/Link") && annotation["/Dest"] == null)
				{
					// Links that carry a /Dest are skipped entirely. For the others, text is
					// written only when the action has a /URI and IncludeLinkTargets is set.
					if (annotation["/A"] != null && IncludeLinkTargets)
					{
						string actionValue = annotation["/A"];
						PdfDictionary action = null;
						// An action written inline, starting with "<<", is parsed directly.
						// Otherwise its first token is taken as the number of the object to load.
						if (PdfUtil.StartsWithText(actionValue, "<<"))
							action = new PdfDictionary(actionValue);
						else
							action = Document.GetObject(PdfUtil.ParseInt(actionValue.Split(new char[] { ' ', '\n' })[0]));
						if (action["/URI"] != null)
						{
							text.Append("[Link]");
							if (IncludeLinkTitles && annotation["/T"] != null)
							{
								text.Append(" ");
								text.Append(Document.DecodeText(annotation["/T"]));
							}
							text.AppendLine();
							text.Append(Document.DecodeText(action["/URI"]));
						}
					}
					if (annotation["/AP"] != null && IncludeLinkAppearance)
					{
						text.AppendLine();
						text.Append(ReadAppearance(annotation["/AP"]));
					}
				}
				else if (annotation.HasSubtype("/Stamp"))
				{
					if (IncludeTitles || IncludeAppearance)
						text.Append("[Stamp]");
					if (annotation["/T"] != null && IncludeTitles)
					{
						text.Append(" ");
						text.Append(Document.DecodeText(annotation["/T"]));
					}
					if (annotation["/Contents"] != null)
					{
						text.AppendLine();
						text.Append(Document.DecodeText(annotation["/Contents"]));
					}
					else if (annotation["/Name"] != null)
					{
						string stampName = annotation["/Name"];
						// The stamp name loses its leading slash and gets a space before each
						// later capital letter, so "/NotApproved" is written as "Not Approved".
						stampName = stampName.Substring(1);
						text.AppendLine();
						text.Append(stampName[0]);
						for (int i = 1; i < stampName.Length; i++)
						{
							if (Char.IsUpper(stampName[i]))
								text.Append(" ");
							text.Append(stampName[i]);
						}
					}
					if (annotation["/AP"] != null && IncludeAppearance)
					{
						text.AppendLine();
						text.Append(ReadAppearance(annotation["/AP"]));
					}
				}
				// Each non-empty contribution is made to end on its own line, so the next
				// annotation starts on a fresh one.
				if (text.Length > 0 && !PdfUtil.EndsWithNewLine(text))
					text.AppendLine();
			}
		}

		return text.ToString();
	}

	/// <summary>
	/// Returns nothing for raster-image documents. Otherwise form-field text comes first, followed
	/// by annotation text.
	/// </summary>
	protected virtual string RenderContent()
	{
		if (Document.ImageMode == Toggle.Enabled)
			return "";
		return BuildFormText() + BuildAnnotationText();
	}

	/// <summary>
	/// Returns one entry for each annotation of a listed markup subtype, stamp or rich media, and
	/// for each link with an /A action, in the order of Annotations. It returns an empty array when
	/// Annotations is null. Unlike BuildAnnotationText, it does not consult the Include flags.
	/// </summary>
	public AnnotationInfo[] GetAnnotations()
	{
		List<AnnotationInfo> result = new List<AnnotationInfo>();
		if (Annotations == null)
			return result.ToArray();
		foreach (PdfDictionary annotation in Annotations)
		{
			if (annotation.HasSubtype("/Text") || annotation.HasSubtype("/Line") || annotation.HasSubtype("/Square") || annotation.HasSubtype("/Circle")
				|| annotation.HasSubtype("/Polygon") || annotation.HasSubtype("/PolyLine")
				|| annotation.HasSubtype("/Highlight") || annotation.HasSubtype("/Underline") || annotation.HasSubtype("/Squiggly") || annotation.HasSubtype("/Strikeout")
				|| annotation.HasSubtype("/Stamp") || annotation.HasSubtype("/RichMedia"))
			{
				AnnotationInfo info = default(AnnotationInfo);
				info.Prefix = annotation["/Subtype"];
				// The prefix is the subtype name, or /S when /Subtype is absent, with its leading
				// slash removed, so "/Highlight" gives "Highlight".
				if (info.Prefix == null)
					info.Prefix = annotation["/S"];
				if (info.Prefix != null)
					info.Prefix = info.Prefix.Substring(1);
				if (annotation["/NM"] != null)
					info.Label = Document.DecodeText(annotation["/NM"]);
				if (annotation["/T"] != null)
					info.Suffix = Document.DecodeText(annotation["/T"]);
				if (annotation["/Contents"] != null)
					info.Caption = Document.DecodeText(annotation["/Contents"]);
				else if (annotation["/RC"] != null)
					info.Caption = StripRichText(annotation["/RC"]);
				// The caption falls back from /Contents to /RC and then, if it is still empty, to
				// the text read from the appearance stream.
				if (string.IsNullOrEmpty(info.Caption) && annotation["/AP"] != null)
					info.Caption = ReadAppearance(annotation["/AP"]);
				if (annotation["/Rect"] != null)
				{
					double[] rect = ParseRectangle(annotation["/Rect"]);
					// The four parsed numbers go in order into the X, Y, Width and Height of the
					// rectangle.
					info.Bounds = new System.Drawing.RectangleF((float)rect[0], (float)rect[1], (float)rect[2], (float)rect[3]);
				}
				result.Add(info);
			}
			else if (annotation.HasSubtype("/Link") && annotation["/A"] != null)
			{
				AnnotationInfo link = default(AnnotationInfo);
				link.Prefix = "Link";
				if (annotation["/NM"] != null)
					link.Label = Document.DecodeText(annotation["/NM"]);
				string actionValue = annotation["/A"];
				PdfDictionary action = null;
				if (PdfUtil.StartsWithText(actionValue, "<<"))
					action = new PdfDictionary(actionValue);
				else
					action = Document.GetObject(PdfUtil.ParseInt(actionValue.Split(new char[] { ' ', '\n' })[0]));
				if (annotation["/T"] != null)
					link.Suffix = Document.DecodeText(annotation["/T"]);
				if (action["/URI"] != null)
					link.Caption = Document.DecodeText(action["/URI"]);
				if (string.IsNullOrEmpty(link.Caption) && annotation["/AP"] != null)
					link.Caption = ReadAppearance(annotation["/AP"]);
				if (annotation["/Rect"] != null)
				{
					string rectValue = annotation["/Rect"];
					// A /Rect given as an indirect reference is resolved to its array before
					// parsing.
					if (PdfUtil.EndsWith(rectValue, 'R'))
						rectValue = Document.ResolveReferences(rectValue);
					double[] rect = ParseRectangle(rectValue);
					link.Bounds = new System.Drawing.RectangleF((float)rect[0], (float)rect[1], (float)rect[2], (float)rect[3]);
				}
				result.Add(link);
			}
		}
		return result.ToArray();
	}

	public bool Enabled
	{
		get { return IsEnabled; }
		set { IsEnabled = value; }
	}

	/// <summary>
	/// Width and Height are the box extents before rotation. RotatedWidth and RotatedHeight take
	/// Rotation2 into account.
	/// </summary>
	public double Width { get { return BoxRight - BoxLeft; } }
	public double Height { get { return BoxBottom - BoxHeight; } }

	/// <summary>
	/// With Rotation set and useBox false, a four-element Bounds array gives the rectangle
	/// directly, its width and height being the differences between its corners. Otherwise the box
	/// origin is used with the rotated size.
	/// </summary>
	internal System.Drawing.RectangleF GetPageRectangle(bool useBox = false)
	{
		#region Use BBox if needed

		if (!useBox && Rotation)
		{
			if (Bounds != null)
			{
				if (Bounds.Length == 4)
					return new System.Drawing.RectangleF((float)Bounds[0], (float)Bounds[1], (float)(Bounds[2] - Bounds[0]), (float)(Bounds[3] - Bounds[1]));
			}
		}

		#endregion

		return new System.Drawing.RectangleF((float)BoxLeft, (float)BoxHeight, (float)RotatedWidth, (float)RotatedHeight);
	}

	/// <summary>
	/// Computed once and cached, where a cached value below double.Epsilon counts as not yet
	/// computed. With AutoSize, the box is projected through the rotation angle: a 612 by 792 box
	/// at Rotation2 90 gives 792*1 + 612*0 = 792. Rounding to six decimals removes the small
	/// residue left by cos(90°).
	/// </summary>
	public double RotatedWidth
	{
		get
		{
			if (cachedWidth < double.Epsilon)
			{
				double width = BoxRight - BoxLeft;
				if (AutoSize)
				{
					double angle = Rotation2 * Math.PI / 180d;
					width = (BoxBottom - BoxHeight) * Math.Abs(Math.Sin(angle)) + width * Math.Abs(Math.Cos(angle));
					width = Math.Round(width, 6);
				}
				cachedWidth = width;
			}
			return cachedWidth;
		}
		protected set { cachedWidth = value; }
	}

	/// <summary>
	/// Mirrors RotatedWidth with the sides swapped, so at 90 degrees the 612 by 792 box gives a
	/// height of 612.
	/// </summary>
	public double RotatedHeight
	{
		get
		{
			if (cachedHeight < double.Epsilon)
			{
				double height = BoxBottom - BoxHeight;
				if (AutoSize)
				{
					double angle = Rotation2 * Math.PI / 180d;
					height = (BoxRight - BoxLeft) * Math.Abs(Math.Sin(angle)) + height * Math.Abs(Math.Cos(angle));
					height = Math.Round(height, 6);
				}
				cachedHeight = height;
			}
			return cachedHeight;
		}
		protected set { cachedHeight = value; }
	}

	/// <summary>
	/// Converts a rectangle measured from the top of the rotated page into clip bounds. In the
	/// usual case y is flipped: with RotatedHeight 792, BoxHeight 0, y 100 and height 50, ClipTop
	/// is 642 and ClipBottom 692. At Rotation2 180, y is used unflipped. With Rotation set and four
	/// Bounds values, the rectangle is offset from Bounds[0] and Bounds[3].
	/// </summary>
	public void SetClipRegion(double x, double y, double width, double height)
	{
		if (Rotation && Bounds != null && Bounds.Length == 4)
		{
			ClipLeft = x + Bounds[0];
			ClipRight = x + width + Bounds[0];

			if (Bounds[3] < 0)
			{
				ClipTop = Bounds[3] + y + height;
				ClipBottom = Bounds[3] + y;
			}
			else
			{
				ClipTop = Bounds[3] - y - height;
				ClipBottom = Bounds[3] - y;
			}
			return;
		}
		ClipLeft = x + BoxLeft;
		ClipRight = x + width + BoxLeft;

		if (Rotation2 == 180)
		{
			ClipTop = y;
			ClipBottom = y + height;
		}
		else
		{
			ClipTop = RotatedHeight - y - height + BoxHeight;
			ClipBottom = RotatedHeight - y + BoxHeight;
		}
	}

	/// <summary>
	/// Takes bounds already in page coordinates. Only in the case of Rotation with four Bounds
	/// values are they shifted by the first corner of Bounds.
	/// </summary>
	internal void SetClipBounds(double left, double top, double right, double bottom)
	{
		if (Rotation && Bounds != null && Bounds.Length == 4)
		{
			ClipLeft = left + Bounds[0];
			ClipTop = top + Bounds[1];
			ClipRight = right + Bounds[0];
			ClipBottom = bottom + Bounds[1];
			return;
		}
		ClipLeft = left;
		ClipTop = top;
		ClipRight = right;
		ClipBottom = bottom;
	}

	/// <summary>
	/// Restores the clip to the whole rotated box. Then, when Rotation is set and the document is
	/// not a raster image, ApplyCropBox is called.
	/// </summary>
	public void ResetClip()
	{
		ClipLeft = BoxLeft;
		ClipTop = BoxHeight;
		ClipRight = BoxLeft + RotatedWidth;
		ClipBottom = RotatedHeight + BoxHeight;
		if (Rotation)
		{
			if (Document.ImageMode != Toggle.Enabled)
				ApplyCropBox();
		}
	}

	/// <summary>
	/// Returns true when the clip equals the rotated box within 5e-05 on every side, or when it
	/// reaches or passes the box on every side. A clip lying inside the box on any side returns
	/// false.
	/// </summary>
	public bool CoversFullPage()
	{
		if (Math.Abs(ClipLeft - BoxLeft) < 5e-05)
		{
			if (Math.Abs(ClipRight - (BoxLeft + RotatedWidth)) < 5e-05)
			{
				if (Math.Abs(ClipTop - BoxHeight) < 5e-05)
				{
					if (Math.Abs(ClipBottom - (BoxHeight + RotatedHeight)) < 5e-05)
					{
						return true;
					}
				}
			}
		}

		if (ClipLeft > BoxLeft) return false;
		if (ClipRight < BoxLeft + RotatedWidth) return false;
		if (ClipTop > BoxHeight) return false;
		if (ClipBottom < BoxHeight + RotatedHeight) return false;
		return true;
	}

	/// <summary>
	/// Returns 0 until a value has been set. The setter wraps the angle into the range 0 to 360
	/// inclusive: 450 becomes 90 and -90 becomes 270, while 360 stays 360.
	/// </summary>
	public virtual int Rotation2
	{
		get
		{
			if (!RotationApplied) return 0;
			return (int)Math.Round(pendingWidth, 0);
		}
		set
		{
			pendingWidth = value;
			while (pendingWidth > 360) pendingWidth = pendingWidth - 360;
			while (pendingWidth < 0) pendingWidth = pendingWidth + 360;
			if (!RotationApplied) RotationApplied = true;
		}
	}

	protected string ResourceName { get { return ResourceTag; } set { ResourceTag = value; } }

	public int PageNumber
	{
		get { return PageOrdinal; }
	}

	public PdfDictionary PageResources { get { return PageDictionary; } }

	/// <summary>
	/// IsStampEnabled is true only while RefreshAppearance runs, and the result is whatever that
	/// call left in PreviousOutput.
	/// </summary>
	public List<TextSegment> GetElements(bool includeText, bool includeImages, bool includeVectors)
	{
		IsStampEnabled = true;
		RefreshAppearance(includeText, includeImages, includeVectors);
		IsStampEnabled = false;
		return PreviousOutput;
	}

	internal List<TextSegment> CachedItems
	{
		get { return SecondaryItems; }
		set { this.SecondaryItems = value; }
	}

	public static BlockLayout Create(int objectNumber, ref PdfDocument document, double scaleX, double scaleY, double[] bbox)
	{
		return new BlockLayout(objectNumber, document, scaleX, scaleY, bbox);
	}

	/// <summary>
	/// Handler that ExtractElements and CollectXObjectElements pass to the reader for form
	/// XObjects. A child BlockLayout is built over the form's /BBox and extracted with the include
	/// flags saved by the last ExtractElements. It shares the caller's interpreter, so nested
	/// content is parsed in the current graphics state.
	/// </summary>
	internal virtual TextSegment[] HandleFormXObject(PageContentReader reader, PdfDictionary form, int objectNumber, ref PdfDocument document, ContentInterpreter interpreter)
	{
		string group = form["/Group"];
		int groupNumber = 0;
		if (PdfUtil.TryParseReference(group, out groupNumber))
		{
			document.GetObject(groupNumber);
		}
		else
		{
			new PdfDictionary(group);
		}

		double[] bbox = PdfUtil.ParseDoubleArray(document.ResolveIndirect(form["/BBox"]));
		List<TextSegment> segments = new List<TextSegment>();
		BlockLayout layout = Create(objectNumber, ref document, ScaleX, ScaleY, bbox);
		List<TextSegment> extracted = layout.ExtractElements(flagA, flagB, flagC, interpreter);
		if (extracted != null)
			segments.AddRange(extracted.ToArray());

		//apply group attributes
		if (interpreter.CurrentStyle.Label != null && interpreter.CurrentStyle.Label.ToLower() != "/none")
		{
			// For a soft mask other than /None, the mask's /G group is extracted as well. Its
			// layout box is the form's bounding box with the corners ordered: bbox [100, 200, 0,
			// 0] gives BoxLeft 0, BoxRight 100, BoxHeight 0 and BoxBottom 200. ResetClip then
			// matches the clip to that box before extraction.
			int maskNumber = 0;
			PdfDictionary mask = null;
			if (PdfUtil.TryParseReference(interpreter.CurrentStyle.Label, out maskNumber))
			{
				mask = document.GetObject(maskNumber);
			}
			else
			{
				mask = new PdfDictionary(interpreter.CurrentStyle.Label);
			}
			if (PdfUtil.TryParseReference(mask["/G"], out maskNumber))
			{
				layout = Create(maskNumber, ref document, ScaleX, ScaleY, bbox);
				layout.BoxLeft = Math.Min(bbox[0], bbox[2]);
				layout.BoxRight = Math.Max(bbox[0], bbox[2]);
				layout.BoxHeight = Math.Min(bbox[1], bbox[3]);
				layout.BoxBottom = Math.Max(bbox[1], bbox[3]);
				layout.ResetClip();

				extracted = layout.ExtractElements(flagA, flagB, flagC, null);
				if (extracted != null)
					segments.AddRange(extracted.ToArray());
			}
		}

		layout.Dispose();
		layout = null;
		return segments.ToArray();
	}

	/// <summary>
	/// Builds the page's element list once and caches it in currentItems; later calls return the cached list
	/// as it is, unless recognition must run again, which rebuilds it.
	/// </summary>
	internal List<TextSegment> ExtractElements(bool includeText, bool includeImages, bool includeVectors, ContentInterpreter interpreter = null)
	{
		#region Elements

		// For TextFromImagesOnly, or when the document is a raster image, the content stream is not
		// parsed and the list is reset to empty.
		if (FieldKind == ErrorCode2.TextFromImagesOnly || Document.ImageMode == Toggle.Enabled)
		{
			if (currentItems != null)
			{
				currentItems.Clear();
				currentItems = null;
			}
			currentItems = new List<TextSegment>();
		}
		else if (currentItems == null || FieldKind != ErrorCode2.None && ShouldRefresh())
		{
			// Because && binds tighter than ||, the list is rebuilt when nothing is cached, or
			// when recognition is configured and ShouldRefresh asks for it. Otherwise the cached
			// list is returned below, and widgets and recognized items are not added again.
			PageContentReader reader = new PageContentReader(ResourceTag, includeText, Rotation2, Width, Height, RotatedHeight, BoxLeft, BoxRight,
				BoxHeight, BoxBottom, ScaleX, ScaleY, PageScale, useCompression);
			// ApplyZoomRange receives progress while the content is parsed, and the callback is
			// detached once the list is built.
			reader.ProgressChanged = new PageContentReader.ProgressCallback(ApplyZoomRange);
			reader.ApplyGroupTransparency = HasSoftMask || HasBlendMode;
			// The include flags are stored so that HandleFormXObject passes the same choices to
			// nested forms.
			flagA = includeText;
			flagB = includeImages;
			flagC = includeVectors;
			// textOnly is true when grouping is on or the recognition mode is one of the listed
			// kinds, and its negation is passed to ParseContent.
			bool textOnly = GroupMode != Interpolation.None || FieldKind == ErrorCode2.Auto ||
				FieldKind == ErrorCode2.TextFromImagesAndFonts || FieldKind == ErrorCode2.TextFromImagesAndRepairedFonts || FieldKind ==
				ErrorCode2.AutoRepairFonts || FieldKind == ErrorCode2.Forced || FieldKind == ErrorCode2.TextFromImagesAndVectorsAndFonts ||
				FieldKind == ErrorCode2.TextFromImagesAndVectorsAndRepairedFonts;
			currentItems = reader.ParseContent(ref PageDictionary, ref Document, true, !(textOnly), new PageContentReader.FormXObjectHandler(HandleFormXObject), interpreter);

			// In these modes, non-text segments that are neither floating nor flagged IsImage are
			// dropped. The loop runs backwards so RemoveAt does not shift indices still to be
			// visited.
			if (FieldKind == ErrorCode2.Forced || FieldKind == ErrorCode2.TextFromImagesAndVectorsAndFonts || FieldKind == ErrorCode2.TextFromVectorsOnly || FieldKind == ErrorCode2.TextFromRepairedFontsOnly || FieldKind == ErrorCode2.TextFromImagesAndFonts || FieldKind == ErrorCode2.TextFromImagesAndRepairedFonts)
			{
				for (int i = currentItems.Count - 1; i >= 0; i--)
				{
					TextSegment segment = currentItems[i];
					if (!segment.IsText && !segment.IsFloating && !segment.IsImage)
					{
						currentItems.RemoveAt(i);
					}
				}
			}

			// Code page 28591 skips re-decoding. Any other code page rebuilds the text of plain
			// segments from their raw bytes in Codes, and control segments are remapped through
			// their ISO-8859-1 (28591) bytes first.
			if (CodePage != 28591)
			{
				for (int i = currentItems.Count - 1; i >= 0; i--)
				{
					TextSegment segment = currentItems[i];
					if (!segment.IsText && !segment.IsFloating && !segment.IsImage)
					{
						if (segment.IsControl)
							segment.FieldName = System.Text.Encoding.GetEncoding(CodePage)
								.GetString(System.Text.Encoding.GetEncoding(28591).GetBytes(segment.FieldName));
						segment.Text = System.Text.Encoding.GetEncoding(CodePage)
							.GetString(segment.Codes.ToArray());
					}
				}
			}

			reader.ProgressChanged = null;
		}
		else
		{
			return currentItems;
		}

		#endregion
		#region Output analysis

		// Widgets are appended after parsing, once for each list built.
		List<TextSegment> widgets = CollectWidgets(Annotations);
		if (widgets != null)
		{
			currentItems.AddRange(widgets);
			widgets.Clear();
			widgets = null;
		}
		if (FieldKind != ErrorCode2.None)
		{
			if (ShouldRefresh())
			{
				if (pendingItems != null)
				{
					pendingItems.Clear();
					pendingItems = null;
				}
				// The recognition options copy this layout's settings and its current clip, with
				// ClipTop passed as Bottom and ClipBottom as Top. The region lists are created
				// empty so that RecognizeText can fill them, and they are read back below under
				// the same conditions.
				OcrPipeline.OcrOptions options = new OcrPipeline.OcrOptions();
				options.PdfDocument = Document;
				options.OutputTarget = this;
				options.PageIndex = ContextId;
				options.DataPath = Label;
				options.Language = Caption;
				options.Dpi = Angle;
				options.Orientation = FieldKind;
				options.Left = ClipLeft;
				options.Bottom = ClipTop;
				options.Right = ClipRight;
				options.Top = ClipBottom;
				options.Filters.AddRange(SubPaths);
				options.DetectOrientation = IsFieldVisible;
				options.Replacements = Options;
				options.UseVersion4Engine = IsClipped;
				options.VariableWhitelist = FontFamily;
				options.VariableBlacklist = TextLanguage;
				options.DetectTextColor = CompareWeights;
				options.PreserveLineBreaks = Autoscale;
				options.PageSegmentationMode = Delimiter;
				if (HasGroup && GroupMode != Interpolation.None)
				{
					if (CheckObstacles && GroupMode != Interpolation.Fixed)
					{
						options.PrimaryRegions = new List<BoundingBox>();
					}
					if (AlwaysMatch)
					{
						options.SecondaryRegions = new List<BoundingBox>();
					}
				}
				float recognizedWidth;
				// The result is kept in pendingItems. A rebuild that finds ShouldRefresh false
				// still appends the earlier recognized items instead of running recognition again.
				pendingItems = OcrPipeline.RecognizeText(options, out recognizedWidth);
				MeasuredWidth = recognizedWidth;
				if (IsFieldVisible)
					MeasuredLength = options.Rotation;
				if (HasGroup && GroupMode != Interpolation.None)
				{
					if (CheckObstacles && GroupMode != Interpolation.Fixed)
					{
						OpenMarkers = options.PrimaryRegions;
					}
					if (AlwaysMatch)
					{
						CloseMarkers = options.SecondaryRegions;
					}
				}
			}
			//add to base output
			if (pendingItems != null && pendingItems.Count > 0)
			{
				// Recognized items are numbered to continue after the parsed elements. With 40
				// parsed segments, the first recognized item gets Order 40.
				int nextIndex = currentItems.Count;
				for (int i = 0; i < pendingItems.Count; i++)
				{
					pendingItems[i].Order = nextIndex++;
				}

				// With no sampling the recognized items are shared by reference. Otherwise copies
				// are added, so later edits to currentItems leave pendingItems untouched.
				if (AppendMode == Sampling.None)
					currentItems.AddRange(pendingItems);
				else
				{
					for (int i = 0; i < pendingItems.Count; i++)
					{
						currentItems.Add(pendingItems[i].Duplicate());
					}
				}
			}
		}

		// Bounds are updated over the full list, both parsed and recognized items, before layer
		// rules remove anything.
		UpdateBounds();

		//remove objects by layer rules if needed
		if (Layers.Count > 0)
		{
			// Each segment that ApplyRules rejects is removed from the cached list itself, so
			// later calls that return the cache see the filtered result.
			for (int i = currentItems.Count - 1; i >= 0; i--)
			{
				TextSegment segment = currentItems[i];
				if (!ApplyRules(segment))
				{
					currentItems.RemoveAt(i);
					segment = null;
				}
			}
		}

		#endregion

		return currentItems;
	}

	#endregion Methods
}
