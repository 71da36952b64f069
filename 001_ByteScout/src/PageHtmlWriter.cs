/// <summary>
/// Produces the HTML for one PDF page from its parsed content. The factory methods construct one
/// writer per page, and the constructor records the page's zero-based position and the drawing
/// scale. ToHtml joins two parts: the output of RenderContent, with line breaks turned into &lt;br
/// /&gt; tags, and the output of BuildTextHtml. BuildTextHtml parses the page into segments through
/// GetSegments and walks them in order. Image segments are written to files by SaveImage and
/// referenced by ImageTag, and text segments become styled spans, with spaces and breaks inferred
/// from their positions. The segment list is discarded at the end of each pass, so every ToHtml
/// call parses the page again.
/// </summary>
class PageHtmlWriter : BlockLayout {
    public bool Flag;
    /// <summary>
    /// Builds one writer per page, in page order, each identified by that page's object number.
    /// </summary>
    public static PageHtmlWriter[] CreateForAllPages(PdfDocument document, PdfUtil.ImageType imageType) {
        System.Collections.Generic.List<PageHtmlWriter> writers = new System.Collections.Generic.List<PageHtmlWriter>();
        for (int i = 0; i < document.Pages.Count; i++) {
            writers.Add(new PageHtmlWriter(document.Pages[i].ObjectNumber, document, imageType));
        }
        return writers.ToArray();
    }
    public static PageHtmlWriter Create(int pageId, PdfDocument document, PdfUtil.ImageType imageType) {
        return new PageHtmlWriter(pageId, document, imageType);
    }
    /// <summary>
    /// ContextId becomes the zero-based position of the page whose ObjectNumber equals pageId. For
    /// example, a match on the third page gives ContextId 2 and file names containing ".page3". If
    /// no page matches it stays -1, and the file names then contain ".page0".
    /// </summary>
    private PageHtmlWriter(int pageId, PdfDocument document, PdfUtil.ImageType imageType) : base(pageId, document) {
        IsActive = true;
        SkipHidden = false;
        ContextId = -1;
        for (int i = 0; i < document.Pages.Count; i++) {
            if (document.Pages[i].ObjectNumber == pageId) {
                ContextId = i;
                break;
            }
        }
        ImageFormat = imageType;
        // Scale maps the rotated page width onto baseSize. For example, a baseSize of 800 and a
        // RotatedWidth of 400 would give 2.
        Scale = baseSize / RotatedWidth;
    }
    /// <summary>
    /// Drops the cached segment list before the base class disposes its own state.
    /// </summary>
    override public void Dispose() {
        if (!disposed) {
            if (segments != null) {
                segments.Clear();
                segments = null;
            }
        }
        base.Dispose();
    }
    /// <summary>
    /// A pass-through to EmitMarkup.
    /// </summary>
    public bool IsActive {
        get {
            return EmitMarkup;
        }
        set {
            EmitMarkup = value;
        }
    }
    /// <summary>
    /// Loads the image stream named by segment.index and rotates it to the segment's angle. It then
    /// resizes it to the drawn size, mirrors it as the matrix requires, applies the mask and saves
    /// it under the page and image number. A load that throws or returns null writes no file.
    /// </summary>
    private void SaveImage(TextSegment segment, int imageIndex) {
        StreamObject stream = Document.GetStreamByNumber(segment.index);
        Matrix2 matrix = segment.StartMatrix;
        string baseName = PercentEncode(Document.FileName);
        if (!System.IO.Directory.Exists(baseName + ".images")) {
            System.IO.Directory.CreateDirectory(baseName + ".images");
        }
        System.Drawing.Bitmap bitmap = null;
        try {
            bitmap = ImageLoader.LoadBitmap(stream, Document);
        } catch {
        }
        if (bitmap == null) {
            return;
        }
        double width = bitmap.Width;
        double height = bitmap.Height;
        // The angle is rounded to whole degrees, and a negative value gets 360 added, so -90
        // becomes 270.
        int angle = (int)System.Math.Round(matrix.Angle, 0);
        if (angle < 0) {
            angle += 360;
        }
        double radians = angle * System.Math.PI / 180;
        // This is the bounding box of the rotated rectangle, |w cos| + |h sin| by |w sin| + |h
        // cos|. For example, a 100x50 image at 90 degrees needs 50x100, and at 45 degrees about
        // 106x106.
        double boundsWidth = System.Math.Abs(width * System.Math.Cos(radians)) + System.Math.Abs(height * System.Math.Sin(radians));
        double boundsHeight = System.Math.Abs(width * System.Math.Sin(radians)) + System.Math.Abs(height * System.Math.Cos(radians));
        int pixelWidth = PdfUtil.RoundToInt(boundsWidth);
        int pixelHeight = PdfUtil.RoundToInt(boundsHeight);
        // The canvas is filled with highlightColor and rotated about its centre, and the original
        // is drawn centred, so the corners left uncovered keep that colour.
        if (angle != 0) {
            System.Drawing.Bitmap rotated = new System.Drawing.Bitmap(pixelWidth, pixelHeight);
            using (System.Drawing.Graphics rotateGraphics = System.Drawing.Graphics.FromImage(rotated)) {
                BlockLayout.ApplyRenderingHints(rotateGraphics, RulesA, RulesB, RulesC);
                rotateGraphics.Clear(highlightColor);
                rotateGraphics.TranslateTransform((float)pixelWidth / 2, (float)pixelHeight / 2);
                rotateGraphics.RotateTransform(angle);
                rotateGraphics.TranslateTransform(-(float)pixelWidth / 2, -(float)pixelHeight / 2);
                rotateGraphics.DrawImage(bitmap, new System.Drawing.Point((pixelWidth - bitmap.Width) / 2, (pixelHeight - bitmap.Height) / 2));
            }
            PdfUtil.DisposeBitmap(ref bitmap);
            bitmap = rotated;
        }
        // The second pass sizes to the area the image covers on the page: the matrix width and
        // height times ScaleX and ScaleY, again widened by the rotation bounds. The rotated bitmap
        // is stretched into that box.
        double targetWidth = matrix.Width * ScaleX;
        double targetHeight = matrix.Height * ScaleY;
        boundsWidth = System.Math.Abs(targetWidth * System.Math.Cos(radians)) + System.Math.Abs(targetHeight * System.Math.Sin(radians));
        boundsHeight = System.Math.Abs(targetWidth * System.Math.Sin(radians)) + System.Math.Abs(targetHeight * System.Math.Cos(radians));
        pixelWidth = PdfUtil.RoundToInt(boundsWidth);
        pixelHeight = PdfUtil.RoundToInt(boundsHeight);
        System.Drawing.Bitmap scaled = new System.Drawing.Bitmap(pixelWidth, pixelHeight);
        using (System.Drawing.Graphics scaleGraphics = System.Drawing.Graphics.FromImage(scaled)) {
            BlockLayout.ApplyRenderingHints(scaleGraphics, RulesA, RulesB, RulesC);
            scaleGraphics.DrawImage(bitmap, 0, 0, pixelWidth, pixelHeight);
        }
        PdfUtil.DisposeBitmap(ref bitmap);
        bitmap = scaled;
        // A horizontal mirror is a negative a with no shear and a positive d. A vertical mirror is
        // a negative d with a positive a, or the shear pattern in the second clause.
        bool mirroredHorizontally = matrix[0, 0] < 0 && matrix[0, 1] == 0 && matrix[1, 0] == 0 && matrix[1, 1] > 0;
        bool mirroredVertically = matrix[1, 1] < 0 && matrix[1, 0] == 0 && matrix[0, 1] == 0 && matrix[0, 0] > 0 || matrix[0, 0] < 0 && matrix[0, 1] > 0 && matrix[1, 0] < 0 && matrix[1, 1] > 0;
        // Rotate180FlipX amounts to a vertical flip and RotateNoneFlipX to a horizontal one. An
        // unrotated image therefore gets the flip matching its mirror, while a rotated image gets
        // the other one.
        if (mirroredHorizontally && angle != 0 || angle == 0 && mirroredVertically) {
            bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
        }
        if (mirroredVertically && angle != 0 || angle == 0 && mirroredHorizontally) {
            bitmap.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
        }
        // The mask is applied to the final rotated, scaled and flipped bitmap.
        ImageLoader.ApplyImageMask(stream.Dictionary, Document, ref bitmap, segment);
        string path;
        // Every case builds the path "<name>.images\<name>.page<n>.image<m>.<ext>", with one-based
        // page and image numbers and the enum name as the extension. For example, ContextId 0,
        // imageIndex 2 and png give "x.images\x.page1.image3.png". A format not listed here saves
        // nothing.
        switch (ImageFormat) {
        case PdfUtil.ImageType.jpg:
            path = baseName + ".images\\" + baseName + ".page" + (ContextId + 1) + ".image" + (imageIndex + 1) + "." + System.Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat);
            bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
            break;
        case PdfUtil.ImageType.bmp:
            path = baseName + ".images\\" + baseName + ".page" + (ContextId + 1) + ".image" + (imageIndex + 1) + "." + System.Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat);
            bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Bmp);
            break;
        case PdfUtil.ImageType.emf:
            path = baseName + ".images\\" + baseName + ".page" + (ContextId + 1) + ".image" + (imageIndex + 1) + "." + System.Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat);
            bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Emf);
            break;
        case PdfUtil.ImageType.tif:
            path = baseName + ".images\\" + baseName + ".page" + (ContextId + 1) + ".image" + (imageIndex + 1) + "." + System.Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat);
            bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Tiff);
            break;
        case PdfUtil.ImageType.gif:
            path = baseName + ".images\\" + baseName + ".page" + (ContextId + 1) + ".image" + (imageIndex + 1) + "." + System.Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat);
            bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Gif);
            break;
        case PdfUtil.ImageType.png:
            path = baseName + ".images\\" + baseName + ".page" + (ContextId + 1) + ".image" + (imageIndex + 1) + "." + System.Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat);
            bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            break;
        }
        PdfUtil.DisposeBitmap(ref bitmap);
    }
    /// <summary>
    /// Builds the same path string as SaveImage, so the two must change together or the tags will
    /// point at the wrong files.
    /// </summary>
    private string ImageTag(int imageIndex, string align) {
        string baseName = PercentEncode(Document.FileName);
        string source = baseName + ".images\\" + baseName + ".page" + (ContextId + 1) + ".image" + (imageIndex + 1) + "." + System.Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat);
        return "<img src=\"" + source + "\" align=\"" + align + "\"/>";
    }
    public string ToHtml() {
        System.Text.StringBuilder result = new System.Text.StringBuilder();
        // Each CRLF in the rendered content gains a <br /> tag. Non-empty content is wrapped in a
        // span sized at FontScale times 10, rounded; a FontScale of 1.2 gives 12px.
        string content = RenderContent().Replace("\r\n", "<br />\r\n");
        string html = content;
        if (html.Length > 0) {
            int fontSize = PdfUtil.RoundToInt(FontScale * 10);
            html = "<span style=\"font-size:" + fontSize + "px;\">" + html + "</span><br />\r\n";
        }
        result.Append(html);
        html = BuildTextHtml();
        result.Append(html);
        html = null;
        return result.ToString();
    }
    /// <summary>
    /// Parses the page content only when no list is cached, passing the writer's page geometry and
    /// scales and routing form XObjects to HandleFormXObject. The list lives until BuildTextHtml or
    /// Dispose clears it.
    /// </summary>
    private System.Collections.Generic.List<TextSegment> GetSegments() {
        if (segments == null) {
            segments = new PageContentReader(ResourceTag, AlternateOrder, Rotation2, Width, Height, RotatedHeight, BoxLeft, BoxRight, BoxHeight, BoxBottom, ScaleX, ScaleY, PageScale, false).ParseContent(ref PageDictionary, ref Document, true, false, new PageContentReader.FormXObjectHandler(HandleFormXObject), null);
        }
        return segments;
    }
    private string BuildTextHtml() {
        // When the clip covers the whole page, every position test below is bypassed.
        bool includeAll = CoversFullPage();
        GetSegments();
        TextSegment previous = null;
        TextSegment current = null;
        System.Text.StringBuilder html = new System.Text.StringBuilder();
        double left = ClipLeft;
        double right = ClipRight;
        double top = ClipTop;
        double bottom = ClipBottom;
        int imageIndex = 0;
        for (int j = 0; j < segments.Count; j++) {
            current = segments[j];
            // Segments whose IsText is true and whose index is not -1 are treated as images, but
            // only while HasSoftMask is set and the start point lies inside the clip, or the clip
            // covers the page.
            if (current.IsText) {
                if (current.index != -1) {
                    if (HasSoftMask) {
                        if (includeAll || (!(current.StartMatrix.X < left) && !(current.StartMatrix.X > right) && !(current.StartMatrix.Y < top) && !(current.StartMatrix.Y > bottom))) {
                            SaveImage(current, imageIndex);
                            // The tag aligns left when the image starts in the left half of the
                            // rotated page; for example, X 250 on a width of 600 aligns left.
                            if (current.StartMatrix.X < RotatedWidth / 2) {
                                html.Append(ImageTag(imageIndex, "left"));
                            }else {
                                html.Append(ImageTag(imageIndex, "right"));
                            }
                            imageIndex++;
                        }
                    }
                }
            } else {
                // A text segment is kept when the clip covers the page, when KeepAllText is set,
                // or when its start point satisfies left <= X <= right and top <= Y <= bottom.
                if (includeAll || KeepAllText || (!(current.StartMatrix.X < left) && !(current.StartMatrix.X > right) && !(current.StartMatrix.Y < top) && !(current.StartMatrix.Y > bottom))) {
                    string normalized = Utilities.NormalizeText(current.Text);
                    bool blank = true;
                    foreach (var character in normalized) {
                        if (character != ' ') {
                            blank = false;
                            break;
                        }
                    }
                    // Text that normalizes to spaces only, or to nothing, is skipped entirely and
                    // does not become previous.
                    if (!blank) {
                        // Symbolic fonts without an /Encoding entry have each character remapped
                        // through MapChar. The result overwrites the segment's Text.
                        if (current.Font.IsSymbolic && current.Font.Dictionary["/Encoding"] == null) {
                            string mapped = "";
                            foreach (var glyph in current.Text) {
                                mapped += current.Font.MapChar(glyph);
                            }
                            current.Text = mapped;
                            mapped = null;
                        }
                        // A span opens for the first kept segment and whenever the appearance
                        // differs from the previous one, closing the open span first. The last
                        // span is closed after the loop.
                        if (previous == null || !current.IsSameAppearance(previous, true)) {
                            if (previous != null && !current.IsSameAppearance(previous, true)) {
                                html.Append("</span>");
                            }
                            html.Append("<span style=\"" + BuildStyle(current) + "\">");
                        }
                        if (previous != null) {
                            double offsetX = current.StartMatrix.DistanceX(previous.StartMatrix);
                            double offsetY = current.StartMatrix.DistanceY(previous.StartMatrix);
                            double currentWidth = current.GetScaledWidth();
                            double currentAdvance = current.GetAverageAdvance();
                            double previousWidth = previous.GetScaledWidth();
                            double previousAdvance = previous.GetAverageAdvance();
                            // The space threshold is the smaller of two gaps: the mean average
                            // advance times HeightFactor, and the mean scaled width times
                            // SpaceFactor. For example, advances of 4 and 6 with a HeightFactor of
                            // 0.5 give 2.5, and widths of 10 and 20 with a SpaceFactor of 0.3 give
                            // 4.5, so the threshold is 2.5. A zero gap, or a non-positive width
                            // gap, counts as unlimited, and a negative advance gap has its sign
                            // flipped.
                            double advanceGap = ((currentAdvance + previousAdvance) / 2) * HeightFactor;
                            double widthGap = ((currentWidth + previousWidth) / 2) * SpaceFactor;
                            if (advanceGap == 0) {
                                advanceGap = double.MaxValue;
                            }
                            if (advanceGap < 0) {
                                advanceGap *= -1;
                            }
                            if (widthGap <= 0) {
                                widthGap = double.MaxValue;
                            }
                            double previousRight = previous.GetRightLimit();
                            double currentRight = current.GetRightLimit();
                            previous.GetLeftLimit();
                            double currentLeft = current.GetLeftLimit();
                            Matrix2 spaceEnd = null;
                            double spaceWidth = System.Math.Min(advanceGap, widthGap);
                            // spaceEnd, the point the threshold lies past the previous segment's
                            // end, exists only when at least one gap is finite.
                            if (widthGap != System.Double.MaxValue || advanceGap != System.Double.MaxValue) {
                                spaceEnd = previous.EndMatrix.Advance(spaceWidth);
                            }
                            // A vertical move of at least 0.84 times the sum of the previous right
                            // limit and the current left limit, both made positive, starts a new
                            // line. For example, 5 and 7 give 10.08. At least twice that amount
                            // starts a paragraph. With IsEnabled, a line change becomes a space
                            // and a paragraph becomes a single <br />; otherwise they become one
                            // and two breaks.
                            double lineLimit = (System.Math.Abs(previousRight) + System.Math.Abs(currentLeft)) * 0.84f;
                            double backLimit = System.Math.Abs(currentRight);
                            if (offsetY > 0 && offsetY >= lineLimit) {
                                spaceEnd = null;
                                if (IsEnabled && offsetY >= lineLimit * 2) {
                                    html.Append("<br />\r\n");
                                }else if (IsEnabled) {
                                    html.Append(" ");
                                }else if (offsetY >= lineLimit * 2) {
                                    html.Append("<br /><br />\r\n");
                                }else {
                                    html.Append("<br />\r\n");
                                }
                            }else if (offsetY < 0 && -1 * offsetY > backLimit) {
                                spaceEnd = null;
                                if (IsEnabled && -1 * offsetY > backLimit * 2) {
                                    html.Append("<br />\r\n");
                                }else if (IsEnabled) {
                                    html.Append(" ");
                                }else if (-1 * offsetY > backLimit * 2) {
                                    html.Append("<br /><br />\r\n");
                                }else {
                                    html.Append("<br />\r\n");
                                }
                            }
                            // A space is added when the horizontal gap from the previous end
                            // exceeds the distance to spaceEnd.
                            if (offsetX > 0 && spaceEnd != null) {
                                double spaceDistance = spaceEnd.DistanceX(previous.EndMatrix);
                                if (current.StartMatrix.DistanceX(previous.EndMatrix) > spaceDistance) {
                                    html.Append(" ");
                                }
                            }
                            // offsetX is now measured from the previous end. overlapLimit is 0.89
                            // times the distance the previous segment's last advance covers.
                            offsetX = previous.EndMatrix.DistanceX(current.StartMatrix);
                            double lastAdvance = previous.Advances[previous.Advances.Count - 1];
                            double overlapLimit = previous.EndMatrix.Advance(lastAdvance).DistanceX(previous.EndMatrix) * 0.89f;
                            // A space is added when the current segment ends left of where the
                            // previous one started, the gap exceeds overlapLimit and some output
                            // already exists.
                            if (spaceEnd != null && offsetX > overlapLimit && current.EndMatrix[2, 0] < previous.StartMatrix[2, 0]) {
                                if (html.Length > 0) {
                                    html.Append(" ");
                                }
                            }
                        }
                        // In this partial case, a character is emitted only when both its start
                        // position and its position after its advance pass the clip test. The top
                        // test uses rotatedY, computed once for the whole segment.
                        if (!includeAll && KeepAllText) {
                            Matrix2 position = current.StartMatrix.Clone();
                            double rotatedX = current.StartMatrix[2, 0];
                            double rotatedY = current.StartMatrix[2, 1];
                            BlockLayout.ComputeRotatedOffset(Rotation2, current, ref rotatedX, ref rotatedY);
                            System.Text.StringBuilder visibleText = new System.Text.StringBuilder();
                            for (int l = 0; l < current.Advances.Count; l++) {
                                bool startsInside = false;
                                if (position[2, 0] >= left && position[2, 0] <= right && rotatedY >= top && position[2, 1] <= bottom) {
                                    startsInside = true;
                                }
                                position = position.Advance(current.Advances[l]);
                                if (startsInside && position[2, 0] >= left && position[2, 0] <= right && rotatedY >= top && position[2, 1] <= bottom) {
                                    visibleText.Append(current.Builder[l]);
                                }
                            }
                            // With Searchable set, the HTML-encoded text also goes through
                            // ToNonBreakingSpaces.
                            if (Searchable) {
                                html.Append(PdfUtil.ToNonBreakingSpaces(PdfUtil.HtmlEncode(visibleText.ToString())));
                            }else {
                                html.Append(PdfUtil.HtmlEncode(visibleText.ToString()));
                            }
                            visibleText = null;
                        }else {
                            if (Searchable) {
                                html.Append(PdfUtil.ToNonBreakingSpaces(PdfUtil.HtmlEncode(current.Text)));
                            }else {
                                html.Append(PdfUtil.HtmlEncode(current.Text));
                            }
                        }
                        // Only emitted text segments become previous, so images in between do not
                        // close or reopen a span.
                        previous = current;
                    }
                }
            }
        }
        if (previous != null) {
            html.Append("</span>");
        }
        // The list is dropped, so the next call parses the page again.
        segments.Clear();
        segments = null;
        return html.ToString();
    }
    /// <summary>
    /// Each two-byte array is decoded as one big-endian UTF-16 character, and every occurrence is
    /// replaced with the plain letters given. The replacements run in the order written.
    /// </summary>
    private string ReplaceLigatures(string text) {
        string fl = System.Text.Encoding.BigEndianUnicode.GetString(new byte[]{251, 2});
        string fi = System.Text.Encoding.BigEndianUnicode.GetString(new byte[]{251, 1});
        string ff = System.Text.Encoding.BigEndianUnicode.GetString(new byte[]{251, 0});
        string ffi = System.Text.Encoding.BigEndianUnicode.GetString(new byte[]{251, 3});
        string ffl = System.Text.Encoding.BigEndianUnicode.GetString(new byte[]{251, 4});
        text = text.Replace(fl, "fl").Replace(fi, "fi").Replace(ff, "ff").Replace(ffi, "ffi").Replace(ffl, "ffl");
        return text;
    }
    /// <summary>
    /// The style is the font-family, font-size and colour CSS fragments joined in that order.
    /// </summary>
    private string BuildStyle(TextSegment segment) {
        return FontFamilyCss(segment.Font) + BuildFontSizeStyle(segment) + BuildColorStyle(segment);
    }
    /// <summary>
    /// Null until GetSegments parses the page, and null again after each BuildTextHtml pass.
    /// </summary>
    private System.Collections.Generic.List<TextSegment> segments;
    private bool disposed;
}
