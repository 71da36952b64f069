/*
 * Turns a page's annotation dictionaries into TextSegment items for layout. CollectWidgets sorts
 * widget annotations by field type (/FT) and flag bits. Most fields go to BuildFieldWidgets, which
 * returns either the field's appearance-stream segments shifted into place or one built segment
 * carrying the value, font, character widths and flags. Push buttons and stamps are read straight
 * from their normal appearance XObject through CollectXObjectElements and moved by the
 * annotation's /Rect. BuildStampAppearance interprets an appearance stream with a matrix that fits
 * the form's BBox onto /Rect. UpdateBounds and ExtractFieldText work on the layout's own cached
 * fields: bounds copied from the clip box, and an item count with a short-text flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;

internal partial class BlockLayout : IDisposable
{
    /// <summary>
    /// Returns null, not an empty list, when the array is null or empty; otherwise returns a list,
    /// possibly empty, of segments in annotation order. Annotations that are neither widgets nor
    /// stamps add nothing.
    /// </summary>
    internal List<TextSegment> CollectWidgets(PdfDictionary[] annotations)
    {
        if (annotations == null)
        {
            return null;
        }

        if (annotations.Length == 0)
        {
            return null;
        }

        var contents = new List<TextSegment>();
        foreach (PdfDictionary annotation in annotations)
        {
            // Field type and flags may sit on the widget itself or on the field dictionary named
            // by its /Parent. Each test below looks at the widget first and falls back to the
            // parent.
            if (annotation.HasSubtype("/Widget"))
            {
                string parentRef = annotation["/Parent"];
                PdfDictionary parent = null;
                if (parentRef != null)
                {
                    parent = this.Document.ResolveDictionary(parentRef);
                }

                // A widget with no /FT on either dictionary is skipped.
                if (annotation["/FT"] == null && (parent == null || parent["/FT"] == null))
                {
                    continue;
                }
                else if (annotation["/FT"] == "/Ch" || (parent != null && parent["/FT"] == "/Ch"))
                {
                    // combo box/ list box
                    string choiceFlags = "";
                    // The widget's /Ff wins over the parent's. When both are missing or the text
                    // does not parse, the flag value stays 0.
                    if (annotation["/Ff"] != null)
                    {
                        choiceFlags = annotation["/Ff"];
                    }
                    else if (parent != null && parent["/Ff"] != null)
                    {
                        choiceFlags = parent["/Ff"];
                    }

                    int choiceFlagValue = 0;
                    if (!string.IsNullOrEmpty(choiceFlags))
                    {
                        PdfUtil.TryParseInt(choiceFlags, ref choiceFlagValue);
                    }

                    // A BitArray over one int makes index n test the value 1<<n. Index 17 (131072)
                    // is the Combo flag in the PDF field-flag table. For example, /Ff 131072 gives
                    // ComboBox, and /Ff 0 gives ListBox.
                    BitArray choiceBits = new BitArray(new[] { choiceFlagValue });
                    TextSegment[] choiceSegments = this.BuildFieldWidgets(annotation, parent, choiceBits[17] ? Step.ComboBox : Step.ListBox);
                    if (choiceSegments == null || choiceSegments.Length == 0)
                    {
                        continue;
                    }

                    contents.AddRange(choiceSegments);
                }
                else if (annotation["/FT"] == "/Tx" || (parent != null && parent["/FT"] == "/Tx"))
                {
                    TextSegment[] textSegments = this.BuildFieldWidgets(annotation, parent, Step.TextBox);
                    if (textSegments == null || textSegments.Length == 0)
                    {
                        continue;
                    }

                    contents.AddRange(textSegments);
                }
                else if (annotation["/FT"] == "/Sig")
                {
                    TextSegment[] signatureSegments = this.BuildFieldWidgets(annotation, parent, Step.Signature);
                    if (signatureSegments == null || signatureSegments.Length == 0)
                    {
                        continue;
                    }

                    contents.AddRange(signatureSegments);
                }
                else if (annotation["/FT"] == "/Btn" || (parent != null && parent["/FT"] == "/Btn"))
                {
                    string buttonFlags = "";
                    if (annotation["/Ff"] != null)
                    {
                        buttonFlags = annotation["/Ff"];
                    }
                    else if (parent != null && parent["/Ff"] != null)
                    {
                        buttonFlags = parent["/Ff"];
                    }

                    int buttonFlagValue = 0;
                    if (!string.IsNullOrEmpty(buttonFlags))
                    {
                        PdfUtil.TryParseInt(buttonFlags, ref buttonFlagValue);
                    }

                    // Index 16 (65536) is the push-button flag and index 15 (32768) is the radio
                    // flag; a button with neither is a check box. For example, /Ff 49152 (32768 +
                    // 16384) is a radio button that also has the no-toggle-to-off bit.
                    BitArray buttonBits = new BitArray(new[] { buttonFlagValue });
                    bool isPushButton = buttonBits[16];
                    bool isRadioButton = buttonBits[15];
                    bool isCheckBox = !buttonBits[16] && !buttonBits[15];
                    // The value -1 stands for "no /F entry". Annotation flag value 2 is the Hidden
                    // bit, so hidden buttons produce nothing. int.Parse is used here, so a
                    // non-integer /F throws.
                    int annotationFlags = -1;
                    if (annotation["/F"] != null)
                    {
                        annotationFlags = int.Parse(annotation["/F"]);
                    }

                    if (annotationFlags != -1 && (annotationFlags & 2) == 2)
                    {
                        continue;
                    }

                    // Push buttons are drawn only from their normal (/N) appearance stream; they
                    // never reach BuildFieldWidgets.
                    if (isPushButton)
                    {
                        if (annotation["/AP"] == null)
                        {
                            continue;
                        }

                        string appearanceRef = annotation["/AP"];
                        PdfDictionary appearance = null;
                        appearance = this.Document.ResolveDictionary(appearanceRef);
                        double[] rect = (annotation["/Rect"] != null) ? PdfUtil.ParseDoubleArray(annotation["/Rect"]) : null;
                        if (!appearance.ContainsKey("/N"))
                        {
                            continue;
                        }

                        string normalRef = appearance["/N"];
                        foreach (var segments in this.CollectXObjectElements(normalRef, ""))
                        {
                            foreach (TextSegment segment in segments)
                            {
                                // Appearance segments are positioned relative to the form, so the
                                // lower-left /Rect corner is added to move them onto the page.
                                // Floating segments also carry graphics paths in scaled units.
                                // Those paths get the same shift multiplied by ScaleX and ScaleY,
                                // with Y negated. For example, with rect[0]=100, rect[1]=200 and
                                // both scales 2, the translation is (200, -400).
                                if (rect != null)
                                {
                                    segment.StartMatrix.X += rect[0];
                                    segment.StartMatrix.Y += rect[1];
                                    if (segment.IsFloating)
                                    {
                                        foreach (GraphicsPath graphicsPath in segment.Scheme.Paths)
                                        {
                                            Matrix matrix = new Matrix();
                                            matrix.Translate((float)(rect[0] * this.ScaleX), -(float)(rect[1] * this.ScaleY));
                                            graphicsPath.Transform(matrix);
                                        }
                                    }
                                }

                                contents.Add(segment);
                            }
                        }

                        continue;
                    }
                    else if (isCheckBox)
                    {
                        TextSegment[] checkBoxSegments = this.BuildFieldWidgets(annotation, parent, Step.CheckBox);
                        if (checkBoxSegments == null || checkBoxSegments.Length == 0)
                        {
                            continue;
                        }

                        contents.AddRange(checkBoxSegments);
                        continue;
                    }
                    else
                    {
                        if (!isRadioButton)
                        {
                            continue;
                        }

                        TextSegment[] radioSegments = this.BuildFieldWidgets(annotation, parent, Step.RadioButton);
                        if (radioSegments == null || radioSegments.Length == 0)
                        {
                            continue;
                        }

                        contents.AddRange(radioSegments);
                        continue;
                    }
                }
            }
            else if (annotation.HasSubtype("/Stamp"))
            {
                // Stamps are drawn only when IsStampEnabled is set and an /AP entry exists.
                if (annotation["/AP"] == null || !this.IsStampEnabled)
                {
                    continue;
                }

                string stampAppearanceRef = annotation["/AP"];
                PdfDictionary stampAppearance = null;
                stampAppearance = this.Document.ResolveDictionary(stampAppearanceRef);
                if (!stampAppearance.ContainsKey("/N"))
                {
                    continue;
                }

                string stampNormalRef = stampAppearance["/N"];
                foreach (var segments in this.CollectXObjectElements(stampNormalRef, ""))
                {
                    // When /Rect is present, each segment is moved by the rect's first two numbers
                    // and its diagonal matrix entries take the third and fourth. For example, Rect
                    // [50 60 250 110] adds 50 to X and 60 to Y, and sets [0,0]=250 and [1,1]=110.
                    if (annotation.ContainsKey("/Rect"))
                    {
                        double[] stampRect = PdfUtil.ParseDoubleArray(annotation["/Rect"]);
                        foreach (TextSegment segment in segments)
                        {
                            segment.StartMatrix.X += stampRect[0];
                            segment.StartMatrix[0, 0] = stampRect[2];
                            segment.StartMatrix.Y += stampRect[1];
                            segment.StartMatrix[1, 1] = stampRect[3];
                            contents.Add(segment);
                        }

                        continue;
                    }

                    // Without /Rect, the group's segments are added unchanged.
                    contents.AddRange(segments.ToArray());
                }
            }
        }

        return contents;
    }

    /// <summary>
    /// Resolves /AP and then its /N entry, each of which may be an inline dictionary or an indirect
    /// object. It builds a reader and an interpreter from the page geometry, sets the interpreter
    /// matrix so the form's BBox lands on the annotation /Rect, and parses the decoded content
    /// stream. Returns null when /N is missing or the literal "null", when /BBox is missing, or
    /// when the stream has no data.
    /// </summary>
    protected List<TextSegment> BuildStampAppearance(PdfDictionary annotation, double offsetX, double offsetY, StreamObject stream)
    {
        string item = annotation["/AP"];
        PdfDictionary appearance = null;
        if (PdfUtil.IsDictionary(item))
        {
            appearance = new PdfDictionary(item);
        }
        else
        {
            appearance = this.Document.GetObject(PdfUtil.GetObjectNumber(item));
        }

        item = appearance["/N"];
        if (item == null || item == "null")
        {
            return null;
        }

        if (PdfUtil.IsDictionary(item))
        {
            appearance = new PdfDictionary(item);
        }
        else
        {
            appearance = this.Document.GetObject(PdfUtil.GetObjectNumber(item));
        }

        var reader = new PageContentReader(this.ResourceTag, false, Rotation2, Width, Height, RotatedHeight, this.BoxLeft, this.BoxRight, this.BoxHeight, this.BoxBottom,
            this.ScaleX, this.ScaleY, PageScale, false);
        // Fonts come from the appearance's own resources first; the page dictionary's fonts are
        // the fallback.
        Dictionary<string, PdfFont> fonts = PageContentReader.LoadFonts(appearance, ref this.Document, this.ResourceTag);
        if (fonts == null)
        {
            fonts = PageContentReader.LoadFonts(this.PageDictionary, ref this.Document, this.ResourceTag);
        }

        var interpreter = new ContentInterpreter(ref this.Document,
            this.ResourceTag, fonts, Rotation2, Width, Height, RotatedHeight, PageScale, this.BoxLeft, this.BoxRight, this.BoxHeight, this.BoxBottom,
            this.ScaleX, this.ScaleY, true);
        string boundingBoxText = appearance["/BBox"];
        if (boundingBoxText == null)
        {
            return null;
        }

        if (PdfUtil.IsReferenceValue(boundingBoxText))
        {
            boundingBoxText = this.Document.ResolveIndirect(boundingBoxText).Trim();
        }

        // The brackets are removed from the BBox array, which then splits into four numbers:
        // lower-left x and y, then upper-right x and y.
        boundingBoxText = PdfUtil.StripArrayBrackets(boundingBoxText);
        string[] boundingBox = boundingBoxText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // The identity matrix is the default. A present /Matrix is assumed to be bracketed, so its
        // first and last characters are dropped before splitting.
        string[] matrixValues = new[] { "1", "0", "0", "1", "0", "0" };
        if (appearance["/Matrix"] != null)
        {
            string matrixText = appearance["/Matrix"];
            matrixText = matrixText.Substring(1, matrixText.Length - 2).Trim();
            matrixValues = matrixText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        Matrix2 formMatrix = new Matrix2(matrixValues);
        // All four BBox corners go through the form matrix, and the loop keeps the smallest and
        // largest X and Y. A rotating or mirroring matrix can make any corner the extreme, so
        // taking only corners[0] and corners[2] would give an inverted or wrong box.
        PointD[] corners = new PointD[4];
        corners[0] = formMatrix.Transform(new PointD(PdfUtil.ParseFloat(boundingBox[0]), PdfUtil.ParseFloat(boundingBox[1])));
        corners[1] = formMatrix.Transform(new PointD(PdfUtil.ParseFloat(boundingBox[2]), PdfUtil.ParseFloat(boundingBox[1])));
        corners[2] = formMatrix.Transform(new PointD(PdfUtil.ParseFloat(boundingBox[2]), PdfUtil.ParseFloat(boundingBox[3])));
        corners[3] = formMatrix.Transform(new PointD(PdfUtil.ParseFloat(boundingBox[0]), PdfUtil.ParseFloat(boundingBox[3])));
        PointD lowerLeft = corners[0];
        PointD upperRight = corners[2];
        for (int i = 0; i < corners.Length; i++)
        {
            if (lowerLeft.X > corners[i].X)
            {
                lowerLeft.X = corners[i].X;
            }

            if (lowerLeft.Y > corners[i].Y)
            {
                lowerLeft.Y = corners[i].Y;
            }

            if (upperRight.X < corners[i].X)
            {
                upperRight.X = corners[i].X;
            }

            if (upperRight.Y < corners[i].Y)
            {
                upperRight.Y = corners[i].Y;
            }
        }

        string rectText = annotation["/Rect"];
        if (PdfUtil.IsReferenceValue(rectText))
        {
            rectText = this.Document.ResolveIndirect(rectText).Trim();
        }

        // The /Rect value, resolved if it is indirect, also loses its brackets. It is split on
        // spaces and newlines, since arrays may wrap across lines.
        rectText = rectText.Substring(1, rectText.Length - 2).Trim();
        string[] rectValues = rectText.Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        PointD rectLowerLeft = new PointD(PdfUtil.ParseFloat(rectValues[0]), PdfUtil.ParseFloat(rectValues[1]));
        PointD rectUpperRight = new PointD(PdfUtil.ParseFloat(rectValues[2]), PdfUtil.ParseFloat(rectValues[3]));
        // FitBox relates the transformed BBox to the /Rect corners. The form matrix's translation
        // is multiplied by the fit's Width and Height before the two matrices are composed.
        Matrix2 transform = Matrix2.FitBox(lowerLeft, upperRight, rectLowerLeft, rectUpperRight);
        formMatrix.X = formMatrix.X * transform.Width;
        formMatrix.Y = formMatrix.Y * transform.Height;
        transform *= formMatrix;
        // A NaN translation is never installed, and the interpreter then keeps the matrix it was
        // built with.
        if (!double.IsNaN(transform.X))
        {
            interpreter.SetCurrentMatrix(transform);
        }

        if (appearance["/Resources"] != null)
        {
            string resourcesText = appearance["/Resources"];
            PdfDictionary resources = null;
            // A value with exactly three space-separated tokens whose first token parses as an
            // int, such as "12 0 R", is treated as a reference to object 12. Any other text is
            // parsed as an inline dictionary.
            if (resourcesText.Split(new char[] { ' ' }).Length == 3)
            {
                string[] resourcesParts = resourcesText.Split(new[] { ' ', '\n' });
                int resourcesNumber = 0;
                if (PdfUtil.TryParseInt(resourcesParts[0], ref resourcesNumber))
                {
                    resources = this.Document.GetObject(resourcesNumber);
                }
                else
                {
                    resources = new PdfDictionary(appearance["/Resources"]);
                }
            }
            else
            {
                resources = new PdfDictionary(appearance["/Resources"]);
            }

            // Only ExtGState, Pattern and Shading resources are handed to the interpreter here.
            // Fonts and colour spaces are loaded separately.
            if (resources["/ExtGState"] != null)
            {
                interpreter.GraphicsStates = this.Document.ResolveDictionary(resources["/ExtGState"]);
            }

            if (resources["/Pattern"] != null)
            {
                interpreter.Patterns = this.Document.ResolveDictionary(resources["/Pattern"]);
            }

            if (resources["/Shading"] != null)
            {
                interpreter.Shadings = this.Document.ResolveDictionary(resources["/Shading"]);
            }
        }

        var streams = new List<StreamObject>();
        var resolvedStreams = new List<StreamObject>();
        // Colour space names come from the appearance first and from the page when the appearance
        // has none.
        List<string> colorSpaceNames = PageContentReader.GetColorSpaceNames(appearance, this.Document);
        if (colorSpaceNames == null)
        {
            colorSpaceNames = PageContentReader.GetColorSpaceNames(this.PageDictionary, this.Document);
        }

        PageContentReader.ResolveResources(ref appearance, ref this.Document, out resolvedStreams, out streams);
        StreamObject contentStream = null;
        // At this point item holds the /N value. Its first token is taken as the content stream's
        // object number, so "45 0 R" reads stream 45.
        item = item.Split(new[] { ' ', '\n' })[0];
        contentStream = this.Document.GetStreamByNumber(PdfUtil.ParseInt(item));
        if (contentStream.Data == null)
        {
            return null;
        }

        // The stream's filters are decoded before parsing. HandleFormXObject is the callback for
        // forms nested inside this appearance.
        MemoryStream memoryStream = new MemoryStream(PdfFilterDecoder.DecodeStreamData(contentStream, this.Document));
        List<TextSegment> result = reader.ParseOperators(ref memoryStream, ref fonts, ref interpreter, ref streams, ref resolvedStreams, ref colorSpaceNames, ref this.Document, true, false,
            new PageContentReader.FormXObjectHandler(HandleFormXObject), null);
        memoryStream.Close();
        streams.Clear();
        resolvedStreams.Clear();
        fonts.Clear();
        memoryStream = null;
        streams = null;
        resolvedStreams = null;
        fonts = null;
        interpreter = null;
        reader = null;
        return result;
    }

    /// <summary>
    /// Strips parentheses and spaces from the ends of the /DA string and splits it on whitespace.
    /// Each "Tf" operator takes the token before it as the font size, so the last Tf wins, and a
    /// size that TryParseInt rejects leaves fontSize unchanged. The method then returns the value
    /// of the first font-resource key that occurs anywhere in the /DA text, or null if none does.
    /// For example, "/Helv 10 Tf 0 g" sets fontSize to 10 and returns the entry stored under /Helv.
    /// </summary>
    private string FindFontResource(string appearance, string fontResource, ref int fontSize)
    {
        appearance = appearance.Trim(new char[] { '(', ' ', ')' });
        string[] tokens = appearance.Split(new char[0]);
        for (int i = 0; i < tokens.Length; i++)
        {
            bool isFontOperator = tokens[i] == "Tf";
            if (isFontOperator)
            {
                if (i > 0)
                {
                    PdfUtil.TryParseInt(tokens[i - 1], ref fontSize);
                }
            }
        }

        PdfDictionary fonts = this.Document.ResolveDictionary(fontResource);
        string[] fontNames = new string[fonts.Count];
        fonts.Keys.CopyTo(fontNames, 0);
        for (int j = 0; j < fontNames.Length; j++)
        {
            // This is a substring test, so a key such as /F1 also matches text containing /F10;
            // key order decides which one is returned.
            if (appearance.Contains(fontNames[j]))
            {
                return fonts[fontNames[j]];
            }
        }

        return null;
    }

    /// <summary>
    /// Builds the segments for one form field. Appearance-stream segments are returned when the
    /// stream yields any; a signature returns BuildStampAppearance's result when that is non-empty.
    /// Otherwise it returns a single segment synthesised from the field's value, font, measured
    /// character widths and /Ff flag bits.
    /// </summary>
    private TextSegment[] BuildFieldWidgets(PdfDictionary widget, PdfDictionary parent, Step kind)
    {
        // The default-appearance string is inherited from the parent when the widget has none.
        string defaultAppearance = widget["/DA"];
        if (defaultAppearance == null && parent != null)
        {
            defaultAppearance = parent["/DA"];
        }

        double[] rect = PdfUtil.ParseDoubleArray(this.Document.DecodeText(widget["/Rect"]));
        // Offsets are measured from BoxLeft and BoxHeight. Bounds is added only when its first two
        // values match those box values within 0.01.
        double offsetX = rect[0] - this.BoxLeft;
        double offsetY = rect[1] - this.BoxHeight;
        if (this.Bounds != null && PdfUtil.CompareWithTolerance(this.Bounds[0], this.BoxLeft, 0.01) == 0 &&
            PdfUtil.CompareWithTolerance(this.Bounds[1], this.BoxHeight, 0.01) == 0)
        {
            offsetX += this.Bounds[0];
            offsetY += this.Bounds[1];
        }

        int width = (int)Math.Round(rect[2]);
        int height = (int)Math.Round(rect[3]);
        // State is 1 unless /AS is exactly /Off; a missing /AS also counts as 1.
        int state = 1;
        if (widget["/AS"] != null && widget["/AS"] == "/Off")
        {
            state = 0;
        }

        // The font size starts at the rounded rect height and drops to 10*FontScale when it
        // exceeds 12*FontScale. With FontScale 1, a height of 30 gives 10 and a height of 11 stays
        // 11. A Tf size in /DA can still override this below.
        int fontSize = height;
        if (fontSize > (int)(12.0 * this.FontScale))
        {
            fontSize = (int)(10.0 * this.FontScale);
        }

        // Value order: the widget's /V, then its /DV if /V is null or blank. Only when the value
        // is still null and a parent exists does it try the parent's /DV, then the parent's /V.
        // The value ends as "" if everything is missing, so later code never sees null.
        string value = this.Document.DecodeText(widget["/V"]);
        List<TextSegment> appearanceSegments = null;
        if (value == null || value.Trim().Length == 0)
        {
            value = this.Document.DecodeText(widget["/DV"]);
        }

        if (value == null && parent != null)
        {
            value = this.Document.DecodeText(parent["/DV"]);
            if (value == null || value.Trim().Length == 0)
            {
                value = this.Document.DecodeText(parent["/V"]);
            }

            if (value == null)
            {
                value = "";
            }
        }

        if (value == null)
        {
            value = "";
        }

        string[][] options = null;
        int[] selectedIndices = null;
        string onStateName = "";
        // Button kinds pass a pair of state names to GetXObjectElements: "/Yes/On" when /AS is
        // /Off, and "/Off/No" otherwise.
        if (kind == Step.CheckBox || kind == Step.RadioButton || kind == Step.PushButton)
        {
            StringBuilder stateNames = new StringBuilder();
            if (state == 0)
            {
                stateNames.Append("/Yes/On");
            }
            else if (state == 1)
            {
                stateNames.Append("/Off/No");
            }

            PdfDictionary appearance = this.Document.ResolveDictionary(widget["/AP"]);
            if (appearance != null && appearance.ContainsKey("/N"))
            {
                PdfDictionary normalAppearance = this.Document.ResolveDictionary(appearance["/N"]);
                // The normal appearance's keys name the button's states. The last key that is not
                // /Off becomes onStateName without its slash; for example, keys /Off and /Choice1
                // give "Choice1".
                foreach (DictionaryEntry entry in normalAppearance)
                {
                    if (entry.Key.ToString() != "/Off")
                    {
                        onStateName = Convert.ToString(entry.Key).TrimStart('/');
                    }
                }
            }

            appearanceSegments = this.GetXObjectElements(widget["/AP"], stateNames.ToString());
            // When the appearance yields nothing, the value is cleared so the synthesised segment
            // carries no text.
            if (appearanceSegments == null || appearanceSegments.Count == 0)
            {
                value = "";
            }
        }
        else if (kind == Step.TextBox)
        {
            appearanceSegments = this.GetXObjectElements(widget["/AP"], "");
        }
        else if (kind == Step.Signature)
        {
            // If the signature appearance is empty, the code falls through and builds a plain
            // segment like the other kinds.
            List<TextSegment> signatureSegments = this.BuildStampAppearance(widget, offsetY, offsetX, null);
            if (signatureSegments != null && signatureSegments.Count > 0)
            {
                return signatureSegments.ToArray();
            }
        }
        else if (kind == Step.ComboBox || kind == Step.ListBox)
        {
            string selectedValue = widget["/V"];
            if (selectedValue != null)
            {
                selectedValue = this.Document.DecodeText(this.Document.ResolveIndirect(selectedValue));
            }

            // Choice fields read /Opt into option rows and /I into selected indices, resolving
            // each one first because either may be an indirect object.
            string optionsText = widget["/Opt"];
            if (!string.IsNullOrEmpty(optionsText))
            {
                optionsText = this.Document.ResolveIndirect(optionsText);
                options = PdfUtil.ParseOptionArray(optionsText);
            }

            string indicesText = widget["/I"];
            if (!string.IsNullOrEmpty(indicesText))
            {
                indicesText = this.Document.ResolveIndirect(indicesText);
                selectedIndices = PdfUtil.ParseIntArray(indicesText);
            }
        }

        // A radio widget usually has no /T of its own, so an empty name falls back to the parent
        // field's /T.
        string fieldName = this.Document.DecodeText(widget["/T"]) ?? string.Empty;
        if (fieldName == string.Empty && kind == Step.RadioButton)
        {
            string parentRef = widget["/Parent"];
            if (parentRef != null)
            {
                PdfDictionary parentField = this.Document.ResolveDictionary(parentRef);
                if (parentField != null)
                {
                    fieldName = (this.Document.DecodeText(parentField["/T"]) ?? string.Empty);
                }
            }
        }

        var startMatrix = new Matrix2();
        startMatrix.X = offsetX;
        startMatrix.Y = offsetY;
        var endMatrix = new Matrix2();
        endMatrix.X = offsetX + width;
        endMatrix.Y = offsetY + height;
        // The cached scale equals the rounded rect height used for the end matrix.
        double scale = endMatrix.Y - startMatrix.Y;
        var gradientOptions = new GradientOptions();
        string resourcesText = this.Document.DecodeText(widget["/DR"]);
        string fontRef = "";
        // With an inline /DR dictionary, the font named in /DA is used, or the first entry of
        // /DR's font dictionary when that match fails. Otherwise the document's default resources
        // are searched, but only when /DA exists. With neither, fontRef stays "".
        if (PdfUtil.IsDictionary(resourcesText))
        {
            var resources = new PdfDictionary(resourcesText);
            if (resources.Count > 0 && resources.ContainsKey("/Font"))
            {
                string fontResource = this.Document.ResolveIndirect(resources["/Font"]);
                if (defaultAppearance != null)
                {
                    fontRef = this.FindFontResource(defaultAppearance, fontResource, ref fontSize);
                }

                if (fontRef == null || fontRef == "")
                {
                    fontRef = this.Document.ResolveDictionary(fontResource).GetFirstValue();
                }
            }
        }
        else if (this.Document.DefaultResources != null && this.Document.DefaultResources.ContainsKey("/Font"))
        {
            this.Document.ResolveDictionary(this.Document.DefaultResources["/Font"]);
            if (defaultAppearance != null)
            {
                fontRef = this.FindFontResource(defaultAppearance, this.Document.DefaultResources["/Font"], ref fontSize);
            }
        }

        StreamObject fontStream = null;
        int fontObjectNumber;
        // A font is loaded from a stream only when fontRef is an indirect reference; in every
        // other case a standard TimesNewRoman font is created.
        if (PdfUtil.TryParseReference(fontRef, out fontObjectNumber))
        {
            fontStream = this.Document.GetStreamByNumber(fontObjectNumber);
        }

        bool hasEmbeddedFont = false;
        PdfFont font = null;
        if (fontStream != null)
        {
            font = new PdfFont(fontStream, this.Document, "?");
            hasEmbeddedFont = true;
        }
        else
        {
            font = PdfFont.CreateStandardFont("TimesNewRoman", this.Document, "?");
        }

        gradientOptions.ZoomX = fontSize;
        var charWidths = new List<double>();
        // When the value is empty, defaultWidth is the whole field width; otherwise the width is
        // split evenly per character, so a width of 100 and "abcd" give 25. defaultWidth is kept
        // only when font is null.
        double defaultWidth = (value.Length == 0) ? (endMatrix.X - startMatrix.X) : ((endMatrix.X - startMatrix.X) / value.Length);
        List<byte> bytes = null;
        // Bytes come from the embedded font's encoding when it writes any. Otherwise they are
        // ASCII, and Encoding.ASCII turns non-ASCII characters into '?'.
        if (hasEmbeddedFont)
        {
            ByteBuffer encoded = font.EncodeText(value);
            if (encoded != null && encoded.Position > 0)
            {
                bytes = new List<byte>(encoded.Data);
            }
        }

        if (bytes == null)
        {
            bytes = new List<byte>(Encoding.ASCII.GetBytes(value));
        }

        // When there are two bytes per character, the loop steps over the first byte of each pair
        // and measures the second, giving one width per character. For example, "AB" encoded as 00
        // 41 00 42 measures 0x41 and 0x42. Widths are in thousandths of the font size, so 500 at
        // size 10 becomes 5.
        bool isTwoByte = value.Length > 0 && bytes.Count > 0 && bytes.Count / value.Length == 2;
        for (int i = 0; i < bytes.Count; i++)
        {
            double charWidth = defaultWidth;
            if (isTwoByte)
            {
                i++;
            }

            if (font != null)
            {
                charWidth = font.MeasureString(new[]
                {
                    (char)bytes[i]
                });
            }

            charWidth = charWidth * fontSize / 1000.0;
            charWidths.Add(charWidth);
        }

        var style = new GraphicsStyle();
        style.FillColor = Color.Black;
        style.StrokeColor = Color.Black;
        bool isMultiline = false;
        bool isPassword = false;
        bool isFileSelect = false;
        bool doNotSpellCheck = false;
        bool doNotScroll = false;
        bool isComb = false;
        bool isRichText = false;
        bool isCombo = false;
        bool isEdit = false;
        bool isSort = false;
        bool isMultiSelect = false;
        bool commitOnSelChange = false;
        bool noToggleToOff = false;
        bool isRadio = false;
        bool isPushbutton = false;
        bool radiosInUnison = false;
        // Flags are read only from the widget's own /Ff here, not from the parent, and a
        // non-integer value leaves every flag false. Index 25 sets both isRichText and
        // radiosInUnison, because the PDF field-flag table gives that bit different meanings for
        // text and button fields. Whenever the bit is on, both group flags are set.
        string flagsText = this.Document.DecodeText(widget["/Ff"]);
        if (flagsText != null)
        {
            int flagValue = 0;
            if (int.TryParse(flagsText.Trim(), out flagValue))
            {
                var flagBits = new BitArray(new[]
                {
                    flagValue
                });
                isMultiline = flagBits[12];
                isPassword = flagBits[13];
                isFileSelect = flagBits[20];
                doNotSpellCheck = flagBits[22];
                doNotScroll = flagBits[23];
                isComb = flagBits[24];
                isRichText = flagBits[25];
                isCombo = flagBits[17];
                isEdit = flagBits[18];
                isSort = flagBits[19];
                isMultiSelect = flagBits[21];
                commitOnSelChange = flagBits[26];
                noToggleToOff = flagBits[14];
                isRadio = flagBits[15];
                isPushbutton = flagBits[16];
                radiosInUnison = flagBits[25];
            }
        }

        // The same charWidths list is passed for both width arguments.
        TextSegment segment = new TextSegment(startMatrix, endMatrix, value, gradientOptions, style, font, charWidths, charWidths, bytes);
        segment.SetCachedScale(scale);
        segment.ControlKind = kind;
        segment.SelectedIndices = selectedIndices;
        segment.Options = options;
        segment.FieldName = fieldName;
        segment.CheckState = state;
        segment.FieldText = onStateName;
        if (isMultiline)
        {
            segment.Group |= ImageFlags2.Multiline;
        }

        if (isPassword)
        {
            segment.Group |= ImageFlags2.Password;
        }

        if (isFileSelect)
        {
            segment.Group |= ImageFlags2.FileSelect;
        }

        if (doNotSpellCheck)
        {
            segment.Group |= ImageFlags2.DoNotSpellCheck;
        }

        if (doNotScroll)
        {
            segment.Group |= ImageFlags2.DoNotScroll;
        }

        if (isComb)
        {
            segment.Group |= ImageFlags2.Comb;
        }

        if (isRichText)
        {
            segment.Group |= ImageFlags2.RichText;
        }

        if (isCombo)
        {
            segment.Group |= ImageFlags2.Combo;
        }

        if (isEdit)
        {
            segment.Group |= ImageFlags2.Edit;
        }

        if (isSort)
        {
            segment.Group |= ImageFlags2.Sort;
        }

        if (isMultiSelect)
        {
            segment.Group |= ImageFlags2.MultiSelect;
        }

        if (commitOnSelChange)
        {
            segment.Group |= ImageFlags2.CommitOnSelChange;
        }

        if (noToggleToOff)
        {
            segment.Group |= ImageFlags2.NoToggleToOff;
        }

        if (isRadio)
        {
            segment.Group |= ImageFlags2.Radio;
        }

        if (isPushbutton)
        {
            segment.Group |= ImageFlags2.Pushbutton;
        }

        if (radiosInUnison)
        {
            segment.Group |= ImageFlags2.RadiosInUnison;
        }

        // Appearance segments take precedence over the synthesised one. Each is shifted by the
        // field offset, inherits the field's Group flags, and has its Paths replaced with an empty
        // list, so its vector paths are dropped. The value, name and state set on the synthesised
        // segment are not copied onto them.
        if (appearanceSegments != null)
        {
            if (appearanceSegments.Count > 0)
            {
                foreach (TextSegment appearanceSegment in appearanceSegments)
                {
                    appearanceSegment.StartMatrix.X += offsetX;
                    appearanceSegment.StartMatrix.Y += offsetY;
                    if (appearanceSegment.EndMatrix != null)
                    {
                        appearanceSegment.EndMatrix.X += offsetX;
                        appearanceSegment.EndMatrix.Y += offsetY;
                    }

                    appearanceSegment.Group = segment.Group;
                    appearanceSegment.Scheme.Paths = new List<GraphicsPath>();
                }

                return appearanceSegments.ToArray();
            }
        }

        return new TextSegment[]
        {
            segment
        };
    }

    /// <summary>
    /// Snapshots several properties into cached fields, then sets the bounds to the clip rectangle.
    /// In Incremental mode the existing bounds are kept when, grown by 1 on every side, they
    /// already contain the clip rectangle. For example, bounds 0..100 keep a clip of 0.5..100.5,
    /// because the grown box -1..101 contains it.
    /// </summary>
    private void UpdateBounds()
    {
        this.cachedFieldName = this.Label;
        this.cachedFieldValue = this.Caption;
        this.lastAngle = this.Angle;
        this.cropBoxCache = this.FieldKind;
        this.isRotated = this.IsFieldVisible;
        if (this.AppendMode == Sampling.Incremental)
        {
            var rectangle = new RectangleF((float)this.boundsLeft, (float)this.boundsTop, (float)(this.boundsRight - this.boundsLeft),
                (float)(this.boundsBottom - this.boundsTop));
            rectangle.Inflate(1f, 1f);
            var rectangle2 = new RectangleF((float)this.ClipLeft, (float)this.ClipTop, (float)(this.ClipRight - this.ClipLeft),
                (float)(this.ClipBottom - this.ClipTop));
            if (rectangle.Contains(rectangle2))
            {
                return;
            }

            this.boundsLeft = this.ClipLeft;
            this.boundsRight = this.ClipRight;
            this.boundsTop = this.ClipTop;
            this.boundsBottom = this.ClipBottom;
        }
        else
        {
            this.boundsLeft = this.ClipLeft;
            this.boundsRight = this.ClipRight;
            this.boundsTop = this.ClipTop;
            this.boundsBottom = this.ClipBottom;
        }
    }

    /// <summary>
    /// Counts the page's text, image and floating items into ItemCount and sets IsCountEnabled when
    /// the remaining text is shorter than charSpacing. An ItemCount above -1 marks the work as
    /// done, so a second call returns at once, as does any call while ImageMode is enabled.
    /// </summary>
    private void ExtractFieldText()
    {
        if (this.Document.ImageMode == Toggle.Enabled)
        {
            return;
        }
        if (this.ItemCount > -1)
        {
            return;
        }

        List<TextSegment> list = null;
        // Items already held in currentItems are reused; the page content is parsed only when
        // there are none.
        if (this.currentItems != null)
        {
            list = this.currentItems;
        }

        if (list == null)
        {
            this.ItemCount = -1;
            this.IsCountEnabled = false;
            var reader = new PageContentReader(this.ResourceTag, true, Rotation2, Width, Height, RotatedHeight, this.BoxLeft, this.BoxRight,
                this.BoxHeight, this.BoxBottom, this.ScaleX, this.ScaleY, PageScale, this.useCompression);
            reader.ApplyGroupTransparency = (this.HasSoftMask || this.HasBlendMode);
            if (this.Document.ImageMode == Toggle.Enabled)
            {
                list = new List<TextSegment>();
            }
            else
            {
                bool grouped = this.GroupMode == Interpolation.None;
                list = reader.ParseContent(ref this.PageDictionary,
                    ref this.Document, true, grouped, new PageContentReader.FormXObjectHandler(HandleFormXObject), null);
            }
        }

        this.ItemCount = 0;
        var stringBuilder = new StringBuilder();
        foreach (TextSegment segment in list)
        {
            // Any segment that is text, floating, or flagged by IsImage is counted as an item and
            // adds no text.
            if (segment.IsImage || segment.IsText || segment.IsFloating)
            {
                this.ItemCount++;
            }
            else if (!segment.IsFloating)
            {
                // When Rotation is set, only segments whose box overlaps Bounds contribute text;
                // Bounds is read as minimum X and Y followed by maximum X and Y.
                if (!this.Rotation || (this.Rotation && segment.EndMatrix.X > this.Bounds[0] &&
                                       segment.EndMatrix.Y > this.Bounds[1] &&
                                       segment.StartMatrix.X < this.Bounds[2] && segment.StartMatrix.Y < this.Bounds[3]))
                {
                    stringBuilder.Append(segment.Text);
                }
            }
        }

        // The gathered text is trimmed, cleaned and whitespace-compressed before its length is
        // compared. For example, with charSpacing 10 the text "abc" sets IsCountEnabled to true.
        string text = stringBuilder.ToString().Trim();
        text = PdfUtil.CleanText(text);
        text = PdfUtil.CompressWhitespace(text);

        this.IsCountEnabled = (text.Length < this.charSpacing);
    }

    /// <summary>
    /// Forwards the three flags, together with the current AllowSplit setting, to RebuildLines.
    /// </summary>
    protected void RefreshAppearance(bool first, bool second, bool third)
    {
        this.RebuildLines(first, second, third, this.AllowSplit);
    }
}
