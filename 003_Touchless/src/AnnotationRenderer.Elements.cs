/*
 * Extracts text and annotation data from a page for an AnnotationRenderer, and holds the geometry
 * of the text area it works on. GetContentItems is the main pass: it runs a ContentStreamProcessor
 * over the page dictionary and caches the result in Annotations. It then appends the segments from
 * CollectFormAnnotations and drops any that fail the filters. RenderFormGroup is handed to the
 * processor as a GroupRenderer callback, so each nested group is rendered by a fresh renderer from
 * Create and merged back in. BuildAnnotationText and GetAnnotationRecords walk Annotations3 and
 * read text from /Contents, /RC or appearance streams. The bounds fields agug, agui, ClipTop and
 * ClipBottom are written by SetBounds, UpdateTransformedBounds and UpdateBoundaries and checked by
 * IsAxisAligned.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

internal partial class AnnotationRenderer : IDisposable
{
    #region Служебные
    /// <summary>
    /// Получить текст форм внешнего вида (для поиска)
    /// </summary>
    /// <param name="zNames"></param>
    /// <param name="zExNames"></param>
    /// <returns></returns>
    private List<List<TextSegment>> BuildAppearanceGroups(string zNames, string zExNames)
    {
        // Builds one segment list per form stream that is rendered. The dictionary named by zNames
        // is either a single form, which returns at most one list, or a map whose entries point to
        // forms, which may return several.
        var v_List = new List<List<TextSegment>>();
        PdfDictionary v_FormDict = Document.ResolveDictionary(zNames);

        // When the resolved dictionary is itself a form stream (/Form or /BBox), only its own
        // content is rendered and the method returns, so the entry loop below never runs for it.
        if (v_FormDict.aeif("/Form") || v_FormDict["/BBox"] != null)
        {
            var v_CopyText = new ContentStreamProcessor(DefaultFontName, ague, Rotation, RectWidth, RectHeight, RotatedHeight, aguk, agum, agul, agun, ScaleX, agwe, Ratio2, false);
            var v_Fonts = ContentStreamProcessor.LoadFonts(v_FormDict, ref Document, DefaultFontName);
            // The form's own fonts come first; the page dictionary (the one exposed as Page) is
            // used only when the form yields none.
            if (v_Fonts == null) v_Fonts = ContentStreamProcessor.LoadFonts(FallbackDictionary, ref Document, DefaultFontName);

            ContentInterpreter v_Styles = new ContentInterpreter(ref Document, DefaultFontName, v_Fonts, Rotation, RectWidth, RectHeight, RotatedHeight, Ratio2, aguk, agum, agul, agun, ScaleX, agwe, true);

            if (v_FormDict["/Resources"] != null)
            {
                var v_ResStr = v_FormDict["/Resources"];
                PdfDictionary v_Resources = null;
                var v_ResRef = 0;
                // A /Resources value such as "12 0 R" has three space-separated tokens and a
                // numeric first token, so object 12 is fetched; any other value is parsed as an
                // inline dictionary.
                if (v_ResStr.Split(new char[] { ' ' }).Length == 3 && PdfHelpers.aezf(v_ResStr.Split(new char[] { ' ', '\n' })[0], ref v_ResRef))
                    v_Resources = Document.GetObject(v_ResRef);
                else
                    v_Resources = new PdfDictionary(v_FormDict["/Resources"]);

                // Only ExtGState, Pattern and Shading go into the interpreter here; fonts were
                // loaded above and XObjects are collected below.
                if (v_Resources["/ExtGState"] != null) v_Styles.ExtGStates = PdfHelpers.aeyt(v_Resources["/ExtGState"], ref Document);
                if (v_Resources["/Pattern"] != null) v_Styles.Patterns = PdfHelpers.aeyt(v_Resources["/Pattern"], ref Document);
                if (v_Resources["/Shading"] != null) v_Styles.Shadings = PdfHelpers.aeyt(v_Resources["/Shading"], ref Document);
            }

            List<PdfStream> v_Gs, v_Mode;
            var v_OCGs = ContentStreamProcessor.GetColorSpaceNames(v_FormDict, Document);
            if (v_OCGs == null) v_OCGs = ContentStreamProcessor.GetColorSpaceNames(FallbackDictionary, Document);
            // Fills v_Mode and v_Gs, which ProcessOperators then receives by reference together
            // with the fonts and styles.
            ContentStreamProcessor.CollectXObjects(ref v_FormDict, ref Document, out v_Mode, out v_Gs);

            // The stream number is taken from the first token of zNames, so zNames must start with
            // the form's object number; if decoding yields null, an empty list is returned.
            var v_Buffer = StreamDecoder.aexe(Document.GetStreamByNumber(PdfHelpers.aezd(zNames.Split(new char[] { ' ', '\n' })[0])), Document);
            if (v_Buffer != null)
            {
                var v_MS = new MemoryStream(v_Buffer);
                // RenderFormGroup is passed as the group callback, so groups nested inside the
                // form are rendered by a child renderer.
                var v_Node = v_CopyText.ProcessOperators(ref v_MS, ref v_Fonts, ref v_Styles,
                                             ref v_Gs, ref v_Mode, ref v_OCGs,
                                             ref Document, true, false, new ContentStreamProcessor.GroupRenderer(RenderFormGroup), null);
                v_List.Add(v_Node);
            }

            return v_List;
        }

        foreach (DictionaryEntry v_Pair in v_FormDict)
        {       //все остальные элементы
            // Exclusion uses IndexOf on zExNames, so a key is skipped whenever its upper-cased
            // text occurs anywhere inside zExNames as a substring, not only as a whole name.
            if (zExNames.IndexOf(v_Pair.Key.ToString().ToUpper()) > -1) continue;

            var v_PtrKey = v_FormDict[(string)v_Pair.Key];
            var v_PerentRef = -1;
            // Entries whose value does not start with an object number (inline values) are
            // skipped, because only referenced objects can be form streams here.
            if (!PdfHelpers.aezf(v_PtrKey.Split(new char[] { ' ', '\n' })[0], ref v_PerentRef)) continue;

            var v_DictKey = Document.GetObject(v_PerentRef);
            if (!v_DictKey.aeif("/Form")) continue;

            var v_CopyText = new ContentStreamProcessor(DefaultFontName, ague, Rotation, RectWidth, RectHeight, RotatedHeight, aguk, agum, agul, agun, ScaleX, agwe, Ratio2, false);
            var v_Fonts = ContentStreamProcessor.LoadFonts(v_DictKey, ref Document, DefaultFontName);
            if (v_Fonts == null) v_Fonts = ContentStreamProcessor.LoadFonts(FallbackDictionary, ref Document, DefaultFontName);

            ContentInterpreter v_Styles = new ContentInterpreter(ref Document, DefaultFontName, v_Fonts, Rotation, RectWidth, RectHeight, RotatedHeight, Ratio2, aguk, agum, agul, agun, ScaleX, agwe, true);
            List<PdfStream> v_Gs, v_Mode;
            var v_OCGs = ContentStreamProcessor.GetColorSpaceNames(v_DictKey, Document);
            if (v_OCGs == null) v_OCGs = ContentStreamProcessor.GetColorSpaceNames(FallbackDictionary, Document);
            ContentStreamProcessor.CollectXObjects(ref v_DictKey, ref Document, out v_Mode, out v_Gs);

            var v_Buffer = StreamDecoder.aexe(Document.GetStreamByNumber(PdfHelpers.aezd(v_PtrKey.Split(new char[] { ' ', '\n' })[0])), Document);
            // A stream that cannot be decoded is skipped, so the other entries are still rendered.
            if (v_Buffer == null) continue;

            var v_MS = new MemoryStream(v_Buffer);
            var v_Node = v_CopyText.ProcessOperators(ref v_MS, ref v_Fonts, ref v_Styles,
                                         ref v_Gs, ref v_Mode, ref v_OCGs,
                                         ref Document, true, false, new ContentStreamProcessor.GroupRenderer(RenderFormGroup), null);
            v_List.Add(v_Node);
        }

        return v_List;
    }

    /// <summary>
    /// Формирует текст аннотации (отзыв или комментарий)
    /// </summary>
    /// <param name="aThePart"></param>
    /// <returns></returns>
    private string ExtractRichText(string aThePart)
    {
        // Turns a rich-text (/RC) value into plain text by dropping every tag and turning each
        // closing paragraph tag into a line break.
        var v_PartDef = new StringBuilder();
        var v_PD = false;

        var v_Parts = aThePart.Split(new char[] { ' ' });
        // A value such as "7 0 R" is replaced by the formatted text of object 7 before any
        // parsing.
        if (v_Parts.Length == 3 && v_Parts[2] == "R")
            aThePart = Document.FormatReference(PdfHelpers.aezd(v_Parts[0]));

        // A string literal is decoded and its CR and LF characters removed, so the only line
        // breaks in the result come from paragraph tags.
        if (PdfHelpers.afaw(aThePart, '('))
            aThePart = Document.DecodeText(aThePart).Replace("\r", "").Replace("\n", "").Trim();

        aThePart = PdfHelpers.afcp(aThePart);
        // Spaces next to angle brackets are removed so tags match without outer padding; spaces
        // inside a tag remain, which is why "/ p" and "p /" are also checked below.
        aThePart = aThePart.Replace("< ", "<").Replace(" >", ">").Replace("> <", "><").Replace(" <", "<").Replace("> ", ">");

        string v_Tag = "";
        for (var j = 0; j < aThePart.Length; j++)
        {
            var v_Ltrs = aThePart[j];
            // Every character from '<' up to the next '>' is collected into v_Tag and never
            // reaches the output. For example, "<p>Hi</p>" emits only "Hi", plus a line break when
            // afca is false for the builder.
            if (!v_PD && v_Ltrs == '<') { v_Tag = ""; v_PD = true; continue; }
            if (v_PD)
            {
                if (v_Ltrs == '>')
                {
                    v_PD = false;
                    if (v_Tag == "/p" || v_Tag == "/ p" || v_Tag == "p /")
                        if (!PdfHelpers.afca(v_PartDef)) v_PartDef.AppendLine();

                    continue;
                }
                v_Tag += v_Ltrs.ToString();
                continue;
            }
            v_PartDef.Append(v_Ltrs);
        }

        return v_PartDef.ToString();
    }

    /// <summary>
    /// Метод-шаблон для создания специального аннотированного текстового документа
    /// </summary>
    /// <returns></returns>
    protected virtual string BuildAnnotationText()
    {
        // Gathers the text of markup, link and stamp annotations into one string, using one block
        // per annotation. Nothing is produced unless agsl is set.
        var v_PageText = new StringBuilder();
        var v_EOL = agsl;

        if (v_EOL && Annotations3 != null)
        {
            foreach (PdfDictionary x_Dict in Annotations3)
            {
                if (x_Dict.aeif("/Text") || x_Dict.aeif("/Line") || x_Dict.aeif("/Square") || x_Dict.aeif("/Circle") ||
                    x_Dict.aeif("/Polygon") || x_Dict.aeif("/PolyLine") || x_Dict.aeif("/Highlight") || x_Dict.aeif("/Underline") ||
                    x_Dict.aeif("/Squiggly") || x_Dict.aeif("/Strikeout"))
                {
                    // A header is written only when the title (agsm) or appearance (agsn) option
                    // is on; /Contents is preferred, and /RC is used only when /Contents is
                    // absent.
                    if (agsm || agsn) v_PageText.Append("[Annotation]");
                    if (x_Dict["/T"] != null && agsm) { v_PageText.Append(" "); v_PageText.Append(Document.DecodeText(x_Dict["/T"])); }
                    if (x_Dict["/Contents"] != null) { v_PageText.AppendLine(); v_PageText.Append(Document.DecodeText(x_Dict["/Contents"])); }
                    else if (x_Dict["/RC"] != null) { v_PageText.AppendLine(); v_PageText.Append(ExtractRichText(x_Dict["/RC"])); }
                    if (x_Dict["/AP"] != null && agsn) { v_PageText.AppendLine(); v_PageText.Append(GetAppearanceText(x_Dict["/AP"])); }
                }
                else if (x_Dict.aeif("/Link") && x_Dict["/Dest"] == null)
                {
                    // Only links without a /Dest are handled. Their /A action is parsed inline
                    // when it starts with "<<" and is otherwise fetched by the object number in
                    // its first token.
                    if (x_Dict["/A"] != null && agsp)
                    {
                        var v_LinkStr = x_Dict["/A"];
                        PdfDictionary v_Action = null;
                        if (PdfHelpers.afau(v_LinkStr, "<<"))
                            v_Action = new PdfDictionary(v_LinkStr);
                        else
                            v_Action = Document.GetObject(PdfHelpers.aezd(v_LinkStr.Split(new char[] { ' ', '\n' })[0]));

                        if (v_Action["/URI"] != null)
                        {
                            v_PageText.Append("[Link]");
                            if (agso && x_Dict["/T"] != null) { v_PageText.Append(" "); v_PageText.Append(Document.DecodeText(x_Dict["/T"])); }
                            v_PageText.AppendLine(); v_PageText.Append(Document.DecodeText(v_Action["/URI"]));
                        }
                    }

                    // Appearance text for a link is governed by agsq, not agsn, so it can be
                    // turned on separately from the text of other annotations.
                    if (x_Dict["/AP"] != null && agsq) { v_PageText.AppendLine(); v_PageText.Append(GetAppearanceText(x_Dict["/AP"])); }
                }
                else if (x_Dict.aeif("/Stamp"))
                {
                    if (agsm || agsn) v_PageText.Append("[Stamp]");
                    if (x_Dict["/T"] != null && agsm) { v_PageText.Append(" "); v_PageText.Append(Document.DecodeText(x_Dict["/T"])); }
                    if (x_Dict["/Contents"] != null) { v_PageText.AppendLine(); v_PageText.Append(Document.DecodeText(x_Dict["/Contents"])); }
                    else if (x_Dict["/Name"] != null)
                    {
                        var Spc = x_Dict["/Name"];
                        // The leading slash is dropped and a space is put before each later
                        // capital, so "/NotApproved" becomes "Not Approved".
                        Spc = Spc.Substring(1);

                        v_PageText.AppendLine();
                        v_PageText.Append(Spc[0]);
                        for (var j = 1; j < Spc.Length; j++)
                        {
                            if (char.IsUpper(Spc[j])) v_PageText.Append(" ");
                            v_PageText.Append(Spc[j]);
                        }
                    }
                    if (x_Dict["/AP"] != null && agsn) { v_PageText.AppendLine(); v_PageText.Append(GetAppearanceText(x_Dict["/AP"])); }
                }

                // Each annotation's block is closed with a line break unless afca is true for the
                // builder; annotations that add nothing leave the builder empty and get no break.
                if ((v_PageText.Length > 0) && (!PdfHelpers.afca(v_PageText))) v_PageText.AppendLine();
            }
        }

        return v_PageText.ToString();
    }

    /// <summary>
    /// Формирует специализированный текст на основе структуры документа
    /// </summary>
    /// <returns></returns>
    protected virtual string BuildTextContent()
    {
        // Encrypted documents produce no text. Otherwise the text from __n68ceed516e8c7cf3d575f60c
        // comes first and the annotation text follows it.
        if (Document.aeis == DocumentKind.Encrypted)
            return "";

        return __n68ceed516e8c7cf3d575f60c() +
               BuildAnnotationText();
    }

    /// <summary>
    /// Получить набор данных аннотаций-примечаний к странице
    /// </summary>
    /// <returns></returns>
    public ElementInfo[] GetAnnotationRecords()
    {
        // Returns one ElementInfo per supported annotation in Annotations3, or an empty array when
        // there are none.
        var v_PNotes = new List<ElementInfo>();

        if (Annotations3 == null) return v_PNotes.ToArray();

        foreach (var item in Annotations3)
        {
            var x_Dict = item;

            // Covers the same subtypes as BuildAnnotationText, plus /Stamp and /RichMedia.
            if (x_Dict.aeif("/Text") || x_Dict.aeif("/Line") || x_Dict.aeif("/Square") || x_Dict.aeif("/Circle") ||
                x_Dict.aeif("/Polygon") || x_Dict.aeif("/PolyLine") || x_Dict.aeif("/Highlight") || x_Dict.aeif("/Underline") ||
                x_Dict.aeif("/Squiggly") || x_Dict.aeif("/Strikeout") || x_Dict.aeif("/Stamp") || x_Dict.aeif("/RichMedia"))
            {
                var v_PagesNote = new ElementInfo();
                v_PagesNote.Type = x_Dict["/Subtype"];
                if (v_PagesNote.Type == null) v_PagesNote.Type = x_Dict["/S"];
                // The leading slash of the subtype is removed, so "/Highlight" is stored as
                // "Highlight".
                if (v_PagesNote.Type != null) v_PagesNote.Type = v_PagesNote.Type.Substring(1);
                if (x_Dict["/NM"] != null) v_PagesNote.Name = Document.DecodeText(x_Dict["/NM"]);
                if (x_Dict["/T"] != null) v_PagesNote.Category = Document.DecodeText(x_Dict["/T"]);
                if (x_Dict["/Contents"] != null) v_PagesNote.Label = Document.DecodeText(x_Dict["/Contents"]);
                else if (x_Dict["/RC"] != null) v_PagesNote.Label = ExtractRichText(x_Dict["/RC"]);
                // The label falls back to the appearance text only when /Contents and /RC gave
                // nothing or an empty string.
                if (string.IsNullOrEmpty(v_PagesNote.Label) && x_Dict["/AP"] != null) v_PagesNote.Label = GetAppearanceText(x_Dict["/AP"]);
                if (x_Dict["/Rect"] != null)
                {
                    var v_Rect = ParseBounds(x_Dict["/Rect"]);
                    // The four values from ParseBounds are passed in order as the x, y, width and
                    // height of the RectangleF.
                    v_PagesNote.Bounds = new System.Drawing.RectangleF((float)v_Rect[0], (float)v_Rect[1], (float)v_Rect[2], (float)v_Rect[3]);
                }
                v_PNotes.Add(v_PagesNote);
            }
            else if (x_Dict.aeif("/Link") && x_Dict["/A"] != null)
            {
                ElementInfo v_PagesNote = new ElementInfo();
                v_PagesNote.Type = "Link";
                if (x_Dict["/NM"] != null) v_PagesNote.Name = Document.DecodeText(x_Dict["/NM"]);

                var v_LinkStr = x_Dict["/A"];
                PdfDictionary v_Action = null;
                if (PdfHelpers.afau(v_LinkStr, "<<"))
                    v_Action = new PdfDictionary(v_LinkStr);
                else
                    v_Action = Document.GetObject(PdfHelpers.aezd(v_LinkStr.Split(new char[] { ' ', '\n' })[0]));

                if (x_Dict["/T"] != null) v_PagesNote.Category = Document.DecodeText(x_Dict["/T"]);
                if (v_Action["/URI"] != null) v_PagesNote.Label = Document.DecodeText(v_Action["/URI"]);
                if (string.IsNullOrEmpty(v_PagesNote.Label) && x_Dict["/AP"] != null) v_PagesNote.Label = GetAppearanceText(x_Dict["/AP"]);
                if (x_Dict["/Rect"] != null)
                {
                    var v_RectV = x_Dict["/Rect"];
                    // A /Rect value that afbu flags with 'R' is first passed through
                    // ResolveReferences before being parsed.
                    if (PdfHelpers.afbu(v_RectV, 'R')) v_RectV = Document.ResolveReferences(v_RectV);

                    var v_Rect = ParseBounds(v_RectV);
                    v_PagesNote.Bounds = new System.Drawing.RectangleF((float)v_Rect[0], (float)v_Rect[1], (float)v_Rect[2], (float)v_Rect[3]);
                }
                v_PNotes.Add(v_PagesNote);
            }
        }

        return v_PNotes.ToArray();
    }

    #endregion

    #region Свойства

    public bool Hidden2
    {
        set { Filled = value; }
        get { return Filled; }
    }

    public double RectWidth // W
    {
        // The width before rotation, from the extent between aguk and agum.
        get { return (agum - aguk); }
    }

    public double RectHeight // H
    {
        get { return (agun - agul); }
    }

    /// <summary>
    /// When a is false and cropping is on with a four-value ClipBounds, the crop box is returned as
    /// corner plus size, so [10,20,110,220] gives (10,20,100,200). Otherwise the area starts at
    /// aguk, agul with the rotated size.
    /// </summary>
    internal System.Drawing.RectangleF GetBounds(bool a = false) //Хелпер: Получить область текста
    {
        if (!a)
            if (CropEnabled)
            {
                if (ClipBounds != null && ClipBounds.Length == 4)
                    return new System.Drawing.RectangleF((float)ClipBounds[0],
                                                         (float)ClipBounds[1],
                                                         (float)(ClipBounds[2] - ClipBounds[0]),
                                                         (float)(ClipBounds[3] - ClipBounds[1]));
            }

        return new System.Drawing.RectangleF((float)aguk, (float)agul, (float)RotatedWidth, (float)RotatedHeight);
    }

    public double RotatedWidth   // Истинный размер области текста
    {
        get
        {
            // A cached value below double.Epsilon counts as not yet computed. A real zero width is
            // therefore recomputed on every read, and a cached value stays until the protected
            // setter changes it.
            var v_Sum = cachedWidth;
            if (v_Sum < double.Epsilon)
            {
                v_Sum = agum - aguk;
                if (UseTransform)
                {
                    double v_Angle = Rotation * System.Math.PI / 180;

                    // Gives the width of the box that encloses the rotated area, h·|sin|+w·|cos|.
                    // With w=600, h=800 and 30°, that is 400+519.615242=919.615242; at 90° it is
                    // 800.
                    v_Sum = ((agun - agul) * System.Math.Abs(System.Math.Sin(v_Angle)) +  // Вертикальная длина
                                                  v_Sum * System.Math.Abs(System.Math.Cos(v_Angle)));  // Гориз. ДЛ.

                    // Rounding to six decimals removes float residue such as cos(90°), which is
                    // about 6e-17, so right angles give exact sizes.
                    v_Sum = System.Math.Round(v_Sum, 6);
                }
                cachedWidth = v_Sum;
            }

            return cachedWidth;
        }
        protected set { cachedWidth = value; }
    }

    public double RotatedHeight
    {
        get
        {
            var v_Sum = cachedHeight;
            if (v_Sum < double.Epsilon)
            {
                v_Sum = agun - agul;
                if (UseTransform)
                {
                    double v_Angle = Rotation * System.Math.PI / 180;

                    // The vertical counterpart, w·|sin|+h·|cos|. With w=600, h=800 and 90° it
                    // gives 600, so width and height swap.
                    v_Sum = ((agum - aguk) * System.Math.Abs(System.Math.Sin(v_Angle)) +  // Верт. ДЛ.
                                                  v_Sum * System.Math.Abs(System.Math.Cos(v_Angle)));  // Гориз. ДЛ.

                    v_Sum = System.Math.Round(v_Sum, 6);
                }
                cachedHeight = v_Sum;
            }

            return cachedHeight;
        }
        protected set { cachedHeight = value; }
    }

    /// <summary>
    /// zx1 and zy1 are offsets and zx2 and zy2 are sizes. The horizontal span is measured from the
    /// left origin, and the vertical span is measured down from the top.
    /// </summary>
    public void UpdateTransformedBounds(double zx1, double zy1, double zx2, double zy2)
    {
        if (CropEnabled)
            if (ClipBounds != null)
                if (ClipBounds.Length == 4)
                {
                    agug = zx1 + ClipBounds[0];
                    agui = zx1 + zx2 + ClipBounds[0];

                    // Against a crop box, a negative top edge adds the offsets and any other top
                    // edge has them subtracted, so ClipTop always takes the full zy1+zy2 offset
                    // and ClipBottom only zy1.
                    if (ClipBounds[3] < 0)
                    {
                        ClipTop = ClipBounds[3] + zy1 + zy2;
                        ClipBottom = ClipBounds[3] + zy1;
                    }
                    else
                    {
                        ClipTop = ClipBounds[3] - zy1 - zy2;
                        ClipBottom = ClipBounds[3] - zy1;
                    }

                    return;
                }

        agug = zx1 + aguk;
        agui = zx1 + zx2 + aguk;

        // At 180° the vertical offsets are used as they are. At other angles they are flipped:
        // with RotatedHeight 800, agul 0, zy1 100 and zy2 50, ClipTop=650 and ClipBottom=700.
        if (Rotation == 180)
        {
            ClipTop = zy1;
            ClipBottom = zy1 + zy2;
        }
        else
        {
            ClipTop = RotatedHeight - zy1 - zy2 + agul;
            ClipBottom = RotatedHeight - zy1 + agul;
        }
    }

    /// <summary>
    /// Unlike UpdateTransformedBounds, zx2 and zy2 are end coordinates rather than sizes, and the
    /// values are not flipped. They are only shifted by the crop origin when a four-value crop box
    /// is active.
    /// </summary>
    internal void SetBounds(double zx1, double zy1, double zx2, double zy2)
    {
        if (CropEnabled)
            if (ClipBounds != null)
                if (ClipBounds.Length == 4)
                {
                    agug = zx1 + ClipBounds[0];
                    ClipTop = zy1 + ClipBounds[1];
                    agui = zx2 + ClipBounds[0];
                    ClipBottom = zy2 + ClipBounds[1];
                    return;
                }

        agug = zx1;
        ClipTop = zy1;
        agui = zx2;
        ClipBottom = zy2;
    }

    public void UpdateBoundaries()
    {
        // The bounds are first reset to the full rotated area; UpdateCropBox runs after that,
        // except when cropping is off or the document is encrypted.
        agug = aguk;
        ClipTop = agul;
        agui = aguk + RotatedWidth;
        ClipBottom = RotatedHeight + agul;

        if (!CropEnabled || Document.aeis == DocumentKind.Encrypted) return;

        UpdateCropBox();
    }

    /// <summary>
    /// True when the current bounds cover the full area: left at or before aguk, right at or past
    /// aguk+RotatedWidth, and likewise for top and bottom.
    /// </summary>
    public bool IsAxisAligned()
    {
        // Within a 0.00005 tolerance the bounds count as equal, so a left edge of aguk+0.00001
        // still passes even though the strict checks below would reject it.
        if (System.Math.Abs(agug - aguk) < 0.00005)
        {
            if (System.Math.Abs(agui - (aguk + RotatedWidth)) < 0.00005)
            {
                if (System.Math.Abs(ClipTop - agul) < 0.00005)
                {
                    if (System.Math.Abs(ClipBottom - (agul + RotatedHeight)) < 0.00005)
                    {
                        return true;
                    }
                }
            }
        }

        if (agug > aguk) return false;
        if (agui < aguk + RotatedWidth) return false;
        if (ClipTop > agul) return false;

        return !(ClipBottom < agul + RotatedHeight);
    }

    public virtual int Rotation
    {
        set
        {
            // The angle is wrapped into 0..360, so 450 becomes 90 and -90 becomes 270; 360 itself
            // stays 360 because the loop tests for greater than 360.
            pendingIndent = value;
            while (pendingIndent > 360)
                pendingIndent -= 360;
            while (pendingIndent < 0)
                pendingIndent += 360;

            // Landscape marks that a rotation has been set; until then the getter reports 0
            // whatever pendingIndent holds.
            if (Landscape == true) return;
            Landscape = true;
        }
        get
        {
            if (Landscape == false)
                return 0;

            // The stored angle is rounded to the nearest whole degree on read.
            return (int)System.Math.Round(pendingIndent, 0);
        }
    }

    protected string ResourceKey
    {
        get { return DefaultFontName; }
        set { DefaultFontName = value; }
    }

    public int PageIndex2
    {
        get { return PageNumber; }
    }

    public PdfDictionary Page
    {
        get { return FallbackDictionary; }
    }

    public List<TextSegment> Render(bool calc_types, bool fonts_search, bool correct_codes)  // Основная выдача текста
    {
        // stampEnabled is true only while Refresh runs, and Previous is returned as Refresh leaves
        // it.
        stampEnabled = true;
        Refresh(calc_types, fonts_search, correct_codes);
        stampEnabled = false;

        return Previous;
    }

    internal List<TextSegment> ExternalContent
    {
        set { Finished = value; }
        get { return Finished; }
    }
    #endregion

    #region Методы

    public static AnnotationRenderer Create
    (int aThePageIndex, ref PdfDocument _RootLoader, double truex, double truey, double[] ByCoords)
    {
        // Forwards to the constructor; RenderFormGroup uses this to make a child renderer for each
        // nested group.
        return new AnnotationRenderer(aThePageIndex, _RootLoader, truex, truey, ByCoords);
    }

    /// <summary>
    /// Renders a nested group with a child renderer that is clipped to the group's /BBox and
    /// returns the child's segments. A second child is added when the graphics state names a form
    /// under /G.
    /// </summary>
    internal virtual TextSegment[] RenderFormGroup(ContentStreamProcessor aCopyText, PdfDictionary aCrossDict, int affine_index, ref PdfDocument aDirRoot, ContentInterpreter aDefaultStyle)
    {
        var v_OIndex = aCrossDict["/Group"];

        int v_ReadObject;
        if (PdfHelpers.aeyx(v_OIndex, out v_ReadObject)) aDirRoot.GetObject(v_ReadObject); // /G 0 R - использовать как соответствующий объект
        else new PdfDictionary(v_OIndex);

        // The group's /BBox becomes the child renderer's crop coordinates.
        var zCrop = PdfHelpers.aezn(aDirRoot.ResolveIndirect(aCrossDict["/BBox"]));

        var v_NOT_CLEAR = new List<TextSegment>();
        var v_InxGD = AnnotationRenderer.Create(affine_index, ref aDirRoot, ScaleX, agwe, zCrop);
        // The child reuses the flags that the parent's GetContentItems stored, together with the
        // caller's default style.
        var e_GEN = v_InxGD.GetContentItems(IncludeFormFields, IncludeNotes, IncludeWidgets, aDefaultStyle);
        if (e_GEN != null) v_NOT_CLEAR.AddRange(e_GEN.ToArray());

        // A graphics-state value of "/none", in any letter case, is treated as absent; any other
        // value is parsed inline or fetched when it is a reference.
        if (aDefaultStyle.GraphicsState.afth != null && aDefaultStyle.GraphicsState.afth.ToLower() != "/none")
        {
            PdfDictionary v_GS_Copy;
            int _OCIndex;
            if (PdfHelpers.aeyx(aDefaultStyle.GraphicsState.afth, out _OCIndex))
                v_GS_Copy = aDirRoot.GetObject(_OCIndex);
            else
                v_GS_Copy = new PdfDictionary(aDefaultStyle.GraphicsState.afth);

            if (PdfHelpers.aeyx(v_GS_Copy["/G"], out _OCIndex))
            {
                v_InxGD = AnnotationRenderer.Create(_OCIndex, ref aDirRoot, ScaleX, agwe, zCrop);
                // Min and max normalize the BBox, so [100,50,0,0] gives aguk 0, agum 100, agul 0
                // and agun 50. UpdateBoundaries then resets the bounds to that area.
                v_InxGD.aguk = System.Math.Min(zCrop[0], zCrop[2]);
                v_InxGD.agum = System.Math.Max(zCrop[0], zCrop[2]);
                v_InxGD.agul = System.Math.Min(zCrop[1], zCrop[3]);
                v_InxGD.agun = System.Math.Max(zCrop[1], zCrop[3]);
                v_InxGD.UpdateBoundaries();
                e_GEN = v_InxGD.GetContentItems(IncludeFormFields, IncludeNotes, IncludeWidgets, null);
                if (e_GEN != null) v_NOT_CLEAR.AddRange(e_GEN.ToArray());
            }
        }
        v_InxGD.Dispose();
        v_InxGD = null;
        return v_NOT_CLEAR.ToArray();
    }

    /// <summary>
    /// Returns the page's segments. Processing happens once and is cached in Annotations, but form
    /// annotations are appended and filters are applied again on every call.
    /// </summary>
    internal List<TextSegment> GetContentItems // Основной метод
    (bool zCopyFormat, bool zVirtualCopy, bool zCalcTypes, ContentInterpreter aDefaultStyle = null)
    {
        // A hidden line style or an encrypted document replaces the cache with a new empty list on
        // each call, so no page content is processed.
        if (LineStyle == LineStyle.Hidden || Document.aeis == DocumentKind.Encrypted)
        {
            if (Annotations != null)
            {
                Annotations.Clear();
                Annotations = null;
            }
            Annotations = new List<TextSegment>();
        }
        else if (Annotations == null)
        {
            var v_NewLoader = new ContentStreamProcessor(DefaultFontName, zCopyFormat, Rotation, RectWidth, RectHeight, RotatedHeight, aguk, agum, agul, agun, ScaleX, agwe, Ratio2, EscapeOutput);

            // ApplyDefaultZoom is attached only for this processing run and is detached again
            // before the branch ends.
            v_NewLoader.progressCallback = new ContentStreamProcessor.ProgressCallback(ApplyDefaultZoom);

            v_NewLoader.RenderGroups = agth || agti;
            // These flags are stored so that RenderFormGroup can pass the same options to child
            // renderers.
            IncludeFormFields = zCopyFormat; IncludeNotes = zVirtualCopy; IncludeWidgets = zCalcTypes;

            // Splitting is off only when Clustering is Merge and the line style is none of the
            // listed ones; ProcessPage receives the negated value.
            var v_Split = Clustering != BreakMode.Merge ||
                LineStyle == LineStyle.Solid ||
                LineStyle == LineStyle.Inset ||
                LineStyle == LineStyle.Outset ||
                LineStyle == LineStyle.Dotted ||
                LineStyle == LineStyle.Dashed ||
                LineStyle == LineStyle.DashDot ||
                LineStyle == LineStyle.DashDotDot;

            Annotations = v_NewLoader.ProcessPage(ref FallbackDictionary, ref Document, true, !v_Split,
                              new ContentStreamProcessor.GroupRenderer(RenderFormGroup), aDefaultStyle);

            if (LineStyle == LineStyle.Dashed ||
                LineStyle == LineStyle.DashDot ||
                LineStyle == LineStyle.Double ||
                LineStyle == LineStyle.Ridge ||
                LineStyle == LineStyle.Inset ||
                LineStyle == LineStyle.Outset)
            {//удалить все без шрифтов
                // The loop runs backwards so that RemoveAt does not shift items that have not been
                // visited yet.
                for (var x = Annotations.Count - 1; x >= 0; x--)
                {
                    var v_CopiedText = Annotations[x];
                    if (!v_CopiedText.biby && !v_CopiedText.bibz && !v_CopiedText.agav)
                        Annotations.RemoveAt(x);
                }
            }

            // For the same kind of segments (biby, bibz and agav all false), text is re-read in
            // the target code page. Latin-1 (28591) maps characters 0–255 to the same byte values,
            // so a 'Ï' (0xCF) read as Latin-1 becomes 'П' under code page 1251.
            if (CodePage != 28591)
            {
                for (var x = Annotations.Count - 1; x >= 0; x--)
                {
                    var v_CopiedText = Annotations[x];
                    if (!v_CopiedText.biby && !v_CopiedText.bibz && !v_CopiedText.agav)
                    {
                        if (v_CopiedText.bici)
                        {
                            v_CopiedText.agam = Encoding.GetEncoding(CodePage).GetString
                                (Encoding.GetEncoding(28591).GetBytes(v_CopiedText.agam));
                        }

                        // bibn is rebuilt from the raw agbr bytes rather than from the converted
                        // agam string.
                        v_CopiedText.bibn = Encoding.GetEncoding(CodePage).GetString(v_CopiedText.agbr.ToArray());
                    }
                }
            }

            v_NewLoader.progressCallback = null;
        }

        // Segments from Annotations3 are appended to the cached list, which Annotations shares
        // with every earlier caller.
        var v_List = CollectFormAnnotations(Annotations3);
        if (v_List != null)
        {
            Annotations.AddRange(v_List);
            v_List.Clear();
            v_List = null;
        }

        //удаление ненужных элементов по признаку
        if (Filters.Count > 0)
        {
            // Reverse iteration keeps the indexes valid while segments rejected by ApplyFilters
            // are removed.
            for (var x = Annotations.Count - 1; x >= 0; x--)
            {
                var v_CopiedText = Annotations[x];
                if (!ApplyFilters(v_CopiedText))
                {
                    Annotations.RemoveAt(x);
                    v_CopiedText = null;
                }
            }
        }

        return Annotations;
    }
    #endregion
}
