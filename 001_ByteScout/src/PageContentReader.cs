/*
 * Extracts text, image and form placements from a PDF page by tokenizing its content streams and
 * feeding the operators to a ContentInterpreter, collecting the resulting TextSegment items in
 * content order. ParseContentWithOptions joins the page's decoded content streams, loads its
 * fonts, colour-space names and XObject lists, and configures an interpreter. ParseOperators then
 * pulls one operator at a time from ReadNextOperator and routes it to the interpreter, to its
 * text-object loop or to ProcessXObject, which recurses into form XObjects. ReadNextOperator and
 * ParseOperators share the inTextObject flag and an inline-image handoff, and activeForms records
 * the forms being parsed so a form that invokes itself is not entered again. The static resource
 * helpers read /Resources from the owner dictionary or, failing that, from the nearest ancestor in
 * its /Parent chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PDFCore.Font;
using PDFCore.Rendering;

internal partial class PageContentReader
{
    public double XScale = 1;
    public double YScale = 1;
    /// <summary>
    /// When true, ProcessXObject sends any form carrying a /Group entry to the FormXObjectHandler
    /// instead of parsing it inline; when false such forms are parsed inline like any other form.
    /// </summary>
    public bool ApplyGroupTransparency = true;
    /// <summary>
    /// Stores the page geometry and fills graphicsOperators. Apart from the rotation and page size
    /// used when placing images in ProcessXObject, the reader only forwards these values unchanged
    /// to every ContentInterpreter it creates.
    /// </summary>
    public PageContentReader(string name, bool useLayout, int rotation, double pageWidth, double pageHeight, double offsetX, double left, double bottom, double right, double top, double zoomX, double zoomY, double offsetY, bool skipMetrics = false)
    {
      
        this.rotation = rotation;
        this.pageWidth = pageWidth;
        this.pageHeight = pageHeight;
        this.useLayout = useLayout;
        contentName = name;
        SkipMetrics = skipMetrics;

        // Operator kinds that ParseOperators hands straight to ContentInterpreter.ProcessOperation
        // when met outside a text object. A kind missing from this set, and not handled by a
        // dedicated branch there (marked content, colour-space selection, Do, BT), is read and
        // discarded, so an operator the interpreter should see outside BT/ET needs an entry here.
        // Text-state kinds such as TextFont, WordSpacing, HorizontalScaling and TextRenderMode are
        // listed so they take effect even outside BT/ET.
        graphicsOperators = new UniqueSet<ItemKind>();
        this.graphicsOperators.Add(ItemKind.LineTo);
        this.graphicsOperators.Add(ItemKind.MoveTo);
        this.graphicsOperators.Add(ItemKind.ConcatMatrix);
        this.graphicsOperators.Add(ItemKind.SaveState);
        this.graphicsOperators.Add(ItemKind.RestoreState);
        this.graphicsOperators.Add(ItemKind.MiterLimit);
        this.graphicsOperators.Add(ItemKind.TextRenderMode);
        this.graphicsOperators.Add(ItemKind.HorizontalScaling);
        this.graphicsOperators.Add(ItemKind.FillColor);
        this.graphicsOperators.Add(ItemKind.FillColorN);
        this.graphicsOperators.Add(ItemKind.StrokeColor);
        this.graphicsOperators.Add(ItemKind.StrokeColorN);
        this.graphicsOperators.Add(ItemKind.FillRgb);
        this.graphicsOperators.Add(ItemKind.StrokeRgb);
        this.graphicsOperators.Add(ItemKind.FillGray);
        this.graphicsOperators.Add(ItemKind.StrokeGray);
        this.graphicsOperators.Add(ItemKind.FillCmyk);
        this.graphicsOperators.Add(ItemKind.StrokeCmyk);
        this.graphicsOperators.Add(ItemKind.LineWidth);
        this.graphicsOperators.Add(ItemKind.GraphicsState);
        this.graphicsOperators.Add(ItemKind.DashPattern);
        this.graphicsOperators.Add(ItemKind.LineJoin);
        this.graphicsOperators.Add(ItemKind.LineCap);
        this.graphicsOperators.Add(ItemKind.Rectangle);
        this.graphicsOperators.Add(ItemKind.CurveTo);
        this.graphicsOperators.Add(ItemKind.CurveToV);
        this.graphicsOperators.Add(ItemKind.CurveToY);
        this.graphicsOperators.Add(ItemKind.Fill);
        this.graphicsOperators.Add(ItemKind.FillEvenOdd);
        this.graphicsOperators.Add(ItemKind.FillStroke);
        this.graphicsOperators.Add(ItemKind.CloseStroke);
        this.graphicsOperators.Add(ItemKind.Stroke);
        this.graphicsOperators.Add(ItemKind.ClosePath);
        this.graphicsOperators.Add(ItemKind.Clip);
        this.graphicsOperators.Add(ItemKind.EndPath);
        this.graphicsOperators.Add(ItemKind.CloseFillStroke);
        this.graphicsOperators.Add(ItemKind.CloseFillStrokeEvenOdd);
        this.graphicsOperators.Add(ItemKind.FillStroke);
        this.graphicsOperators.Add(ItemKind.FillStrokeEvenOdd);
        this.graphicsOperators.Add(ItemKind.ClipEvenOdd);
        this.graphicsOperators.Add(ItemKind.Flatness);
        this.graphicsOperators.Add(ItemKind.RenderingIntent);
        this.graphicsOperators.Add(ItemKind.GlyphWidth);
        this.graphicsOperators.Add(ItemKind.GlyphWidthBounds);
        this.graphicsOperators.Add(ItemKind.Shading);
        this.graphicsOperators.Add(ItemKind.TextFont);
        this.graphicsOperators.Add(ItemKind.WordSpacing);

        this.offsetY = offsetY;
        this.offsetX = offsetX;
        this.zoomX = zoomX;
        this.zoomY = zoomY;
        this.left = left;
        this.bottom = bottom;
        this.right = right;
        this.top = top;
    }
    /// <summary>
    /// Called by AddItem with the running segment count each time a list reaches a multiple of 100
    /// items.
    /// </summary>
    public delegate void ProgressCallback(double count);
    /// <summary>
    /// Fonts loaded by the most recent ParseContentWithOptions call; null until one has run, and
    /// also null when that content had no resource dictionary.
    /// </summary>
    public Dictionary<string,PdfFont> FontTable => this.fonts;
    public ProgressCallback ProgressChanged;

    private Dictionary<string, PdfFont> fonts;
    private string contentName;
    private bool useLayout;
    /// <summary>
    /// True between a BT and the end of its text object. ReadNextOperator sets it when it returns
    /// BT and uses it to choose between its two operator tables; ParseOperators clears it after its
    /// inner text loop.
    /// </summary>
    private bool inTextObject;
    /// <summary>
    /// Entries from GetColorSpaceNames: a resource name followed by the space it resolves to,
    /// matched by prefix when cs/CS or an inline image names a space.
    /// </summary>
    private List<string> colorSpaces;
    List<StreamObject> images;
    List<StreamObject> forms;
    int rotation;
    double pageWidth;
    double pageHeight;
    private double left;
    private double bottom;
    private double right;
    private double top;
    private double offsetY;
    private double offsetX;
    private double zoomX;
    private double zoomY;
    /// <summary>
    /// Handoff from ReadNextOperator, which fills these when it reads BI, to ParseOperators, which
    /// turns the image into a segment on its next pass and clears the flag.
    /// </summary>
    private StreamObject inlineImage;
    private bool hasInlineImage;
    internal bool Processed;
    /// <summary>
    /// The first interpreter created by this reader; later interpreters left without an ExtGState
    /// table borrow this one's table.
    /// </summary>
    internal ContentInterpreter RootContext;
    internal bool SkipImages;
    private UniqueSet<ItemKind> graphicsOperators;
    internal bool SkipMetrics;
    /// <summary>
    /// Counts inline images across every parse done by this reader, so each gets a distinct
    /// generated name.
    /// </summary>
    private int inlineImageCount;
    /// <summary>
    /// Generation values of the forms whose content is being parsed or handed to the form handler
    /// at this moment. ProcessXObject adds a form before descending and removes it in a finally
    /// block, and skips a form already present, so a form that invokes itself, directly or through
    /// others, ends the recursion instead of looping.
    /// </summary>
    private readonly HashSet<int> activeForms = new HashSet<int>();

    /// <summary>
    /// Finds the owner's resource dictionary and splits its /XObject entries into forms and images,
    /// each tagged with its resource name in Comment. Both out lists are created first, so they are
    /// empty, not null, when there is no resource dictionary, no /XObject entry or an unparsable
    /// reference. An inline /Resources value (text starting with '&lt;') is parsed in place; any
    /// other value is read as an indirect reference.
    /// </summary>
    public static void ResolveResources(ref PdfDictionary owner, ref PdfDocument document, out List<StreamObject> formList, out List<StreamObject> imageList)
    {
        formList = new List<StreamObject>();
        imageList = new List<StreamObject>();

        PdfDictionary resources = null;
        if (owner["/Resources"] != null)
        {
            string key = owner["/Resources"];
            if (PdfUtil.StartsWithChar(key, '<'))
                resources = new PdfDictionary(owner["/Resources"]);
            else
            {
                int value = -1;
                if (PdfUtil.TryParseReference(key, out value))
                    resources = document.GetObject(value);
            }
        }
        else if (owner["/Parent"] != null)
        {
            string key = owner["/Parent"];
            // With no /Resources of its own the owner inherits them: the loop climbs /Parent links
            // and takes the first ancestor that has /Resources, or stops at a node without
            // /Parent, leaving resources null.
            while (true)
            {
                PdfDictionary earlier = ResolveObject(key, ref document);
                if (earlier["/Resources"] != null)
                {
                    string earlier1 = earlier["/Resources"];
                    if (!PdfUtil.StartsWithChar(earlier1, '<'))
                    {
                        int earlier2 = PdfUtil.GetObjectNumber(earlier1);
                        resources = document.GetObject(earlier2);
                        break;
                    }
                    else
                    {
                        resources = new PdfDictionary(earlier["/Resources"]);
                        break;
                    }
                }
                if (earlier["/Parent"] == null)
                    break;
                key = earlier["/Parent"];
            }
        }
        // Without an /XObject entry both lists stay empty; the entry itself may again be inline
        // text or a reference.
        if (resources != null && resources["/XObject"] != null)
        {
            string xObjectValue = resources["/XObject"];
            PdfDictionary xObjects;
            if (!PdfUtil.StartsWithChar(xObjectValue, '<'))
            {
                int value = PdfUtil.GetObjectNumber(xObjectValue);
                xObjects = document.GetObject(value);
            }
            else
                xObjects = new PdfDictionary(xObjectValue);
            // A skip index of -1 excludes no object.
            CollectXObjects(ref document, xObjects, ref formList, ref imageList, -1);
        }
    }

    /// <summary>
    /// Walks an XObject name table: forms and images are fetched as streams, given the trimmed
    /// resource name in Comment and appended to the matching list, while entries that do not
    /// resolve or are neither form nor image are dropped. ProcessXObject later finds an XObject by
    /// comparing a Do operand with that Comment, so the name must reach it unchanged apart from
    /// trimming.
    /// </summary>
    private static void CollectXObjects(ref PdfDocument document, PdfDictionary xObjects, ref List<StreamObject> formList, ref List<StreamObject> imageList, int skipIndex)
    {
        foreach (DictionaryEntry dictionaryEntry in xObjects)
        {
            int index = PdfUtil.GetObjectNumber((string) dictionaryEntry.Value);
            string name = ((string) dictionaryEntry.Key).Trim();
            if (skipIndex > -1 && skipIndex == index)
                continue;
            PdfDictionary entry = document.GetObject(index);
            if (entry == null)
                continue;
            if (entry.IsForm)
            {
                StreamObject form = document.GetStreamByNumber(index);
                form.Comment = name;
                formList.Add(form);
            }
            else if (entry.IsImage)
            {
                StreamObject image = document.GetStreamByNumber(index);
                image.Comment = name;
                imageList.Add(image);
                // An image whose /Mask is an indirect reference has the mask collected too,
                // through a one-entry table keyed /Mask, so the mask stream lands in imageList
                // under that name. The image's own number is passed as skipIndex, so a mask
                // reference pointing back at the image is not collected again. A /Mask value that
                // is not a reference is left alone.
                if (entry["/Mask"] != null && PdfUtil.IsReferenceValue(entry["/Mask"]))
                {
                    PdfDictionary mask = new PdfDictionary("<</Mask " + entry["/Mask"] + ">>");
                    CollectXObjects(ref document, mask, ref formList, ref imageList, index);
                }
            }
        }
    }

    /// <summary>
    /// Resolves "n g R" text to the object with number n; the generation number is not consulted.
    /// </summary>
    private static PdfDictionary ResolveObject(string reference, ref PdfDocument document)
    {
        int value = PdfUtil.GetObjectNumber(reference);
        return document.GetObject(value);
    }

    /// <summary>
    /// Builds the colour-space table as strings joining a resource name with the space it stands
    /// for, or returns null when no resource dictionary is found, which callers treat as "use the
    /// enclosing list". The resource dictionary is found as in ResolveResources. For example a /CS0
    /// entry that resolves to /DeviceRGB is stored as "/CS0/DeviceRGB", which ParseOperators
    /// matches with the prefix "/CS0/" and reduces to "/DeviceRGB".
    /// </summary>
    public static List<string> GetColorSpaceNames(PdfDictionary owner, PdfDocument document)
    {
        List<string> list = new List<string>();
        PdfDictionary tuple2 = null;

        if (owner["/Resources"] != null)
        {
            string id = owner["/Resources"];
            if (PdfUtil.StartsWithChar(id, '<'))
                tuple2 = new PdfDictionary(id);
            else
            {
                int objectNumber = -1;
                if (PdfUtil.TryParseReference(id, out objectNumber))
                    tuple2 = document.GetObject(objectNumber);
            }
        }
        else if (owner["/Parent"] != null)
        {
            string inc = owner["/Parent"];
            while (true)
            {
                PdfDictionary temp = ResolveObject(inc, ref document);
                if (temp["/Resources"] != null)
                {
                    string intemp = temp["/Resources"];
                    if (PdfUtil.StartsWithChar(intemp, '<'))
                    {
                        tuple2 = new PdfDictionary(intemp);
                        break;
                    }
                        
                    int intempvalue = PdfUtil.GetObjectNumber(intemp);
                    tuple2 = document.GetObject(intempvalue);
                    break;
                }
                if (temp["/Parent"] == null)
                    break;
                inc = temp["/Parent"];
            }
        }

        if (tuple2 == null)
        {
            return null;
        }
        // Without a /ColorSpace entry the result is an empty list, not null.
        if (tuple2["/ColorSpace"] != null)
        {
            PdfDictionary tuple3;
            string ic = tuple2["/ColorSpace"];
            if (PdfUtil.StartsWithChar(ic, '<'))
            {
                tuple3 = new PdfDictionary(tuple2["/ColorSpace"]);
            }
            else
            {
                int id1 = PdfUtil.GetObjectNumber(ic);
                tuple3 = document.GetObject(id1);
            }
            foreach (DictionaryEntry dictionaryEntry in tuple3)
            {
                string value = (string) dictionaryEntry.Value;
                string spaceOut = "";
                string key = (string) dictionaryEntry.Key;
                // Each entry value is split on spaces to tell its form apart: a reference "n g R",
                // an inline ICCBased array, an inline Indexed array, which is kept whole so the
                // entry carries its base space and lookup data, or anything else, in which case
                // the key itself is used.
                string[] strArray = value.Split(new char[1]
                {
        ' '
                }, StringSplitOptions.RemoveEmptyEntries);
                if (strArray.Length == 3 && strArray[2] == "R")
                {
                    int objectNumber = PdfUtil.ParseInt(strArray[0]);
                    PdfDictionary colorSpaceDictionary = null;
                    spaceOut = document.ResolveObjectText(objectNumber, out colorSpaceDictionary);
                    // When the referenced object yields no text, its dictionary's /ColorSpace
                    // value is taken instead.
                    if ((spaceOut == null || spaceOut.Length == 0) && colorSpaceDictionary.ContainsKey("/ColorSpace"))
                        spaceOut = colorSpaceDictionary["/ColorSpace"];
                }
                else if (strArray[0] == "[/ICCBased" && strArray.Length >= 4 && strArray[3][0] == 'R')
                {
                    // For example "[/ICCBased 7 0 R]" splits into "[/ICCBased", "7", "0", "R]";
                    // the fourth part begins with R, so the alternate space named in stream 7's
                    // dictionary is used.
                    int objectNumber = PdfUtil.ParseInt(strArray[1]);
                    spaceOut = PdfDocument.IccAlternateSpace(document.GetStreamByNumber(objectNumber).Dictionary);
                }
                else if (strArray[0] == "[/Indexed")
                    spaceOut = value;
                else
                    spaceOut = key;
                // The chosen text is wrapped as the /ColorSpace of a throwaway stream so the
                // document's own colour-space naming can be reused.
                PdfDictionary stream = new PdfDictionary("<</ColorSpace " + spaceOut + ">>");
                StreamObject streamObject = new StreamObject(0L, 0, stream, null);
                string resolved = document.GetColorSpaceName(ref streamObject);
                spaceOut = PdfUtil.StripArrayBrackets(spaceOut);
                // Separation spaces, and any text the document could not name, keep the raw text
                // with its array brackets removed.
                if (PdfUtil.StartsWithText(spaceOut, "/Sep") || resolved.Length == 0)
                    resolved = spaceOut;
                // An entry is left out only when its resolved name equals its key and is /CSpg or
                // /CSp. When the name did not change, the key is joined with the original value
                // rather than with itself, so the entry still carries a space description.
                if (!(key == resolved) || !(resolved == "/CSpg") && !(resolved == "/CSp"))
                {
                    list.Add(key == resolved ? key + value : key + resolved);
                }
            }
        }
            
        return list;
    }

    /// <summary>
    /// Builds the name-to-font table for the owner's /Font resources, found the same way as in
    /// ResolveResources; it returns null when no resource dictionary is found and an empty table
    /// when there is no /Font entry. Inline font dictionaries give a new PdfFont each time, while
    /// referenced fonts are cached in document.ObjectCache by reference, so pages using the same
    /// reference share one PdfFont. In StrictMode the loaded fonts are then checked; each failed
    /// check marks the document invalid and adds a message without stopping the load.
    /// </summary>
    public static Dictionary<string, PdfFont> LoadFonts(PdfDictionary owner, ref PdfDocument document, string name)
    {
        Dictionary<string, PdfFont> dictionary = new Dictionary<string, PdfFont>();
        PdfDictionary tuple2 = null;

        if (owner["/Resources"] != null)
        {
            string resourcesValue = owner["/Resources"];
            if (PdfUtil.StartsWithChar(resourcesValue, '<'))
                tuple2 = new PdfDictionary(resourcesValue);
            else
            {
                int num = -1;
                if (PdfUtil.TryParseReference(resourcesValue, out num))
                    tuple2 = document.GetObject(num);
            }
        }
        else if (owner["/Parent"] != null)
        {
            string parentRef = owner["/Parent"];
            while (true)
            {
                PdfDictionary earlier = ResolveObject(parentRef, ref document);
                if (earlier["/Resources"] != null)
                {
                    string earlier1 = earlier["/Resources"];
                    if (PdfUtil.StartsWithChar(earlier1, '<'))
                    {
                        tuple2 = new PdfDictionary(earlier1);
                        break;
                    }
                    int earlier2 = PdfUtil.GetObjectNumber(earlier1);
                    tuple2 = document.GetObject(earlier2);
                    break;
                }
                if (earlier["/Parent"] == null)
                    break;
                parentRef = earlier["/Parent"];
            }
        }

        if (tuple2 == null)
        {
            return null;
        }
        if (tuple2["/Font"] != null)
        {
            PdfDictionary tuple3;
            string ic = tuple2["/Font"];
            if (PdfUtil.StartsWithChar(ic, '<'))
            {
                tuple3 = new PdfDictionary(tuple2["/Font"]);
            }
            else
            {
                int value = PdfUtil.GetObjectNumber(ic);
                tuple3 = document.GetObject(value);
            }
            foreach (DictionaryEntry dictionaryEntry in tuple3)
            {
                string fontKey = ((string) dictionaryEntry.Key).Trim();
                // A value wrapped in << >> is an inline font dictionary; it is not cached, and its
                // Comment is the resource name.
                if (PdfUtil.StartsWithText((string) dictionaryEntry.Value, "<<") && PdfUtil.EndsWithText((string) dictionaryEntry.Value, ">>"))
                {
                    dictionary.Add(fontKey, new PdfFont(new StreamObject(0L, 0, new PdfDictionary((string) dictionaryEntry.Value), null), document, name)
                    {
                    Comment = fontKey
                    });
                }
                else
                {
                    ObjectRef tag;
                    if (PdfUtil.TryParseObjectRef((string) dictionaryEntry.Value, out tag))
                    {
                        PdfFont font;
                        // A cached object that is already a PdfFont is reused as is, keeping the
                        // Comment it was given when first loaded, which may be a resource name
                        // from other content. Any other cached stream is wrapped in a new PdfFont
                        // that is not put back into the cache.
                        if (document.ObjectCache.ContainsKey(tag))
                        {
                            StreamObject cached = document.ObjectCache[tag];
                            if (cached is PdfFont)
                                font = cached as PdfFont;
                            else
                                font = new PdfFont(cached, document, name);
                        }
                        else
                        {
                            // Object number 0 and references that load no stream are skipped, so
                            // that font simply does not appear in the table.
                            if (tag.Index == 0)
                                continue;
                            StreamObject loaded = document.GetStreamByReference(tag);
                            if (loaded == null)
                                continue;
                            font = new PdfFont(loaded, document, name);
                            font.Comment = fontKey;
                            document.ObjectCache.Add(tag, font);
                        }
                        dictionary.Add(fontKey, font);
                    }
                }
            }
        }

        if (document.StrictMode)
        {
            foreach (PdfFont font in dictionary.Values)
            {
                // A CIDFontType2 font, whether the font itself or its descendant, must carry
                // /CIDToGIDMap.
                if (((font.Kind == FontType.CIDFontType2 && !font.Dictionary.Contains("/CIDToGIDMap")) || (font.DescendantFont != null && font.DescendantFont.Kind == FontType.CIDFontType2 && !font.DescendantFont.Dictionary.Contains("/CIDToGIDMap"))))
                {
                    document.IsValid = false;
                    document.AddMessage(ErrorMessages.MissingCidToGidMap);
                }
                // For CID-keyed fonts: without an embedded CMap stream the /Encoding name must be
                // Identity-H or Identity-V; with one whose dictionary has /WMode, each line of the
                // decoded CMap that mentions /WMode must give the same value. For example a
                // dictionary /WMode of 1 and a CMap line "/WMode 0 def" splits into "/WMode", "0",
                // "def", and "0" differs from "1", so WModeMismatch is reported.
                if ((font.Kind == FontType.CIDFontType0 || font.Kind == FontType.CIDFontType2 || (font.DescendantFont != null && font.DescendantFont.Kind == FontType.CIDFontType0)) || (font.DescendantFont != null && font.DescendantFont.Kind == FontType.CIDFontType2))
                {
                    if (font.EncodingStream == null)
                    {
                        if (font.Dictionary["/Encoding"] != "/Identity-H" && font.Dictionary["/Encoding"] != "/Identity-V")
                        {
                            document.IsValid = false;
                            document.AddMessage(ErrorMessages.UnsupportedCMapEncoding);
                        }
                    }
                    else if (font.EncodingDictionary.Contains("/WMode"))
                    {
                        string writingMode = font.EncodingDictionary["/WMode"];
                        string[] strArray = Encoding.ASCII.GetString(PdfFilterDecoder.DecodeStreamData(font.EncodingStream, document)).Split(new char[1]
                        {
          '\n'
                        });
                        for (int index = 0; index < strArray.Length; ++index)
                        {
                            if (strArray[index].Contains("/WMode"))
                            {
                                string[] str = strArray[index].Trim().Split(new char[1]
                                {
              ' '
                                });
                                if (writingMode != str[1])
                                {
                                    document.IsValid = false;
                                    document.AddMessage(ErrorMessages.WModeMismatch);
                                }
                            }
                        }
                    }
                }
                // Fonts of these kinds need embedded data somewhere: in the font, in its
                // descendant, or as /FontFile, /FontFile2 or /FontFile3 in the descriptor. The
                // message names the font by the descriptor's /FontName when present, else by
                // FontName.
                if (font.Kind == 0 || font.Kind == FontType.CIDFontType0 || font.Kind == FontType.CIDFontType2)
                {
                    if (font.Data == null)
                    {
                        if ((font.DescendantFont == null || font.DescendantFont.Data == null) && (font.FontDescriptor == null || !font.FontDescriptor.Contains("/FontFile") && (!font.FontDescriptor.Contains("/FontFile2") && !font.FontDescriptor.Contains("/FontFile3"))))
                        {
                            document.IsValid = false;
                            string str = font.FontDescriptor == null || !font.FontDescriptor.Contains("/FontName") ? font.FontName : font.FontDescriptor["/FontName"];
                            document.AddMessage(string.Format(ErrorMessages.FontNotEmbedded, str));
                        }
                    }
                }
                // A Type1 font whose descriptor exists but lacks /CharSet is reported; a Type1
                // font without a descriptor passes this check.
                if (font.Kind == FontType.Type1 && (font.FontDescriptor != null && !font.FontDescriptor.Contains("/CharSet")))
                {
                    document.IsValid = false;
                    document.AddMessage(ErrorMessages.MissingCharSet);
                }
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Decodes every content stream named by the page's /Contents and appends them into one
    /// MemoryStream rewound to 0. For each non-empty stream it records a CellPlacement of the
    /// stream's Generation value and its [start, end) byte range in the joined data, which
    /// ParseOperators uses to map operator positions back to their own stream. For example, streams
    /// with Generation values 4 and 7 decoding to 100 and 50 bytes give (4, 0, 100) and (7, 100,
    /// 150). A page without /Contents yields an empty stream and no placements.
    /// </summary>
    private MemoryStream ReadContentStream(PdfDictionary page, ref PdfDocument document, ref List<CellPlacement> span)
    {
        MemoryStream memoryStream = new MemoryStream();
        string str = page["/Contents"];
        if (str != null)
        {
            StreamObject panel = null;
            // A single reference is loaded here. A stream without a dictionary holds the array
            // text itself, which is normalised and used as the reference list; otherwise its
            // /ObjectAsArray text is used when present, or the reference is wrapped in brackets so
            // the loop below sees a one-element list.
            if (!PdfUtil.StartsWithChar(str, '['))
            {
                int num = PdfUtil.GetObjectNumber(str);
                panel = document.GetStreamByNumber(num);
                if (panel.Dictionary == null)
                {
                    str = PdfUtil.BytesToString(panel.Data);
                    str = PdfUtil.NormalizeSpaces(str).Trim();
                }
                else
                    str = panel.Dictionary["/ObjectAsArray"] == null ? "[" + str + "]" : panel.Dictionary["/ObjectAsArray"];
            }
            foreach (PageContext context in ReadContentReferences(str, document))
            {
                // The stream already loaded above is reused when its Generation matches the
                // reference's object number, so it is not loaded a second time.
                StreamObject panel1 = panel == null || panel.Generation != context.Location.Index ? document.GetStreamByNumber(context.Location.Index) : panel;
                // Empty streams add no bytes and no placement.
                if (panel1.Data != null && panel1.Data.Length != 0)
                {
                    byte[] bytes = PdfFilterDecoder.DecodeStreamData(panel1, document);
                    CellPlacement placement = new CellPlacement(panel1.Generation, (int)memoryStream.Length, (int)(memoryStream.Length + bytes.Length));
                    span.Add(placement);
                    memoryStream.Write(bytes, 0, bytes.Length);
                }
            }
        }
        memoryStream.Seek(0L, SeekOrigin.Begin);
        return memoryStream;
    }

    /// <summary>
    /// Copied to the page interpreter's PreserveTextMatrix in ParseContentWithOptions.
    /// </summary>
    public bool UseCachedState = false;

    /// <summary>
    /// Parses content with no starting matrix or colours.
    /// </summary>
    public List<TextSegment> ParseContent(
      ref PdfDictionary page,
      ref PdfDocument document,
      bool extended,
      bool includeGraphics,
      PageContentReader.FormXObjectHandler formHandler,
      ContentInterpreter parent = null)
    {
        return this.ParseContentWithOptions(ref page, ref document, extended, null, null, null, includeGraphics, formHandler, parent);
    }

    /// <summary>
    /// Prepares a page or form for ParseOperators: joins its content, loads fonts, colour-space
    /// names and XObject lists into this reader's fields, then builds an interpreter from the
    /// stored geometry and seeds it. A matrix seeds the current transform, a parent interpreter
    /// passes on its style and ExtGState table, and fill and stroke colours, when given, replace
    /// those in the style. ExtGState, Pattern and Shading tables from the resources found here then
    /// override inherited ones. The fields are overwritten on each call, so FontTable reflects the
    /// last content parsed.
    /// </summary>
    public List<TextSegment> ParseContentWithOptions(
      ref PdfDictionary page,
      ref PdfDocument document,
      bool extended,
      Matrix2 matrix,
      object fillColor,
      object strokeColor,
      bool includeGraphics,
      FormXObjectHandler formHandler,
      ContentInterpreter parent = null)
    {
        List<CellPlacement> span = new List<CellPlacement>();
        MemoryStream memoryStream = this.ReadContentStream(page, ref document, ref span);
        this.fonts = LoadFonts(page, ref document, this.contentName);
        forms = new List<StreamObject>();
        images = new List<StreamObject>();
        colorSpaces = GetColorSpaceNames(page, document);
        ResolveResources(ref page, ref document, out this.forms, out this.images);

        ContentInterpreter interpreter = new ContentInterpreter(ref document, this.contentName, fonts, this.rotation, this.pageWidth, this.pageHeight, this.offsetX, this.offsetY, this.left, this.bottom, this.right, this.top, this.zoomX, this.zoomY, extended);
        interpreter.PreserveTextMatrix = this.UseCachedState;
        interpreter.SkipImages = this.SkipImages;
        interpreter.SkipMetrics = this.SkipMetrics;
        interpreter.UseLayout = this.useLayout;
      
            if (matrix != null)
                interpreter.SetCurrentMatrix(matrix);
            if (parent != null)
            {
                // The parent's style and ExtGState table are taken before the resource tables
                // below, so the content's own /ExtGState, when present, wins.
                interpreter.CurrentStyle = parent.CurrentStyle;
                interpreter.GraphicsStates = parent.GraphicsStates;
            }
            if (page["/Resources"] != null)
            {
                string resourcesValue = page["/Resources"];
                PdfDictionary resources = null;
                int objectNumber = 0;
                // A /Resources value of exactly three space- or newline-separated tokens whose
                // first is an integer is treated as a reference "n g R"; anything else is parsed
                // as inline dictionary text.
                if (resourcesValue.Split(new char[2]
                {
          ' ',
          '\n'
                }).Length == 3 && PdfUtil.TryParseInt(resourcesValue.Split(new char[2]
                {
          ' ',
          '\n'
                })[0], ref objectNumber))
                    resources = document.GetObject(objectNumber);
                else
                    resources = new PdfDictionary(page["/Resources"]);
                // Each table is replaced only when the resource dictionary has that entry, so a
                // missing /ExtGState keeps whatever the parent supplied.
                if (resources["/ExtGState"] != null)
                    interpreter.GraphicsStates = document.ResolveDictionary(resources["/ExtGState"]);
                if (resources["/Pattern"] != null)
                    interpreter.Patterns = document.ResolveDictionary(resources["/Pattern"]);
                if (resources["/Shading"] != null)
                    interpreter.Shadings = document.ResolveDictionary(resources["/Shading"]);
            }
            else if (page["/Parent"] != null)
            {
                // Only the immediate /Parent is consulted here, unlike the static helpers, which
                // climb the whole chain.
                int parentNumber = PdfUtil.GetObjectNumber(page["/Parent"]);
                PdfDictionary parentDictionary = document.GetObject(parentNumber);
                if (parentDictionary["/Resources"] != null)
                {
                    string resourcesValue = parentDictionary["/Resources"];
                    PdfDictionary resources = null;
                    int objectNumber = 0;
                    if (resourcesValue.Split(new char[2]
                    {
            ' ',
            '\n'
                    }).Length == 3 && PdfUtil.TryParseInt(resourcesValue.Split(new char[2]
                    {
            ' ',
            '\n'
                    })[0], ref objectNumber))
                        resources = document.GetObject(objectNumber);
                    else
                        resources = new PdfDictionary(parentDictionary["/Resources"]);
                    if (resources["/ExtGState"] != null)
                        interpreter.GraphicsStates = document.ResolveDictionary(resources["/ExtGState"]);
                    if (resources["/Pattern"] != null)
                        interpreter.Patterns = document.ResolveDictionary(resources["/Pattern"]);
                    if (resources["/Shading"] != null)
                        interpreter.Shadings = document.ResolveDictionary(resources["/Shading"]);
                }
            }
            // Colours arrive as object and are cast to System.Drawing.Color, so a non-null
            // argument of another type throws InvalidCastException. They are applied after the
            // parent style, so they override the parent's colours.
            if (strokeColor != null)
                interpreter.CurrentStyle.StrokeColor = (Color) strokeColor;
            if (fillColor != null)
                interpreter.CurrentStyle.FillColor = (Color) fillColor;
            // The first interpreter this reader builds becomes RootContext; later ones fall back
            // to its ExtGState table when neither a parent nor their resources supplied one.
            if (this.RootContext != null)
            {
                if (interpreter.GraphicsStates == null)
                {
                    interpreter.GraphicsStates = this.RootContext.GraphicsStates;
                }
            }
            else
            {
                this.RootContext = interpreter;
            }

        // The reader's own fields are passed by reference, so ParseOperators works on the tables
        // just loaded for this content.
        return this.ParseOperators(ref memoryStream, ref this.fonts, ref interpreter, ref this.images, ref this.forms, ref this.colorSpaces, ref document, extended, includeGraphics, formHandler, span);
    }

    /// <summary>
    /// Looks up a named ExtGState in the states table and applies it. The value may be inline
    /// dictionary text or a reference; a name not in the table leaves the empty dictionary, so
    /// ApplyGraphicsState changes nothing, and a null table returns at once. Keys are compared with
    /// Equals, so the name must match exactly.
    /// </summary>
    public static void ApplyGraphicsStateByName(ref GraphicsStyle style, ref Hashtable states, ref PdfDocument document, string name)
    {
        if (states == null)
            return;
        PdfDictionary tuple = new PdfDictionary("<<>>");
        foreach (DictionaryEntry dictionaryEntry in states)
        {
            if (dictionaryEntry.Key.Equals(name))
            {
                if (PdfUtil.StartsWithText((string) dictionaryEntry.Value, "<<"))
                    tuple = new PdfDictionary((string) dictionaryEntry.Value);
                else
                    tuple = document.GetObject(PdfUtil.GetObjectNumber((string) dictionaryEntry.Value));
                break;
            }
        }
        ApplyGraphicsState(ref style, ref document, tuple);
    }

    /// <summary>
    /// Copies each ExtGState entry present in state onto its style field and leaves the fields of
    /// absent entries untouched. Boolean entries are read from their leading text, numbers through
    /// PdfUtil, and the blend mode by enum name.
    /// </summary>
    public static void ApplyGraphicsState(ref GraphicsStyle style, ref PdfDocument document, PdfDictionary state)
    {
        // /OP sets IsVisible and, when there is no /op entry, also IsFilled; a present /op is
        // applied afterwards and so decides IsFilled.
        if (state["/OP"] != null)
        {
            style.IsVisible = PdfUtil.StartsWithChar(state["/OP"].ToLower(), 't');
            if (state["/op"] == null)
                style.IsFilled = PdfUtil.StartsWithChar(state["/OP"].ToLower(), 't');
        }
        if (state["/SMask"] != null)
            style.Label = state["/SMask"];
        if (state["/op"] != null)
            style.IsFilled = PdfUtil.StartsWithText(state["/op"].ToLower(), "true");
        if (state["/OPM"] != null)
            style.RenderMode = PdfUtil.ParseInt(state["/OPM"]);
        if (state["/CA"] != null)
            style.StrokeAlpha = PdfUtil.ParseFloat(state["/CA"]);
        if (state["/ca"] != null)
            style.FillAlpha = PdfUtil.ParseFloat(state["/ca"]);
        if (state["/LW"] != null)
            style.Scale = PdfUtil.ParseFloat(state["/LW"]);
        if (state["/LC"] != null)
            style.Cap = PdfUtil.ParseInt(state["/LC"]);
        if (state["/SA"] != null)
            style.IsStroked = PdfUtil.StartsWithText(state["/SA"].ToLower(), "true");
        if (state["/SM"] != null)
            style.Offset = PdfUtil.ParseFloat(state["/SM"]);
        // /TR2 is applied after /TR, so when both exist /TR2 wins.
        if (state["/TR"] != null)
            style.Description = state["/TR"];
        if (state["/TR2"] != null)
            style.Description = state["/TR2"];
        if (state["/LJ"] != null)
            style.Join = PdfUtil.ParseInt(state["/LJ"]);
        if (state["/ML"] != null)
            style.Tolerance = PdfUtil.ParseFloat(state["/ML"]);
        // The leading slash is dropped and the rest parsed as a PDFBlendModes name, so "/Multiply"
        // becomes Multiply if the enum has that member; a name the enum lacks falls back to
        // Normal.
        if (state["/BM"] != null)
        {
            try
            {
                style.BlendMode = (PDFBlendModes) Enum.Parse(typeof (PDFBlendModes), state["/BM"].Substring(1));
            }
            catch (Exception)
            {
                style.BlendMode = PDFBlendModes.Normal;
            }
        }
        if (state["/D"] == null)
            return;
        // The dash entry is parsed by position: the last two characters are dropped, the number
        // after the first ']' is the phase, and the numbers between the first character and that
        // ']' are the lengths, with a zero length turned into 1. For example text that trims to
        // "[3 0] 5" gives lengths 3 and 1 and phase 5, stored as {3, 1, 5} with the phase last.
        string dashValue = state["/D"];
        string trimmed = dashValue.Substring(0, dashValue.Length - 2).Trim();
        double phase = PdfUtil.ParseFloat(trimmed.Substring(trimmed.IndexOf("]", StringComparison.Ordinal) + 1).Trim());
        string lengths = trimmed.Substring(1, trimmed.IndexOf("]", StringComparison.Ordinal) - 1).Trim();
        char[] chArray = new char[1]{ ' ' };
        string[] strArray = lengths.Split(chArray, StringSplitOptions.RemoveEmptyEntries);
        style.DashPattern = new float[strArray.Length + 1];
        for (int index = 0; index < strArray.Length; ++index)
        {
            if (strArray[index] == "0")
                strArray[index] = "1";
            style.DashPattern[index] = PdfUtil.ParseFloat(strArray[index]);
        }
        style.DashPattern[strArray.Length] = (float) phase;
    }

    /// <summary>
    /// Runs the operator loop over one content stream and returns its segments in content order.
    /// The loop starts from a placeholder item; every pass acts on the current item and ends by
    /// reading the next, stopping when ReadNextOperator returns null. begin and end bracket the
    /// current operator's bytes and are mapped through span to the stream they came from.
    /// Cancellation is rethrown as is; any other failure is wrapped in a ControlException naming
    /// the operator being handled.
    /// </summary>
    public List<TextSegment> ParseOperators(
      ref MemoryStream stream,
      ref Dictionary<string, PdfFont> fontTable,
      ref ContentInterpreter interpreter,
      ref List<StreamObject> imageList,
      ref List<StreamObject> formList,
      ref List<string> colorSpaceNames,
      ref PdfDocument document,
      bool extended,
      bool includeGraphics,
      FormXObjectHandler formHandler,
      List<CellPlacement> span)
    {
        List<TextSegment> list = new List<TextSegment>();
        bool inMarkedContent = false;
        long begin = 0L;
        long end = 0L;

        ILabeledItem item = new HeaderText();
        try
        {
            while (item != null)
            {
                // An inline image read by the previous ReadNextOperator call becomes a segment
                // named from the file name and a running counter, for example
                // "doc.pdf.inlineimage3." for the third. The placeholder item returned with it is
                // not processed; the next operator is read and the loop restarts.
                if (this.hasInlineImage)
                {
                    hasInlineImage = false;
                    this.inlineImageCount += 1;
                    TextSegment imageSegment = new TextSegment(interpreter.GetCurrentMatrix().Clone(), this.inlineImage, document.FileName + ".inlineimage" + this.inlineImageCount + ".", interpreter.TextOptions.Clone(), interpreter.CurrentStyle.Clone());
                    imageSegment.Order = list.Count;
                    AddItem(list, imageSegment);
                    item = this.ReadNextOperator(ref stream, ref colorSpaceNames);
                    continue;
                }
                // EMC closes a marked-content sequence and clears the interpreter's PendingRun.
                if (inMarkedContent && item.Kind == ItemKind.EndMarkedContent)
                {
                    inMarkedContent = false;
                    interpreter.PendingRun = null;
                }
                // Marked points are ignored; BMC and BDC only set the flag.
                if (item.Kind != ItemKind.MarkedPointProperties && item.Kind != ItemKind.MarkedPoint)
                {
                    if (item.Kind == ItemKind.BeginMarkedContent || item.Kind == ItemKind.BeginMarkedContentProperties)
                    {
                        inMarkedContent = true;
                    }
                    else if (this.graphicsOperators.Contains(item.Kind))
                    {
                        // White space in the operands is normalised before the interpreter parses
                        // them.
                        item.Label = PdfUtil.NormalizeSpaces(item.Label).Trim();
                        try
                        {
                            TextSegment taggedSegment = interpreter.ProcessOperation(item, extended, includeGraphics);
                            if (taggedSegment != null)
                            {
                                // The segment is tied to the stream that held its operator: the
                                // span entry whose [Column, Level) range contains begin gives the
                                // stream, and the offsets are made relative to that stream's
                                // start. For example span entry (12, 100, 150) with begin 120 and
                                // end 130 gives CellPlacement(12, 20, 30).
                                if (span != null)
                                {
                                    for (int index = 0; index < span.Count; ++index)
                                    {
                                        if (begin >= span[index].Column && begin < span[index].Level)
                                        {
                                            taggedSegment.Segments.Add(new CellPlacement(span[index].Row, (int)(begin - span[index].Column), (int)(end - span[index].Column)));
                                            break;
                                        }
                                    }
                                }
                                taggedSegment.Order = list.Count;
                                AddItem(list, taggedSegment);
                            }
                        }
                        catch (Exception ex)
                        {
                            // RaiseError receives true and may set it to false; only then is the
                            // failure swallowed and parsing continued with the next operator.
                            bool t = true;
                            document.RaiseError(ex.ToString(), ref t);
                            if (t)
                                throw;
                        }
                    }
                    else if (item.Kind == ItemKind.FillColorSpace || item.Kind == ItemKind.StrokeColorSpace)
                    {
                        // The colour-space name is the text from the last '/' up to the following
                        // space, so "/CS1 cs" gives "/CS1". /Pattern is stored as is; any other
                        // name is looked up by prefix in colorSpaceNames and the space after it,
                        // from its first '/' with ']' trimmed, is stored, while a name with no
                        // entry leaves the style unchanged. Fill selection sets ColorSpace, stroke
                        // selection ColorSpaceName.
                        string s = item.Label.Substring(item.Label.LastIndexOf("/", StringComparison.Ordinal));
                        s = s.Substring(0, s.IndexOf(" ", StringComparison.Ordinal));
                        if (s == "/Pattern")
                        {
                            if (item.Kind == ItemKind.FillColorSpace)
                                interpreter.CurrentStyle.ColorSpace = s;
                            else
                                interpreter.CurrentStyle.ColorSpaceName = s;
                        }
                        else
                        {
                            foreach (string index in colorSpaceNames)
                            {
                                if (index.StartsWith(s + "/") || index.StartsWith(s + "["))
                                {
                                    string str = index.Substring(s.Length);
                                    string spaceOut = str.Substring(str.IndexOf("/", StringComparison.Ordinal));
                                    spaceOut = spaceOut.Trim(']');

                                    if (item.Kind == ItemKind.FillColorSpace)
                                    {
                                        interpreter.CurrentStyle.ColorSpace = spaceOut;
                                        break;
                                    }
                                    else
                                    {
                                        interpreter.CurrentStyle.ColorSpaceName = spaceOut;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (item.Kind == ItemKind.InvokeXObject)
                    {
                        //handle form/xobject
                        ProcessXObject(item, list, ref begin, ref end, interpreter, imageList, formList, document, extended, formHandler, span);
                    }
                    else
                    {
                        // Operators with no branch above, other than BT, are dropped and the next
                        // one is read.
                        if (item.Kind != ItemKind.BeginTextObject)
                        {
                            item = this.ReadNextOperator(ref stream, ref colorSpaceNames);
                            continue;
                        }
                        // BT: the text object is handled by an inner loop until ET. position1 and
                        // position2 bracket each operator inside it, taken around every read, and
                        // are used instead of begin and end when mapping text segments through
                        // span.
                        interpreter.BeginText();
                        long position1 = stream.Position;
                        item = this.ReadNextOperator(ref stream, ref colorSpaceNames);
                        long position2 = stream.Position;
                        if (item != null && item.Label != null)
                        {
                            item.Label = PdfUtil.NormalizeSpaces(item.Label).Trim();
                        }
                        // State for ActualText replacement from a /Span marked-content item: the
                        // replacement text, whether one was seen, and how far tab handling moved
                        // the line matrix.
                        string actualText = "";
                        bool hasActualText = false;
                        double tabShift = 0d;

                        while (item != null && item.Kind != ItemKind.EndTextObject)
                        {
                            if (item.Kind == ItemKind.InvokeXObject)
                            {
                                this.ProcessXObject(item, list, ref begin, ref end, interpreter, imageList, formList, document, extended, formHandler, span);
                            }
                            else if (item.Kind == ItemKind.FillColorSpace || item.Kind == ItemKind.StrokeColorSpace)
                            {
                                string s = item.Label.Substring(item.Label.LastIndexOf("/", StringComparison.Ordinal));
                                s = s.Substring(0, s.IndexOf(" ", StringComparison.Ordinal));
                                if (s == "/Pattern")
                                {
                                    if (item.Kind == ItemKind.FillColorSpace)
                                        interpreter.CurrentStyle.ColorSpace = s;
                                    else
                                        interpreter.CurrentStyle.ColorSpaceName = s;
                                }
                                else
                                {
                                    foreach (string index in colorSpaceNames)
                                    {
                                        if (index.StartsWith(s + "/") || index.StartsWith(s + "["))
                                        {
                                            string spaceOut = PdfUtil.StripArrayBrackets(index.Substring(s.Length));
                                            if (item.Kind == ItemKind.FillColorSpace)
                                            {
                                                interpreter.CurrentStyle.ColorSpace = spaceOut;
                                                break;
                                            }
                                            else
                                            {
                                                interpreter.CurrentStyle.ColorSpaceName = spaceOut;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (PdfUtil.StartsWithText(item.Label, "/Span"))
                            {
                                // ReadNextOperator returns a /Span item carrying its property
                                // dictionary text; its /ActualText, when present, is decoded into
                                // actualText for the next segment of matching length.
                                int num = item.Label.IndexOf("/ActualText");
                                if (num > -1)
                                {
                                    hasActualText = true;
                                    string str = item.Label.Substring(num + 11);
                                    if (str.IndexOf("(") > -1 && str.IndexOf(")") > 0)
                                    {
                                        str = str.Substring(0, str.IndexOf(")"));
                                        string[] strArray = str.Split('\\');
                                        StringBuilder stringBuilder = new StringBuilder();
                                        for (int index = 3; index < strArray.Length; ++index)
                                        {
                                            if (strArray[index].Length == 3)
                                            {
                                                if (char.IsDigit(strArray[index][0]) && char.IsDigit(strArray[index][1]) && char.IsDigit(strArray[index][2]))
                                                {
                                                    int int32 = Convert.ToInt32(strArray[index], 8);
                                                    stringBuilder.Append(int32.ToString());
                                                }
                                                else
                                                    stringBuilder.Append(strArray[index]);
                                            }
                                            else
                                                stringBuilder.Append(strArray[index][strArray[index].Length - 1]);
                                        }
                                        actualText = stringBuilder.ToString();
                                    }
                                    else if (str.IndexOf("<") > -1 && str.IndexOf(">") > 0)
                                    {
                                        // A hex ActualText is decoded only when it starts with a
                                        // byte-order mark: FEFF selects big-endian UTF-16, FFFE
                                        // little-endian; the four mark digits are dropped and
                                        // decoding stops at the first FFFD found. For example the
                                        // digits "FEFF00410042" give bytes 00 41 00 42 and the
                                        // text "AB".
                                        str = str.Substring(1, str.IndexOf(">") - 1);
                                        if (str.IndexOf("FEFF", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            int end1 = str.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
                                            if (end1 == -1)
                                                end1 = str.Length;
                                            str = str.Substring(4, end1 - 4);
                                            byte[] bytesFromHex = PdfUtil.HexToBytes(str);
                                            actualText = Encoding.BigEndianUnicode.GetString(bytesFromHex);
                                        }
                                        else if (str.IndexOf("FFFE", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            int end1 = str.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
                                            if (end1 == -1)
                                                end1 = str.Length;
                                            str = str.Substring(4, end1 - 4);
                                            byte[] bytesFromHex = PdfUtil.HexToBytes(str);
                                            actualText = Encoding.Unicode.GetString(bytesFromHex);
                                        }
                                    }
  
                                }
                            }
                            else
                            {
                                // Any other operator inside the text object goes to the
                                // interpreter with graphics output turned off.
                                TextSegment dspaTextObj = interpreter.ProcessOperation(item, extended, false);
                                if (dspaTextObj != null)
                                {
                                    if (span != null)
                                    {

                                        for (int index = 0; index < span.Count; ++index)
                                        {
                                            if (position1 >= span[index].Column && position1 < span[index].Level)
                                            {
                                                dspaTextObj.Segments.Add(new CellPlacement(span[index].Row, (int)(position1 - span[index].Column), (int)(position2 - span[index].Column)));
                                                break;
                                            }
                                        }
                                    }
                                    // Once an ActualText has been used, the next segment undoes
                                    // the total shift that tab handling added to the line matrix
                                    // and clears the flag.
                                    if (actualText == "" && hasActualText)
                                    {
                                        hasActualText = false;
                                        interpreter.lineMatrix = interpreter.lineMatrix.Advance(-tabShift);
                                        tabShift = 0d;
                                    }
                                    // ActualText replaces a segment's text only when both have the
                                    // same length. A single space whose ActualText is a tab keeps
                                    // its text and instead advances the line matrix by the style's
                                    // Offset times Quality over 100, e.g. 10 × 50 / 100 = 5,
                                    // remembered in tabShift so it can be undone. A length
                                    // mismatch on a non-empty segment discards the ActualText.
                                    if (actualText != "" && dspaTextObj.Text.Length == actualText.Length)
                                    {
                                        if (dspaTextObj.Text == " " && actualText == "\t")
                                        {
                                            if (dspaTextObj.Style.Offset != 0d)
                                            {
                                                double shift = dspaTextObj.Style.Offset * dspaTextObj.Style.Quality / 100d;
                                                interpreter.lineMatrix = interpreter.lineMatrix.Advance(shift);
                                                tabShift += shift;
                                            }
                                        }
                                        else
                                            dspaTextObj.Text = actualText;
                                        actualText = "";
                                        dspaTextObj.Order = list.Count;
                                    }
                                    else if (actualText != "" && dspaTextObj.Text.Length > 0)
                                        actualText = "";

                                    dspaTextObj.Order = list.Count;
                                    AddItem(list, dspaTextObj);
                                }
                            }
                            // Positions are taken around each read so the next segment is tied to
                            // its own operator bytes.
                            position1 = stream.Position;
                            item = ReadNextOperator(ref stream, ref colorSpaceNames);
                            position2 = stream.Position;

                            if (item != null && item.Label != null)
                            {
                                item.Label = PdfUtil.NormalizeOperatorSpaces(item.Label).Trim();
                            }
                        }

                        // After ET, or when the stream ran out, the flag is cleared so
                        // ReadNextOperator goes back to its outside-text table. The ET item itself
                        // then falls through to the read below without being processed.
                        this.inTextObject = false;
                    }
                }
                // While PendingRun is set, begin stays at the operator where it was last moved, so
                // the recorded range starts there.
                if (interpreter.PendingRun == null)
                {
                    begin = stream.Position;
                }

                item = ReadNextOperator(ref stream, ref colorSpaceNames);
                end = stream.Position;
            }

            stream.Close();
        }
        catch (CancelledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ControlException("Failed during extraction, line value = \"" + item + "\", (" + ex.Message + "|" + ex.InnerException + ")\r\n" + ex.StackTrace + "\r\n");
            }

        return list;
    }

    /// <summary>
    /// Handles a Do operator. The XObject name is the label text before its last space, from the
    /// last '/', or "/Im" plus that text when there is no slash, so "/Fm0 Do" gives "/Fm0" and "5
    /// Do" gives "/Im5". A matching form is either handed to formHandler (group forms, when
    /// ApplyGroupTransparency is on) or parsed inline by a fresh interpreter through a recursive
    /// ParseOperators call; only when no form matches are images searched, and a match adds an
    /// image segment plus one for a referenced /Mask.
    /// </summary>
    private void ProcessXObject(
      ILabeledItem item,
      List<TextSegment> segments,
      ref long begin,
      ref long end,
      ContentInterpreter interpreter,
      List<StreamObject> imageList,
      List<StreamObject> formList,
      PdfDocument document,
      bool extended,
      FormXObjectHandler formHandler,
      List<CellPlacement> span)
    {
        string str = item.Label.Substring(0, item.Label.LastIndexOf(" ", StringComparison.Ordinal)).Trim();
        int slash = str.LastIndexOf("/", StringComparison.Ordinal);
        if (slash <= -1)
            str = "/Im" + str;
        else
            str = str.Substring(slash);

        bool flag = false;
        foreach (StreamObject form in formList)
        {
            if (form.Comment == str)
            {
                // A form already being parsed counts as handled and adds nothing, which ends
                // self-invocation.
                if (this.activeForms.Contains(form.Generation))
                {
                    flag = true;
                    break;
                }
                if (this.ApplyGroupTransparency && form.Dictionary["/Group"] != null)
                {
                    // With no handler a group form adds nothing but still counts as found, so no
                    // image lookup follows.
                    if (formHandler != null)
                    {
                        // The style is cloned before the handler runs, so segments the handler
                        // returns without a Scheme get the style in force at this Do.
                        GraphicsStyle style = interpreter.CurrentStyle.Clone();
                        TextSegment[] dArray;
                        // The form is marked active for the handler's duration; the finally block
                        // removes it even when the handler throws.
                        this.activeForms.Add(form.Generation);
                        try
                        {
                            dArray = formHandler(this, form.Dictionary, form.Generation, ref document, interpreter);
                        }
                        finally
                        {
                            this.activeForms.Remove(form.Generation);
                        }
                        if (dArray != null)
                        {
                            int count = segments.Count;
                            foreach (TextSegment spaNew in dArray)
                            {
                                if (spaNew.Scheme == null)
                                    spaNew.Scheme = style.Clone();
                                // Each returned segment's start matrix is combined with the
                                // current transform, and Order continues from the current list
                                // length.
                                spaNew.StartMatrix = spaNew.StartMatrix * interpreter.GetCurrentMatrix();
                                spaNew.Order = count;
                                ++count;
                                this.AddItem(segments, spaNew);
                            }
                        }
                    }
                }
                else
                {
                    // Fonts come from the form's own resources, or from the page when the form has
                    // no resource dictionary. The new interpreter starts from the caller's
                    // patterns and a clone of its style.
                    Dictionary<string, PdfFont> dictionary = LoadFonts(form.Dictionary, ref document, this.contentName);
                    if (dictionary == null)
                        dictionary = this.fonts;
                    ContentInterpreter spaNew = new ContentInterpreter(ref document, this.contentName, dictionary, this.rotation, this.pageWidth, this.pageHeight, this.offsetX, this.offsetY, this.left, this.bottom, this.right, this.top, this.zoomX, this.zoomY, extended);
                    spaNew.Patterns = interpreter.Patterns;
                    spaNew.CurrentStyle = interpreter.CurrentStyle.Clone();
                    PdfDictionary stream;
                    if (form.Dictionary["/Resources"] != null)
                    {
                        string resourcesValue = form.Dictionary["/Resources"];
                        PdfDictionary resources = null;
                        int objectNumber = 0;
                        // Same reference-or-inline test as in ParseContentWithOptions, but
                        // splitting on spaces only.
                        if (resourcesValue.Split(new char[1]
                        {
            ' '
                        }).Length == 3 && PdfUtil.TryParseInt(resourcesValue.Split(new char[1]
                        {
            ' '
                        })[0], ref objectNumber))
                            resources = document.GetObject(objectNumber);
                        else
                            resources = new PdfDictionary(form.Dictionary["/Resources"]);
                        if (resources["/ExtGState"] != null)
                            spaNew.GraphicsStates = document.ResolveDictionary(resources["/ExtGState"]);
                        if (resources["/Pattern"] != null)
                            spaNew.Patterns = document.ResolveDictionary(resources["/Pattern"]);
                        if (resources["/Shading"] != null)
                            spaNew.Shadings = document.ResolveDictionary(resources["/Shading"]);
                    }
                    // The form's /Matrix is applied by turning it into a cm operator on top of the
                    // caller's transform: "[1 0 0 1 50 20]" becomes "1 0 0 1 50 20 cm". Without
                    // /Matrix the caller's transform is used unchanged.
                    if (form.Dictionary["/Matrix"] != null)
                    {
                        spaNew.SetCurrentMatrix(interpreter.GetCurrentMatrix());
                        string matrixValue = form.Dictionary["/Matrix"];
                        string matrixNumbers = matrixValue.Substring(1, matrixValue.Length - 2).Trim();
                        string text = matrixNumbers + " cm";
                        ILabeledItem matrixOperator = new CodeText();
                        matrixOperator.Label = text;
                        spaNew.ProcessOperation(matrixOperator, false, false);
                    }
                    else
                        spaNew.SetCurrentMatrix(interpreter.GetCurrentMatrix());
                    // The form dictionary is held in a local so it can be passed by ref to
                    // ResolveResources.
                    stream = form.Dictionary;
                    if (form.Data != null)
                    {
                        List<StreamObject> panelList = new List<StreamObject>();
                        List<StreamObject> b1 = new List<StreamObject>();

                        // The form's own colour-space names, or the page's when the form has no
                        // resource dictionary.
                        List<string> resourceNames = GetColorSpaceNames(form.Dictionary, document);
                        if (resourceNames == null)
                            resourceNames = this.colorSpaces;
                        // b1 receives the form's nested forms and panelList its images, which
                        // ParseOperators then takes as its form and image lists.
                        ResolveResources(ref stream, ref document, out b1, out panelList);
                        byte[] bytes = PdfFilterDecoder.DecodeStreamData(form, document);
                        List<CellPlacement> formSpan = new List<CellPlacement>();
                        // A single placement covering all of the form's decoded bytes makes
                        // segments inside the form record offsets within the form's stream rather
                        // than within the page content.
                        CellPlacement placement = new CellPlacement(form.Generation, 0, bytes.Length);
                        formSpan.Add(placement);
                        MemoryStream memoryStream = new MemoryStream(bytes);
                        List<TextSegment> list;
                        this.activeForms.Add(form.Generation);
                        try
                        {
                            // Form content is parsed with graphics output off.
                            list = this.ParseOperators(ref memoryStream, ref dictionary, ref spaNew, ref panelList, ref b1, ref resourceNames, ref document, extended, false, formHandler, formSpan);
                        }
                        finally
                        {
                            this.activeForms.Remove(form.Generation);
                        }
                        // Order numbers continue from the caller's list and are given to every
                        // returned segment before filtering, so dropped segments leave gaps: with
                        // three returned and the middle one lacking a Scheme, orders n and n + 2
                        // are added. Only segments with a Scheme are kept.
                        int count = segments.Count;
                        foreach (TextSegment spaNew1 in list)
                        {
                            spaNew1.Order = count;
                            ++count;
                        }
                        for (int index = 0; index < list.Count; ++index)
                        {
                            if (list[index].Scheme != null)
                                this.AddItem(segments, list[index]);
                        }
                        memoryStream.Close();
                    }
                }
                // Any form with the matching name ends the search, whether or not it added
                // segments.
                flag = true;
                break;
            }
        }
        if (!flag)
        {
            foreach (StreamObject image in imageList)
            {
                // The first image with the matching name gets a segment placed by the current
                // transform rotated for the page rotation, tied to its operator bytes through span
                // like other segments.
                if (image.Comment.Trim() == str)
                {
                    TextSegment spaCall = new TextSegment(interpreter.GetCurrentMatrix().Rotate(this.pageWidth, this.pageHeight, this.rotation), image.Generation, str, interpreter.TextOptions.Clone(), interpreter.CurrentStyle.Clone());
                    if (span != null)
                    {
                        for (int index = 0; index < span.Count; ++index)
                        {
                            if (begin >= span[index].Column && begin < span[index].Level)
                            {
                                spaCall.Segments.Add(new CellPlacement(span[index].Row, (int)begin - span[index].Column, (int)end - span[index].Column));
                                break;
                            }
                        }
                    }
                    spaCall.Order = segments.Count;
                    this.AddItem(segments, spaCall);
                    // A /Mask given as a reference adds a second segment for the mask stream,
                    // named "/Mask"; a non-reference /Mask, or none, adds nothing more. Either way
                    // the search stops at the first matching image.
                    if (image.Dictionary["/Mask"] != null)
                    {
                        int maskNumber = -1;
                        if (PdfUtil.TryParseReference(image.Dictionary["/Mask"], out maskNumber))
                        {
                            StreamObject mask = document.GetStreamByNumber(maskNumber);
                            this.AddItem(segments, new TextSegment(interpreter.GetCurrentMatrix().Rotate(this.pageWidth, this.pageHeight, this.rotation), mask.Generation, "/Mask", interpreter.TextOptions.Clone(), interpreter.CurrentStyle.Clone()));
                            return;
                        }
                        else
                            break;
                    }
                    else
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Appends a segment and reports progress when the list reaches 100, 200 and so on. The count
    /// is that of the list passed in, so a form parsed recursively reports the size of its own
    /// list.
    /// </summary>
    private void AddItem(IList items, TextSegment segment)
    {
        items.Add(segment);
        if (this.ProgressChanged != null && items.Count % 100 == 0)
            this.ProgressChanged(items.Count);
    }

   
    /// <summary>
    /// Reads the next operator with its operands and returns them as one item whose Label holds the
    /// whole trimmed text, such as "1 0 0 1 5 5 cm", or null at the end. Bytes are gathered one at
    /// a time; after each, when no string or array is open and the text does not end in a space,
    /// its ending is matched against an operator table chosen by inTextObject, and a match ends the
    /// scan. Some operators need one byte of lookahead, which is pushed back when it belongs to the
    /// next token. Trailing white space is then skipped.
    /// </summary>
    private ILabeledItem ReadNextOperator(ref MemoryStream stream, ref List<string> colorSpaceNames)
    {
        if (stream.Position >= stream.Length)
            return null;
        // A lone trailing white-space byte, which the white-space skip at the end of a previous
        // call can leave behind when the stream ends in white space, means there is nothing more
        // to read.
        if (stream.Position == stream.Length - 1L)
        {
            byte last = (byte)stream.ReadByte();
            if (last == 32 || last == 13 || last == 10)
                return null;
            stream.Seek(-1L, SeekOrigin.Current);
        }

        ILabeledItem result = null;
        StringBuilder stringBuilder = new StringBuilder();
        char previous = ' ';
        int parenDepth = 0;
        int bracketDepth = 0;
        int data = stream.ReadByte();

        while (true)
        {
            if (data == -1)
                return null;
            byte byteValue = (byte)data;
            char current = Convert.ToChar(byteValue);
            // Byte 37 outside a string starts a run that is skipped up to the next CR or LF; that
            // line-end byte then goes through the loop and becomes a space.
            if (byteValue == 37 && parenDepth == 0)
            {
                data = stream.ReadByte();
                while (data != 13 && data != 10)
                {
                    data = stream.ReadByte();
                    if (data == -1)
                        break;
                }
                continue;
            }

            // Outside strings, brackets adjust the array depth and '(' opens a string; operator
            // matching waits until both depths are zero.
            if (parenDepth == 0)
            {
                if (current == '[')
                    ++bracketDepth;
                else if (current == ']')
                    --bracketDepth;
                else if (current == '(')
                    ++parenDepth;
                // Line feeds and other control bytes become single spaces; a CR directly followed
                // by LF consumes the LF too, so CRLF yields one space.
                if (current == '\n')
                {
                    stringBuilder.Append(' ');
                }
                else if (byteValue < 32)
                {
                    if (stream.Position < stream.Length && Convert.ToChar(stream.ReadByte()) != '\n')
                            stream.Seek(-1L, SeekOrigin.Current);
                    stringBuilder.Append(' ');
                }
                else
                    stringBuilder.Append(current);
                // A name is read to its end in one go, stopping at a bracket, '>', space, CR or
                // LF, and #xx pairs are decoded, so "/F#41" is stored as "/FA". The stopping byte
                // is pushed back at the end of this branch so it is processed normally.
                if (current == '/')
                {                                    
                    char next = Convert.ToChar(stream.ReadByte());
                    while (next != ']' && next != '[' && next != '>' && next != ' ' && next != '\r' && next != '\n' && stream.Position < stream.Length)
                    {
                        if (next == '#')
                        {
                            char high = Convert.ToChar(stream.ReadByte());
                            char low = Convert.ToChar(stream.ReadByte());
                            next = Convert.ToChar(byte.Parse(new string(new char[2]
                            {
                                high,
                                low
                            }), NumberStyles.AllowHexSpecifier));
                        }
                        stringBuilder.Append(next);
                        next = Convert.ToChar(stream.ReadByte());
                    }

                    // A tag of exactly "/Span" at the start of the text is returned early. If a
                    // "<<...>>" property dictionary follows, it is kept in the label up to the
                    // first ">>", e.g. "/Span <</ActualText (x)>>", and the BDC after it is read
                    // by the next call. If BMC or BDC comes first, the stream backs up four bytes
                    // so the space and operator are read again, and the label is just "/Span".
                    if (stringBuilder.ToString() == "/Span")
                    {
                        stringBuilder.Append(' ');
                        do
                        {
                            next = Convert.ToChar(stream.ReadByte());
                            if (next == '>')
                            {
                                stringBuilder.Append(next);
                                next = Convert.ToChar(stream.ReadByte());
                                if (next == '>')
                                {
                                    stringBuilder.Append(next);
                                    ILabeledItem spanItem = new CodedText26();
                                    spanItem.Label = stringBuilder.ToString().Trim();
                                    return spanItem;
                                }
                            }
                            stringBuilder.Append(next);
                        }
                        while (!PdfUtil.EndsWithText(stringBuilder.ToString(), "BMC") && !PdfUtil.EndsWithText(stringBuilder.ToString(), "BDC"));
                        stream.Seek(-4L, SeekOrigin.Current);
                        ILabeledItem spanMarker = new CodedText26();
                        spanMarker.Label = "/Span";
                        return spanMarker;
                    }

                    stream.Seek(-1L, SeekOrigin.Current);
                }
            }
            else
            {
                // Inside a string, escape sequences are rewritten into three-digit octal form, so
                // an escaped ')' is kept as \051 and does not close the string, and an escaped
                // backslash becomes \134. A backslash followed by CR or LF drops that byte, and
                // other escaped characters keep their backslash.
                if (previous == '\\')
                {
                    if (current == ')')
                        stringBuilder.Append("\\051");
                    else if (current == '(')
                        stringBuilder.Append("\\050");
                    else if (current == 't')
                        stringBuilder.Append("\\011");
                    else if (current == 'b')
                        stringBuilder.Append("\\010");
                    else if (current == 'f')
                        stringBuilder.Append("\\014");
                    else if (current == 'r')
                        stringBuilder.Append("\\015");
                    else if (current == 'n')
                        stringBuilder.Append("\\012");
                    else if (current == '\\')
                        stringBuilder.Append("\\134");
                    else if (current != '\n' && current != '\r')
                        stringBuilder.Append("\\").Append(current);
                    previous = ' ';
                    data = stream.ReadByte();
                    continue;
                }
                // Unescaped parentheses adjust the nesting depth so balanced pairs stay inside the
                // string; characters outside the printable range are written as a backslash and
                // three octal digits, so byte 10 becomes \012.
                if (current == ')')
                    --parenDepth;
                else if (current == '(')
                    ++parenDepth;
                else if (current == '\\')
                {
                    previous = '\\';
                    data = stream.ReadByte();
                    continue;
                }
                if (' ' > current || current > '~')
                    stringBuilder.Append(string.Format("\\{0:000}", int.Parse(Convert.ToString(current, 8))));
                else
                    stringBuilder.Append(current);
            }
            
            // Matching runs only when no string or array is open and the last character is not a
            // space, and it tests the ending of everything gathered so far, which is why operands
            // are carried along in the label.
            if (parenDepth == 0 && bracketDepth == 0 && stringBuilder[stringBuilder.Length - 1] != ' ')
            {
                string header = stringBuilder.ToString();
                if (!this.inTextObject)
                {
                    // BT switches ReadNextOperator to its text-object table for the following
                    // calls.
                    if (PdfUtil.EndsWithText(header, "BT"))
                    {
                        this.inTextObject = true;
                        result = new FooterText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "BI") && (header.Length == 2 || header.Length > 2 && (char.IsWhiteSpace(header[header.Length - 2]) || char.IsControl(header[header.Length - 2]) || !char.IsLetterOrDigit(header[header.Length - 2]))))
                    {
                        // BI counts only at the start or after a non-alphanumeric character. The
                        // inline image is read at once into the handoff fields, the gathered text
                        // is discarded, and a placeholder item is returned for ParseOperators to
                        // pass over.
                        this.inlineImage = ReadInlineImage(ref stream, ref colorSpaceNames);
                        this.hasInlineImage = true;
                        stringBuilder = new StringBuilder();
                        result = new CaptionText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "c"))
                    {
                        // A trailing 'c' needs one byte of lookahead: 'm' makes cm, 's' makes cs,
                        // and anything else is pushed back, leaving the curve operator c.
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == 'm')
                        {
                            result = new CodeText();
                            stringBuilder.Append(next);
                        }
                        else if (next == 's')
                        {
                            result = new ImageText();
                            stringBuilder.Append(next);
                        }
                        else
                        {
                            stream.Seek(-1L, SeekOrigin.Current);
                            result = new WarningText();
                        }
                        break;
                    }
                    else if (header == "h" || header == "S" || header == "n" || header == "s" || header == "F")
                    {
                        // Single-letter path operators match only when they are the whole text and
                        // are followed by white space or the end, and the follower is pushed back
                        // unless the stream ended. Otherwise the byte is pushed back and scanning
                        // goes on, so a longer operator can still match. F and f give the same
                        // item type.
                        char next;
                        bool atEnd = false;
                        if (stream.Position < stream.Length)
                            next = Convert.ToChar(stream.ReadByte());
                        else
                        {
                            next = '\n';
                            atEnd = true;
                        }
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            switch (header[0])
                            {
                                case 'h':
                                    result = new SummaryText();
                                    break;
                                case 'S':
                                    result = new CodedText5();
                                    break;
                                case 'n':
                                    result = new CodedText13();
                                    break;
                                case 's':
                                    result = new CodedText6();
                                    break;
                                case 'F':
                                    result = new CodedText7();
                                    break;
                            }
                            if (!atEnd)
                                stream.Seek(-1L, SeekOrigin.Current);
                            break;
                        }
                        stream.Seek(-1L, SeekOrigin.Current);
                    }
                    else if (header == "f" || header == "b" || header == "B" || header == "W")
                    {
                        // f, b, B and W also accept a following '*', which is appended to the
                        // label and gives the even-odd variant; with white space after them they
                        // behave like the letters above.
                        char next;
                        bool atEnd = false;
                        if (stream.Position < stream.Length)
                            next = Convert.ToChar(stream.ReadByte());
                        else
                        {
                            next = '\n';
                            atEnd = true;
                        }
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            switch (header[0])
                            {
                                case 'b':
                                    result = new CodedText11();
                                    break;
                                case 'B':
                                    result = new CodedText9();
                                    break;
                                case 'W':
                                    result = new CodedText14();
                                    break;
                                case 'f':
                                    result = new CodedText7();
                                    break;
                            }
                            if (!atEnd)
                                stream.Seek(-1L, SeekOrigin.Current);
                            break;
                        }
                        if (next == '*')
                        {
                            switch (header[0])
                            {
                                case 'b':
                                    result = new CodedText12();
                                    break;
                                case 'B':
                                    result = new CodedText10();
                                    break;
                                case 'W':
                                    result = new CodedText15();
                                    break;
                                case 'f':
                                    result = new CodedText8();
                                    break;
                            }
                            stringBuilder.Append(next);
                            break;
                        }
                        stream.Seek(-1L, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithText(header, "l"))
                    {
                        result = new ErrorText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "m"))
                    {
                        result = new HintText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "M"))
                    {
                        // After M, white space means M itself and 'P' means MP; any other byte is
                        // pushed back and scanning continues.
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            stream.Seek(-1L, SeekOrigin.Current);
                            result = new CodedText19();
                            break;
                        }
                        if (next == 'P')
                        {
                            result = new CodedText24();
                            stringBuilder.Append(next);
                            break;
                        }
                        stream.Seek(-1L, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithText(header, "sh"))
                    {
                        result = new CodedText29();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "re"))
                    {
                        result = new ExampleText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "v"))
                    {
                        result = new InfoText2();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "y"))
                    {
                        result = new DetailText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "d"))
                    {
                        // After d, the end of the stream or white space means d, while a following
                        // '0' or '1' is appended and gives d0 or d1; anything else is pushed back.
                        if (stream.Position == stream.Length)
                        {
                            result = new CodedText20();
                            break;
                        }
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            stream.Seek(-1L, SeekOrigin.Current);
                            result = new CodedText20();
                            break;
                        }
                        if (next == '0')
                        {
                            stringBuilder.Append(next);
                            result = new CodedText30();
                            break;
                        }
                        if (next == '1')
                        {
                            stringBuilder.Append(next);
                            result = new CodedText31();
                            break;
                        }
                        stream.Seek(-1L, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithText(header, "w"))
                    {
                        result = new CodedText16();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "J"))
                    {
                        result = new CodedText17();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "j"))
                    {
                        result = new CodedText18();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "CS"))
                    {
                        result = new LinkText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "re"))
                    {
                        result = new ExampleText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "i"))
                    {
                        result = new CodedText22();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "ri"))
                    {
                        result = new CodedText21();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "q"))
                    {
                        result = new RemarkText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Q") || header == "Q")
                    {
                        result = new QuoteText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Do"))
                    {
                        result = new CodedText32();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Tc"))
                    {
                        result = new CodedText33();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Tf"))
                    {
                        result = new CodedText37();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Tr"))
                    {
                        result = new CodedText38();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Tw"))
                    {
                        result = new CodedText34();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Tz"))
                    {
                        result = new CodedText35();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "TL"))
                    {
                        result = new CodedText36();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "SC"))
                    {
                        // After SC, white space means SC and 'N' means SCN; any other byte is
                        // pushed back and scanning continues.
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            result = new TableText();
                            break;
                        }
                        if (next == 'N')
                        {
                            stringBuilder.Append('N');
                            result = new ListText();
                            break;
                        }
                        stream.Seek(-1L, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithText(header, "sc"))
                    {
                        // After sc, white space means sc and 'n' means scn; any other byte is
                        // pushed back and scanning continues.
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            result = new ItemText();
                            break;
                        }
                        if (next == 'n')
                        {
                            stringBuilder.Append('n');
                            result = new StepText();
                            break;
                        }
                        stream.Seek(-1L, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithText(header, "RG"))
                    {
                        result = new CodedText1();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "rg"))
                    {
                        result = new CodedText2();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "K"))
                    {
                        result = new CodedText3();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "k"))
                    {
                        result = new CodedText4();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "g"))
                    {
                        // After g, 's' makes gs; any other byte is pushed back and the item is g.
                        data = stream.ReadByte();
                        if (data == -1)
                            return new TipText();
                        char next = Convert.ToChar(data);
                        if (next == 's')
                        {
                            result = new CodedText23();
                            stringBuilder.Append(next);
                            break;
                        }
                        result = new TipText();
                        stream.Seek(-1L, SeekOrigin.Current);
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "G"))
                    {
                        data = stream.ReadByte();
                        if (data == -1)
                        {
                            result = new NoticeText();
                            break;
                        }
                        char next = Convert.ToChar(data);
                        if (next == 'S')
                        {
                            stringBuilder.Append(next);
                            break;
                        }
                        result = new NoticeText();
                        stream.Seek(-1L, SeekOrigin.Current);
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "BMC"))
                    {
                        result = new CodedText26();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "BDC"))
                    {
                        result = new CodedText27();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "EMC"))
                    {
                        result = new CodedText28();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "BX"))
                    {
                        result = new CodedText48();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "EX"))
                    {
                        result = new CodedText49();
                        break;
                    }
                }
                else
                {
                    // Inside a text object a separate table is used: it adds ET and the text
                    // operators, and leaves out path operators such as m, l, re and f, so those
                    // letters are not matched between BT and ET.
                    if (PdfUtil.EndsWithText(header, "ET"))
                    {
                        result = new TitleText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "q"))
                    {
                        result = new RemarkText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Q") || header == "Q")
                    {
                        result = new QuoteText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Do"))
                    {
                        result = new CodedText32();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Tm"))
                    {
                        result = new CodedText42();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Tj"))
                    {
                        result = new CodedText44();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "TJ"))
                    {
                        result = new CodedText45();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Td"))
                    {
                        result = new CodedText40();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "TD"))
                    {
                        result = new CodedText41();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Tr"))
                    {
                        result = new CodedText38();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Tf"))
                    {
                        result = new CodedText37();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "T*"))
                    {
                        result = new CodedText43();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Tc"))
                    {
                        result = new CodedText33();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Tw"))
                    {
                        result = new CodedText34();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Tz"))
                    {
                        result = new CodedText35();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "TL"))
                    {
                        result = new CodedText36();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "Ts"))
                    {
                        result = new CodedText39();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "DP"))
                    {
                        result = new CodedText25();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "MP"))
                    {
                        result = new CodedText24();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "BMC"))
                    {
                        result = new CodedText26();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "BDC"))
                    {
                        result = new CodedText27();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "EMC"))
                    {
                        result = new CodedText28();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "SCN"))
                    {
                        result = new ListText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "scn"))
                    {
                        result = new StepText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "w"))
                    {
                        result = new CodedText16();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "'"))
                    {
                        result = new CodedText46();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "\""))
                    {
                        result = new CodedText47();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "c"))
                    {
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == 'm')
                        {
                            stringBuilder.Append(next);
                            result = new CodeText();
                        }
                        else if (next == 's')
                        {
                            stringBuilder.Append(next);
                            result = new ImageText();
                        }
                        else
                        {
                            stream.Seek(-1L, SeekOrigin.Current);
                            result = new WarningText();
                        }
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "CS"))
                    {
                        result = new LinkText();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "SC"))
                    {
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            result = new TableText();
                            break;
                        }
                        if (next == 'N')
                        {
                            stringBuilder.Append('N');
                            result = new ListText();
                            break;
                        }
                        stream.Seek(-1L, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithText(header, "sc"))
                    {
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == 'n' || next == ' ' || next == '\r' || next == '\n')
                        {
                            result = new ItemText();
                            break;
                        }
                        stream.Seek(-1L, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithText(header, "RG"))
                    {
                        result = new CodedText1();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "rg"))
                    {
                        result = new CodedText2();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "K"))
                    {
                        result = new CodedText3();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "k"))
                    {
                        result = new CodedText4();
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "g"))
                    {
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == 's')
                        {
                            result = new CodedText23();
                            stringBuilder.Append(next);
                            break;
                        }
                        result = new TipText();
                        stream.Seek(-1L, SeekOrigin.Current);
                        break;
                    }
                    else if (PdfUtil.EndsWithText(header, "G"))
                    {
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == 'S')
                        {
                            stringBuilder.Append(next);
                            break;
                        }
                        result = new NoticeText();
                        stream.Seek(-1L, SeekOrigin.Current);
                        break;
                    }
                }
            }
            data = stream.ReadByte();
        }

        // Skipping white space after the operator leaves the stream at the first byte of the next
        // token, which is the position ParseOperators records as begin.
        if (stream.Position < stream.Length)
        {
            while (true)
            {
                byte next = (byte)stream.ReadByte();
                if (next != 32 && next != 13 && next != 10)
                {
                    stream.Seek(-1L, SeekOrigin.Current);
                    break;
                }
            }
        }
        result.Label = stringBuilder.ToString().Trim();
        return result;
    }

    /// <summary>
    /// The indirect references of a page's /Contents value ("4 0 R" or "[4 0 R 7 0 R]"), in their
    /// order: each with its location (object number, generation), its text and the dictionary of
    /// the object it points at.
    /// </summary>
    private static List<PageContext> ReadContentReferences(string text, PdfDocument document)
    {
        List<PageContext> contexts = new List<PageContext>();
        if (text == null)
        {
            return contexts;
        }
        // Splitting on white space, NUL and brackets turns "[4 0 R 7 0 R]" into "4", "0", "R",
        // "7", "0", "R", which the loop reads as two triples.
        string[] parts = text.Split(new char[] { ' ', '\t', '\r', '\n', '\f', '\0', '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i + 2 < parts.Length; i++)
        {
            int objectNumber;
            // A triple counts only when its third token is R and the first two are integers; after
            // a match the loop steps past the whole triple, otherwise it moves one token on, so
            // stray tokens are skipped.
            if (parts[i + 2] == "R" && PdfUtil.IsInteger(parts[i + 1]) && int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out objectNumber))
            {
                PageContext context = new PageContext();
                context.Location = new ObjectRef(objectNumber, PdfUtil.ParseInt(parts[i + 1]));
                context.Text = parts[i] + " " + parts[i + 1] + " R";
                context.Dictionary = document.GetObject(objectNumber);
                contexts.Add(context);
                i += 2;
            }
        }
        return contexts;
    }

    /// <summary>
    /// Reads an inline image whose BI was just read: the parameters up to ID become a dictionary
    /// (a /CS or /ColorSpace that names a page colour space is replaced by that space, from
    /// colorSpaceNames), the bytes after ID's one white-space byte up to the white space before EI
    /// are its data, and the stream is left after EI. The object number is the position of the
    /// image in the content, so that each inline image has its own.
    /// </summary>
    private StreamObject ReadInlineImage(ref MemoryStream stream, ref List<string> colorSpaceNames)
    {
        long start = stream.Position;
        StringBuilder parameters = new StringBuilder();
        int data = stream.ReadByte();
        while (data != -1)
        {
            parameters.Append((char)data);
            int length = parameters.Length;
            // ID is recognised only when not preceded by a letter or digit and followed by a
            // white-space byte or the end; any other follower is pushed back and reading
            // continues, so "ID" inside a longer word is not taken.
            if (length >= 2 && parameters[length - 2] == 'I' && parameters[length - 1] == 'D' && (length == 2 || !char.IsLetterOrDigit(parameters[length - 3])))
            {
                int next = stream.ReadByte();
                if (next == -1 || next == 32 || next == 13 || next == 10 || next == 9 || next == 12 || next == 0)
                {
                    // A CR followed by LF after ID is consumed as one separator.
                    if (next == 13 && stream.ReadByte() != 10)
                        stream.Seek(-1L, SeekOrigin.Current);
                    // ID itself is removed, leaving only the parameter text for the dictionary.
                    parameters.Length -= 2;
                    break;
                }
                stream.Seek(-1L, SeekOrigin.Current);
            }
            data = stream.ReadByte();
        }

        PdfDictionary dictionary = new PdfDictionary("<<" + parameters.ToString().Trim() + ">>");
        // Only the /CS and /ColorSpace keys are looked at. A name such as /CS0 is replaced by the
        // space from its colour-space entry, so with entry "/CS0/DeviceRGB" the value becomes
        // "/DeviceRGB"; names with no entry are left as they are.
        foreach (string key in new string[] { "/CS", "/ColorSpace" })
        {
            string value = dictionary[key];
            if (value == null || !PdfUtil.StartsWithChar(value, '/'))
                continue;
            foreach (string name in colorSpaceNames)
            {
                if (name.StartsWith(value + "/") || name.StartsWith(value + "["))
                {
                    dictionary[key] = PdfUtil.StripArrayBrackets(name.Substring(value.Length));
                    break;
                }
            }
        }

        long position = stream.Position;
        // The rest of the stream is copied out and searched for EI with white space, or the buffer
        // edge, on both sides. The data ends there, less one white-space byte before EI. When no
        // EI is found, all remaining bytes become data, less a trailing white-space byte, and the
        // stream is left at its end.
        byte[] buffer = new byte[stream.Length - position];
        int end = stream.Read(buffer, 0, buffer.Length);
        int index = 0;
        while (index < end)
        {
            bool before = index == 0 || IsWhiteSpaceByte(buffer[index - 1]);
            // The end of the buffer counts as white space after EI.
            bool after = index + 2 >= end || IsWhiteSpaceByte(buffer[index + 2]);
            if (before && after && index + 1 < end && buffer[index] == (byte)'E' && buffer[index + 1] == (byte)'I')
                break;
            index++;
        }
        int dataEnd = index;
        if (dataEnd > 0 && IsWhiteSpaceByte(buffer[dataEnd - 1]))
            dataEnd--;
        byte[] image = new byte[dataEnd];
        Array.Copy(buffer, image, dataEnd);
        // The stream is left just after EI, so the next read starts with whatever follows it.
        stream.Position = position + Math.Min(index + 2, end);
        return new StreamObject(start, 0, dictionary, image);
    }

    /// <summary>
    /// The byte values that count as white space when the image data is bounded by EI.
    /// </summary>
    private static bool IsWhiteSpaceByte(byte value)
    {
        return value == 32 || value == 13 || value == 10 || value == 9 || value == 12 || value == 0;
    }

    /// <summary>
    /// Called by ProcessXObject for a form with a /Group entry when ApplyGroupTransparency is on.
    /// It receives this reader, the form's dictionary, its Generation value and the current
    /// interpreter; the segments it returns are placed by multiplying their start matrix with the
    /// current transform, and a null return adds nothing.
    /// </summary>
    public delegate TextSegment[] FormXObjectHandler(PageContentReader reader, PdfDictionary dictionary, int generation, ref PdfDocument document, ContentInterpreter interpreter);
}
