/*
 * Converts one PDF page into HTML fragments. These are absolutely positioned form controls,
 * annotation overlays and popups, page text as either joined plain lines or one div per run, and
 * images either written next to the PDF or inlined as base64 data URIs. Renderers come from
 * CreateForDocument or CreateForPage, which find the page's index, set the image format and switch
 * on AlternateOrder. RenderContent joins form-field markup and annotation markup, and
 * RenderPageMarkup wraps the text chosen by HTMLChars in a page div. Geometry, scale factors, clip
 * bounds and the Include* switches are inherited from BlockLayout, and each text path runs the
 * base layout steps itself before reading runs. The paragraph and block helpers parse generated
 * markup by looking for literal tag spellings such as "<P", "top:" and "</P>\r\n".
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;

internal class PdfPageHtmlRenderer : BlockLayout
{
    /// <summary>
    /// When true, RenderPageMarkup takes the run-per-div path (_private_ProcessHTMLGetText). When
    /// false, it takes the column and row plain-text path (_private_ProcessGetText).
    /// </summary>
    public bool HTMLChars;
    /// <summary>
    /// When true, SaveImage returns a data URI built from an in-memory stream. When false, it
    /// writes a file into a ".images" folder beside the PDF and returns that path.
    /// </summary>
    public bool EmbedImages;
    /// <summary>
    /// On by default. When on, SaveImage redraws the bitmap at its placed size on the page, applies
    /// mirror flips and the image mask, and flattens it onto white.
    /// </summary>
    public bool ResizeImages = true;

    /// <summary>
    /// Finds this page's zero-based index by matching the object number against every page.
    /// ContextId stays -1 when no page matches. Unlike the private constructor, it leaves
    /// ImageFormat unset and explicitly sets SkipHidden to false.
    /// </summary>
    protected PdfPageHtmlRenderer( int objID, PdfDocument doc )
		: base( objID, doc )
    {
        SkipHidden = false;
        ContextId = -1;
        for (int i = 0; i < doc.Pages.Count; i++)
        {
            if (doc.Pages[i].ObjectNumber == objID)
            {
                ContextId = i;
                break;
            }
        }
        _private_Init();
    }

    /// <summary>
    /// Empty, but both constructors call it as their last step.
    /// </summary>
    private void _private_Init()
    {

    }

    /// <summary>
    /// Loads the image stream whose object number is segment.index and rotates it by the placement
    /// matrix angle. It optionally resizes, flips and masks it, then encodes it in ImageFormat.
    /// Returns null when the bitmap cannot be loaded, because load exceptions are swallowed and
    /// leave b null.
    /// </summary>
    private string SaveImage(TextSegment segment)
    {
        StreamObject image = Document.GetStreamByNumber(segment.index);
        Matrix2 im = segment.StartMatrix;
        System.Drawing.Bitmap b = null;
        try
        {
            b = ImageLoader.LoadBitmap(image, Document);
        }
        catch { }
        if (b == null)
            return null;

        double width = b.Width, height = b.Height;

        // The angle is rounded to whole degrees and shifted into 0..359, so -90 becomes 270; theta
        // below is derived from this shifted value.
        int angle = (int)Math.Round(im.Angle, 0);
        if( angle < 0 ) angle += 360;

        double theta = angle * Math.PI / 180;
        // Size of the axis-aligned box holding the rotated image. For a 100x50 bitmap at 30°, x1 =
        // 100·0.866 + 50·0.5 ≈ 111.6 and y1 = 100·0.5 + 50·0.866 ≈ 93.3, giving 112x93. At 90° the
        // sides simply swap to 50x100.
        double x1 = Math.Abs(width * Math.Cos(theta)) + Math.Abs(height * Math.Sin(theta));
        double y1 = Math.Abs(width * Math.Sin(theta)) + Math.Abs(height * Math.Cos(theta));

        int newWidth = PdfUtil.RoundToInt(x1);
        int newHeight = PdfUtil.RoundToInt(y1);
        if (angle != 0)
        {
            // The enlarged canvas is filled with highlightColor so corners uncovered by the
            // rotated image get that color. The image is then drawn centred after rotating about
            // the canvas centre: translate to the centre, rotate, translate back.
            System.Drawing.Bitmap newBitmap = new System.Drawing.Bitmap(newWidth, newHeight);
            System.Drawing.Graphics g3 = System.Drawing.Graphics.FromImage(newBitmap);
            g3.Clear(highlightColor);
            BlockLayout.ApplyRenderingHints(g3, RulesA, RulesB, RulesC);
            g3.TranslateTransform(newWidth / 2.0f, newHeight / 2.0f);
            g3.RotateTransform(angle);
            g3.TranslateTransform(-(float)newWidth / 2.0f, -(float)newHeight / 2.0f);
            g3.DrawImage(b, new System.Drawing.Point((newWidth - b.Width) / 2, (newHeight - b.Height) / 2));
            g3.Dispose();
            // The unrotated bitmap is released, and b now owns the rotated canvas.
            b.Dispose(); b = newBitmap;
        }

        if (ResizeImages)
        {
            // The target size is the placement matrix's width and height times the page scale
            // factors, so an image placed 200 units wide at ScaleX 1.5 becomes 300 px. The rotated
            // bounding box is then computed again at that size with the same theta.
            double nw = im.Width * ScaleX;
            height = im.Height * ScaleY;

            x1 = Math.Abs(nw * Math.Cos(theta)) + Math.Abs(height * Math.Sin(theta));
            y1 = Math.Abs(nw * Math.Sin(theta)) + Math.Abs(height * Math.Cos(theta));

            // Math.Max(1, …) keeps a placement that rounds to zero from requesting a zero-sized
            // Bitmap, which the Bitmap constructor rejects.
            newWidth = Math.Max(1, PdfUtil.RoundToInt(x1));
            newHeight = Math.Max(1, PdfUtil.RoundToInt(y1));

            System.Drawing.Bitmap newBitmap = new System.Drawing.Bitmap(newWidth, newHeight);
            System.Drawing.Graphics g3 = System.Drawing.Graphics.FromImage(newBitmap);
            BlockLayout.ApplyRenderingHints(g3, RulesA, RulesB, RulesC);
            // Stretches the whole source into the target box, so the aspect ratio follows the
            // placement and not the source pixels.
            g3.DrawImage(b, 0, 0, newWidth, newHeight);
            g3.Dispose();

            // invertX means a horizontal mirror with no shear (a < 0, d > 0, b = c = 0). invertY
            // covers a vertical mirror (d < 0, a > 0, no shear) or the a<0, b>0, c<0, d>0 pattern.
            // The conditions exclude each other, so at most one flip below runs.
            bool invertX = im[0, 0] < 0 && im[0, 1] == 0 && im[1, 0] == 0 && im[1, 1] > 0;
            bool invertY = (im[1, 1] < 0 && im[1, 0] == 0 && im[0, 1] == 0 && im[0, 0] > 0) || (im[0, 0] < 0 && im[0, 1] > 0 && im[1, 0] < 0 && im[1, 1] > 0);

            // Rotate180FlipX amounts to a vertical flip. It runs for an unrotated invertY image or
            // a rotated invertX image, and the next branch flips horizontally in the swapped
            // cases.
            if ((invertX && angle != 0) || (angle == 0 && invertY))
                newBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);

            if ((invertY && angle != 0) || (angle == 0 && invertX))
                newBitmap.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);

            // Works on a copy because ApplyImageMask takes the bitmap by ref and may replace it. The result
            // is drawn onto a white canvas of the target size, so transparent areas come out
            // white.
            System.Drawing.Bitmap maskedBitmap = new System.Drawing.Bitmap(newBitmap);
            ImageLoader.ApplyImageMask(image.Dictionary, Document, ref maskedBitmap, segment);
            // Only the masked copy is kept. The flipped bitmap is released and replaced by a fresh
            // white canvas of the same target size.
            newBitmap.Dispose();
            newBitmap = new System.Drawing.Bitmap(newWidth, newHeight);
            System.Drawing.Graphics g2 = System.Drawing.Graphics.FromImage(newBitmap);
            BlockLayout.ApplyRenderingHints(g2, RulesA, RulesB, RulesC);
            g2.Clear(System.Drawing.Color.White);
            // The masked bitmap is drawn at its own pixel size from the canvas origin, not
            // stretched to newWidth x newHeight.
            g2.DrawImage(maskedBitmap, new System.Drawing.RectangleF(0, 0, maskedBitmap.Width, maskedBitmap.Height), new System.Drawing.RectangleF(0, 0, maskedBitmap.Width, maskedBitmap.Height), System.Drawing.GraphicsUnit.Pixel);
            g2.Dispose();
            // b now holds the flattened final image, and the rotated or loaded bitmap is released.
            b.Dispose(); b = newBitmap;
        }

        System.IO.Stream s = null;
        string localFile = null;
        try
        {
            if (EmbedImages)
            {
                s = new System.IO.MemoryStream();
            }
            else
            {
                // The output folder is "<PDF folder>/<PDF base name>.images" and is created on
                // first use. The file name is the percent-encoded segment.Text, so two segments
                // with the same text target the same file.
                string tempDir = System.IO.Path.Combine( System.IO.Path.GetDirectoryName(Document.FilePath), PdfUtil.GetBaseName(Document.FileName) + ".images" );
                if (!System.IO.Directory.Exists(tempDir)) System.IO.Directory.CreateDirectory(tempDir);
                localFile = tempDir + "\\" + PercentEncode(segment.Text);
                s = System.IO.File.OpenWrite(localFile);
            }
            // Any ImageFormat value not listed here writes nothing, leaving the stream empty.
            switch (ImageFormat)
            {
                case PdfUtil.ImageType.jpg: b.Save(s, System.Drawing.Imaging.ImageFormat.Jpeg); break;
                case PdfUtil.ImageType.bmp: b.Save(s, System.Drawing.Imaging.ImageFormat.Bmp); break;
                case PdfUtil.ImageType.emf: b.Save(s, System.Drawing.Imaging.ImageFormat.Emf); break;
                case PdfUtil.ImageType.tif: b.Save(s, System.Drawing.Imaging.ImageFormat.Tiff); break;
                case PdfUtil.ImageType.gif: b.Save(s, System.Drawing.Imaging.ImageFormat.Gif); break;
                case PdfUtil.ImageType.png: b.Save(s, System.Drawing.Imaging.ImageFormat.Png); break;
                case PdfUtil.ImageType.webp:
                    // WebP output is produced only when the native library can be loaded, at
                    // quality 75. Otherwise nothing is written for this image, yet a path or empty
                    // data URI is still returned.
                    if (NativeLibraryLoader.IsLibWebpAvailable())
                    {
                        using (WebpEncoder enc = new WebpEncoder())
                        {
                            byte[] data = enc.Encode(b, 75);
                            s.Write(data, 0, data.Length);
                        }
                    }
                    break;
            }
            s.Flush();

            if (EmbedImages)
            {
                // The MIME subtype is the enum name, so png gives "data:image/png;base64,…". In
                // file mode localFile keeps the path set above.
                localFile = "data:image/" + ImageFormat.ToString() + ";base64," + System.Convert.ToBase64String((s as System.IO.MemoryStream).ToArray());
            }
        }
        finally
        {
            // The stream and the bitmap are released even if encoding throws, and the exception
            // then propagates to the caller.
            if (s != null) s.Dispose();
            b.Dispose();
        }
        return localFile;
    }

    /// <summary>
    /// Computes a CSS "top:…px;left:…px;" for an image from its placement matrix. The PDF origin is
    /// the image's lower-left corner, while CSS positions the upper-left of its box, so actualX and
    /// actualY correct for the corner after rotation and mirroring.
    /// </summary>
    private string GetImagePosition(Matrix2 im)
    {
        Matrix2 adm = im;

        adm[2, 0] = adm[2, 0] + OffsetX;
        adm[2, 1] = adm[2, 1] + OffsetY2;

        // Placed size in pixels, using the same scaling SaveImage uses when ResizeImages is on.
        int height = PdfUtil.RoundToInt(im.Height * ScaleY);
        int width = PdfUtil.RoundToInt(im.Width * ScaleX);
        int angle = im.Rotation;
        double theta = angle * Math.PI / 180;
        bool invertX = im[0, 0] < 0 && im[0, 1] == 0 && im[1, 0] == 0 && im[1, 1] > 0;
        bool invertY = (im[1, 1] < 0 && im[1, 0] == 0 && im[0, 1] == 0 && im[0, 0] > 0) || (im[0, 0] < 0 && im[0, 1] > 0 && im[1, 0] < 0 && im[1, 1] > 0) ||
            (im[0, 0] > 0 && im[0, 1] < 0 && im[1, 0] < 0 && im[1, 1] < 0);

        // The default correction lifts the box by its full height, moving the lower-left anchor to
        // the upper-left. A 50 px tall image gets actualY = -50.
        double actualX = 0;
        double actualY = -1 * height;

        // Unrotated cases: a horizontal mirror extends left of the origin, so the box moves left
        // by its width. A vertical mirror hangs below the origin, so no lift is needed.
        if (angle == 0)
        {
            if (invertX) actualX -= width;
            if (invertY) actualY = 0;
        }
        else if (angle >= 0 && angle <= 90)
        {
            actualY = -1 * height * Math.Cos(theta);
        }
        else if (angle < 0 && angle >= -90)
        {
            actualX = height * Math.Sin(theta);
            actualY = -1 * height * Math.Cos(theta) + width * Math.Sin(theta);
            if (invertY) actualX -= width * Math.Cos(theta);
        }
        // For -180..-91° the angle is folded into a = 180 + angle, and the corner offsets are
        // computed from width and height along that folded angle.
        if (angle < -90 && angle >= -180)
        {
            double a = (180 + angle) * Math.PI / 180;
            actualY = -1 * width * Math.Sin(a);
            actualX = -1 * width * Math.Cos(a) - height * Math.Sin(a);
            if (invertY) actualX += width * Math.Cos(a) + height * Math.Sin(a);
            if (invertX) actualY += height * Math.Cos(a) - width * Math.Sin(a);
        }
        // For -270..-181° the angle is folded into a = 270 + angle. Only a horizontal shift
        // remains and the vertical correction is dropped.
        if (angle < -180 && angle >= -270)
        {
            double a = (270 + angle) * Math.PI / 180;
            actualX = -1 * width * Math.Sin(a);
            actualY = 0;
        }

        // Mixes BoxHeight and BoxLeft according to page rotation. At Rotation2 0, xoffset =
        // BoxHeight and yoffset = BoxLeft, and at 90° the two swap. xoffset is subtracted from the
        // Y translation and yoffset from the X translation.
        double xoffset = Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation2))) * BoxHeight + Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation2))) * BoxLeft;
        double yoffset = Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation2))) * BoxHeight + Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation2))) * BoxLeft;

        // Flips PDF's upward Y into CSS's downward top. With ScaleY 1, RotatedHeight 792,
        // translation y 700, xoffset 0, actualY -50 and PageScale 0, top = 792 - 700 - 50 = 42.
        int top = PdfUtil.RoundToInt(ScaleY * (RotatedHeight - (im[2, 1] - xoffset)) + actualY + PageScale);
        int left = PdfUtil.RoundToInt(ScaleX * (im[2, 0] - yoffset) + actualX);
        return "top:" + top.ToString() + "px;left:" + left.ToString() + "px;";
    }

    /// <summary>
    /// Builds one renderer per page in page order, each with AlternateOrder set to true.
    /// </summary>
    public static PdfPageHtmlRenderer[] CreateForDocument(PdfDocument pdf, PdfUtil.ImageType imageType)
    {
        System.Collections.Generic.List<PdfPageHtmlRenderer> temp = new System.Collections.Generic.List<PdfPageHtmlRenderer>();
        for (int i = 0; i < pdf.Pages.Count; i++)
        {
            PdfPageHtmlRenderer np = new PdfPageHtmlRenderer(pdf.Pages[i].ObjectNumber, pdf, imageType);
            np.AlternateOrder = true;
            temp.Add(np);
        }
        return temp.ToArray();
    }

    /// <summary>
    /// Single-page form of CreateForDocument. objID is the page's object number, not its index.
    /// </summary>
    public static PdfPageHtmlRenderer CreateForPage(int objID, PdfDocument pdf, PdfUtil.ImageType imageType)
    {
        PdfPageHtmlRenderer renderer = new PdfPageHtmlRenderer(objID, pdf, imageType) { AlternateOrder = true };
        return renderer;
    }

    /// <summary>
    /// Same index search as the protected constructor. This one also sets ImageFormat, which
    /// SaveImage switches on, and leaves SkipHidden at its inherited value.
    /// </summary>
    private PdfPageHtmlRenderer(int objID, PdfDocument pdf, PdfUtil.ImageType imgType) : base(objID, pdf)
    {
        ContextId = -1;
        for (int i = 0; i < pdf.Pages.Count; i++)
        {   
            if (pdf.Pages[i].ObjectNumber == objID)
            {
                ContextId = i;
                break;
            }
        }
        ImageFormat = imgType;

        _private_Init();
    }

    /// <summary>
    /// Form controls come first and annotation overlays follow. Stacking comes from each element's
    /// z-index, not from this order.
    /// </summary>
    protected override string RenderContent()
    {
        string page = "";

        page += RenderFormFields();
        page += RenderAnnotations();

        return page;
    }

    /// <summary>
    /// Renders an annotation's normal appearance stream as positioned text divs. offsetX and
    /// offsetY are the annotation Rect's lower-left corner in PDF units and are added to the form's
    /// BBox origin.
    /// </summary>
    private string RenderAppearanceStream(PdfDictionary annot, double offsetY, double offsetX)
    {
        string result = "";
        string apRef = annot["/AP"];
        PdfDictionary form = null;
        // /AP may be an inline dictionary ("<<…>>") or an indirect reference "N G R", whose first
        // token is the object number.
        if (PdfUtil.StartsWithText(apRef, "<<"))
        {
            form = new PdfDictionary(apRef);
        }
        else
        {
            form = Document.GetObject(PdfUtil.ParseInt(apRef.Split(new char[] { ' ', '\n' })[0]));
        }
        // /N is always read as a reference, and its object supplies both the form dictionary here
        // and the content stream below.
        apRef = form["/N"];
        form = Document.GetObject(PdfUtil.ParseInt(apRef.Split(new char[] { ' ', '\n' })[0]));

        string bbox = form["/BBox"];
        // Strips the brackets and collapses repeated spaces so Split(' ') gives clean tokens.
        // coords[0] and coords[1] are the BBox lower-left x and y.
        bbox = bbox.Substring(1, bbox.Length - 2).Trim();
        while (bbox.IndexOf("  ") > -1)
        {
            bbox = bbox.Replace("  ", " ");
        }
        string[] coords = bbox.Split(new char[] { ' ' });
        double x = PdfUtil.ParseFloat(coords[0]) + offsetX;
        double y = PdfUtil.ParseFloat(coords[1]) + offsetY;

        PageContentReader reader = new PageContentReader(ResourceTag, false, Rotation2, Width, Height, RotatedHeight, BoxLeft, BoxRight, BoxHeight, BoxBottom, ScaleX, ScaleY, PageScale, false);
        // Fonts come from the form's own resources, falling back to the page's when the form
        // yields none. Colour spaces below follow the same fallback.
        Dictionary<string, PdfFont> fonts = PageContentReader.LoadFonts(form, ref Document, ResourceTag);
        if (fonts == null)
        {
            fonts = PageContentReader.LoadFonts(PageDictionary, ref Document, ResourceTag);
        }
        ContentInterpreter interpreter = new ContentInterpreter(ref Document, ResourceTag, fonts, Rotation2, Width, Height, RotatedHeight, PageScale, BoxLeft, BoxRight, BoxHeight, BoxBottom, ScaleX, ScaleY, true);
        // The interpreter starts with an identity matrix translated to the BBox origin plus the
        // annotation offset. Text in the stream is therefore placed relative to the annotation's
        // position on the page.
        Matrix2 start = new Matrix2();
        start[2, 0] = x;
        start[2, 1] = y;
        interpreter.SetCurrentMatrix(start);

        // A /Matrix entry is turned into a "a b c d e f cm" operator and run through the
        // interpreter, concatenating it onto the starting matrix before any content is parsed.
        if (form["/Matrix"] != null)
        {
            string matrix = form["/Matrix"];
            matrix = matrix.Substring(1, matrix.Length - 2).Trim();
            matrix += " cm";
            ILabeledItem op = default(CodeText);
            op.Label = matrix;
            interpreter.ProcessOperation(op, false, false);
        }

        List<string> colorSpaces = PageContentReader.GetColorSpaceNames(form, Document);
        if (colorSpaces == null)
        {
            colorSpaces = PageContentReader.GetColorSpaceNames(PageDictionary, Document);
        }
        List<StreamObject> extraStreams;
        List<StreamObject> pageStreams;
        PageContentReader.ResolveResources(ref form, ref Document, out extraStreams, out pageStreams);

        StreamObject content = Document.GetStreamByNumber(PdfUtil.ParseInt(apRef.Split(new char[] { ' ', '\n' })[0]));
        System.IO.MemoryStream data = new System.IO.MemoryStream(PdfFilterDecoder.DecodeStreamData(content, Document));
        // The decoded /N stream is parsed into text segments, with nested form XObjects handed to
        // HandleFormXObject.
        List<TextSegment> segments = reader.ParseOperators(ref data, ref fonts, ref interpreter, ref pageStreams, ref extraStreams, ref colorSpaces, ref Document, true, false, new PageContentReader.FormXObjectHandler(HandleFormXObject), null);
        data.Close();
        pageStreams.Clear();
        extraStreams.Clear();
        fonts.Clear();

        foreach (TextSegment seg in segments)
        {
            // GetTextStyle is called with zIndex false because this div sets z-index:2 itself,
            // above page text at 1. The id uses the content stream's generation number.
            result += "<DIV id=\"object" + content.Generation.ToString() + "\"style=\"" + GetTextStyle(seg.StartMatrix, seg, seg.EndMatrix, false) + "position:absolute;z-index:2;" + BuildPositionStyle(seg.EndMatrix, seg, seg.StartMatrix) + TextDecorationCss(seg) + BuildFontSizeStyle(seg) + FontFamilyCss(seg.Font) + "\"><nobr>";
            // Text is cleaned, then HTML-encoded before it goes between the nobr tags.
            seg.Text = PdfUtil.CleanText(seg.Text);
            result += PdfUtil.HtmlEncode(seg.Text);
            result += "</nobr></DIV>\r\n";
        }
        return result;
    }

    /// <summary>
    /// Emits overlays for three annotation families: stamps (tooltip box plus rendered appearance),
    /// markup annotations (link plus hidden popup) and URI links (clickable box). Other subtypes
    /// produce nothing.
    /// </summary>
    private string RenderAnnotations()
    {
        string a = "";
        PdfDictionary[] c = Annotations;
        for (int i = 0; i < c.Length; i++)
        {
            PdfDictionary annot = c[i];
            if (annot.HasSubtype("/Stamp"))
            {
                if (IncludeTitles || IncludeAnnotations || IncludeAppearance)
                {
                    // The raw /Rect string is also split here because RenderAppearanceStream needs
                    // the lower-left corner in PDF units. ParseRectangle's values are the ones
                    // used for CSS left, top, width and height.
                    string rect = annot["/Rect"];
                    rect = rect.Substring(1, rect.Length - 2).Trim();
                    while (rect.IndexOf("  ") > -1)
                    {
                        rect = rect.Replace("  ", " ");
                    }
                    string[] parts = rect.Split(new char[] { ' ' });

                    double[] xywh = ParseRectangle(annot["/Rect"]);

                    int x = (int)Math.Round(xywh[0], 0);
                    int y = (int)Math.Round(xywh[1], 0);
                    int w = (int)Math.Round(xywh[2], 0);
                    int h = (int)Math.Round(xywh[3], 0);

                    a += "<DIV style=\"position:absolute;z-index:3;" + GetRotationStyle(Rotation2, w, h) + "left:" + x.ToString() + "px;top:" + y.ToString() + "px;width:" + w.ToString() + "px;height:" + h.ToString() + "px;\"";
                    // The tooltip joins the decoded /T and /Contents with a carriage return, and
                    // both are HTML-encoded for the attribute.
                    a += " title=\"" + EncodeText(Document.DecodeText(annot["/T"])) + "\r" + EncodeText(Document.DecodeText(annot["/Contents"])) + "\"></DIV>";
                    if (annot["/AP"] != null)
                    {
                        double rectX = PdfUtil.ParseFloat(parts[0]);
                        double rectY = PdfUtil.ParseFloat(parts[1]);
                        a += RenderAppearanceStream(annot, rectY, rectX);
                    }
                }
            }
            else if (annot.HasSubtype("/Text") || annot.HasSubtype("/Line") || annot.HasSubtype("/Square") || annot.HasSubtype("/Circle") || annot.HasSubtype("/Polygon") || annot.HasSubtype("/PolyLine") || annot.HasSubtype("/Highlight") || annot.HasSubtype("/Underline") || annot.HasSubtype("/Squiggly") || annot.HasSubtype("/Strikeout"))
            {
                if (IncludeTitles || IncludeAnnotations || IncludeAppearance)
                {
                    double[] xywh = ParseRectangle(annot["/Rect"]);
                    // The popup is moved 200·ScaleX to the left of the annotation, and its
                    // "Annotation" link sits 130 px right of that. With Rect x 500 and ScaleX 1,
                    // the popup is at left 300 and the link at 430.
                    xywh[0] = xywh[0] - 200d * ScaleX;

                    int x = (int)Math.Round(xywh[0], 0);
                    int y = (int)Math.Round(xywh[1], 0);

                    string contents = PdfUtil.HtmlEncode(Document.DecodeText(annot["/Contents"]));
                    string title = PdfUtil.HtmlEncode(Document.DecodeText(annot["/T"]));
                    // The popup's element id comes from the annotation's /MyAdictId entry. The
                    // show and hide handlers find the popup by this id, so it must be unique per
                    // annotation on the page.
                    string id = "annot" + annot["/MyAdictId"];
                    // Normalises CRLF first, then lone CR, then turns each LF into <br />. This
                    // order makes a CRLF one break rather than two.
                    contents = contents.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<br />");

                    a += "<DIV style=\"z-index:5;position:absolute;left:" + (x + 130).ToString() + "px;top:" + y.ToString() + "px;\"><a href=\"#\" onclick=\"document.getElementById('" + id + "').style.visibility='visible';return false;\">Annotation</a></DIV>";
                    a += "<DIV id=\"" + id + "\"";
                    a += " style=\"overflow:auto;visibility:hidden;word-wrap:break-word;font-size:12px;border:1px solid black;background-color:white;z-index:5;position:absolute;left:" + x.ToString() + "px;top:" + y.ToString() + "px;width:197px;height:240px;\">";
                    a += "<a href=\"#\" onclick=\"document.getElementById('" + id + "').style.visibility='hidden';return false;\">" + title + "</a><br /><hr /><br />" + contents + "</DIV>";
                }
            }
            else if (annot.HasSubtype("/Link") && annot["/Dest"] == null && annot["/A"] != null && IncludeLinkTargets)
            {
                string actionRef = annot["/A"];
                PdfDictionary action = null;
                if (PdfUtil.StartsWithText(actionRef, "<<"))
                {
                    action = new PdfDictionary(actionRef);
                }
                else
                {
                    action = Document.GetObject(PdfUtil.ParseInt(actionRef.Split(new char[] { ' ', '\n' })[0]));
                }
                if (action["/URI"] != null && HtmlPageRenderer.HasSafeScheme(Document.DecodeText(action["/URI"])))
                {
                    double[] xywh = ParseRectangle(annot["/Rect"]);

                    int x = (int)Math.Round(xywh[0], 0);
                    int y = (int)Math.Round(xywh[1], 0);
                    int w = (int)Math.Round(xywh[2], 0);
                    int h = (int)Math.Round(xywh[3], 0);

                    a += "<DIV style=\"position:absolute;z-index:2;" + GetRotationStyle(Rotation2, w, h) + "left:" + x.ToString() + "px;top:" + y.ToString() + "px;width:" + w.ToString() + "px;height:" + h.ToString() + "px;\"";
                    a += " title=\"" + PdfUtil.HtmlEncode(Document.DecodeText(action["/URI"])) + "\" onclick=\"document.location='" + EscapeScriptString(Document.DecodeText(action["/URI"])) + "';\"></DIV>";
                }
            }

            // Ends each annotation's output with CRLF by checking the end of the accumulated
            // string.
            if (a.Length > 0 && !PdfUtil.EndsWithNewLine(a))
                a += "\r\n";
        }
        return a;
    }

    /// <summary>
    /// Turns widget annotations into HTML form controls: select for choice fields, textarea for
    /// text fields, and button, radio or checkbox inputs by /Ff flags. A widget without /FT but
    /// with /Parent takes its field type and value from the parent.
    /// </summary>
    private string RenderFormFields()
    {
        StringBuilder a = new StringBuilder();
        PdfDictionary[] c = this.Annotations;
        for (int i = 0; i < c.Length; i++)
        {
            PdfDictionary annotation = c[i];
            if (annotation.HasSubtype("/Widget"))
            {
                if (annotation["/FT"] != null)
                {
                    if (annotation["/FT"] == "/Ch")
                    {
                        var opts = new System.Collections.Generic.List<string>();

                        if (annotation["/Opt"] != null)
                        {
                            var opt = annotation["/Opt"];
                            // /Opt is either an inline array or a reference. A reference is
                            // replaced by the referenced object's text so the same scanner handles
                            // both.
                            if (!PdfUtil.StartsWithChar(opt, '['))
                            {
                                opt = Document.FormatReference(PdfUtil.ParseInt(opt.Split(new char[] { ' ', '\n' })[0]));
                            }
    
                            // Collects every parenthesised literal string in order. Nested arrays
                            // are not tracked, so both entries of an [export display] pair become
                            // separate options. A backslash and the character after it are copied
                            // together, so "\)" does not end a string: "[(One)(Two\)x)]" yields
                            // "One" and "Two\)x".
                            bool start = false;
                            var sb = string.Empty;
                            for (int idx = 0; idx < opt.Length; idx++)
                            {
                                var c2 = opt[idx];
                                if (!start && c2 == '(') start = true;
                                else if (start)
                                {
                                    if (c2 == ')')
                                    {
                                        opts.Add(sb);
                                        sb = string.Empty;
                                        start = false;
                                    }
                                    else if (c2 == '\\')
                                    {
                                        sb += c2;
                                        sb += opt[idx + 1];
                                        idx++;
                                    }
                                    else sb += c2;
                                }
                            }
                        }

						// Each option is wrapped back in parentheses so DecodeText treats it as a
						// PDF literal string, then HTML-encoded for the value attribute and the
						// label.
						string[] vals = new string[opts.Count];
						for( int di = 0; di < opts.Count; di++ )
							vals[di] = EncodeText(this.Document.DecodeText("(" + opts[di] + ")"));
                        
                        if (IncludeComboBoxValues || IncludeComboBoxTitles || IncludeComboBoxAppearance)
                        {
                            double[] xywh = this.ParseRectangle(annotation["/Rect"]);

                            int x = (int)Math.Round(xywh[0], 0);
                            int y = (int)Math.Round(xywh[1], 0);
                            int w = (int)Math.Round(xywh[2], 0);
                            int h = (int)Math.Round(xywh[3], 0);

                            // Font size is the box height minus 5, but anything above 12·FontScale
                            // falls back to 10·FontScale. With FontScale 1, h 14 gives 9 and h 20
                            // gives 10.
                            int fs = h - 5;
                            if (fs > (int)(12d * FontScale)) fs = (int)(10d * FontScale);

                            a.Append("<select style=\"position:absolute;z-index:5;font-size:" + fs.ToString() + "px;" + this.GetRotationStyle(Rotation2, w, h));
                            a.Append("left:" + x.ToString() + "px;");
                            a.Append("top:" + y.ToString() + "px;");
                            a.Append("font-size:" + fs.ToString() + "px;width:" + w.ToString() + "px;height:" + h.ToString() + "px;\" name=\"" + EncodeText(this.Document.DecodeText(annotation["/T"])) + "\">\r\n");

                            string dv = "";
                            if (annotation["/DV"] != null)
                            {
                                dv = PdfUtil.HtmlEncode(this.Document.DecodeText(annotation["/DV"]));
                            }
                            // /V overrides /DV, and the result is HTML-encoded so it can be
                            // compared with the encoded option texts below.
                            if (annotation["/V"] != null)
                            {
                                dv = PdfUtil.HtmlEncode(this.Document.DecodeText(annotation["/V"]));
                            }

                            System.Collections.Generic.List<int> selected = new System.Collections.Generic.List<int>();
                            // /I lists zero-based indices of selected options, inline or by
                            // reference. Brackets are stripped and spaces collapsed before each
                            // token is parsed.
                            if (annotation["/I"] != null)
                            {
                                var ss = annotation["/I"];

                                if (!PdfUtil.StartsWithChar(ss, '['))
                                {
                                    ss = this.Document.FormatReference(PdfUtil.ParseInt(ss.Split(new char[] { ' ', '\n' })[0]));
                                }

                                ss = ss.Substring(1, ss.Length - 2).Trim();

                                while (ss.IndexOf("  ") > -1)
                                {
                                    ss = ss.Replace("  ", " ");
                                }
                                foreach (var s in ss.Split(new char[] { ' ' }))
                                {
                                    selected.Add(PdfUtil.ParseInt(s));
                                }
                            }
                            
							// Explicit indices take precedence. Without them, every option whose
							// encoded text equals the current value is marked selected.
							if( selected.Count > 0 )
							{
								int viz = 0;
								foreach(string val in vals)
								{
									a.Append("  <option style=\"font-size:"+fs.ToString()+"px;\"");
									if( selected.Contains( viz ) )
										a.Append(" selected");
									a.Append(" value=\"" + val + "\">" + val + "</option>\r\n");
									viz++;
								}
							}
							else
							{
								foreach(string val in vals)
								{
									a.Append("  <option style=\"font-size:"+fs.ToString()+"px;\"");
									if( val == dv )
										a.Append(" selected");
									
									a.Append(" value=\"" + val + "\">" + val + "</option>\r\n");
								}
							}
							
                            a.Append("</select></DIV>\r\n");
                        }                        
                    }
                    else if (annotation["/FT"] == "/Tx")
                    {                        
                        if (IncludeTextBoxTitles || IncludeTextBoxValues || IncludeTextBoxAppearance)
                        {
                            double[] xywh = this.ParseRectangle(annotation["/Rect"]);

                            int x = (int)Math.Round(xywh[0], 0);
                            int y = (int)Math.Round(xywh[1], 0);
                            int w = (int)Math.Round(xywh[2], 0);
                            int h = (int)Math.Round(xywh[3], 0);
							
							int fs = h-5;
							if( fs > (int)(12d * FontScale) ) fs = (int)(10d * FontScale );
							
                            a.Append("<textarea style=\"position:absolute;z-index:3;" + this.GetRotationStyle( Rotation2, w, h ) + "font-size:"+fs.ToString()+"px;");
                            a.Append("left:" + x.ToString() + "px;");
                            a.Append("top:" + y.ToString() + "px;");
                            a.Append("width:" + w.ToString() + "px;");
                            a.Append("height:" + h.ToString() + "px;");

                            // A text field shows /DV and falls back to /V only when /DV is missing
                            // or blank, then an empty string. The value is HTML-encoded inside the
                            // textarea.
                            string content = this.Document.DecodeText(annotation["/DV"]);
                            if (content == null || content.Trim().Length == 0)
                            {
                                content = this.Document.DecodeText(annotation["/V"]);
                            }
                            if (content == null) content = "";
                            a.Append("\" name=\"" + EncodeText(this.Document.DecodeText(annotation["/T"])) + "\">" + PdfUtil.HtmlEncode(content) + "</textarea>");
                        }                        
                    }
                    else if (annotation["/FT"] == "/Btn")
                    {
                        // A missing /Ff counts as 0. BitArray over one int maps index i to value
                        // 2^i, so barr[16] tests 0x10000 and barr[15] tests 0x8000.
                        int flags = PdfUtil.ParseInt(annotation["/Ff"] ?? "0");
						System.Collections.BitArray barr = new System.Collections.BitArray( new int[]{ flags } );

                        if (barr[16]) // PushBtn
                        {
                            // The button caption is /MK's /CA entry. /MK is parsed as an inline
                            // dictionary, and without it the value attribute is empty.
                            PdfDictionary apdict = annotation["/MK"] != null ? new PdfDictionary(annotation["/MK"]) : null;                            

                            // Push buttons are gated by the IncludeRadio* switches.
                            if (IncludeRadioTitles || IncludeRadioValues || IncludeRadioAppearance)
                            {
                                double[] xywh = this.ParseRectangle(annotation["/Rect"]);

                                int x = (int)Math.Round(xywh[0], 0);
                                int y = (int)Math.Round(xywh[1], 0);
                                int w = (int)Math.Round(xywh[2], 0);
                                int h = (int)Math.Round(xywh[3], 0);

                                int fs = h - 6;
                                if (fs > (int)(10d * FontScale)) fs = (int)(10d * FontScale);

                                a.Append("<input style=\"position:absolute;z-index:3;" + this.GetRotationStyle(Rotation2, w, h) + "font-size:"+fs.ToString()+"px;");
                                a.Append("left:" + x.ToString() + "px;");
                                a.Append("top:" + y.ToString() + "px;");
                                a.Append("width:" + w.ToString() + "px;");
                                a.Append("height:" + h.ToString() + "px;");
                                a.Append("\" name=\"" + EncodeText(this.Document.DecodeText(annotation["/T"])) + "\" type=\"button\" value=\"" + EncodeText(this.Document.DecodeText(apdict != null ? apdict["/CA"] : null)) + "\"/>");                                
                            }
                        }
                        else if (barr[15]) // Radio
                        {                            
                            // Radio widgets are gated by the IncludeListBox* switches.
                            if (IncludeListBoxTitles || IncludeListBoxValues || IncludeListBoxAppearance)
                            {
                                double[] xywh = this.ParseRectangle(annotation["/Rect"]);

                                PdfDictionary parent = this.Document.ResolveDictionary(annotation["/Parent"]);

                                // Group name and current value come from the parent field, with
                                // the leading '/' stripped from the value name. Without a parent,
                                // both fall back to the widget's /T.
                                var parentName = this.Document.DecodeText(parent != null ? parent["/T"] : annotation["/T"]);
                                var parentValue = this.Document.DecodeText(parent != null ? parent["/V"] : annotation["/T"]);
                                parentValue = parentValue?.TrimStart('/');

                                var AP = this.Document.ResolveDictionary( annotation["/AP"] );                            
                                // The button's own state name is the first key of its /AP /N
                                // dictionary. The input is checked when that name equals the
                                // parent's value, for example parent /V "/Yes" and first key
                                // "/Yes".
                                var btnName = this.Document.ResolveDictionary( AP["/N"] ).GetFirstKey().TrimStart('/');
							
							    string isChecked = (parentValue == btnName) ? " checked=\"checked\"" : "";

							    // Uses invariant culture so the F1 coordinates always have '.'
							    // decimals. The radio is moved 4 px left and sized only by height.
							    a.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                            	"<input type=\"radio\" style=\"position:absolute;z-index:3;{0}" +
                            	"left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\" value=\"{5}\"{6} />",
                            	this.GetRotationStyle(Rotation2, xywh[2], xywh[3]),
                            	xywh[0] - 4, xywh[1], xywh[3], EncodeText(parentName), EncodeText(btnName), isChecked).AppendLine();

							}
						}
						else if (IncludeCheckBoxTitles || IncludeCheckBoxValues || IncludeCheckBoxAppearance)
						{
							double[] xywh = this.ParseRectangle(annotation["/Rect"]);

                            int x = (int)Math.Round(xywh[0], 0);
                            int y = (int)Math.Round(xywh[1], 0);
                            int w = (int)Math.Round(xywh[2], 0);
                            int h = (int)Math.Round(xywh[3], 0);

                            a.Append("<input style=\"position:absolute;z-index:3;" + this.GetRotationStyle(Rotation2, w, h));
							a.Append("left:" + (x-2).ToString() + "px;");
							a.Append("top:" + y.ToString() + "px;");
							a.Append("height:" + h.ToString() + "px;");
							a.Append("\" name=\"" + EncodeText(this.Document.DecodeText(annotation["/T"])) + "\" type=\"checkbox\"");
							
							// A checkbox counts as checked when /AS or /V is present and not
							// "/Off".
							if( (annotation["/AS"]!=null && annotation["/AS"] != "/Off") || (annotation["/V"]!=null && annotation["/V"] != "/Off") )
								a.Append(" checked=\"checked\"");
							
							a.Append(" />");
						}

                    }
                }
                else if (annotation["/Parent"] != null)
                {
                    var pobj = annotation["/Parent"];
                    // The first token of the /Parent reference is the parent's object number.
                    pobj = pobj.Split(new char[] { ' ', '\n' })[0];
                    PdfDictionary parent = this.Document.GetObject(PdfUtil.ParseInt(pobj));
                    if (parent["/FT"] == "/Tx")
                    {

                        if (IncludeTextBoxTitles || IncludeTextBoxValues || IncludeTextBoxAppearance)
                        {
                            double[] xywh = this.ParseRectangle(annotation["/Rect"]);

                            int x = (int)Math.Round(xywh[0], 0);
                            int y = (int)Math.Round(xywh[1], 0);
                            int w = (int)Math.Round(xywh[2], 0);
                            int h = (int)Math.Round(xywh[3], 0);

							int fs = h-5;
							if( fs > (int)(12d * FontScale) ) fs = (int)(10d * FontScale );

                            a.Append("<textarea style=\"position:absolute;z-index:3;" + this.GetRotationStyle(Rotation2, w, h) + "font-size:"+fs.ToString()+"px;");
                            a.Append("left:" + x.ToString() + "px;");
                            a.Append("top:" + y.ToString() + "px;");
                            a.Append("width:" + w.ToString() + "px;");
                            a.Append("height:" + h.ToString() + "px;");

                            // Kid text fields take their value and name from the parent, using the
                            // same /DV then /V fallback as above.
                            string content = this.Document.DecodeText(parent["/DV"]);
                            if (content == null || content.Trim().Length == 0)
                            {
                                content = this.Document.DecodeText(parent["/V"]);
                            }
                            if (content == null) content = "";
                            a.Append("\" name=\"" + EncodeText(this.Document.DecodeText(parent["/T"])) + "\">" + PdfUtil.HtmlEncode(content) + "</textarea>");
                        }                        
                    }
                    else
                    {
						if( parent["/Ff"] != null )
						{
							int flags = PdfUtil.ParseInt( parent["/Ff"] );
							// Only radio kids produce markup in this branch. Their name is
							// "parentobject" plus the parent's object number, so all kids of one
							// parent share one radio group.
							bool isRadio = (flags & 0x8000) != 0; // 16th bit (counting starts at 0)
							
							if( isRadio )
							{
							    if (IncludeListBoxTitles || IncludeListBoxValues || IncludeListBoxAppearance)
							    {
								    double[] xywh = this.ParseRectangle(annotation["/Rect"]);

								    int x = (int)Math.Round(xywh[0], 0);
								    int y = (int)Math.Round(xywh[1], 0);
								    int w = (int)Math.Round(xywh[2], 0);
								    int h = (int)Math.Round(xywh[3], 0);

                                    a.Append("<input style=\"position:absolute;z-index:3;" + this.GetRotationStyle( Rotation2, w, h ));
								    a.Append("left:" + ( x-4 ).ToString() + "px;");
								    a.Append("top:" + y.ToString() + "px;");
								    a.Append("height:" + h.ToString() + "px;");
								    a.Append("\" name=\"parentobject" + EncodeText(pobj) + "\" type=\"radio\"");
								    
								    if( (annotation["/AS"]!=null && annotation["/AS"] != "/Off") || (annotation["/V"]!=null && annotation["/V"] != "/Off") )
									    a.Append(" checked=\"true\"");
                                    
								    a.Append("/>");
								}
							}
						}                       
                    }
                }
            }

            // Ends each field's output with CRLF.
            if (a.Length > 0 && !PdfUtil.EndsWithNewLine(a))
                a.Append("\r\n");
        }
        return a.ToString();
	}
    
    /// <summary>
    /// Wraps the page text in a "page" div between begin and end comments numbered from 1, so
    /// pageIndex 0 prints "page 1".
    /// </summary>
    public string RenderPageMarkup(int pageIndex)
    {
        StringBuilder b = new StringBuilder();

        // Scaled page height in pixels, passed as the second argument to both text builders.
        int height = PdfUtil.RoundToInt(ScaleY * RotatedHeight);

		System.Text.StringBuilder text = this.HTMLChars ? this._private_ProcessHTMLGetText(0, height, 0) : this._private_ProcessGetText(0, height, 0);
        
		b.AppendLine(string.Format("<!-- page {0} begin -->", pageIndex + 1));
			
		b.AppendLine("<div class=\"page\">");			
		b.AppendLine(text.ToString() );			
		b.AppendLine("</div>");
		b.AppendLine(string.Format("<!-- page {0} end -->", pageIndex + 1)	);
		b.AppendLine("<br />");

        return b.ToString();        
    }


    /// <summary>
    /// Produces the HTML for one run. Image runs (text.IsText with index not -1) become an img tag
    /// only when HasSoftMask is set and otherwise return null, so the caller emits nothing. Text
    /// runs are encoded in chunks.
    /// </summary>
    private string ProcessTextNode(TextSegment text)
    {
        if (text.IsText && text.index != -1)
        {
            if (!HasSoftMask)
            {
                return null;
            }
            string src = SaveImage(text);
            return "<img src=\"" + src + "\" />";
        }

        string html = "";
        for (int i = 0; i < text.Advances.Count; i++)
        {
            // Characters whose advance is double.MinValue are appended unencoded. Each maximal run
            // of ordinary characters is HTML-encoded as a whole, and its spaces become
            // non-breaking when Searchable is set.
            if (text.Advances[i] == double.MinValue)
            {
                html += text.Text[i];
            }
            else
            {
                string jj = "";
                while (i < text.Advances.Count && text.Advances[i] != double.MinValue)
                {
                    jj += text.Text[i];
                    i++;
                }

                if (Searchable)
                {
                    html += PdfUtil.ToNonBreakingSpaces(PdfUtil.HtmlEncode(jj));
                }
                else
                {
                    html += PdfUtil.HtmlEncode(jj);
                }

                // The inner loop stops on the first MinValue character or at Count, so stepping
                // back lets the for-increment land on it. Advances [1,1,Min,1] with "ab c" gives
                // "ab", then the raw ' ', then "c".
                i--;
            }
        }
        return html;

    }

    /// <summary>
    /// Resets SkipHidden and PreserveOrder, then runs extraction, line building and run collection
    /// in that order before reading runs from index start.
    /// </summary>
    private System.Text.StringBuilder _private_ProcessHTMLGetText(int start, double y2, int pgn)
    {
        SkipHidden = false;
        PreserveOrder = false;
        ExtractElements(AlternateOrder, false, true);
        BuildLines(AlternateOrder, true);
        List<CellRenderItem> items = GetRuns(AlternateOrder);

        System.Text.StringBuilder sb = new System.Text.StringBuilder("");
        CellRenderItem prevText = null;

        for (int i = start; i < items.Count; i++)
        {
            CellRenderItem item = items[i];
            if (item == null)
                continue;

            // A <br/> goes between consecutive runs that CanJoin rejects. prevText is updated even
            // when a run produced no markup, so a skipped image still counts as the previous run.
            if (prevText != null && !CanJoin(item.Segment, prevText.Segment))
            {
                sb.Append("<br/>");
            }

            string node = ProcessTextNode(item.Segment);
            if (node != null)
            {
                sb.Append("<div>");
                sb.Append(node);
                sb.Append("</div>");
            }
            prevText = item;
        }
        return sb;
    }

    /// <summary>
    /// True only when both an opening "&lt;P" and a closing "&lt;/P&gt;" appear somewhere in the
    /// string.
    /// </summary>
    private bool HasParagraph(string html)
    {
        return html.IndexOf("<P") > -1 && html.IndexOf("</P>") > -1;
    }

    /// <summary>
    /// Reads the top value of the first paragraph in html. Returns false when there is none.
    /// </summary>
    private bool IsSameTop(string html, int top)
    {
        if (!HasParagraph(html))
            return false;

        int paragraphTop = 0;
        int paragraphLeft = 0;
        string content = "";
        TakeParagraph(html, out paragraphTop, out paragraphLeft, out content);
        return paragraphTop == top;
    }

    /// <summary>
    /// Cuts the first "&lt;P …&gt;…&lt;/P&gt;\r\n" block from html and returns what follows it. It
    /// also parses the first "top:Npx" and "left:Npx" inside it and returns the inner text without
    /// a leading CRLF. For "&lt;P style=\"top:10px;left:20px;\"&gt;\r\nHi&lt;/P&gt;\r\nrest", top
    /// is 10, left is 20, content is "Hi" and the return value is "rest".
    /// </summary>
    private string TakeParagraph(string html, out int top, out int left, out string content)
    {
        content = html.Substring(html.IndexOf("<P"));
        content = content.Substring(0, content.IndexOf("</P>\r\n") + 6);
        html = html.Substring(html.IndexOf("</P>\r\n") + 6);

        string value = content.Substring(content.IndexOf("top:") + 4);
        value = value.Substring(0, value.IndexOf("px;"));
        top = PdfUtil.ParseInt(value);

        value = content.Substring(content.IndexOf("left:") + 5);
        value = value.Substring(0, value.IndexOf("px;"));
        left = PdfUtil.ParseInt(value);

        content = content.Substring(content.IndexOf(">") + 1);
        if (PdfUtil.StartsWithText(content, "\r\n"))
        {
            content = content.Substring(2);
        }
        content = content.Substring(0, content.IndexOf("</P>\r\n"));
        return html;
    }

    /// <summary>
    /// With a "&lt;SPAN", drops everything up to the first '&gt;' and through the last
    /// "&lt;/SPAN&gt;", then removes CRLFs and trims. Without one, any non-empty string, whitespace
    /// included, counts as outside text.
    /// </summary>
    private bool HasTextOutsideSpan(string html)
    {
        if (html.IndexOf("<SPAN") > -1)
        {
            html = html.Substring(html.IndexOf(">") + 1);
            html = html.Substring(html.LastIndexOf("</SPAN>") + 7);
            html = html.Replace("\r\n", "");
            html = html.Trim();
        }
        return html != string.Empty;
    }

    /// <summary>
    /// Lays paragraphs out as nested tables, one row per group of consecutive paragraphs sharing
    /// the same top. Each row opens with a spacer cell as wide as the first paragraph's left. Every
    /// later cell is as wide as the distance to the next paragraph's left.
    /// </summary>
    private System.Text.StringBuilder BuildParagraphTable(System.Text.StringBuilder input)
    {
        string html = input.ToString();
        string table = "<tr><td>\r\n";
        string content = "";
        string nextContent = "";
        int left = 0;
        int nextLeft = 0;
        int top = 0;
        int nextTop = 0;
        bool sameRow = false;

        // Example: A(top 10, left 20), B(top 10, left 100), C(top 30, left 20). A opens a row with
        // a 20 px spacer, B matches its top so A gets an 80 px cell, and C's different top closes
        // the row with B's cell. C then starts a new row.
        while (html.IndexOf("<P") > -1)
        {
            if (!sameRow)
            {
                html = TakeParagraph(html, out top, out left, out content);
                table = table + "<table border=\"0\"><tr><td width=\"" + left.ToString() + "\"></td>";
            }

            sameRow = IsSameTop(html, top);
            if (!sameRow)
            {
                table += "<td>\r\n";
                table += content;
                table += "</td></tr></table></td></tr><tr><td>\r\n";
                // content is already written and html still begins at the next paragraph, which
                // the next pass takes as the first of a new row.
                continue;
            }

            html = TakeParagraph(html, out nextTop, out nextLeft, out nextContent);
            table = table + "<td width=\"" + (nextLeft - left).ToString() + "\">" + content + "</td>";
            left = nextLeft;
            content = nextContent;
            top = nextTop;
        }

        table += "</td></tr>\r\n";
        return new System.Text.StringBuilder(table);
    }

    /// <summary>
    /// Inserts before the first entry with a strictly greater top, so entries with equal tops keep
    /// their arrival order.
    /// </summary>
    private void InsertByTop(List<DictionaryEntry> blocks, DictionaryEntry block)
    {
        int top = (int)block.Value;
        for (int i = 0; i < blocks.Count; i++)
        {
            if (top < (int)blocks[i].Value)
            {
                blocks.Insert(i, block);
                return;
            }
        }
        blocks.Add(block);
    }

    /// <summary>
    /// Reorders the top-level "&lt;P " and "&lt;DIV " blocks by their top:Npx value. Everything
    /// before the first block and after the last CRLF-terminated closing tag is kept as header and
    /// footer. Input with neither tag is returned unchanged.
    /// </summary>
    private System.Text.StringBuilder SortBlocksByTop(System.Text.StringBuilder input)
    {
        List<DictionaryEntry> blocks = new List<DictionaryEntry>();
        string html = input.ToString();

        int top = 0;
        string block = string.Empty;
        string value = string.Empty;

        int pStart = html.IndexOf("<P ");
        int divStart = html.IndexOf("<DIV ");
        if (pStart == -1) pStart = int.MaxValue;
        if (divStart == -1) divStart = int.MaxValue;

        int start = Math.Min(pStart, divStart);
        if (start == int.MaxValue)
            return input;

        int pEnd = html.LastIndexOf("</P>\r\n") + 6;
        int divEnd = html.LastIndexOf("</DIV>\r\n") + 8;
        int end = Math.Max(pEnd, divEnd);

        string header = html.Substring(0, start);
        string footer = html.Substring(end);

        while (html.IndexOf("</P>\r\n") > -1 || html.IndexOf("</DIV>\r\n") > -1)
        {
            pStart = html.IndexOf("<P ");
            divStart = html.IndexOf("<DIV ");
            if (pStart == -1) pStart = int.MaxValue;
            if (divStart == -1) divStart = int.MaxValue;
            start = Math.Min(pStart, divStart);

            pEnd = html.IndexOf("</P>\r\n") + 6;
            divEnd = html.IndexOf("</DIV>\r\n") + 8;
            // The block ends at the closing tag matching the kind of tag that starts it. The other
            // end index is set to -1 so Max picks the matching one.
            if (start == pStart)
                divEnd = -1;
            else if (start == divStart)
                pEnd = -1;
            end = Math.Max(pEnd, divEnd);

            block = html.Substring(start, end);
            value = block.Substring(block.IndexOf("top:") + 4);
            value = value.Substring(0, value.IndexOf("px"));
            top = PdfUtil.ParseInt(value);
            html = html.Substring(end);

            // Removes "&nbsp;" right after a line break, repeating so runs of several are all
            // stripped.
            while (block.IndexOf("\r\n&nbsp;") > -1)
            {
                block = block.Replace("\r\n&nbsp;", "\r\n");
            }
            InsertByTop(blocks, new DictionaryEntry(block, top));
        }

        bool first = true;
        System.Text.StringBuilder result = new System.Text.StringBuilder(header);
        foreach (DictionaryEntry entry in blocks)
        {
            string text = (string)entry.Key;
            // The first paragraph carrying a font-size is pushed down with <BR /> lines inserted
            // after its opening tag. Each line takes 2·fontSize off its top until the top is at
            // most fontSize, so top 100 at font size 12 gets four breaks (76, 52, 28, 4). Until
            // such a paragraph is seen, leading DIV blocks do not use up this step.
            if (first && PdfUtil.StartsWithText(text, "<P") && text.IndexOf("font-size:") > -1)
            {
                int blockTop = (int)entry.Value;
                string size = text.Substring(text.IndexOf("font-size:") + 10);
                size = size.Substring(0, size.IndexOf("px"));
                int fontSize = PdfUtil.ParseInt(size);
                while (blockTop > fontSize)
                {
                    blockTop -= fontSize * 2;
                    text = text.Insert(text.IndexOf(">\r\n") + 3, "<BR />\r\n");
                }
                first = false;
            }
            result.Append(text);
        }
        result.Append(footer);
        return result;
    }

    /// <summary>
    /// Builds plain-text HTML from the column and row grid computed by ComputeLayout. Each column's
    /// runs are joined into one line with gap-based spaces, and every non-empty column ends with
    /// &lt;br/&gt;.
    /// </summary>
    private System.Text.StringBuilder _private_ProcessGetText(int n, double y2, int pg)
    {
        StringBuilder sb = new StringBuilder();

        // Whether the content covers the full page is read before ComputeLayout rebuilds the grid.
        // When true, clipping is skipped and every cell is kept.
        bool preserveSpaces = CoversFullPage();
        ComputeLayout(false);

        double spaceWidth = 4;
        int columns = ColumnCount;
        // Carried across columns, so a column whose first run cannot join the previous column's
        // last run gets an extra <br/> before its line.
        TextSegment prevFontInfo = null;

        for (int col = 0; col < columns; col++)
        {
            StringBuilder line = new StringBuilder();
            bool newline = false;
            CellRenderItem prevText = null;
            int textCount = GetRowCount(col);
            TextSegment firstFontInfo = null;

            // The loop variable walks rows of the column. FindNode returns null for an empty cell.
            for (int page = 0; page < textCount; page++)
            {
                StringBuilder appendText = new StringBuilder();

                CellRenderItem item = FindNode(col, page);

                if (firstFontInfo == null && item != null)
                {
                    firstFontInfo = item.Segment;
                    if (prevFontInfo != null && !CanJoin(firstFontInfo, prevFontInfo))
                    {
                        newline = true;
                    }
                }

                if (item != null)
                {
                    prevFontInfo = item.Segment;
                }

                // A cell is processed when empty, when preserveSpaces or KeepAllText is set, or
                // when its start point lies inside the clip rectangle.
                if (item == null || preserveSpaces || KeepAllText || (!(item.Segment.StartMatrix[2, 0] < ClipLeft) && !(item.Segment.StartMatrix[2, 0] > ClipRight) && !(item.Segment.StartMatrix[2, 1] < ClipTop) && !(item.Segment.StartMatrix[2, 1] > ClipBottom)))
                {
                    // With KeepAllText (and not preserveSpaces), clipping happens per character. A
                    // character is kept only when the pen is inside the clip before and after its
                    // advance, stepping a cloned matrix so the segment's own matrix is left
                    // unchanged. The top bound is tested against textY from ComputeRotatedOffset
                    // rather than the stepped Y.
                    if (item != null && !preserveSpaces && KeepAllText)
                    {
                        Matrix2 invCTM = item.Segment.StartMatrix.Clone();

                        double textX = item.Segment.StartMatrix[2, 0];
                        double textY = item.Segment.StartMatrix[2, 1];

                        BlockLayout.ComputeRotatedOffset(Rotation2, item.Segment, ref textX, ref textY);

                        for (int word = 0; word < item.Segment.Advances.Count; word++)
                        {
                            bool wasFalse = false;
                            if (invCTM[2, 0] >= ClipLeft && invCTM[2, 0] <= ClipRight && textY >= ClipTop && invCTM[2, 1] <= ClipBottom)
                            {
                                wasFalse = true;
                            }

                            invCTM = invCTM.Advance(item.Segment.Advances[word]);

                            if (wasFalse && invCTM[2, 0] >= ClipLeft && invCTM[2, 0] <= ClipRight && textY >= ClipTop && invCTM[2, 1] <= ClipBottom)
                            {
                                if (item.Segment.Advances[word] != double.MinValue)
                                {
                                    appendText.Append(PdfUtil.HtmlEncode(item.Segment.Text[word].ToString()));
                                }
                                else
                                {
                                    appendText.Append(item.Segment.Text[word]); // pass the space char through
                                }
                            }
                        }
                    }
                    else if (item != null)
                    {
                        // Unclipped path: ordinary characters are HTML-encoded one by one except
                        // plain spaces, and MinValue characters are appended raw.
                        int textlen = item.Segment.Advances.Count;
                        for (int word = 0; word < textlen; word++)
                        {
                            if (item.Segment.Advances[word] > double.MinValue)
                            {
                                char s = item.Segment.Text[word];
                                if (s == ' ')
                                {
                                    appendText.Append(s);
                                }
                                else
                                {
                                    appendText.Append(PdfUtil.HtmlEncode(s.ToString()));
                                }
                            }
                            else
                            {
                                appendText.Append(item.Segment.Text[word]); // pass the space char through
                            }
                        }
                    }

                    int addSpaces = 0;

                    if (item != null)
                    {
                        if (TrimOutput)
                        {
                            addSpaces = 0;
                        }
                        else if (prevText != null)
                        {
                            // Spaces approximate the horizontal gap between cells at 4 units per
                            // space. A gap of 10 gives Math.Round(2.5) = 2 because the default
                            // rounding goes to even.
                            addSpaces = (int)System.Math.Round(System.Math.Abs(item.RenderingCell.Left - prevText.RenderingCell.Right) / spaceWidth);
                        }
                    }

                    // When the gap rounds to zero and neither side already ends in a space, one
                    // space is still inserted so adjacent words do not fuse.
                    if ((addSpaces == 0) && !TrimOutput && line.Length > 0 &&
                        appendText.Length > 0 && line[line.Length - 1] != ' ' &&
                        appendText[appendText.Length - 1] != ' ')
                    {
                        addSpaces = 1;
                    }

                    if (addSpaces > 0)
                    {
                        appendText.Insert(0, "".PadLeft(addSpaces));
                    }

                    string txt = appendText.ToString();

                    if (TrimOutput)
                    {
                        txt = txt.Trim();
                    }

                    if (Searchable)
                        txt = PdfUtil.ToNonBreakingSpaces(txt);

                    if (txt.Length > 0)
                    {
                        line.Append(txt);
                    }

                    // Set for empty cells too, so after an empty cell the next run gets no
                    // gap-based spaces, only the single-space fallback.
                    prevText = item;
                }
            }

            // This break comes before the column's own line, separating it from the previous
            // column's text.
            if (newline)
                sb.AppendLine("<br/>");

            if (line.Length > 0)
            {
                sb.Append(line);
                sb.AppendLine("<br/>");
            }
        }

        return sb;
    }

    /// <summary>
    /// Returns CSS that rotates a box about its top-left corner and then translates it so it lands
    /// where the PDF placed it. The same rotation is repeated with vendor prefixes and as an older
    /// filter matrix. Angles above 90 are folded to negatives (180 → -180, 270 → -90), and 0
    /// returns an empty string.
    /// </summary>
    private string GetRotationStyle(int angle, double width, double height)
    {
        int rotation = angle;
        if (rotation > 90)
            rotation -= 360;

        if (rotation == 0)
            return "";

        double globalY = 0;
        double globalX = 0;

        double theta = rotation * Math.PI / 180;
        double src_theta = angle * Math.PI / 180;

        // rotation is positive only for angles 1..90, where it equals angle. At 90° with height
        // 20, pr = 20, giving translate(0px, -20px).
        if (rotation > 0 && angle <= rotation)
        {
            double pr = height * Math.Sin(theta);
            globalY = -1 * pr * Math.Sin(theta);
            globalX = pr * Math.Cos(theta);
        }

        if (rotation < 0 && rotation >= -90)
        {
            double pr = -1 * width * Math.Sin(theta);
            globalX = pr * Math.Sin(theta);
            globalY = pr * Math.Cos(theta);
        }

        // For -180..-91° the correction adds the width along the folded angle and the combined
        // width and height term on top.
        if (rotation < -90 && rotation >= -180)
        {
            double a = (180 + rotation) * Math.PI / 180;
            double pr = width * Math.Cos(a);
            double plk = width * Math.Sin(a) + height * Math.Cos(a);
            globalY = -1 * pr * Math.Sin(theta);
            globalX = pr * Math.Cos(theta);
            globalY += plk * Math.Cos(theta);
            globalX += plk * Math.Sin(theta);
        }

        if (rotation < -180 && rotation >= -270)
        {
            double pr = -1 * (width * Math.Cos(theta)) + height * Math.Sin(theta);
            double plk = -1 * height * Math.Cos(theta);
            globalY = -1 * pr * Math.Sin(theta);
            globalX = pr * Math.Cos(theta);
            globalY += plk * Math.Cos(theta);
            globalX += plk * Math.Sin(theta);
        }

        string zero = ((int)Math.Round(globalX, 0)).ToString() + "px, " + ((int)Math.Round(globalY, 0)).ToString() + "px";

        // rotate uses the caller's unfolded angle, which gives the same visual turn as the folded
        // value used for the offsets. For example, 270deg equals -90deg.
        string ret = "transform-origin:0px 0px;transform:rotate(" + angle.ToString() + "deg) translate(" + zero + ");";
        ret += "-webkit-transform-origin:0px 0px;-webkit-transform:rotate(" + angle.ToString() + "deg) translate(" + zero + ");";
        ret += "-moz-transform-origin:0px 0px;-moz-transform:rotate(" + angle.ToString() + "deg) translate(" + zero + ");";
        ret += "-o-transform-origin:0px 0px;-o-transform:rotate(" + angle.ToString() + "deg) translate(" + zero + ");";

        // Rounding to 12 decimals turns cos 90° ≈ 6e-17 into 0 in the filter matrix. Invariant
        // culture keeps '.' as the decimal separator.
        double a1 = Math.Round(Math.Cos(src_theta), 12);
        double b1 = -1 * Math.Round(Math.Sin(src_theta), 12);
        double c1 = Math.Round(Math.Sin(src_theta), 12);
        double d1 = Math.Round(Math.Cos(src_theta), 12);

        System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
        ret += "filter:progid:DXImageTransform.Microsoft.Matrix(M11=" + a1.ToString(inv) + ", M12=" + b1.ToString(inv) + ", M21=" + c1.ToString(inv) + ", M22=" + d1.ToString(inv) + ", sizingMethod='auto expand');";

        return ret;
    }

    /// <summary>
    /// Convenience overload that always appends z-index:1.
    /// </summary>
    private string GetTextStyle(Matrix2 im, TextSegment text, Matrix2 fontMatrix)
    {
        return GetTextStyle(im, text, fontMatrix, true);
    }

    /// <summary>
    /// Passes null through as null, which becomes an empty string when concatenated into markup.
    /// </summary>
    private static string EncodeText(string value)
    {
        return value == null ? null : PdfUtil.HtmlEncode(value);
    }

    private static string EscapeScriptString(string value)
    {
        if (value == null) return "";
        StringBuilder sb = new StringBuilder(value.Length);
        foreach (char ch in value)
        {
            if (ch < 128 && char.IsLetterOrDigit(ch))
                sb.Append(ch);
            else
                sb.Append("\\u").Append(((int)ch).ToString("x4"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Builds the rotation style for a text run. The angle comes from the font transform combined
    /// with the run's start matrix, and the rotated box is sized by the run length and the scaled
    /// font size.
    /// </summary>
    private string GetTextStyle( Matrix2 im, TextSegment text, Matrix2 fontMatrix, bool zIndex )
    {
        Matrix2 rotationMatrix = text.Font.Transform.Clone();

        // Type3 fonts with average width between 1 and 160 have their transform scaled by 100, and
        // any font with average width above 160 by 1000. Exactly 160 and widths of 1 or less are
        // left as they are.
        if (text.Font.AverageWidth > 1 && text.Font.AverageWidth < 160 && text.Font.Kind == PDFCore.Font.FontType.Type3)
        {
            rotationMatrix[0, 0] *= 100;
            rotationMatrix[1, 1] *= 100;
        }
        else if (text.Font.AverageWidth > 160)
        {
            rotationMatrix[0, 0] *= 1000;
            rotationMatrix[1, 1] *= 1000;
        }

        // Horizontal scale takes ZoomX times Quality as a percentage, vertical takes ZoomX alone.
        // The result is concatenated with the start matrix before Rotation is read.
        rotationMatrix[0, 0] *= text.Style.ZoomX * (text.Style.Quality / 100d);
        rotationMatrix[1, 1] *= text.Style.ZoomX;

        rotationMatrix *= im.Clone();

        double fontSize = GetScaledFontSize(text);
        // Distance in pixels from the run's start point to its end point, used as the box width
        // when computing the rotation offset.
        double dx = (fontMatrix[2, 0] - im[2, 0]) * ScaleX;
        double dy = (fontMatrix[2, 1] - im[2, 1]) * ScaleY;
        double length = Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));
        int angle = rotationMatrix.Rotation;

        string style = "";
        // When text.Style.ScaleX equals 3, the text stays in the markup but is fully transparent.
        if (text.Style.ScaleX == 3)
        {
            style += "opacity:0;filter:alpha(opacity=0);";
        }
        style += GetRotationStyle(angle, length, fontSize);

        if( zIndex )
        {
            style += "z-index:1;";
        }

        return style;
	}
}
