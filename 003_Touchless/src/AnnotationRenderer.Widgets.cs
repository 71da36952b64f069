/*
 * Turns a page's annotation dictionaries into TextSegment lists and keeps the renderer's cached
 * bounds and text-density state up to date. CollectFormAnnotations sorts widgets by field type
 * (/FT, read from the widget or its /Parent) and by flag bits. Most fields go through
 * BuildFieldAnnotations, while push-button and stamp appearances from agzy are copied over and
 * shifted to their /Rect. BuildFieldAnnotations gathers the value, font, per-character widths and
 * field flags into one segment, or returns agzx's appearance segments moved by the same offset.
 * Signature fields go through BuildAppearance, which maps the appearance form's BBox onto /Rect
 * and runs its content stream. RefreshContent caches its outcome in agrl, so the page is
 * reprocessed only while agrl is below zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Linq;

internal partial class AnnotationRenderer : IDisposable
{
    /// <summary>
    /// Returns null when annotations is null or empty; otherwise it returns a list, possibly empty,
    /// of segments from every widget and, when stampEnabled is set, from every stamp. The /FT tests
    /// run in a fixed order: choice, text, signature, then button. Each test reads the widget's own
    /// /FT first and falls back to the parent's, except the signature test, which looks only at the
    /// widget itself.
    /// </summary>
    internal List<TextSegment> CollectFormAnnotations(PdfDictionary[] annotations)
    {
        if (annotations != null)
        {
            int count = annotations.Length;
            if (count != 0)
            {
                List<TextSegment> result = new List<TextSegment>();
                foreach (PdfDictionary annotation in annotations)
                {
                    // Annotations for which aeif("/Widget") holds are handled in this block; any
                    // other annotation can only contribute through the stamp branch further down.
                    if (annotation.aeif("/Widget"))
                    {
                        string parentReference = annotation["/Parent"];
                        PdfDictionary parent = null;
                        if (parentReference != null)
                        {
                            // Field entries such as /FT and /Ff are read from this parent
                            // dictionary when the widget itself lacks them.
                            parent = Document.aemv(parentReference);
                        }
                        // A widget with no field type on itself or on its parent yields nothing.
                        if (annotation["/FT"] == null && (parent == null || parent["/FT"] == null))
                        {
                            continue;
                        }
                        if (annotation["/FT"] == "/Ch" || (parent != null && parent["/FT"] == "/Ch"))
                        {
                            // The widget's own /Ff takes precedence over the parent's. With
                            // neither present the flags stay 0, and the field is treated as a list
                            // box.
                            string choiceFlagsText = "";
                            if (annotation["/Ff"] != null)
                            {
                                choiceFlagsText = annotation["/Ff"];
                            }
                            else if (parent != null && parent["/Ff"] != null)
                            {
                                choiceFlagsText = parent["/Ff"];
                            }
                            int choiceFlags = 0;
                            if (!string.IsNullOrEmpty(choiceFlagsText))
                            {
                                PdfHelpers.aezf(choiceFlagsText, ref choiceFlags);
                            }
                            // BitArray index n is the value 1 << n, which is PDF field flag bit
                            // n+1, so index 17 is the Combo flag. For example, /Ff 131072 gives a
                            // combo box and /Ff 0 gives a list box.
                            BitArray choiceBits = new BitArray(new int[]
                            {
                                choiceFlags
                            });
                            bool isCombo = choiceBits[17];
                            TextSegment[] choiceSegments = BuildFieldAnnotations(annotation, parent, isCombo ? FieldType.ComboBox : FieldType.ListBox);
                            if (choiceSegments != null && choiceSegments.Length > 0)
                            {
                                result.AddRange(choiceSegments);
                            }
                            continue;
                        }
                        if (annotation["/FT"] == "/Tx" || (parent != null && parent["/FT"] == "/Tx"))
                        {
                            TextSegment[] textSegments = BuildFieldAnnotations(annotation, parent, FieldType.TextBox);
                            if (textSegments != null && textSegments.Length > 0)
                            {
                                result.AddRange(textSegments);
                            }
                            continue;
                        }
                        if (annotation["/FT"] == "/Sig")
                        {
                            TextSegment[] signatureSegments = BuildFieldAnnotations(annotation, parent, FieldType.Signature);
                            if (signatureSegments != null && signatureSegments.Length > 0)
                            {
                                result.AddRange(signatureSegments);
                            }
                            continue;
                        }
                        // Widgets whose field type is none of the four handled kinds are dropped.
                        if (!(annotation["/FT"] == "/Btn") && (parent == null || !(parent["/FT"] == "/Btn")))
                        {
                            continue;
                        }
                        string buttonFlagsText = "";
                        if (annotation["/Ff"] != null)
                        {
                            buttonFlagsText = annotation["/Ff"];
                        }
                        else if (parent != null && parent["/Ff"] != null)
                        {
                            buttonFlagsText = parent["/Ff"];
                        }
                        int buttonFlags = 0;
                        if (!string.IsNullOrEmpty(buttonFlagsText))
                        {
                            PdfHelpers.aezf(buttonFlagsText, ref buttonFlags);
                        }
                        BitArray buttonBits = new BitArray(new int[]
                        {
                            buttonFlags
                        });
                        // Index 16 is the Pushbutton bit and index 15 the Radio bit; with neither
                        // set, the button is a check box. For example, /Ff 65536 is a push button,
                        // 32768 a radio button, and 49152 a radio button that also has
                        // NoToggleToOff (index 14).
                        bool isPushButton = buttonBits[16];
                        bool isRadio = buttonBits[15];
                        bool isCheckBox = !buttonBits[16] && !buttonBits[15];
                        // -1 marks a missing /F, so the Hidden test below is skipped for such
                        // widgets.
                        int annotationFlags = -1;
                        if (annotation["/F"] != null)
                        {
                            annotationFlags = int.Parse(annotation["/F"]);
                        }
                        // Bit value 2 of the annotation flags is Hidden, so /F 6 (4|2) skips the
                        // button while /F 4 keeps it. This test is applied only to buttons.
                        if (annotationFlags != -1 && (annotationFlags & 2) == 2)
                        {
                            continue;
                        }
                        // Push buttons are drawn from their own normal appearance rather than
                        // through BuildFieldAnnotations, so their segments carry no field value,
                        // font or flags.
                        if (isPushButton)
                        {
                            if (annotation["/AP"] == null)
                            {
                                continue;
                            }
                            string appearanceReference = annotation["/AP"];
                            PdfDictionary appearance = null;
                            appearance = Document.aemv(appearanceReference);
                            double[] rect = (annotation["/Rect"] != null) ? PdfHelpers.afdk(annotation["/Rect"]) : null;
                            if (!appearance.ContainsKey("/N"))
                            {
                                continue;
                            }
                            string normalAppearance = appearance["/N"];
                            // agzy yields groups of segments in the appearance's own coordinates.
                            // Each segment's bich origin is moved by the /Rect lower-left corner
                            // (rect[0], rect[1]) so it lands at the widget's position.
                            foreach (List<TextSegment> group in agzy(normalAppearance, ""))
                            {
                                foreach (TextSegment segment in group)
                                {
                                    if (rect != null)
                                    {
                                        segment.bich.biaz += rect[0];
                                        segment.bich.biba += rect[1];
                                        // Segments with bibz set also carry GraphicsPath geometry
                                        // in bicc.afti. That geometry is shifted by the same
                                        // corner, scaled by ScaleX and agwe, with the y offset
                                        // negated.
                                        if (segment.bibz)
                                        {
                                            foreach (GraphicsPath graphicsPath in segment.bicc.afti)
                                            {
                                                Matrix matrix = new Matrix();
                                                matrix.Translate((float)(rect[0] * ScaleX), -(float)(rect[1] * agwe));
                                                graphicsPath.Transform(matrix);
                                            }
                                        }
                                    }
                                    result.Add(segment);
                                }
                            }
                            continue;
                        }
                        if (isCheckBox)
                        {
                            TextSegment[] checkBoxSegments = BuildFieldAnnotations(annotation, parent, FieldType.CheckBox);
                            if (checkBoxSegments != null && checkBoxSegments.Length > 0)
                            {
                                result.AddRange(checkBoxSegments);
                            }
                            continue;
                        }
                        if (!isRadio)
                        {
                            continue;
                        }
                        TextSegment[] radioSegments = BuildFieldAnnotations(annotation, parent, FieldType.RadioButton);
                        if (radioSegments != null && radioSegments.Length > 0)
                        {
                            result.AddRange(radioSegments);
                        }
                        continue;
                    }
                    // Stamps are taken only when stampEnabled is set and an /AP entry exists;
                    // other non-widget annotations are ignored.
                    if (!annotation.aeif("/Stamp") || annotation["/AP"] == null || !stampEnabled)
                    {
                        continue;
                    }
                    string stampReference = annotation["/AP"];
                    PdfDictionary stampAppearance = null;
                    stampAppearance = Document.aemv(stampReference);
                    if (!stampAppearance.ContainsKey("/N"))
                    {
                        continue;
                    }
                    string stampNormal = stampAppearance["/N"];
                    foreach (List<TextSegment> stampGroup in agzy(stampNormal, ""))
                    {
                        // With /Rect present, each segment's bich origin is moved by the rect's
                        // first two numbers, and its [0,0] and [1,1] entries are set to the third
                        // and fourth. For example, /Rect [50 60 200 120] adds 50 and 60 and writes
                        // 200 and 120.
                        if (annotation.ContainsKey("/Rect"))
                        {
                            double[] stampRect = PdfHelpers.afdk(annotation["/Rect"]);
                            foreach (TextSegment stampSegment in stampGroup)
                            {
                                stampSegment.bich.biaz += stampRect[0];
                                stampSegment.bich[0, 0] = stampRect[2];
                                stampSegment.bich.biba += stampRect[1];
                                stampSegment.bich[1, 1] = stampRect[3];
                                result.Add(stampSegment);
                            }
                        }
                        else
                        {
                            // Without /Rect, the stamp's segments are added at their appearance
                            // coordinates unchanged.
                            result.AddRange(stampGroup.ToArray());
                        }
                    }
                }
                return result;
            }
        }
        return null;
    }


    /// <summary>
    /// Runs the normal appearance form of the annotation and returns its segments. It returns null
    /// when /N is missing or "null", when /BBox is missing, or when the form's stream has no bhvz.
    /// The placement matrix, resources, colour spaces and XObjects are all set up before
    /// ProcessOperators runs, because it reads them during its single pass over the stream.
    /// </summary>
    protected List<TextSegment> BuildAppearance(PdfDictionary annotation, double x, double y, PdfStream stream)
    {
        string reference = annotation["/AP"];
        PdfDictionary form;
        // /AP and /N may each hold either an inline dictionary (afdy true) or a reference, which
        // is resolved through aeyz and aemu; the same test is repeated for /N.
        if (PdfHelpers.afdy(reference))
        {
            form = new PdfDictionary(reference);
        }
        else
        {
            form = Document.aemu(PdfHelpers.aeyz(reference));
        }
        reference = form["/N"];
        // A missing or literal "null" /N returns before any interpreter work is done.
        if (reference == null || reference == "null")
        {
            return null;
        }
        if (PdfHelpers.afdy(reference))
        {
            form = new PdfDictionary(reference);
        }
        else
        {
            form = Document.aemu(PdfHelpers.aeyz(reference));
        }
        ContentStreamProcessor processor = new ContentStreamProcessor(DefaultFontName, false, biew, bies, biet, biev, aguk, agum, agul, agun, ScaleX, agwe, biem, false);
        // When the form yields no fonts, they are loaded from FallbackDictionary instead.
        Dictionary<string, PdfFont> fonts = ContentStreamProcessor.LoadFonts(form, ref this.Document, DefaultFontName);
        if (fonts == null)
        {
            fonts = ContentStreamProcessor.LoadFonts(FallbackDictionary, ref this.Document, DefaultFontName);
        }
        ContentInterpreter interpreter = new ContentInterpreter(ref this.Document, DefaultFontName, fonts, biew, bies, biet, biev, biem, aguk, agum, agul, agun, ScaleX, agwe, true);
        // Without a /BBox the form cannot be placed, so null is returned.
        string boxText = form["/BBox"];
        if (boxText == null)
        {
            return null;
        }
        // An indirect /BBox is fetched through aeow first. After aezk, the text is split on spaces
        // into four numbers, read as x0 y0 x1 y1.
        if (PdfHelpers.aeyw(boxText))
        {
            boxText = Document.aeow(boxText).Trim();
        }
        boxText = PdfHelpers.aezk(boxText);
        string[] parts = boxText.Split(new char[]
        {
            ' '
        }, StringSplitOptions.RemoveEmptyEntries);
        // Identity matrix, used when the form has no /Matrix or its text is no longer than two
        // characters, such as "[]".
        string[] matrixParts = new string[]
        {
            "1",
            "0",
            "0",
            "1",
            "0",
            "0"
        };
        if (form["/Matrix"] != null)
        {
            string matrixText = form["/Matrix"];
            if (matrixText.Length > 2)
            {
                // Strips the enclosing brackets, so "[1 0 0 1 10 20]" becomes six tokens.
                matrixText = matrixText.Substring(1, matrixText.Length - 2).Trim();
                matrixParts = matrixText.Split(new char[]
                {
                    ' '
                }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
        Matrix2 formMatrix = new Matrix2(matrixParts);
        // All four BBox corners are transformed because a rotating or flipping Matrix can move any
        // corner to the extreme. The loop then takes the per-axis minimum and maximum over the
        // four. With the identity matrix and BBox [0 0 100 50], minimum is (0,0) and maximum is
        // (100,50).
        PdfPoint[] corners = new PdfPoint[4];
        corners[0] = formMatrix.afvc(new PdfPoint(PdfHelpers.afah(parts[0]), PdfHelpers.afah(parts[1])));
        corners[1] = formMatrix.afvc(new PdfPoint(PdfHelpers.afah(parts[2]), PdfHelpers.afah(parts[1])));
        corners[2] = formMatrix.afvc(new PdfPoint(PdfHelpers.afah(parts[2]), PdfHelpers.afah(parts[3])));
        corners[3] = formMatrix.afvc(new PdfPoint(PdfHelpers.afah(parts[0]), PdfHelpers.afah(parts[3])));
        // minimum and maximum start from corners[0] and corners[2] and are lowered or raised one
        // axis at a time. They end up as the bounding box of the transformed form.
        PdfPoint minimum = corners[0];
        PdfPoint maximum = corners[2];
        for (int i = 0; i < corners.Length; i++)
        {
            if (minimum.bico > corners[i].bico)
            {
                minimum.bico = corners[i].bico;
            }
            if (minimum.bicp > corners[i].bicp)
            {
                minimum.bicp = corners[i].bicp;
            }
            if (maximum.bico < corners[i].bico)
            {
                maximum.bico = corners[i].bico;
            }
            if (maximum.bicp < corners[i].bicp)
            {
                maximum.bicp = corners[i].bicp;
            }
        }
        // The annotation /Rect is read the same way: brackets are removed and the text is split on
        // spaces and newlines to give the target's lower and upper corners.
        boxText = annotation["/Rect"];
        if (PdfHelpers.aeyw(boxText))
        {
            boxText = Document.aeow(boxText).Trim();
        }
        boxText = boxText.Substring(1, boxText.Length - 2).Trim();
        parts = boxText.Split(new char[]
        {
            ' ',
            '\n'
        }, StringSplitOptions.RemoveEmptyEntries);
        PdfPoint rectLower = default(PdfPoint);
        PdfPoint rectUpper = default(PdfPoint);
        if (parts != null)
        {
            rectLower = new PdfPoint(PdfHelpers.afah(parts[0]), PdfHelpers.afah(parts[1]));
            rectUpper = new PdfPoint(PdfHelpers.afah(parts[2]), PdfHelpers.afah(parts[3]));
        }
        // afvj builds placement from the transformed box and the Rect corners. Then the form
        // matrix's biaz and biba are multiplied by placement's bibb and bibc before the product
        // placement * formMatrix is formed.
        Matrix2 placement = Matrix2.afvj(minimum, maximum, rectLower, rectUpper);
        formMatrix.biaz *= placement.bibb;
        formMatrix.biba *= placement.bibc;
        placement *= formMatrix;
        // When biaz of the combined matrix is NaN, the interpreter keeps the matrix it was created
        // with.
        if (!double.IsNaN(placement.biaz))
        {
            interpreter.SetCurrentMatrix(placement);
        }
        // A value like "12 0 R" splits into three parts whose first is a number, so object 12 is
        // loaded. Anything else, such as an inline "<< ... >>" dictionary, is parsed directly.
        if (form["/Resources"] != null)
        {
            string resourcesText = form["/Resources"];
            int resourcesObject = 0;
            string[] resourcesParts = resourcesText.Split(new char[]
            {
                ' '
            });
            PdfDictionary resources;
            if (resourcesParts.Length == 3 && PdfHelpers.aezf(resourcesText.Split(new char[]
            {
                ' ',
                '\n'
            })[0], ref resourcesObject))
            {
                resources = Document.aemu(resourcesObject);
            }
            else
            {
                resources = new PdfDictionary(form["/Resources"]);
            }
            // Graphics states, patterns and shadings are attached to the interpreter before the
            // content runs, because operators in the stream refer to them by name.
            if (resources["/ExtGState"] != null)
            {
                interpreter.ExtGStates = PdfHelpers.aeyt(resources["/ExtGState"], ref this.Document);
            }
            if (resources["/Pattern"] != null)
            {
                interpreter.Patterns = PdfHelpers.aeyt(resources["/Pattern"], ref this.Document);
            }
            if (resources["/Shading"] != null)
            {
                interpreter.Shadings = PdfHelpers.aeyt(resources["/Shading"], ref this.Document);
            }
        }
        List<PdfStream> xObjects = new List<PdfStream>();
        List<PdfStream> formXObjects = new List<PdfStream>();
        // Colour space names fall back to FallbackDictionary in the same way fonts do.
        List<string> colorSpaces = ContentStreamProcessor.GetColorSpaceNames(form, this.Document);
        if (colorSpaces == null)
        {
            colorSpaces = ContentStreamProcessor.GetColorSpaceNames(this.FallbackDictionary, this.Document);
        }
        ContentStreamProcessor.CollectXObjects(ref form, ref this.Document, out formXObjects, out xObjects);
        // The content stream is loaded by the object number in the first token of the /N value,
        // for example 7 for "7 0 R".
        stream = this.Document.aena(PdfHelpers.aezd(reference.Split(new char[]
        {
            ' ',
            '\n'
        })[0]));
        // A stream without bhvz yields null rather than an empty list.
        if (stream.bhvz == null)
        {
            return null;
        }
        // The stream data is decoded by StreamDecoder.aexe and interpreted with the placement and
        // resources set up above. Afterwards the buffer is closed, the lists and font table are
        // cleared, and the locals are released.
        MemoryStream content = new MemoryStream(StreamDecoder.aexe(stream, this.Document));
        List<TextSegment> segments = processor.ProcessOperators(ref content, ref fonts, ref interpreter, ref xObjects, ref formXObjects, ref colorSpaces, ref this.Document, true, false, new ContentStreamProcessor.GroupRenderer(this.__n237e71360bfa873c8f31dcc5), null);
        content.Close();
        xObjects.Clear();
        formXObjects.Clear();
        fonts.Clear();
        content = null;
        xObjects = null;
        formXObjects = null;
        fonts = null;
        interpreter = null;
        processor = null;
        return segments;
    }


    /// <summary>
    /// Reads the font size and font from a /DA string. Enclosing parentheses and spaces are
    /// trimmed, and the text is split on whitespace. The token before every Tf is passed to aezf
    /// with fontSize, so with several Tf operators the last one applies. The font returned is the
    /// value of the first key, in the fontResource dictionary's key order, whose name occurs
    /// anywhere in the text; null if none does. For example, "/Helv 12 Tf 0 g" with a /Helv key
    /// passes "12" and returns the /Helv entry.
    /// </summary>
    private string ResolveFontName(string appearance, string fontResource, ref int fontSize)
    {
        string text = appearance.Trim(new char[]
        {
            '(',
            ' ',
            ')'
        });
        string[] tokens = text.Split(new char[0]);
        for (int i = 0; i < tokens.Length; i++)
        {
            if (tokens[i] == "Tf" && i > 0)
            {
                PdfHelpers.aezf(tokens[i - 1], ref fontSize);
            }
        }
        PdfDictionary fonts = Document.aemv(fontResource);
        string[] names = new string[fonts.Count];
        fonts.Keys.CopyTo(names, 0);
        for (int j = 0; j < names.Length; j++)
        {
            if (text.Contains(names[j]))
            {
                return fonts[names[j]];
            }
        }
        return null;
    }


    /// <summary>
    /// Builds the segments for one form field. It produces a single TextSegment carrying value,
    /// font, per-character widths, field name, on/off state, choice options and field flags. If
    /// agzx appearances exist and agto allows them, it returns those appearance segments moved to
    /// the field's position instead. Signature fields return BuildAppearance's segments when there
    /// are any; otherwise they fall through to the single segment.
    /// </summary>
    private TextSegment[] BuildFieldAnnotations(PdfDictionary field, PdfDictionary parent, FieldType type)
    {
        // /DA falls back to the parent when the widget has none. It can remain null, in which case
        // no font or size is taken from it.
        string defaultAppearance = field["/DA"];
        if (defaultAppearance == null && parent != null)
        {
            defaultAppearance = parent["/DA"];
        }
        double[] rect = PdfHelpers.afdk(this.Document.aemh(field["/Rect"]));
        // The offsets are the rect's first two numbers relative to aguk and agul. The first two
        // ClipBounds entries are added back only when afae, with tolerance 0.01, returns 0 for
        // both ClipBounds[0] against aguk and ClipBounds[1] against agul.
        double offsetX = rect[0] - this.aguk;
        double offsetY = rect[1] - this.agul;
        if (this.ClipBounds != null && (int)PdfHelpers.afae(this.ClipBounds[0], this.aguk, 0.01) == 0 && (int)PdfHelpers.afae(this.ClipBounds[1], this.agul, 0.01) == 0)
        {
            offsetX += this.ClipBounds[0];
            offsetY += this.ClipBounds[1];
        }
        // rect[2] and rect[3] are rounded to integers and added to the offsets to form the upper
        // corner below.
        int width = (int)Math.Round(rect[2], 0);
        int height = (int)Math.Round(rect[3], 0);
        // state is 1 unless /AS is exactly /Off, so a field without /AS counts as state 1.
        int state = 1;
        if (field["/AS"] != null && field["/AS"] == "/Off")
        {
            state = 0;
        }
        // The size starts at the rounded height but is capped: any height above 12 × FontScale
        // drops to 10 × FontScale. With FontScale 1, height 20 gives 10 and height 9 stays 9. A Tf
        // in /DA can later replace this value.
        int size = height;
        if (size > (int)(12.0 * this.FontScale))
        {
            size = (int)(10.0 * this.FontScale);
        }
        // The value is looked up in this order: widget /V, then widget /DV when /V is missing or
        // blank, then (only if still null) parent /DV and parent /V. It ends as an empty string
        // rather than null.
        string value = this.Document.aemh(field["/V"]);
        List<TextSegment> appearances = null;
        if (value == null || value.Trim().Length == 0)
        {
            value = this.Document.aemh(field["/DV"]);
        }
        if (value == null && parent != null)
        {
            value = this.Document.aemh(parent["/DV"]);
            if (value == null || value.Trim().Length == 0)
            {
                value = this.Document.aemh(parent["/V"]);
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
        string onState = "";
        // For buttons, onState ends as the last /N key other than /Off, with its slash removed.
        // For example, /N << /Off ... /Choice1 ... >> gives "Choice1".
        if (type == FieldType.CheckBox || type == FieldType.RadioButton || type == FieldType.PushButton)
        {
            StringBuilder states = new StringBuilder();
            if (state == 0)
            {
                states.Append("/Yes/On");
            }
            else if (state == 1)
            {
                states.Append("/Off/No");
            }
            PdfDictionary appearance = this.Document.aemv(field["/AP"]);
            if (appearance != null && appearance.ContainsKey("/N"))
            {
                PdfDictionary normalStates = this.Document.aemv(appearance["/N"]);
                foreach (DictionaryEntry entry in normalStates)
                {
                    if (entry.Key.ToString() != "/Off")
                    {
                        onState = Convert.ToString(entry.Key).TrimStart(new char[]
                        {
                            '/'
                        });
                    }
                }
            }
            // agzx receives /AP and a state string chosen from state. If it returns nothing, the
            // value is cleared so the built segment shows no text.
            appearances = this.agzx(field["/AP"], states.ToString());
            if (appearances == null || appearances.Count == 0)
            {
                value = "";
            }
        }
        else if (type == FieldType.TextBox)
        {
            // Text boxes take their appearance segments from agzx with an empty state string.
            appearances = this.agzx(field["/AP"], "");
        }
        else if (type == FieldType.Signature)
        {
            List<TextSegment> signatureSegments = this.BuildAppearance(field, offsetY, offsetX, null);
            if (signatureSegments != null && signatureSegments.Count > 0)
            {
                return signatureSegments.ToArray();
            }
        }
        else if (type == FieldType.ComboBox || type == FieldType.ListBox)
        {
            // Choice fields resolve /Opt and /I through aeow. /Opt is parsed into options
            // (string[][]) by aezq and /I into selectedIndices by aezo; both stay null when
            // absent.
            string optionsText = field["/Opt"];
            if (!string.IsNullOrEmpty(optionsText))
            {
                optionsText = this.Document.aeow(optionsText);
                options = PdfHelpers.aezq(optionsText);
            }
            string indicesText = field["/I"];
            if (!string.IsNullOrEmpty(indicesText))
            {
                indicesText = this.Document.aeow(indicesText);
                selectedIndices = PdfHelpers.aezo(indicesText);
            }
        }
        // A radio widget with no /T of its own takes its name from its /Parent's /T; other field
        // types keep an empty name.
        string fieldName = this.Document.aemh(field["/T"]) ?? string.Empty;
        if (fieldName == string.Empty && type == FieldType.RadioButton)
        {
            string parentReference = field["/Parent"];
            if (parentReference != null)
            {
                PdfDictionary parentField = this.Document.aemv(parentReference);
                if (parentField != null)
                {
                    fieldName = (this.Document.aemh(parentField["/T"]) ?? string.Empty);
                }
            }
        }
        // Only biaz and biba are set on these two matrices, holding the field's lower-left and
        // upper-right corners.
        Matrix2 lower = new Matrix2();
        lower.biaz = offsetX;
        lower.biba = offsetY;
        Matrix2 upper = new Matrix2();
        upper.biaz = offsetX + width;
        upper.biba = offsetY + height;
        double fieldHeight = upper.biba - lower.biba;
        TextLayout layout = new TextLayout();
        // An inline /DR with /Font is searched using /DA through ResolveFontName, falling back to
        // aeil on the font dictionary. Without an inline /DR, the document-level bhvp /Font is
        // searched instead, using /DA only.
        string resourcesText = this.Document.aemh(field["/DR"]);
        string fontReference = "";
        if (PdfHelpers.afdy(resourcesText))
        {
            PdfDictionary resources = new PdfDictionary(resourcesText);
            if (resources.Count > 0 && resources.ContainsKey("/Font"))
            {
                string fontsReference = this.Document.aeow(resources["/Font"]);
                if (defaultAppearance != null)
                {
                    fontReference = this.ResolveFontName(defaultAppearance, fontsReference, ref size);
                }
                if (fontReference == null || fontReference == "")
                {
                    fontReference = this.Document.aemv(fontsReference).aeil();
                }
            }
        }
        else if (this.Document.bhvp != null && this.Document.bhvp.ContainsKey("/Font"))
        {
            if (defaultAppearance != null)
            {
                fontReference = this.ResolveFontName(defaultAppearance, this.Document.bhvp["/Font"], ref size);
            }
        }
        PdfStream fontStream = null;
        int fontObject;
        // Only a reference that aeyx turns into an object number yields a font stream. A loaded
        // stream marks the font embedded, which lets the value be encoded through it below;
        // otherwise a TimesNewRoman font from agnq is used.
        if (PdfHelpers.aeyx(fontReference, out fontObject))
        {
            fontStream = this.Document.aena(fontObject);
        }
        bool embedded = false;
        PdfFont font = null;
        if (fontStream != null)
        {
            font = new PdfFont(fontStream, this.Document, "?");
            embedded = true;
        }
        else
        {
            font = PdfFont.agnq("TimesNewRoman", this.Document, "?");
        }
        layout.agfu = size;
        List<double> widths = new List<double>();
        // defaultWidth spreads the field width evenly over the characters; for example, width 100
        // and value "abcd" give 25. It is replaced by the font's width whenever font is not null.
        double defaultWidth = (value.Length == 0) ? (upper.biaz - lower.biaz) : ((upper.biaz - lower.biaz) / (double)value.Length);
        List<byte> bytes = null;
        // The value is encoded with agnw only for embedded fonts. Otherwise, or when agnw yields
        // no bytes, ASCII bytes are used, one per character.
        if (embedded)
        {
            ByteBuffer encoded = font.agnw(value);
            if (encoded != null && encoded.agoi > 0)
            {
                bytes = new List<byte>(encoded.Data);
            }
        }
        if (bytes == null)
        {
            bytes = new List<byte>(Encoding.ASCII.GetBytes(value));
        }
        // Two bytes per character marks a two-byte encoding. The loop then skips the first byte of
        // each pair and measures the second; for example, 4 bytes for "AB" means bytes[1] and
        // bytes[3] are measured.
        bool doubleByte = value.Length > 0 && bytes.Count > 0 && bytes.Count / value.Length == 2;
        int k = 0;
        while (k < bytes.Count)
        {
            double charWidth = defaultWidth;
            if (doubleByte)
            {
                k++;
            }
            if (font != null)
            {
                charWidth = (double)font.agnc(new char[]
                {
                    (char)bytes[k]
                });
            }
            // Font widths are in thousandths of the font size, so a width of 500 at size 12 gives
            // 6. One entry is added per measured character.
            charWidth = charWidth * (double)size / 1000.0;
            widths.Add(charWidth);
            k++;
        }
        GraphicsState graphics = new GraphicsState();
        graphics.aftp = Color.Black;
        graphics.aftq = Color.Black;
        bool multiline = false;
        bool password = false;
        bool fileSelect = false;
        bool doNotSpellCheck = false;
        bool doNotScroll = false;
        bool comb = false;
        bool richText = false;
        bool combo = false;
        bool edit = false;
        bool sort = false;
        bool multiSelect = false;
        bool commitOnSelChange = false;
        bool noToggleToOff = false;
        bool radio = false;
        bool pushbutton = false;
        bool radiosInUnison = false;
        // Field flags use the same bit numbering as above (index n = PDF bit n+1). Index 25 is
        // read twice because PDF gives that bit two meanings: RichText for text fields and
        // RadiosInUnison for radio buttons. A field with that bit set therefore gets both
        // FieldFlags. A non-numeric /Ff leaves every flag false.
        string flagsText = this.Document.aemh(field["/Ff"]);
        if (flagsText != null)
        {
            int flagsValue = 0;
            if (int.TryParse(flagsText.Trim(), out flagsValue))
            {
                BitArray bitArray = new BitArray(new int[]
                {
                    flagsValue
                });
                multiline = bitArray[12];
                password = bitArray[13];
                fileSelect = bitArray[20];
                doNotSpellCheck = bitArray[22];
                doNotScroll = bitArray[23];
                comb = bitArray[24];
                richText = bitArray[25];
                combo = bitArray[17];
                edit = bitArray[18];
                sort = bitArray[19];
                multiSelect = bitArray[21];
                commitOnSelChange = bitArray[26];
                noToggleToOff = bitArray[14];
                radio = bitArray[15];
                pushbutton = bitArray[16];
                radiosInUnison = bitArray[25];
            }
        }
        // widths is passed for two constructor parameters, and fieldHeight is applied through ageo
        // after construction.
        TextSegment segment = new TextSegment(lower, upper, value, layout, graphics, font, widths, widths, bytes);
        segment.ageo(fieldHeight);
        segment.agal = type;
        segment.agar = selectedIndices;
        segment.agaq = options;
        segment.agam = fieldName;
        segment.agao = state;
        segment.agap = onState;
        if (multiline)
        {
            segment.agan |= FieldFlags.Multiline;
        }
        if (password)
        {
            segment.agan |= FieldFlags.Password;
        }
        if (fileSelect)
        {
            segment.agan |= FieldFlags.FileSelect;
        }
        if (doNotSpellCheck)
        {
            segment.agan |= FieldFlags.DoNotSpellCheck;
        }
        if (doNotScroll)
        {
            segment.agan |= FieldFlags.DoNotScroll;
        }
        if (comb)
        {
            segment.agan |= FieldFlags.Comb;
        }
        if (richText)
        {
            segment.agan |= FieldFlags.RichText;
        }
        if (combo)
        {
            segment.agan |= FieldFlags.Combo;
        }
        if (edit)
        {
            segment.agan |= FieldFlags.Edit;
        }
        if (sort)
        {
            segment.agan |= FieldFlags.Sort;
        }
        if (multiSelect)
        {
            segment.agan |= FieldFlags.MultiSelect;
        }
        if (commitOnSelChange)
        {
            segment.agan |= FieldFlags.CommitOnSelChange;
        }
        if (noToggleToOff)
        {
            segment.agan |= FieldFlags.NoToggleToOff;
        }
        if (radio)
        {
            segment.agan |= FieldFlags.Radio;
        }
        if (pushbutton)
        {
            segment.agan |= FieldFlags.Pushbutton;
        }
        if (radiosInUnison)
        {
            segment.agan |= FieldFlags.RadiosInUnison;
        }
        // When agto is neither NoDefaultAppearance nor CheckSignature and appearance segments
        // exist, those are returned instead of the built segment. Each one is shifted by the field
        // offsets in bich and, when present, in bicg. It also receives the field's flags and has
        // its path list replaced by an empty one.
        if (this.agto != AnnotationKind.NoDefaultAppearance && this.agto != AnnotationKind.CheckSignature && appearances != null && appearances.Count > 0)
        {
            foreach (TextSegment appearanceSegment in appearances)
            {
                appearanceSegment.bich.biaz += offsetX;
                appearanceSegment.bich.biba += offsetY;
                if (appearanceSegment.bicg != null)
                {
                    appearanceSegment.bicg.biaz += offsetX;
                    appearanceSegment.bicg.biba += offsetY;
                }
                appearanceSegment.agan = segment.agan;
                appearanceSegment.bicc.afti = new List<GraphicsPath>();
            }
            return appearances.ToArray();
        }
        return new TextSegment[]
        {
            segment
        };
    }


    /// <summary>
    /// Copies LineStyle, Visible, LineWidth, Contents and Title into their cached fields and
    /// updates the stored bounds agrf, agrg, agrh and agri. In CompleteOverlap mode, a copy of the
    /// bounds grown by 1 on every side is tested. The clip rectangle (agug, ClipTop, agui,
    /// ClipBottom) replaces the bounds only when that copy does not contain it. For example, bounds
    /// 0..100 test as -1..101 and stay as they are for a 0..100 clip. In any other mode the clip
    /// rectangle always replaces the bounds.
    /// </summary>
    private void UpdateBounds()
    {
        this.agra = this.LineStyle;
        this.agre = this.Visible;
        if (this.ClipMode == ClipMode.CompleteOverlap)
        {
            RectangleF current = new RectangleF((float)this.agrf, (float)this.agrg, (float)(this.agrh - this.agrf), (float)(this.agri - this.agrg));
            current.Inflate(1f, 1f);
            RectangleF clip = new RectangleF((float)this.agug, (float)this.ClipTop, (float)(this.agui - this.agug), (float)(this.ClipBottom - this.ClipTop));
            if (!current.Contains(clip))
            {
                this.agrf = this.agug;
                this.agrh = this.agui;
                this.agrg = this.ClipTop;
                this.agri = this.ClipBottom;
            }
        }
        else
        {
            this.agrf = this.agug;
            this.agrh = this.agui;
            this.agrg = this.ClipTop;
            this.agri = this.ClipBottom;
        }
        this.agrd = this.LineWidth;
        this.agrb = this.Contents;
        this.agrc = this.Title;
    }

    /// <summary>
    /// Sets agrl to the count of segments with agav, biby or bibz set, and agrm to whether the
    /// remaining text is shorter than agrn. It returns at once for image-only documents or when
    /// agrl is already 0 or more. Once it has run, it does nothing until agrl is set back below
    /// zero.
    /// </summary>
    private void RefreshContent()
    {
        if (this.Document.aeis == DocumentKind.ImageOnly)
        {
            return;
        }
        if (this.agrl > -1)
        {
            return;
        }
        List<TextSegment> segments = null;
        // When Annotations is set, it supplies the segments and no page processing happens.
        // Otherwise the page goes through ProcessPage, with group rendering on when agth or agti
        // is set and signature information requested when Clustering is SignatureInformation.
        if (this.Annotations != null)
        {
            segments = this.Annotations;
        }
        else
        {
            this.agrl = -1;
            this.agrm = false;
            ContentStreamProcessor processor = new ContentStreamProcessor(this.DefaultFontName, true, this.biew, this.bies, this.biet, this.biev, this.aguk, this.agum, this.agul, this.agun, this.ScaleX, this.agwe, this.biem, this.EscapeOutput);
            processor.RenderGroups = (this.agth || this.agti);
            if (this.Document.aeis != DocumentKind.ImageOnly)
            {
                bool signatureInformation = this.Clustering == BreakMode.SignatureInformation;
                segments = processor.ProcessPage(ref this.FallbackDictionary, ref this.Document, true, signatureInformation, new ContentStreamProcessor.GroupRenderer(this.__n237e71360bfa873c8f31dcc5), null);
            }
            else
            {
                segments = new List<TextSegment>();
            }
        }
        // agrl becomes 0 only once segments are in hand, and each flagged segment then increments
        // it.
        this.agrl = 0;
        StringBuilder stringBuilder = new StringBuilder();
        foreach (TextSegment segment in segments)
        {
            if (segment.agav || segment.biby || segment.bibz)
            {
                this.agrl++;
            }
            else if (!segment.bibz && (!this.bieo || (this.bieo && segment.bicg.biaz > this.ClipBounds[0] && segment.bicg.biba > this.ClipBounds[1] && segment.bich.biaz < this.ClipBounds[2] && segment.bich.biba < this.ClipBounds[3])))
            {
                // Unflagged text is collected only when bieo is off, or when the segment lies
                // inside ClipBounds: its bicg corner above entries [0] and [1] and its bich corner
                // below entries [2] and [3].
                stringBuilder.Append(segment.bibn);
            }
        }
        // The collected text is trimmed and passed through aezj and afee before its length is
        // compared with agrn.
        string text = stringBuilder.ToString().Trim();
        text = PdfHelpers.aezj(text);
        text = PdfHelpers.afee(text);
        this.agrm = (text.Length < this.agrn);
    }

    /// <summary>
    /// Passes the three flags on to LayoutWithRules, together with the current ForceRefresh value.
    /// </summary>
    protected void Refresh(bool first, bool second, bool third)
    {
        this.LayoutWithRules(first, second, third, this.ForceRefresh);
    }
}
