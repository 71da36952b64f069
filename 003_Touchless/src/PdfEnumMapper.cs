/*
 * Converts the program's enum values to and from the names, strings, numbers and arrays used to
 * encode them in PDF objects. Each writer switches on an enum member and builds a new PdfName,
 * PdfString, PdfNumber or plain string from a StringTable entry. Each reader takes the object's
 * text and tests it against StringTable entries with ordinal, case-sensitive string equality, in
 * order. A null or unmatched input yields a fixed fallback member, so readers return a value
 * instead of throwing. The methods are static and share no state, so they can be called in any
 * order, and reading and writing each look up their own table entries.
 */
using System;
using System.IO;
using System.Text;
using Bytescout.PDF;
/// <summary>
/// Declares no fields, so nothing in this class carries over from one call to the next.
/// </summary>
internal static class PdfEnumMapper
{
    /// <summary>
    /// Five members have cases. Unsupported and any other value fall out of the switch to the
    /// empty-name result below.
    /// </summary>
    public static PdfName ModeKindToName(ModeKind a)
    {
        switch(a)
        {
            case ModeKind.Date:
                return new PdfName(StringTable.Get(307536));
            case ModeKind.Geographic:
                return new PdfName(StringTable.Get(307538));
            case ModeKind.Text:
                return new PdfName(StringTable.Get(308908));
            case ModeKind.Time:
                return new PdfName(StringTable.Get(308910));
            case ModeKind.Timestamp:
                return new PdfName(StringTable.Get(308904));
        }
        // A PdfName built from an empty string is returned rather than null, so callers always get
        // an object back.
        return new PdfName("");
    }
    /// <summary>
    /// Null is checked before GetValue is called. Null, or text that matches none of the five
    /// entries, gives Unsupported.
    /// </summary>
    public static ModeKind NameToModeKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(308906))
                return ModeKind.Date;
            if(b == StringTable.Get(308900))
                return ModeKind.Geographic;
            if(b == StringTable.Get(308902))
                return ModeKind.Text;
            if(b == StringTable.Get(308896))
                return ModeKind.Time;
            if(b == StringTable.Get(308898))
                return ModeKind.Timestamp;
        }
        return ModeKind.Unsupported;
    }
    /// <summary>
    /// Only Off and Document have cases. On, and any value the switch does not list, is written
    /// with entry 308914.
    /// </summary>
    public static PdfName StyleKindToName(PdfRectangle a)
    {
        switch(a)
        {
            case PdfRectangle.Off:
                return new PdfName(StringTable.Get(308924));
            case PdfRectangle.Document:
                return new PdfName(StringTable.Get(308920));
        }
        return new PdfName(StringTable.Get(308914));
    }
    /// <summary>
    /// On has no test of its own. It is reached only through the fallback, which also covers a null
    /// name.
    /// </summary>
    public static PdfRectangle NameToStyleKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(308877))
                return PdfRectangle.Off;
            if(b == StringTable.Get(308873))
                return PdfRectangle.Document;
        }
        return PdfRectangle.On;
    }
    /// <summary>
    /// Three members are tested. Image has no test and comes only from the fallback, so null or
    /// unknown text reads as Image.
    /// </summary>
    public static PdfColor NameToTagKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(308867))
                return PdfColor.Document;
            if(b == StringTable.Get(308889))
                return PdfColor.Form;
            if(b == StringTable.Get(308883))
                return PdfColor.Tag;
        }
        return PdfColor.Image;
    }
    /// <summary>
    /// Image has no case and takes the default entry, together with any value the switch does not
    /// list.
    /// </summary>
    public static PdfName TagKindToName(PdfColor a)
    {
        switch(a)
        {
            case PdfColor.Document:
                return new PdfName(StringTable.Get(308975));
            case PdfColor.Form:
                return new PdfName(StringTable.Get(308965));
            case PdfColor.Tag:
                return new PdfName(StringTable.Get(308991));
        }
        return new PdfName(StringTable.Get(308987));
    }
    /// <summary>
    /// Only one table entry is recognised. An exact match gives On, and null or any other text
    /// gives DownLeft.
    /// </summary>
    public static AnnotationColor NameToFlagKind(PdfName a)
    {
        if(a == null)
            return AnnotationColor.DownLeft;
        return ((a.GetValue() == StringTable.Get(308979)) ? AnnotationColor.On : AnnotationColor.DownLeft);
    }
    /// <summary>
    /// On writes one entry. DownLeft and every other value write the second entry.
    /// </summary>
    public static PdfName FlagKindToName(AnnotationColor a)
    {
        if(a == AnnotationColor.On)
            return new PdfName(StringTable.Get(308941));
        return new PdfName(StringTable.Get(308943));
    }
    /// <summary>
    /// Down and Left are tested. Right has no test and is the fallback for null and unknown text.
    /// </summary>
    public static PositionKind NameToPositionKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(308932))
                return PositionKind.Down;
            if(b == StringTable.Get(308928))
                return PositionKind.Left;
        }
        return PositionKind.Right;
    }
    /// <summary>
    /// Right has no case, so it and any unlisted value share the entry after the switch.
    /// </summary>
    public static PdfName PositionKindToName(PositionKind a)
    {
        switch(a)
        {
            case PositionKind.Down:
                return new PdfName(StringTable.Get(308956));
            case PositionKind.Left:
                return new PdfName(StringTable.Get(308952));
        }
        return new PdfName(StringTable.Get(308948));
    }
    /// <summary>
    /// Maps a name to KindKind. Three members are tested, and Pulsated is returned for null or any
    /// other text.
    /// </summary>
    public static KindKind NameToKindKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(308780))
                return KindKind.BevelLighting;
            if(b == StringTable.Get(308778))
                return KindKind.Texturisation;
            if(b == StringTable.Get(308775))
                return KindKind.Shadow;
        }
        return KindKind.Pulsated;
    }
    /// <summary>
    /// Description has an explicit case that uses entry 308758, and the default branch uses the
    /// same entry. So Description and any unlisted member write the same name.
    /// </summary>
    public static PdfName AnnotationTypeToName(AnnotationType2 a)
    {
        switch (a)
        {
            case AnnotationType2.Alignment:
                return new PdfName(StringTable.Get(308798));
            case AnnotationType2.Border:
                return new PdfName(StringTable.Get(308791));
            case AnnotationType2.Color:
                return new PdfName(StringTable.Get(308748));
            case AnnotationType2.Creator:
                return new PdfName(StringTable.Get(308737));
            case AnnotationType2.Description:
                return new PdfName(StringTable.Get(308758));
            case AnnotationType2.Distance:
                return new PdfName(StringTable.Get(308844));
            case AnnotationType2.Domain:
                return new PdfName(StringTable.Get(308833));
            case AnnotationType2.Format:
                return new PdfName(StringTable.Get(308857));
            case AnnotationType2.Granularity:
                return new PdfName(StringTable.Get(308855));
            case AnnotationType2.Indentation:
                return new PdfName(StringTable.Get(308810));
            case AnnotationType2.InkThickness:
                return new PdfName(StringTable.Get(308827));
            case AnnotationType2.LineEnd:
                return new PdfName(StringTable.Get(309167));
            case AnnotationType2.LineStart:
                return new PdfName(StringTable.Get(309179));
            case AnnotationType2.LineThickness:
                return new PdfName(StringTable.Get(309168));
            default:
                return new PdfName(StringTable.Get(308758));
        }
    }
    /// <summary>
    /// Thirteen members are tested, and Description has none. It comes only from the fallback, so
    /// null and unrecognised names both read as Description.
    /// </summary>
    public static AnnotationType2 NameToAnnotationType(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(309130))
                return AnnotationType2.Alignment;
            if(b == StringTable.Get(309123))
                return AnnotationType2.Border;
            if(b == StringTable.Get(309144))
                return AnnotationType2.Color;
            if(b == StringTable.Get(309229))
                return AnnotationType2.Creator;
            if(b == StringTable.Get(309218))
                return AnnotationType2.Distance;
            if(b == StringTable.Get(309239))
                return AnnotationType2.Domain;
            if(b == StringTable.Get(309199))
                return AnnotationType2.Format;
            if(b == StringTable.Get(309189))
                return AnnotationType2.Granularity;
            if(b == StringTable.Get(309208))
                return AnnotationType2.Indentation;
            if(b == StringTable.Get(309033))
                return AnnotationType2.InkThickness;
            if(b == StringTable.Get(309053))
                return AnnotationType2.LineEnd;
            if(b == StringTable.Get(309001))
                return AnnotationType2.LineStart;
            if(b == StringTable.Get(308998))
                return AnnotationType2.LineThickness;
        }
        return AnnotationType2.Description;
    }
    /// <summary>
    /// Steps, Title and Tree are tested. Hide is the fallback for null and unmatched text.
    /// </summary>
    public static QualityKind NameToQualityKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(309016))
                return QualityKind.Steps;
            if(b == StringTable.Get(309014))
                return QualityKind.Title;
            if(b == StringTable.Get(309101))
                return QualityKind.Tree;
        }
        return QualityKind.Hide;
    }
    /// <summary>
    /// Hide has no case and takes the entry after the switch.
    /// </summary>
    public static PdfName QualityKindToName(QualityKind a)
    {
        switch(a)
        {
            case QualityKind.Steps:
                return new PdfName(StringTable.Get(309098));
            case QualityKind.Title:
                return new PdfName(StringTable.Get(309088));
            case QualityKind.Tree:
                return new PdfName(StringTable.Get(309119));
        }
        return new PdfName(StringTable.Get(309108));
    }
    /// <summary>
    /// The View case and the trailing default both use entry 309084, so unlisted values are written
    /// the same way as View.
    /// </summary>
    public static PdfName OrientationKindToName(OrientationKind a)
    {
        switch(a)
        {
            case OrientationKind.Add:
                return new PdfName(StringTable.Get(309105));
            case OrientationKind.Edit:
                return new PdfName(StringTable.Get(309067));
            case OrientationKind.View:
                return new PdfName(StringTable.Get(309084));
            case OrientationKind.Move:
                return new PdfName(StringTable.Get(309077));
        }
        return new PdfName(StringTable.Get(309084));
    }
    /// <summary>
    /// View is both tested explicitly and returned as the fallback. Null, unknown text and the View
    /// entry therefore all read as View.
    /// </summary>
    public static OrientationKind NameToOrientationKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(308398))
                return OrientationKind.Add;
            if(b == StringTable.Get(308384))
                return OrientationKind.Edit;
            if(b == StringTable.Get(308409))
                return OrientationKind.View;
            if(b == StringTable.Get(308402))
                return OrientationKind.Move;
        }
        return OrientationKind.View;
    }
    /// <summary>
    /// Returns a plain string instead of a PdfName. Values the switch does not list produce an
    /// empty string.
    /// </summary>
    public static string FillKindToString(FillKind a)
    {
        switch(a)
        {
            case FillKind.Ellipse:
                return StringTable.Get(308363);
            case FillKind.Flood:
                return StringTable.Get(308359);
            case FillKind.Cloud:
                return StringTable.Get(308353);
            case FillKind.Rectangle:
                return StringTable.Get(308381);
            case FillKind.Sketch:
                return StringTable.Get(308376);
        }
        return "";
    }
    /// <summary>
    /// There is no null check, because the string == operator in C# returns false when one side is
    /// null. A null input therefore falls through every test to Ellipse. Ellipse has no test of its
    /// own and is only the fallback.
    /// </summary>
    public static FillKind StringToFillKind(string a)
    {
        if(a == StringTable.Get(308373))
            return FillKind.Flood;
        if(a == StringTable.Get(308375))
            return FillKind.Cloud;
        if(a == StringTable.Get(308371))
            return FillKind.Rectangle;
        if(a == StringTable.Get(308462))
            return FillKind.Sketch;
        return FillKind.Ellipse;
    }
    /// <summary>
    /// Full is both tested and used as the fallback, so null or unknown text reads as Full.
    /// </summary>
    public static AlignKind NameToAlignKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(308459))
                return AlignKind.Full;
            if(b == StringTable.Get(308448))
                return AlignKind.Half;
            if(b == StringTable.Get(308477))
                return AlignKind.Line;
            if(b == StringTable.Get(308468))
                return AlignKind.Tick;
        }
        return AlignKind.Full;
    }
    /// <summary>
    /// The Full case and the default use the same entry, 308431, so unlisted values are written as
    /// Full.
    /// </summary>
    public static PdfName AlignKindToName(AlignKind a)
    {
        switch(a)
        {
            case AlignKind.Full:
                return new PdfName(StringTable.Get(308431));
            case AlignKind.Half:
                return new PdfName(StringTable.Get(308420));
            case AlignKind.Line:
                return new PdfName(StringTable.Get(308436));
            case AlignKind.Tick:
                return new PdfName(StringTable.Get(308417));
        }
        return new PdfName(StringTable.Get(308431));
    }
    /// <summary>
    /// None has no case. It and any other unlisted value take the default entry 308322.
    /// </summary>
    public static PdfName LineEndingStyleToName(LineEndingStyle a)
    {
        switch(a)
        {
            case LineEndingStyle.Butt:
                return new PdfName(StringTable.Get(308435));
            case LineEndingStyle.Circle:
                return new PdfName(StringTable.Get(308264));
            case LineEndingStyle.ClosedArrow:
                return new PdfName(StringTable.Get(308263));
            case LineEndingStyle.Diamond:
                return new PdfName(StringTable.Get(308283));
            case LineEndingStyle.OpenArrow:
                return new PdfName(StringTable.Get(308275));
            case LineEndingStyle.RClosedArrow:
                return new PdfName(StringTable.Get(308229));
            case LineEndingStyle.ROpenArrow:
                return new PdfName(StringTable.Get(308250));
            case LineEndingStyle.Slash:
                return new PdfName(StringTable.Get(308333));
            case LineEndingStyle.Square:
                return new PdfName(StringTable.Get(308331));
        }
        return new PdfName(StringTable.Get(308322));
    }
    /// <summary>
    /// Ten entries are tested, one of them for None. None is also the fallback for null and
    /// unmatched text.
    /// </summary>
    public static LineEndingStyle NameToLineEndingStyle(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(308351))
                return LineEndingStyle.Butt;
            if(b == StringTable.Get(308340))
                return LineEndingStyle.Circle;
            if(b == StringTable.Get(308339))
                return LineEndingStyle.ClosedArrow;
            if(b == StringTable.Get(308295))
                return LineEndingStyle.Diamond;
            if(b == StringTable.Get(308319))
                return LineEndingStyle.None;
            if(b == StringTable.Get(308308))
                return LineEndingStyle.OpenArrow;
            if(b == StringTable.Get(308654))
                return LineEndingStyle.RClosedArrow;
            if(b == StringTable.Get(308643))
                return LineEndingStyle.ROpenArrow;
            if(b == StringTable.Get(308662))
                return LineEndingStyle.Slash;
            if(b == StringTable.Get(308620))
                return LineEndingStyle.Square;
        }
        return LineEndingStyle.None;
    }
    /// <summary>
    /// Reads an integer code, truncating any fraction, so 1.9 counts as 1. Only 1 and 2 are
    /// recognised, and every other value, including null, gives Left.
    /// </summary>
    public static AutoSizeMode RealToScaleKind(PdfNumber a)
    {
        // The cast truncates toward zero, so negative values behave the same way. For example,
        // -1.5 becomes -1, which is not listed and gives Left.
        if(a != null)
        {
            switch((int)a.GetValue())
            {
                case 1:
                    return AutoSizeMode.Center;
                case 2:
                    return AutoSizeMode.Right;
            }
        }
        return AutoSizeMode.Left;
    }
    /// <summary>
    /// Written codes are 0, 1 and 2. Left and any unlisted member write 0, so they read back as
    /// Left.
    /// </summary>
    public static PdfNumber ScaleKindToReal(AutoSizeMode a)
    {
        switch(a)
        {
            case AutoSizeMode.Center:
                return new PdfNumber(1d);
            case AutoSizeMode.Right:
                return new PdfNumber(2d);
        }
        return new PdfNumber(0d);
    }
    /// <summary>
    /// Chooses the colour model by array length: one entry means gray, three mean RGB, and any
    /// other non-zero count is read as CMYK from the first four entries. Each component is
    /// multiplied by 255 and cast to byte, which truncates. For example, 0.5 gives 127.5 and then
    /// 127.
    /// </summary>
    public static ColorModel ArrayToColor(PdfArray a)
    {
        if(a != null && a.Count != 0)
        {
            switch(a.Count)
            {
                case 1:
                    {
                        // Only a number no greater than 1 is used, so 0.2 gives 51. An entry that
                        // is not a PdfNumber, or a value above 1, produces gray 0.
                        if(a[0] is PdfNumber o && o.GetValue() <= 1d)
                            return new GrayColor((byte)(o.GetValue() * 255d));
                        return new GrayColor(0);
                    }
                case 3:
                    {
                        // Each channel starts at 0 and keeps that value when its entry is not a
                        // PdfNumber. For example, [1, name, 0] gives RGB (255, 0, 0).
                        byte r = 0, g = 0, b = 0;
                        if(a[0] is PdfNumber ox)
                            r = (byte)(ox.GetValue() * 255d);
                        if(a[1] is PdfNumber oy)
                            g = (byte)(oy.GetValue() * 255d);
                        if(a[2] is PdfNumber oz)
                            b = (byte)(oz.GetValue() * 255d);
                        return new RgbColor(r, g, b);
                    }
                default:
                    {
                        // As in the RGB branch, an entry that is not a PdfNumber leaves its
                        // channel at 0.
                        byte c = 0, m = 0, y = 0, k = 0;
                        if(a[0] is PdfNumber o1)
                            c = (byte)(o1.GetValue() * 255d);
                        if(a[1] is PdfNumber o2)
                            m = (byte)(o2.GetValue() * 255d);
                        if(a[2] is PdfNumber o3)
                            y = (byte)(o3.GetValue() * 255d);
                        if(a[3] is PdfNumber o4)
                            k = (byte)(o4.GetValue() * 255d);
                        return new CmykColor(c, m, y, k);
                    }
            }
        }
        // A null or empty array gives black in RGB, not gray.
        return new RgbColor(0, 0, 0);
    }
    /// <summary>
    /// The branch is chosen by a.Space.ChannelCount, and the value is then cast to GrayColor,
    /// RgbColor or CmykColor to match. A ColorModel whose channel count does not match its concrete
    /// type would throw InvalidCastException. A channel count other than 1, 3 or 4 adds nothing and
    /// returns an empty array.
    /// </summary>
    public static PdfArray ColorToArray(ColorModel a)
    {
        PdfArray c = new PdfArray();
        switch(a.Space.ChannelCount)
        {
            case 1:
                // Each byte is divided by 255 in float arithmetic, so 255 becomes 1 and 51 becomes
                // 0.2. For example, a gray of 127 is written as about 0.498.
                c.Add(new PdfNumber((((GrayColor)a).Gray) * 1f / 255f));
                break;
            case 3:
                c.Add(new PdfNumber((((RgbColor)a).Red) * 1f / 255f));
                c.Add(new PdfNumber((((RgbColor)a).Green) * 1f / 255f));
                c.Add(new PdfNumber((((RgbColor)a).Blue) * 1f / 255f));
                break;
            case 4:
                c.Add(new PdfNumber((((CmykColor)a).Cyan) * 1f / 255f));
                c.Add(new PdfNumber((((CmykColor)a).Magenta) * 1f / 255f));
                c.Add(new PdfNumber((((CmykColor)a).Yellow) * 1f / 255f));
                c.Add(new PdfNumber((((CmykColor)a).Black) * 1f / 255f));
                break;
        }
        return c;
    }
    /// <summary>
    /// Four members are tested. Quiet is the fallback for null and unmatched text.
    /// </summary>
    public static JustifyKind NameToJustifyKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(308619))
                return JustifyKind.Focus;
            if(b == StringTable.Get(308613))
                return JustifyKind.Format;
            if(b == StringTable.Get(308615))
                return JustifyKind.Google;
            if(b == StringTable.Get(308609))
                return JustifyKind.Names;
        }
        return JustifyKind.Quiet;
    }
    /// <summary>
    /// Quiet has no case and uses the entry after the switch.
    /// </summary>
    public static PdfName JustifyKindToName(JustifyKind a)
    {
        switch(a)
        {
            case JustifyKind.Focus:
                return new PdfName(StringTable.Get(308611));
            case JustifyKind.Format:
                return new PdfName(StringTable.Get(308637));
            case JustifyKind.Google:
                return new PdfName(StringTable.Get(308639));
            case JustifyKind.Names:
                return new PdfName(StringTable.Get(308633));
        }
        return new PdfName(StringTable.Get(308635));
    }
    /// <summary>
    /// Same shape as the justify mapping, but with its own table entries. Null or unmatched names
    /// give Solid.
    /// </summary>
    public static BorderStyleKind NameToDashKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(308629))
                return BorderStyleKind.Dashed;
            if(b == StringTable.Get(308631))
                return BorderStyleKind.Beveled;
            if(b == StringTable.Get(308625))
                return BorderStyleKind.Inset;
            if(b == StringTable.Get(308627))
                return BorderStyleKind.Underline;
        }
        return BorderStyleKind.Solid;
    }
    /// <summary>
    /// Solid has no case. It and any unlisted value are written with entry 308709.
    /// </summary>
    public static PdfName DashKindToName(BorderStyleKind a)
    {
        switch(a)
        {
            case BorderStyleKind.Dashed:
                return new PdfName(StringTable.Get(308719));
            case BorderStyleKind.Beveled:
                return new PdfName(StringTable.Get(308717));
            case BorderStyleKind.Inset:
                return new PdfName(StringTable.Get(308713));
            case BorderStyleKind.Underline:
                return new PdfName(StringTable.Get(308715));
        }
        return new PdfName(StringTable.Get(308709));
    }
    /// <summary>
    /// Only one entry is recognised. A match gives Count, and null or any other text gives Default.
    /// </summary>
    public static BoolKind NameToBoolKind(PdfName a)
    {
        if(a == null)
            return BoolKind.Default;
        return ((a.GetValue() == StringTable.Get(308711)) ? BoolKind.Count : BoolKind.Default);
    }
    /// <summary>
    /// Count writes one entry, and Default and every other value write the other.
    /// </summary>
    public static PdfName BoolKindToName(BoolKind a)
    {
        if(a == BoolKind.Count)
            return new PdfName(StringTable.Get(308705));
        return new PdfName(StringTable.Get(308707));
    }
    /// <summary>
    /// Same, Set and Word are tested. Line is the fallback for null and unknown text.
    /// </summary>
    public static AnnotationKind2 NameToRotationKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(308733))
                return AnnotationKind2.Same;
            if(b == StringTable.Get(308735))
                return AnnotationKind2.Set;
            if(b == StringTable.Get(308729))
                return AnnotationKind2.Word;
        }
        return AnnotationKind2.Line;
    }
    /// <summary>
    /// Line has no case and takes the entry after the switch.
    /// </summary>
    public static PdfName RotationKindToName(AnnotationKind2 a)
    {
        switch(a)
        {
            case AnnotationKind2.Same:
                return new PdfName(StringTable.Get(308731));
            case AnnotationKind2.Set:
                return new PdfName(StringTable.Get(308725));
            case AnnotationKind2.Word:
                return new PdfName(StringTable.Get(308727));
        }
        return new PdfName(StringTable.Get(308721));
    }
    /// <summary>
    /// Reads two optional strings with GetText. When the first string is present, it alone decides
    /// the result, and the second is never examined. The second string is consulted only when the
    /// first is null.
    /// </summary>
    public static ColorSpaceKind NamesToColorSpaceKind(PdfString a, PdfString b)
    {
        if(a != null)
        {
            string c = a.GetText();
            if(c == StringTable.Get(308682))
                return ColorSpaceKind.Dest;
            if(c == StringTable.Get(308675))
                return ColorSpaceKind.FitH;
            if(c == StringTable.Get(308693))
                return ColorSpaceKind.FitR;
            if(c == StringTable.Get(308723))
                return ColorSpaceKind.XYZ;
            if(c == StringTable.Get(308527))
                return ColorSpaceKind.Fit;
            if(c == StringTable.Get(308512))
                return ColorSpaceKind.FitBH;
            // A present but unrecognised first string returns Invalid immediately, even when the
            // second string would match below.
            return ColorSpaceKind.Invalid;
        }
        // Here the second string is compared with entry 308723, the same entry that maps the first
        // string to XYZ, but a match through this path gives FitBH. Both strings null, or a
        // non-matching second string, gives Invalid.
        if(b != null && b.GetText() == StringTable.Get(308723))
            return ColorSpaceKind.FitBH;
        return ColorSpaceKind.Invalid;
    }
    /// <summary>
    /// Each name is converted to bytes with Encoding.ASCII before it is wrapped in a PdfString.
    /// Invalid has no case and is written with entry 308583, along with any other unlisted value.
    /// </summary>
    public static PdfString ColorSpaceKindToBytes(ColorSpaceKind a)
    {
        switch(a)
        {
            case ColorSpaceKind.Dest:
                return new PdfString(Encoding.ASCII.GetBytes(StringTable.Get(308537)), false);
            case ColorSpaceKind.FitH:
                return new PdfString(Encoding.ASCII.GetBytes(StringTable.Get(308530)), false);
            case ColorSpaceKind.FitR:
                return new PdfString(Encoding.ASCII.GetBytes(StringTable.Get(308484)), false);
            case ColorSpaceKind.XYZ:
                return new PdfString(Encoding.ASCII.GetBytes(StringTable.Get(308510)), false);
            case ColorSpaceKind.Fit:
                return new PdfString(Encoding.ASCII.GetBytes(StringTable.Get(308501)), false);
            case ColorSpaceKind.FitBH:
                return new PdfString(Encoding.ASCII.GetBytes(StringTable.Get(308590)), false);
        }
        return new PdfString(Encoding.ASCII.GetBytes(StringTable.Get(308583)), false);
    }
    /// <summary>
    /// Fourteen entries are tested in order. Null or unmatched text gives GoTo, a different member
    /// from Goto, which is returned only by its own test.
    /// </summary>
    public static ActionKind NameToActionKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(308604))
                return ActionKind.Hover;
            if(b == StringTable.Get(308603))
                return ActionKind.Ignore;
            if(b == StringTable.Get(308595))
                return ActionKind.Merge;
            if(b == StringTable.Get(308553))
                return ActionKind.Field;
            if(b == StringTable.Get(308550))
                return ActionKind.File;
            if(b == StringTable.Get(308573))
                return ActionKind.Key;
            if(b == StringTable.Get(308569))
                return ActionKind.Link;
            if(b == StringTable.Get(309934))
                return ActionKind.Server;
            if(b == StringTable.Get(309920))
                return ActionKind.Group;
            if(b == StringTable.Get(309947))
                return ActionKind.Import;
            if(b == StringTable.Get(309896))
                return ActionKind.Find;
            if(b == StringTable.Get(309893))
                return ActionKind.Copy;
            if(b == StringTable.Get(309917))
                return ActionKind.Goto;
            if(b == StringTable.Get(309905))
                return ActionKind.Float;
        }
        return ActionKind.GoTo;
    }
    /// <summary>
    /// The members are spread over two consecutive switches. A value matched by neither switch,
    /// including GoTo, falls to entry 309786. Since each member appears in at most one case, the
    /// result is the same as it would be with a single switch.
    /// </summary>
    public static PdfName ActionKindToName(ActionKind a)
    {
        switch(a)
        {
            case ActionKind.Hover:
                return new PdfName(StringTable.Get(309999));
            case ActionKind.Ignore:
                return new PdfName(StringTable.Get(309990));
            case ActionKind.Merge:
                return new PdfName(StringTable.Get(310014));
            case ActionKind.Field:
                return new PdfName(StringTable.Get(310004));
            case ActionKind.File:
                return new PdfName(StringTable.Get(310001));
            case ActionKind.Key:
                return new PdfName(StringTable.Get(309960));
            case ActionKind.Link:
                return new PdfName(StringTable.Get(309956));
            case ActionKind.Server:
                return new PdfName(StringTable.Get(309977));
        }
        switch(a)
        {
            case ActionKind.Group:
                return new PdfName(StringTable.Get(309971));
            case ActionKind.Import:
                return new PdfName(StringTable.Get(309798));
            case ActionKind.Find:
                return new PdfName(StringTable.Get(309819));
            case ActionKind.Copy:
                return new PdfName(StringTable.Get(309808));
            case ActionKind.Goto:
                return new PdfName(StringTable.Get(309768));
            case ActionKind.Float:
                return new PdfName(StringTable.Get(309788));
        }
        return new PdfName(StringTable.Get(309786));
    }
    /// <summary>
    /// Eight entries are tested. GoTo is both tested and the fallback, so null or unknown text
    /// reads as GoTo.
    /// </summary>
    public static VisibilityKind NameToVisibilityKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(309783))
                return VisibilityKind.Find;
            if(b == StringTable.Get(309868))
                return VisibilityKind.NamedAction;
            if(b == StringTable.Get(309866))
                return VisibilityKind.ResetForm;
            if(b == StringTable.Get(309856))
                return VisibilityKind.SetOCGState;
            if(b == StringTable.Get(309885))
                return VisibilityKind.GoTo;
            if(b == StringTable.Get(309881))
                return VisibilityKind.ImportData;
            if(b == StringTable.Get(309878))
                return VisibilityKind.GoToR;
            if(b == StringTable.Get(309875))
                return VisibilityKind.JavaScript;
        }
        return VisibilityKind.GoTo;
    }
    /// <summary>
    /// Returns plain text for four members, and an empty string for any other value.
    /// </summary>
    public static string SymbolKindToText(ColorValue a)
    {
        switch(a)
        {
            case ColorValue.General:
                return StringTable.Get(309839);
            case ColorValue.Appearance:
                return StringTable.Get(309844);
            case ColorValue.Action:
                return StringTable.Get(310177);
            case ColorValue.Pages:
                return StringTable.Get(310196);
        }
        return "";
    }
    /// <summary>
    /// Sixteen members map to plain text. Any value not listed returns an empty string.
    /// </summary>
    public static string FontKindToText(CapStyle a)
    {
        switch(a)
        {
            case CapStyle.Annotation:
                return StringTable.Get(310159);
            case CapStyle.Binding:
                return StringTable.Get(310150);
            case CapStyle.Direction:
                return StringTable.Get(310172);
            case CapStyle.Encrypt:
                return StringTable.Get(310166);
            case CapStyle.Import:
                return StringTable.Get(310249);
            case CapStyle.Music:
                return StringTable.Get(310240);
            case CapStyle.Named:
                return StringTable.Get(310267);
            case CapStyle.Option:
                return StringTable.Get(310221);
            case CapStyle.PageMode:
                return StringTable.Get(310215);
            case CapStyle.ReadOnly:
                return StringTable.Get(310211);
            case CapStyle.Viewer:
                return StringTable.Get(310235);
            case CapStyle.Common:
                return StringTable.Get(310062);
            case CapStyle.Doc:
                return StringTable.Get(310055);
            case CapStyle.Page:
                return StringTable.Get(310079);
            case CapStyle.Event:
                return StringTable.Get(310066);
            case CapStyle.Link:
                return StringTable.Get(310025);
        }
        return "";
    }
    /// <summary>
    /// Six members have cases. The Off case and the default share entry 310019, so unlisted values
    /// are written as Off.
    /// </summary>
    public static PdfName BlendKindToName(BlendKind2 a)
    {
        switch(a)
        {
            case BlendKind2.Off:
                return new PdfName(StringTable.Get(310019));
            case BlendKind2.ODi:
                return new PdfName(StringTable.Get(310038));
            case BlendKind2.OffO:
                return new PdfName(StringTable.Get(310120));
            case BlendKind2.OffOO:
                return new PdfName(StringTable.Get(310142));
            case BlendKind2.ODO:
                return new PdfName(StringTable.Get(310093));
            case BlendKind2.OIO:
                return new PdfName(StringTable.Get(310081));
        }
        return new PdfName(StringTable.Get(310019));
    }
    /// <summary>
    /// Off is both tested and the fallback, so null and unmatched text read as Off.
    /// </summary>
    public static BlendKind2 NameToBlendKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(310102))
                return BlendKind2.Off;
            if(b == StringTable.Get(309417))
                return BlendKind2.ODi;
            if(b == StringTable.Get(309411))
                return BlendKind2.OffO;
            if(b == StringTable.Get(309425))
                return BlendKind2.OffOO;
            if(b == StringTable.Get(309376))
                return BlendKind2.ODO;
            if(b == StringTable.Get(309396))
                return BlendKind2.OIO;
        }
        return BlendKind2.Off;
    }
    /// <summary>
    /// The None case and the default share entry 309481, so unlisted values are written as None.
    /// </summary>
    public static PdfName QuaddingKindToName(EncryptionSettings a)
    {
        switch(a)
        {
            case EncryptionSettings.None:
                return new PdfName(StringTable.Get(309481));
            case EncryptionSettings.Invert:
                return new PdfName(StringTable.Get(309473));
            case EncryptionSettings.Outline:
                return new PdfName(StringTable.Get(309493));
            case EncryptionSettings.Push:
                return new PdfName(StringTable.Get(309455));
            case EncryptionSettings.Toggle:
                return new PdfName(StringTable.Get(309442));
            case EncryptionSettings.Video:
                return new PdfName(StringTable.Get(309464));
        }
        return new PdfName(StringTable.Get(309481));
    }
    /// <summary>
    /// Six entries are tested, and None doubles as the fallback for null and unknown text.
    /// </summary>
    public static EncryptionSettings NameToQuaddingKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(309295))
                return EncryptionSettings.None;
            if(b == StringTable.Get(309287))
                return EncryptionSettings.Invert;
            if(b == StringTable.Get(309307))
                return EncryptionSettings.Outline;
            if(b == StringTable.Get(309261))
                return EncryptionSettings.Push;
            if(b == StringTable.Get(309248))
                return EncryptionSettings.Toggle;
            if(b == StringTable.Get(309278))
                return EncryptionSettings.Video;
        }
        return EncryptionSettings.None;
    }
    /// <summary>
    /// Solid has no case. It and any other unlisted value are written with entry 309361.
    /// </summary>
    public static PdfName LayoutKindToName(LayoutKind a)
    {
        switch(a)
        {
            case LayoutKind.Delay:
                return new PdfName(StringTable.Get(309357));
            case LayoutKind.Block:
                return new PdfName(StringTable.Get(309355));
            case LayoutKind.Simple:
                return new PdfName(StringTable.Get(309375));
        }
        return new PdfName(StringTable.Get(309361));
    }
    /// <summary>
    /// Block, Simple and Delay are tested. Solid has no test and is returned only as the fallback.
    /// </summary>
    public static LayoutKind NameToLayoutKind(PdfName a)
    {
        if(a != null)
        {
            string b = a.GetValue();
            if(b == StringTable.Get(309321))
                return LayoutKind.Block;
            if(b == StringTable.Get(309341))
                return LayoutKind.Simple;
            if(b == StringTable.Get(309335))
                return LayoutKind.Delay;
        }
        return LayoutKind.Solid;
    }
    /// <summary>
    /// Invisible writes one entry. Visible and any other value write the other.
    /// </summary>
    public static PdfName BoolFlagKindToName(BoolFlagKind a)
    {
        if(a == BoolFlagKind.Invisible)
            return new PdfName(StringTable.Get(309677));
        return new PdfName(StringTable.Get(309673));
    }
    /// <summary>
    /// Null is handled before GetValue is called. Only an exact match gives Invisible, and
    /// everything else gives Visible.
    /// </summary>
    public static BoolFlagKind NameToBoolFlagKind(PdfName a)
    {
        if(a == null)
            return BoolFlagKind.Visible;
        return ((a.GetValue() == StringTable.Get(309669)) ? BoolFlagKind.Invisible : BoolFlagKind.Visible);
    }
    /// <summary>
    /// Writes the angle in degrees. Any value other than the three quarter-turn members becomes 0,
    /// which matches the Rotate0 default on the reading side.
    /// </summary>
    public static PdfNumber RotationAngleKindToReal(IconType a)
    {
        switch(a)
        {
            case IconType.Rotate180:
                return new PdfNumber(180d);
            case IconType.Rotate270:
                return new PdfNumber(270d);
            case IconType.Rotate90:
                return new PdfNumber(90d);
        }
        return new PdfNumber(0d);
    }
    /// <summary>
    /// Reads a rotation angle. The value is truncated to an integer and then reduced with %, which
    /// keeps the sign of the operand in C#. So -90 becomes -90, not 270, and both signs are listed
    /// for each quarter turn. For example, 450 gives 90 (Rotate90) and -450 gives -90 (Rotate270).
    /// </summary>
    public static IconType RealToRotationAngleKind(PdfNumber a)
    {
        if(a != null)
        {
            // Truncation runs toward zero before the modulo. For example, -89.9 becomes -89 and
            // 359.9 becomes 359, and both fall through to Rotate0.
            int b = (int)a.GetValue();
            b = b % 360;
            switch(b)
            {
                case +90:
                case -270:
                    return IconType.Rotate90;
                case +180:
                case -180:
                    return IconType.Rotate180;
                case +270:
                case -90:
                    return IconType.Rotate270;
            }
        }
        // A null number, a multiple of 360, or any angle that is not a whole quarter turn after
        // truncation (for example 45 or 91.5) all give Rotate0.
        return IconType.Rotate0;
    }
}
