/*
 * Converts between the library's enums and the PDF objects that store them: PdfName, PdfNumber,
 * PdfString, PdfArray and plain strings. Many enums have a pair of methods, one for each
 * direction. Reading methods return a fixed fallback member when the input is null or matches
 * nothing. Otherwise they compare the input's text, in order, against strings that
 * ResourceStrings.DecodeString produces at call time, and the first equal string wins. Writing
 * methods switch on the enum, decode the chosen text and wrap it in a new object, with a final
 * return for members not listed. The color and rotation converters do arithmetic on numbers
 * instead of matching text.
 */
using System.Text;

using System;

/// <summary>
/// Holds only static methods and no fields, so the converters share no state and can be called in
/// any order; each call decodes its strings again and allocates a fresh result.
/// </summary>
internal static class AnnotationConverters
{
    /// <summary>
    /// Gives each of the five listed BorderStyle members its own decoded name; Unknown and any
    /// other value fall through to a PdfName built from an empty string.
    /// </summary>
    public static PdfName BorderStyleToName(BorderStyle value)
    {
        switch (value)
        {
            // Each name is decoded from its stored text and integer argument only when this branch
            // runs; no decoded text is kept in a field of this class.
            case BorderStyle.Highlight: return new PdfName(ResourceStrings.DecodeString("þ°095", 61848));
            case BorderStyle.Ink: return new PdfName(ResourceStrings.DecodeString("ÀÆ097", 63666));
            case BorderStyle.Text: return new PdfName(ResourceStrings.DecodeString("ÀÆÆ098", 63617));
            case BorderStyle.Free_Text: return new PdfName(ResourceStrings.DecodeString("àÀë100", 58614));
            case BorderStyle.File_Attachment: return new PdfName(ResourceStrings.DecodeString("¡ÅØ092", 62554));
        }
        return new PdfName("");
    }
    /// <summary>
    /// A null name skips every test and returns Unknown, as does text that matches none of the five
    /// decoded strings; the tests use C#'s case-sensitive ordinal string equality, so a name that
    /// differs only in case does not match.
    /// </summary>
    public static BorderStyle NameToBorderStyle(PdfName name)
    {
        if (name != null)
        {
            // The name text is read once and reused for every comparison, while each comparison
            // decodes its own string anew.
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("ÅÅÆ093", 60655))
                return BorderStyle.Highlight;
            if (text == ResourceStrings.DecodeString("ÀÀÀà089", 63230))
                return BorderStyle.Ink;
            if (text == ResourceStrings.DecodeString("ÀÀÅé086", 58330))
                return BorderStyle.Text;
            if (text == ResourceStrings.DecodeString("ÆÆÆý084", 59715))
                return BorderStyle.Free_Text;
            if (text == ResourceStrings.DecodeString("äëÀà087", 62634))
                return BorderStyle.File_Attachment;
        }
        return BorderStyle.Unknown;
    }

    /// <summary>
    /// Only Blowup and Strikeout have their own cases; Unknown and every other member share the
    /// name decoded at the final return.
    /// </summary>
    public static PdfName ActionKindToName(ActionKind value)
    {
        switch (value)
        {
            case ActionKind.Blowup: return new PdfName(ResourceStrings.DecodeString("ÁÀÁÀ068", 61374));
            case ActionKind.Strikeout: return new PdfName(ResourceStrings.DecodeString("ÁÁÁÀ065", 59699));
        }
        return new PdfName(ResourceStrings.DecodeString("ÁÂÁÀ066", 61025));
    }
    /// <summary>
    /// Recognises two names; null or unmatched text gives ActionKind.Unknown, so callers cannot
    /// tell an absent entry from an unrecognised one.
    /// </summary>
    public static ActionKind NameToActionKind(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("âÀëà072", 58649))
                return ActionKind.Blowup;
            if (text == ResourceStrings.DecodeString("ÁÁÁç070", 61930))
                return ActionKind.Strikeout;
        }
        return ActionKind.Unknown;
    }

    /// <summary>
    /// Checks three decoded strings in order and returns the first member whose string equals the
    /// name text; null or no match gives Sizing.Unknown.
    /// </summary>
    public static Sizing NameToSizing(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("þÀÆÅ076", 61762))
                return Sizing.Leaf;
            if (text == ResourceStrings.DecodeString("ÀÆÁÀ074", 57978))
                return Sizing.Link;
            if (text == ResourceStrings.DecodeString("ÀÀÀÆ077", 62409))
                return Sizing.Stamp;
        }
        return Sizing.Unknown;
    }
    /// <summary>
    /// Leaf, Link and Stamp each get their own decoded name; Unknown and any unlisted value get the
    /// name decoded at the final return.
    /// </summary>
    public static PdfName SizingToName(Sizing value)
    {
        switch (value)
        {
            case Sizing.Leaf: return new PdfName(ResourceStrings.DecodeString("þÀÆÆ079", 57832));
            case Sizing.Link: return new PdfName(ResourceStrings.DecodeString("ÀÆÁÀ074", 59710));
            case Sizing.Stamp: return new PdfName(ResourceStrings.DecodeString("ÀÆÀÀ080", 60005));
        }
        return new PdfName(ResourceStrings.DecodeString("þÀÅÅ075", 63676));
    }


    /// <summary>
    /// Two-way mapping: Start is returned only when the name equals the single decoded string, so a
    /// null name, an empty name or any other text all give End.
    /// </summary>
    public static Visibility2 NameToVisibility(PdfName name)
    {
        if (name != null)
            if (name.GetName() == ResourceStrings.DecodeString("åÀÀë090", 59827))
                return Visibility2.Start;
        return Visibility2.End;
    }
    /// <summary>
    /// Start gets one decoded name; End and every other value share the second.
    /// </summary>
    public static PdfName VisibilityToName(Visibility2 value)
    {
        if (value == Visibility2.Start)
            return new PdfName(ResourceStrings.DecodeString("þÀÆñ089", 62395));
        return new PdfName(ResourceStrings.DecodeString("ÅÀÆæ097", 63541));
    }

    /// <summary>
    /// Recognises two names in order; anything else, including a null name, yields Phase2.Unknown.
    /// </summary>
    public static Phase2 NameToPhase(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("àÅÅç109", 62012))
                return Phase2.SortedByName;
            if (text == ResourceStrings.DecodeString("ÆÄÅÅ105", 58809))
                return Phase2.SortedByDate;
        }
        return Phase2.Unknown;
    }
    /// <summary>
    /// SortedByDate and SortedByName each have a case; Unknown and unlisted members take the name
    /// decoded at the final return.
    /// </summary>
    public static PdfName PhaseToName(Phase2 value)
    {
        switch (value)
        {
            case Phase2.SortedByDate:
                return new PdfName(ResourceStrings.DecodeString("ÅÂÀÅ108", 62349));
            case Phase2.SortedByName:
                return new PdfName(ResourceStrings.DecodeString("ÅÅÁÆ100", 59021));
        }
        return new PdfName(ResourceStrings.DecodeString("ÁÀÅç098", 63118));
    }

    /// <summary>
    /// Read-only direction for Alignment2: three decoded strings are tested in order, and a null or
    /// unmatched name returns Unknown.
    /// </summary>
    public static Alignment2 NameToAlignment(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("ÄÆÅÆ085", 58401))
                return Alignment2.ShowToolBar;
            if (text == ResourceStrings.DecodeString("ÀÀÀÂ083", 63107))
                return Alignment2.ShowObjectsPanel;
            if (text == ResourceStrings.DecodeString("ÅÁÅå094", 60591))
                return Alignment2.ShowStatusBar;
        }
        return Alignment2.Unknown;
    }

    /// <summary>
    /// Fourteen members each have a case that decodes their own name; any value outside these cases
    /// reaches the final return, which builds a name from a separate encoded string.
    /// </summary>
    public static PdfName BlendModeToName(BlendMode value)
    {
        switch (value)
        {
            case BlendMode.Arrow: return new PdfName(ResourceStrings.DecodeString("æÁãð056", 61593));
            case BlendMode.Charts: return new PdfName(ResourceStrings.DecodeString("äâæÂ055", 63222));
            case BlendMode.Circle: return new PdfName(ResourceStrings.DecodeString("æâáç060", 61890));
            case BlendMode.Cross: return new PdfName(ResourceStrings.DecodeString("çÀæì061", 59781));
            case BlendMode.Document: return new PdfName(ResourceStrings.DecodeString("àÆáÇ064", 57749));
            case BlendMode.Graph: return new PdfName(ResourceStrings.DecodeString("æðÁæ054", 63171));
            case BlendMode.Help: return new PdfName(ResourceStrings.DecodeString("æÃâÇ059", 61702));
            case BlendMode.Insert: return new PdfName(ResourceStrings.DecodeString("àÃæÁ058", 58377));
            case BlendMode.Key: return new PdfName(ResourceStrings.DecodeString("àÃàâ062", 59929));
            case BlendMode.NewParagraph: return new PdfName(ResourceStrings.DecodeString("ãðåã068", 63509));
            case BlendMode.Note: return new PdfName(ResourceStrings.DecodeString("àÆáÇ064", 57795));
            case BlendMode.Paragraph: return new PdfName(ResourceStrings.DecodeString("áÃáÅ071", 60122));
            case BlendMode.Star: return new PdfName(ResourceStrings.DecodeString("àðâÇ063", 58018));
            case BlendMode.Tick: return new PdfName(ResourceStrings.DecodeString("æÃâä067", 61920));
        }
        return new PdfName(ResourceStrings.DecodeString("àÆáå063", 57749));
    }
    /// <summary>
    /// Thirteen comparisons run in order and the first equal one decides the result; Document has
    /// no comparison of its own, so it is returned only as the fallback for a null name or text
    /// that matches none of them.
    /// </summary>
    public static BlendMode NameToBlendMode(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("", 61151))
                return BlendMode.Arrow;
            if (text == ResourceStrings.DecodeString("", 63168))
                return BlendMode.Charts;
            if (text == ResourceStrings.DecodeString("", 58521))
                return BlendMode.Circle;
            if (text == ResourceStrings.DecodeString("", 57706))
                return BlendMode.Cross;
            if (text == ResourceStrings.DecodeString("", 58252))
                return BlendMode.Graph;
            if (text == ResourceStrings.DecodeString("", 57357))
                return BlendMode.Help;
            if (text == ResourceStrings.DecodeString("", 62264))
                return BlendMode.Insert;
            if (text == ResourceStrings.DecodeString("", 62609))
                return BlendMode.Key;
            if (text == ResourceStrings.DecodeString("", 58458))
                return BlendMode.NewParagraph;
            if (text == ResourceStrings.DecodeString("", 63421))
                return BlendMode.Note;
            if (text == ResourceStrings.DecodeString("", 63446))
                return BlendMode.Paragraph;
            if (text == ResourceStrings.DecodeString("", 62010))
                return BlendMode.Star;
            if (text == ResourceStrings.DecodeString("", 63142))
                return BlendMode.Tick;
        }
        return BlendMode.Document;
    }

    /// <summary>
    /// Tests three decoded strings in order; a null name or unmatched text gives
    /// Direction3.Unknown.
    /// </summary>
    public static Direction3 NameToDirection(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("âÆãÃ034", 59472))
                return Direction3.Office2007;
            if (text == ResourceStrings.DecodeString("èÀÁÂ037", 61624))
                return Direction3.Other;
            if (text == ResourceStrings.DecodeString("ÀÆÁÅ035", 60602))
                return Direction3.Office2010;
        }
        return Direction3.Unknown;
    }
    /// <summary>
    /// Office2007, Other and Office2010 each have their own case; Unknown and unlisted values take
    /// the name decoded at the final return.
    /// </summary>
    public static PdfName DirectionToName(Direction3 value)
    {
        switch (value)
        {
            case Direction3.Office2007: return new PdfName(ResourceStrings.DecodeString("âÆÆç033", 59233));
            case Direction3.Other: return new PdfName(ResourceStrings.DecodeString("èÆÁä033", 60379));
            case Direction3.Office2010: return new PdfName(ResourceStrings.DecodeString("âèãý036", 60236));
        }
        return new PdfName(ResourceStrings.DecodeString("èÀÆì039", 59268));
    }


    /// <summary>
    /// Four cases; the Default case and the final return pass identical arguments to DecodeString,
    /// so Default and any unlisted value produce the same name.
    /// </summary>
    public static PdfName ScaleToName(ReferenceDescriptor value)
    {
        switch (value)
        {
            case ReferenceDescriptor.AppearancePriority: return new PdfName(ResourceStrings.DecodeString("ÀÆçÀ004", 61354));
            case ReferenceDescriptor.StreamPriority: return new PdfName(ResourceStrings.DecodeString("ÇÄÅç006", 61402));
            case ReferenceDescriptor.Default: return new PdfName(ResourceStrings.DecodeString("ÀÀÀà000", 63107));
            case ReferenceDescriptor.AcrobatPriority: return new PdfName(ResourceStrings.DecodeString("ÀÂÅÆØ000", 61181));
        }
        return new PdfName(ResourceStrings.DecodeString("ÀÀÀà000", 63107));
    }
    /// <summary>
    /// Default is reached in two ways: by matching its own decoded string, or as the fallback for a
    /// null name or unmatched text.
    /// </summary>
    public static ReferenceDescriptor NameToScale(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("ÆËÄã002", 62239))
                return ReferenceDescriptor.AppearancePriority;
            if (text == ResourceStrings.DecodeString("ÄÃÇÅØ000", 58221))
                return ReferenceDescriptor.StreamPriority;
            if (text == ResourceStrings.DecodeString("ÄÇÃÃØ000", 61047))
                return ReferenceDescriptor.Default;
            if (text == ResourceStrings.DecodeString("ÀÀÆþ003", 63157))
                return ReferenceDescriptor.AcrobatPriority;
        }
        return ReferenceDescriptor.Default;
    }


    /// <summary>
    /// Returns a plain string rather than a PdfName; any member without a case, including values
    /// outside the enum, yields an empty string.
    /// </summary>
    public static string TextStyleToName(TextStyle2 value)
    {
        switch (value)
        {
            case TextStyle2.Multiline: return ResourceStrings.DecodeString("ÀÆçÇ041", 62403);
            case TextStyle2.Widget: return ResourceStrings.DecodeString("ÀÆÄÆ040", 59718);
            case TextStyle2.Sig: return ResourceStrings.DecodeString("ÆÆÁÁ050", 59124);
            case TextStyle2.FFTextField: return ResourceStrings.DecodeString("áÁÄÆ040", 60255);
            case TextStyle2.Tx: return ResourceStrings.DecodeString("ÇÂÀÇ045", 58326);
        }
        return "";
    }
    /// <summary>
    /// Takes a plain string and puts the decoded text on the left of each equality test; string
    /// equality accepts null, so a null argument fails every test and returns Multiline, which has
    /// no test of its own.
    /// </summary>
    public static TextStyle2 NameToTextStyle(string name)
    {
        if (ResourceStrings.DecodeString("ÅÃÄÇ042", 58398) == name)
            return TextStyle2.Widget;
        if (ResourceStrings.DecodeString("åÀÆà022", 57508) == name)
            return TextStyle2.Sig;
        if (ResourceStrings.DecodeString("ÆÄÁÇ036", 62834) == name)
            return TextStyle2.FFTextField;
        if (ResourceStrings.DecodeString("ÅÇÀçØ000", 61195) == name)
            return TextStyle2.Tx;
        return TextStyle2.Multiline;
    }

    /// <summary>
    /// Four comparisons in order; a match on the first string gives Unknown, the same result as a
    /// null name or no match at all.
    /// </summary>
    public static Brush2 NameToPosition(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("ÅÄÅÄ014", 57930))
                return Brush2.Unknown;
            if (text == ResourceStrings.DecodeString("ÀÆÄÀ018", 60302))
                return Brush2.SuccessfullyCp;
            if (text == ResourceStrings.DecodeString("Èç085", 57706))
                return Brush2.ErrorMem;
            if (text == ResourceStrings.DecodeString("áËÄÅ014", 62126))
                return Brush2.Internal;
        }
        return Brush2.Unknown;
    }
    /// <summary>
    /// Unknown and the final return pass identical arguments to DecodeString, so Unknown and any
    /// unlisted value produce the same name.
    /// </summary>
    public static PdfName PositionToName(Brush2 value)
    {
        switch (value)
        {
            case Brush2.Unknown: return new PdfName(ResourceStrings.DecodeString("çÁÇö020", 63082));
            case Brush2.SuccessfullyCp: return new PdfName(ResourceStrings.DecodeString("ÆÄÀù020", 60831));
            case Brush2.Internal: return new PdfName(ResourceStrings.DecodeString("àÆÀÇ016", 60038));
            case Brush2.ErrorMem: return new PdfName(ResourceStrings.DecodeString("ÁëÅÀ012", 58751));
        }
        return new PdfName(ResourceStrings.DecodeString("çÁÇö020", 63082));
    }

    /// <summary>
    /// None has no case here, so None and any unlisted value both reach the name decoded at the
    /// final return.
    /// </summary>
    public static PdfName LineEndingToName(Bytescout.PDF.LineEndingStyle value)
    {
        switch (value)
        {
            case Bytescout.PDF.LineEndingStyle.Butt: return new PdfName(ResourceStrings.DecodeString("ÇÇÅÀ029", 61105));
            case Bytescout.PDF.LineEndingStyle.Circle: return new PdfName(ResourceStrings.DecodeString("ÁÂÀÀ027", 57360));
            case Bytescout.PDF.LineEndingStyle.ClosedArrow: return new PdfName(ResourceStrings.DecodeString("ÁÀÄÆ028", 60453));
            case Bytescout.PDF.LineEndingStyle.Diamond: return new PdfName(ResourceStrings.DecodeString("ÁÁÀÁ026", 58750));
            case Bytescout.PDF.LineEndingStyle.OpenArrow: return new PdfName(ResourceStrings.DecodeString("ÂâãÇ027", 59361));
            case Bytescout.PDF.LineEndingStyle.RClosedArrow: return new PdfName(ResourceStrings.DecodeString("ÁÆÄÀ031", 58346));
            case Bytescout.PDF.LineEndingStyle.ROpenArrow: return new PdfName(ResourceStrings.DecodeString("ÇÀÆÀ029", 61495));
            case Bytescout.PDF.LineEndingStyle.Slash: return new PdfName(ResourceStrings.DecodeString("ÆëæÀ027", 61033));
            case Bytescout.PDF.LineEndingStyle.Square: return new PdfName(ResourceStrings.DecodeString("ÇÀæå032", 60813));
        }
        return new PdfName(ResourceStrings.DecodeString("ÇÅÀÀ030", 60433));
    }
    /// <summary>
    /// Ten comparisons in order, one of them for None; because None is also the fallback, None
    /// results from a null name, from matching None's string or from text that matches nothing.
    /// </summary>
    public static Bytescout.PDF.LineEndingStyle NameToLineEnding(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("", 58546))
                return Bytescout.PDF.LineEndingStyle.Butt;
            if (text == ResourceStrings.DecodeString("", 63170))
                return Bytescout.PDF.LineEndingStyle.Circle;
            if (text == ResourceStrings.DecodeString("", 63469))
                return Bytescout.PDF.LineEndingStyle.ClosedArrow;
            if (text == ResourceStrings.DecodeString("", 59410))
                return Bytescout.PDF.LineEndingStyle.Diamond;
            if (text == ResourceStrings.DecodeString("", 59452))
                return Bytescout.PDF.LineEndingStyle.None;
            if (text == ResourceStrings.DecodeString("", 61178))
                return Bytescout.PDF.LineEndingStyle.OpenArrow;
            if (text == ResourceStrings.DecodeString("", 62585))
                return Bytescout.PDF.LineEndingStyle.RClosedArrow;
            if (text == ResourceStrings.DecodeString("", 61050))
                return Bytescout.PDF.LineEndingStyle.ROpenArrow;
            if (text == ResourceStrings.DecodeString("", 61470))
                return Bytescout.PDF.LineEndingStyle.Slash;
            if (text == ResourceStrings.DecodeString("", 62602))
                return Bytescout.PDF.LineEndingStyle.Square;
        }
        return Bytescout.PDF.LineEndingStyle.None;
    }


    /// <summary>
    /// The number's value is cast to int, which truncates toward zero before the switch: 1.7
    /// becomes 1 and gives Center, 2.4 gives Right, and 0, 3, -1 or a null number give Left.
    /// </summary>
    public static Alignment3 NumberToMultiplicity(PdfNumber number)
    {
        if (number != null)
            switch ((int)number.GetValue())
            {
                case 1:
                    return Alignment3.Center;
                case 2:
                    return Alignment3.Right;
            }
        return Alignment3.Left;
    }
    /// <summary>
    /// Writes Center as 1 and Right as 2; Left and any other value are written as 0, the value
    /// NumberToMultiplicity maps back to Left.
    /// </summary>
    public static PdfNumber MultiplicityToNumber(Alignment3 value)
    {
        switch (value)
        {
            case Alignment3.Center:
                return new PdfNumber(1d);
            case Alignment3.Right:
                return new PdfNumber(2d);
        }
        return new PdfNumber(0d);
    }
    /// <summary>
    /// Picks the color type by how many entries the array holds: one gives gray, three give RGB,
    /// and other non-zero counts reach the four-entry branch; a null or empty array yields black
    /// RGB.
    /// </summary>
    public static ColorModel ColorComponentsToColor(PdfArray components)
    {
        if (components != null)
            switch (components.Count)
            {
                // An empty array breaks out of the switch and reaches the final return, giving
                // RgbColor(0, 0, 0).
                case 0:
                    break;
                case 1:
                    var grayNumber = components[0] as PdfNumber;
                    // A non-number entry or a value above 1 falls back to gray 0; otherwise the
                    // value is scaled by 255 and truncated, so 0.5 gives 127.5 and then 127, and 1
                    // gives 255.
                    if (grayNumber == null || grayNumber.GetValue() > 1)
                        return new GrayColor(0);
                    return new GrayColor((byte)(grayNumber.GetValue() * 255));
                case 3:
                    var redNumber = components[0] as PdfNumber;
                    var greenNumber = components[1] as PdfNumber;
                    var blueNumber = components[2] as PdfNumber;
                    // Components start at 0, so an entry that is not a PdfNumber stays 0 while the
                    // others are still read; [1, 0.5, 0] becomes (255, 127, 0).
                    byte red = 0;
                    byte green = 0;
                    byte blue = 0;
                    if (redNumber != null)
                        red = (byte)(redNumber.GetValue() * 255);
                    if (greenNumber != null)
                        green = (byte)(greenNumber.GetValue() * 255);
                    if (blueNumber != null)
                        blue = (byte)(blueNumber.GetValue() * 255);
                    return new RgbColor(red, green, blue);
                // Every count other than 0, 1 and 3 lands here; the first four entries are read,
                // entries past the fourth are ignored, and the four bytes go to the ArgbColor
                // constructor in array order.
                default:
                    var firstNumber = components[0] as PdfNumber;
                    var secondNumber = components[1] as PdfNumber;
                    var thirdNumber = components[2] as PdfNumber;
                    var fourthNumber = components[3] as PdfNumber;
                    byte first = 0;
                    byte second = 0;
                    byte third = 0;
                    byte fourth = 0;
                    if (firstNumber != null)
                        first = (byte)(firstNumber.GetValue() * 255);
                    if (secondNumber != null)
                        second = (byte)(secondNumber.GetValue() * 255);
                    if (thirdNumber != null)
                        third = (byte)(thirdNumber.GetValue() * 255);
                    if (fourthNumber != null)
                        fourth = (byte)(fourthNumber.GetValue() * 255);
                    return new ArgbColor(first, second, third, fourth);
            }
        return new RgbColor(0, 0, 0);
    }
    /// <summary>
    /// Chooses the output layout from color.Space.Count rather than from the color's runtime type;
    /// each branch casts with as, so a color whose space count does not fit its type makes the
    /// member access throw NullReferenceException, as does a null color.
    /// </summary>
    public static PdfArray ColorToComponents(ColorModel color)
    {
        PdfArray components = new PdfArray();
        switch (color.Space.Count)
        {
            // One component: gray is divided by 255, so gray 51 is written as 0.2 and gray 255 as
            // 1.
            case 1:
                components.Add(new PdfNumber((color as GrayColor).Gray * 1f / 255.0f));
                break;
            case 3:
                components.Add(new PdfNumber((color as RgbColor).Red * 1f / 255.0f));
                components.Add(new PdfNumber((color as RgbColor).Green * 1f / 255.0f));
                components.Add(new PdfNumber((color as RgbColor).Blue * 1f / 255.0f));
                break;
            // Four components are written in the order Alpha, Red, Green, Blue; a space count
            // other than 1, 3 or 4 adds nothing and returns an empty array.
            case 4:
                components.Add(new PdfNumber((color as ArgbColor).Alpha * 1f / 255.0f));
                components.Add(new PdfNumber((color as ArgbColor).Red * 1f / 255.0f));
                components.Add(new PdfNumber((color as ArgbColor).Green * 1f / 255.0f));
                components.Add(new PdfNumber((color as ArgbColor).Blue * 1f / 255.0f));
                break;
        }
        return components;
    }


    /// <summary>
    /// Tests four decoded strings in order; a null name or unmatched text gives Intent.None.
    /// </summary>
    public static Intent NameToIntent(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("ÆÄç108", 58346))
                return Intent.AllCaps;
            if (text == ResourceStrings.DecodeString("ÅÄÆÁ108", 60785))
                return Intent.Caption;
            if (text == ResourceStrings.DecodeString("ÆÅÃÄ109", 60322))
                return Intent.Normal;
            if (text == ResourceStrings.DecodeString("áÇçä111", 59648))
                return Intent.SmallCaps;
        }
        return Intent.None;
    }
    /// <summary>
    /// AllCaps, Caption, Normal and SmallCaps have their own cases; None and unlisted values take
    /// the name decoded at the final return.
    /// </summary>
    public static PdfName IntentToName(Intent value)
    {
        switch (value)
        {
            case Intent.AllCaps: return new PdfName(ResourceStrings.DecodeString("æÆÅ111", 57475));
            case Intent.Caption: return new PdfName(ResourceStrings.DecodeString("çÂÄÄ108", 61081));
            case Intent.Normal: return new PdfName(ResourceStrings.DecodeString("ÁÆÆè118", 61952));
            case Intent.SmallCaps: return new PdfName(ResourceStrings.DecodeString("ÃÀÃÂ101", 62793));
        }
        return new PdfName(ResourceStrings.DecodeString("ÇßèÀ102", 63610));
    }



    /// <summary>
    /// Solid has no comparison, so it is returned only when the name is null or matches none of the
    /// four decoded strings.
    /// </summary>
    public static Placement NameToPlacement(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("ÁÅÆá097", 61322))
                return Placement.Beveled;
            if (text == ResourceStrings.DecodeString("ÆÀÀÆ096", 59115))
                return Placement.Dashed;
            if (text == ResourceStrings.DecodeString("ÇÄÁÆ097", 61402))
                return Placement.Inset;
            if (text == ResourceStrings.DecodeString("ÁÃÅì103", 63430))
                return Placement.Underline;
        }
        return Placement.Solid;
    }
    /// <summary>
    /// Solid is not among the cases, so Solid and any other unlisted value are written with the
    /// name decoded at the final return.
    /// </summary>
    public static PdfName PlacementToName(Placement value)
    {
        switch (value)
        {
            case Placement.Dashed: return new PdfName(ResourceStrings.DecodeString("ÄÇÁÄ101", 59463));
            case Placement.Beveled: return new PdfName(ResourceStrings.DecodeString("ÃÁÆä093", 63510));
            case Placement.Inset: return new PdfName(ResourceStrings.DecodeString("æÄÅá103", 62006));
            case Placement.Underline: return new PdfName(ResourceStrings.DecodeString("ÁÁÀÂ109", 58667));
        }
        return new PdfName(ResourceStrings.DecodeString("ÁÀÁÂ109", 58739));
    }

    /// <summary>
    /// On only for an exact match with the single decoded string; a null name or any other text
    /// yields Off.
    /// </summary>
    public static Flag NameToFlag(PdfName name)
    {
        if (name != null)
            if (name.GetName() == ResourceStrings.DecodeString("ÇËÄþ001", 61126))
                return Flag.On;
        return Flag.Off;
    }
    /// <summary>
    /// On gets one decoded name; Off and every other value share the second.
    /// </summary>
    public static PdfName FlagToName(Flag value)
    {
        if (value == Flag.On)
            return new PdfName(ResourceStrings.DecodeString("ÇÇÇä002", 58380));
        return new PdfName(ResourceStrings.DecodeString("ÁÇãÀ003", 62494));
    }

    /// <summary>
    /// MouseDown has no comparison and is returned only as the fallback for a null name or text
    /// matching none of the three decoded strings.
    /// </summary>
    public static BlendMode2 NameToTarget(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("åðÇý071", 60485))
                return BlendMode2.MouseEnter;
            if (text == ResourceStrings.DecodeString("ÀðÀä066", 59215))
                return BlendMode2.MouseExit;
            if (text == ResourceStrings.DecodeString("áÀÀç069", 61199))
                return BlendMode2.MouseUp;
        }
        return BlendMode2.MouseDown;
    }
    /// <summary>
    /// MouseEnter, MouseExit and MouseUp have their own cases; MouseDown and unlisted values take
    /// the name decoded at the final return.
    /// </summary>
    public static PdfName TargetToName(BlendMode2 value)
    {
        switch (value)
        {
            case BlendMode2.MouseEnter: return new PdfName(ResourceStrings.DecodeString("ÅÅÆë073", 62953));
            case BlendMode2.MouseExit: return new PdfName(ResourceStrings.DecodeString("ÆÀÆÁ079", 62993));
            case BlendMode2.MouseUp: return new PdfName(ResourceStrings.DecodeString("ÆÇçÁ087", 63423));
        }
        return new PdfName(ResourceStrings.DecodeString("ÇÃÆû071", 59385));
    }


    /// <summary>
    /// The first string takes precedence: when it is non-null only it is examined, and the second
    /// is consulted only when the first is null.
    /// </summary>
    public static StreamKind ByteStringsToStreamKind(PdfString first, PdfString second)
    {
        if (first != null)
        {
            // Uses the string's text form, not a name, so the comparisons run against GetText's
            // result.
            string text = first.GetText();
            if (text == ResourceStrings.DecodeString("åÁÄÆ042", 63461))
                return StreamKind.Peacock;
            if (text == ResourceStrings.DecodeString("åÂàÄ045", 60507))
                return StreamKind.NameZapfDingbats;
            if (text == ResourceStrings.DecodeString("æ043", 59290))
                return StreamKind.Courier;
            if (text == ResourceStrings.DecodeString("áËÅå044", 59574))
                return StreamKind.Times;
            if (text == ResourceStrings.DecodeString("äÀÀã040", 60312))
                return StreamKind.Symbol;
            if (text == ResourceStrings.DecodeString("ÅÂÆÀ040", 63394))
                return StreamKind.Helvetica;
            // Reached when the first string is present but matches none of the six decoded
            // strings; the second string is then never examined, even if it would have matched.
            return StreamKind.Unknown;
        }
        // Only reached when the first string is null; a single decoded string is checked, and a
        // match gives Helvetica.
        if (second != null)
            if (second.GetText() == ResourceStrings.DecodeString("àÅÅÁ034", 59574))
                return StreamKind.Helvetica;
        return StreamKind.Unknown;
    }
    /// <summary>
    /// Each case decodes its text, turns it into bytes with Encoding.ASCII and wraps the bytes in a
    /// new PdfString; the ASCII encoder replaces any character above 127 with a question mark.
    /// </summary>
    public static PdfString StreamKindToByteString(StreamKind value)
    {
        switch (value)
        {
            case StreamKind.Peacock: return new PdfString(Encoding.ASCII.GetBytes(ResourceStrings.DecodeString("æÇäÇè076", 60922)), false);
            case StreamKind.NameZapfDingbats: return new PdfString(Encoding.ASCII.GetBytes(ResourceStrings.DecodeString("âÃàâ030", 59122)), false);
            case StreamKind.Courier: return new PdfString(Encoding.ASCII.GetBytes(ResourceStrings.DecodeString("áÅÇãØ000", 59488)), false);
            case StreamKind.Times: return new PdfString(Encoding.ASCII.GetBytes(ResourceStrings.DecodeString("ÇÄÅÂÇè076", 59372)), false);
            case StreamKind.Symbol: return new PdfString(Encoding.ASCII.GetBytes(ResourceStrings.DecodeString("ÆÇÆÃåËØ000", 61225)), false);
            case StreamKind.Helvetica: return new PdfString(Encoding.ASCII.GetBytes(ResourceStrings.DecodeString("äÇåÁååÇè076", 58253)), false);
        }
        // Unknown and any unlisted member take this final encoded text.
        return new PdfString(Encoding.ASCII.GetBytes(ResourceStrings.DecodeString("ÁÄÂÇÇååÅÇè076", 58229)), false);
    }

    /// <summary>
    /// Fourteen decoded strings are tested in order and the first equal one decides the member; a
    /// null name or unmatched text returns StandardFont.Unknown.
    /// </summary>
    public static StandardFont NameToStandardFont(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("", 62559))
                return StandardFont.CCF;
            if (text == ResourceStrings.DecodeString("", 60077))
                return StandardFont.CCITTFaxDecode;
            if (text == ResourceStrings.DecodeString("", 63332))
                return StandardFont.DCT;
            if (text == ResourceStrings.DecodeString("", 63427))
                return StandardFont.DCTDecode;
            if (text == ResourceStrings.DecodeString("", 59418))
                return StandardFont.DocMDP;
            if (text == ResourceStrings.DecodeString("", 63512))
                return StandardFont.DoubtUnfilteredStream;
            if (text == ResourceStrings.DecodeString("", 62923))
                return StandardFont.Butt;
            if (text == ResourceStrings.DecodeString("", 58924))
                return StandardFont.CCITTFax;
            if (text == ResourceStrings.DecodeString("", 63617))
                return StandardFont.Fax;
            if (text == ResourceStrings.DecodeString("", 58802))
                return StandardFont.JPXDecode;
            if (text == ResourceStrings.DecodeString("", 60125))
                return StandardFont.Flate;
            if (text == ResourceStrings.DecodeString("", 60676))
                return StandardFont.FlateDecode;
            if (text == ResourceStrings.DecodeString("", 57394))
                return StandardFont.Identity;
            if (text == ResourceStrings.DecodeString("", 61143))
                return StandardFont.JBIG2;
        }
        return StandardFont.Unknown;
    }
    /// <summary>
    /// The same fourteen members each have their own case; Unknown and unlisted values reach the
    /// name decoded at the final return.
    /// </summary>
    public static PdfName StandardFontToName(StandardFont value)
    {
        switch (value)
        {
            case StandardFont.Butt: return new PdfName(ResourceStrings.DecodeString("çÂáÇ104", 60168));
            case StandardFont.CCF: return new PdfName(ResourceStrings.DecodeString("áàÀã000", 58057));
            case StandardFont.CCITTFax: return new PdfName(ResourceStrings.DecodeString("áûÆÆ105", 60030));
            case StandardFont.CCITTFaxDecode: return new PdfName(ResourceStrings.DecodeString("ÇÅÁÃëîë016", 62567));
            case StandardFont.DCT: return new PdfName(ResourceStrings.DecodeString("ÄÔÀÇ002", 57919));
            case StandardFont.DCTDecode: return new PdfName(ResourceStrings.DecodeString("ÀÈÄÀëëç021", 59690));
            case StandardFont.DocMDP: return new PdfName(ResourceStrings.DecodeString("çÀáÀÀ096", 59922));
            case StandardFont.DoubtUnfilteredStream: return new PdfName(ResourceStrings.DecodeString("ÀÂÄÀîÅë023", 59092));
            case StandardFont.Fax: return new PdfName(ResourceStrings.DecodeString("ÅÇÃÀàå092", 63065));
            case StandardFont.JPXDecode: return new PdfName(ResourceStrings.DecodeString("", 60584));
            case StandardFont.Flate: return new PdfName(ResourceStrings.DecodeString("æÉÄÅ099", 58446));
            case StandardFont.FlateDecode: return new PdfName(ResourceStrings.DecodeString("çÉÇëÁûî015", 61605));
            case StandardFont.Identity: return new PdfName(ResourceStrings.DecodeString("áÃÇÅØ000", 61887));
            case StandardFont.JBIG2: return new PdfName(ResourceStrings.DecodeString("àèÆÅ049", 60369));
        }
        return new PdfName(ResourceStrings.DecodeString("àëÀÆæÉÁÅß015", 59270));
    }

    /// <summary>
    /// Eight comparisons in order; Centered is returned both when its own string matches and as the
    /// fallback for a null name or unmatched text.
    /// </summary>
    public static ColorSpace NameToColorSpace(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("", 57488))
                return ColorSpace.PercentAnchor;
            if (text == ResourceStrings.DecodeString("", 62072))
                return ColorSpace.Centered;
            if (text == ResourceStrings.DecodeString("", 62927))
                return ColorSpace.TopOffset;
            if (text == ResourceStrings.DecodeString("", 59537))
                return ColorSpace.LeftOffset;
            if (text == ResourceStrings.DecodeString("", 58645))
                return ColorSpace.Bounds;
            if (text == ResourceStrings.DecodeString("", 59335))
                return ColorSpace.NoPlacement;
            if (text == ResourceStrings.DecodeString("", 59441))
                return ColorSpace.BottomOffset;
            if (text == ResourceStrings.DecodeString("", 57507))
                return ColorSpace.RightOffset;
        }
        return ColorSpace.Centered;
    }
    /// <summary>
    /// Returns a plain string for four members; any other value yields an empty string.
    /// </summary>
    public static string UnitToString(ColorValue2 value)
    {
        switch (value)
        {
            case ColorValue2.V4: return ResourceStrings.DecodeString("", 61309);
            case ColorValue2.None: return ResourceStrings.DecodeString("àÃÀÀ002", 57575);
            case ColorValue2.AESV2: return ResourceStrings.DecodeString("èÆàÆ002", 58192);
            case ColorValue2.V2: return ResourceStrings.DecodeString("æÇÂÃ000", 60305);
        }
        return "";
    }
    /// <summary>
    /// Sixteen members each return their own decoded string; any value without a case returns an
    /// empty string, so callers cannot tell an unlisted member from one whose decoded text is
    /// empty.
    /// </summary>
    public static string GlyphToString(Glyph3 value)
    {
        switch (value)
        {
            case Glyph3.SpecialTypeNameR: return ResourceStrings.DecodeString("æçâÅ001", 57936);
            case Glyph3.Yugoslav: return ResourceStrings.DecodeString("ÆÃÇÃ005", 60732);
            case Glyph3.ISO_8859_6: return ResourceStrings.DecodeString("èÇè021", 61931);
            case Glyph3.ISO_8859_5: return ResourceStrings.DecodeString("çÀÄÄß018", 61848);
            case Glyph3.WinAnsiEncoding: return ResourceStrings.DecodeString("åÄáÅî018", 62304);
            case Glyph3.ISO_8859_4: return ResourceStrings.DecodeString("çÃë047", 59138);
            case Glyph3.ISO_8859_3: return ResourceStrings.DecodeString("çÆÅÅ003", 59275);
            case Glyph3.ISO_8859_1: return ResourceStrings.DecodeString("ÆÇëÆ005", 58639);
            case Glyph3.ISO_8859_2: return ResourceStrings.DecodeString("èÆÅÇë007", 58290);
            case Glyph3.Turkish: return ResourceStrings.DecodeString("Çèçæ055", 57368);
            case Glyph3.ISO_8859_9: return ResourceStrings.DecodeString("Æçê008", 60031);
            case Glyph3.SpecialTypeNameF: return ResourceStrings.DecodeString("ÃðáÁî003", 61622);
            case Glyph3.ISO_8859_7: return ResourceStrings.DecodeString("æçç009", 58460);
            case Glyph3.Greek: return ResourceStrings.DecodeString("ÆÇÀÆî003", 60460);
            case Glyph3.U_: return ResourceStrings.DecodeString("Æç083", 60071);
            case Glyph3.ISO_8859_8: return ResourceStrings.DecodeString("çðÁä029", 58523);
        }
        return "";
    }

    /// <summary>
    /// The down case and the final return pass identical arguments to DecodeString, so down and any
    /// unlisted value produce the same name.
    /// </summary>
    public static PdfName SpacingToName(Spacing value)
    {
        switch (value)
        {
            case Spacing.down: return new PdfName(ResourceStrings.DecodeString("ÀÀÁÆ022", 60110));
            case Spacing.left: return new PdfName(ResourceStrings.DecodeString("åðùÇ020", 62108));
            case Spacing.push: return new PdfName(ResourceStrings.DecodeString("ÁÄÆÀ021", 58112));
            case Spacing.right: return new PdfName(ResourceStrings.DecodeString("ÀÁÆÀ020", 59680));
            case Spacing.up: return new PdfName(ResourceStrings.DecodeString("ÇÅÄë030", 58467));
            case Spacing.outline: return new PdfName(ResourceStrings.DecodeString("ÆÄÀÀ008", 61661));
        }
        return new PdfName(ResourceStrings.DecodeString("ÀÀÁÆ022", 60110));
    }
    /// <summary>
    /// Tests six decoded strings in order; down is returned both for its own match and for a null
    /// name or unmatched text.
    /// </summary>
    public static Spacing NameToSpacing(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("ÆðÃý001", 58565))
                return Spacing.down;
            if (text == ResourceStrings.DecodeString("ÀÃÂä073", 62847))
                return Spacing.left;
            if (text == ResourceStrings.DecodeString("ÀÄÄÁ081", 63208))
                return Spacing.push;
            if (text == ResourceStrings.DecodeString("ÇÀÀÆë007", 59646))
                return Spacing.right;
            if (text == ResourceStrings.DecodeString("äÆÆÇë007", 61920))
                return Spacing.up;
            if (text == ResourceStrings.DecodeString("ÇËÄç019", 57455))
                return Spacing.outline;
        }
        return Spacing.down;
    }

    /// <summary>
    /// The Highlight case and the final return share identical arguments, so Highlight and unlisted
    /// values are written with the same name.
    /// </summary>
    public static PdfName WeightToName(Weight3 value)
    {
        switch (value)
        {
            case Weight3.Highlight: return new PdfName(ResourceStrings.DecodeString("ÄÂåÆ065", 63698));
            case Weight3.None: return new PdfName(ResourceStrings.DecodeString("ÆÆáÀ048", 62991));
            case Weight3.Invert: return new PdfName(ResourceStrings.DecodeString("ÃåÀÁ046", 59433));
            case Weight3.Outline: return new PdfName(ResourceStrings.DecodeString("ÇÄæÂ049", 63541));
            case Weight3.Push: return new PdfName(ResourceStrings.DecodeString("ÀÇÃä067", 58768));
            case Weight3.Toggle: return new PdfName(ResourceStrings.DecodeString("áÂÅÁ112", 57505));
        }
        return new PdfName(ResourceStrings.DecodeString("ÄÂåÆ065", 63698));
    }
    /// <summary>
    /// Six comparisons in order; Highlight results from its own match and also from a null name or
    /// text that matches none of them.
    /// </summary>
    public static Weight3 NameToWeight(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("ÂçÀÇÁØ000", 59145))
                return Weight3.Highlight;
            if (text == ResourceStrings.DecodeString("äÂÄÃÁØ000", 62768))
                return Weight3.None;
            if (text == ResourceStrings.DecodeString("åÅÃÁä086", 60726))
                return Weight3.Invert;
            if (text == ResourceStrings.DecodeString("ÅðÄÃ079", 60156))
                return Weight3.Outline;
            if (text == ResourceStrings.DecodeString("ÇÇÇÆÁû082", 57386))
                return Weight3.Push;
            if (text == ResourceStrings.DecodeString("ÀðÃæâ075", 59315))
                return Weight3.Toggle;
        }
        return Weight3.Highlight;
    }

    /// <summary>
    /// Off, On and ToggleOff have their own cases; None and any unlisted value take the name
    /// decoded at the final return.
    /// </summary>
    public static PdfName ModeToName(Mode value)
    {
        switch (value)
        {
            case Mode.Off: return new PdfName(ResourceStrings.DecodeString("ÇÃÆÀÁû082", 60277));
            case Mode.On: return new PdfName(ResourceStrings.DecodeString("ææÆÁá103", 63374));
            case Mode.ToggleOff: return new PdfName(ResourceStrings.DecodeString("Ç÷ÅèÁÁ078", 61072));
        }
        return new PdfName(ResourceStrings.DecodeString("×ÇÀÇÁ073", 58758));
    }
    /// <summary>
    /// Tests On, ToggleOff and Off in that order; a null name or unmatched text gives Mode.None.
    /// </summary>
    public static Mode NameToMode(PdfName name)
    {
        if (name != null)
        {
            string text = name.GetName();
            if (text == ResourceStrings.DecodeString("ÀæÆÅØ000", 60939))
                return Mode.On;
            if (text == ResourceStrings.DecodeString("ÇÄçÃñ099", 58257))
                return Mode.ToggleOff;
            if (text == ResourceStrings.DecodeString("ÁçœËõ126", 57865))
                return Mode.Off;
        }
        return Mode.None;
    }

    /// <summary>
    /// Two-way mapping: Flat gets one decoded name and every other value, Non included, gets the
    /// second.
    /// </summary>
    public static PdfName EnabledToName(Enabled value)
    {
        if (value == Enabled.Flat)
            return new PdfName(ResourceStrings.DecodeString("ÂÇÀãÁû082", 59241));
        return new PdfName(ResourceStrings.DecodeString("ÂÇÅÆæå919", 57905));
    }
    /// <summary>
    /// Flat only for an exact match with the single decoded string; a null name or any other text
    /// gives Non.
    /// </summary>
    public static Enabled NameToEnabled(PdfName name)
    {
        if (name != null)
            if (name.GetName() == ResourceStrings.DecodeString("àÃÀãØ000", 60946))
                return Enabled.Flat;
        return Enabled.Non;
    }

    /// <summary>
    /// Rotate90, Rotate180 and Rotate270 map to their degree counts; Rotate0 and any unlisted value
    /// are written as 0.
    /// </summary>
    public static PdfNumber RotationToNumber(PageRotation value)
    {
        switch (value)
        {
            case PageRotation.Rotate180: return new PdfNumber(180d);
            case PageRotation.Rotate270: return new PdfNumber(270d);
            case PageRotation.Rotate90: return new PdfNumber(90d);
        }
        return new PdfNumber(0d);
    }
    /// <summary>
    /// Maps any whole multiple of 90 degrees, positive or negative, onto one of the four rotations;
    /// other angles and a null number give Rotate0.
    /// </summary>
    public static PageRotation NumberToRotation(PdfNumber number)
    {
        if (number != null)
        {
            // The cast binds tighter than %, so the value is truncated to int first, then reduced;
            // C#'s remainder keeps the sign of the dividend, so 450 gives 90, -90 stays -90 and
            // -450 gives -90.
            int degrees = (int)number.GetValue() % 360;
            // Each test accepts both the positive angle and its negative equivalent, so -270 is
            // read as Rotate90 and -90 as Rotate270.
            if (degrees == 90 || degrees == -270)
                return PageRotation.Rotate90;
            if (degrees == 180 || degrees == -180)
                return PageRotation.Rotate180;
            if (degrees == 270 || degrees == -90)
                return PageRotation.Rotate270;
        }
        // Reached by a null number, by 0, by multiples of 360, and by any angle that is not a
        // right-angle multiple, such as 45.
        return PageRotation.Rotate0;
    }
}
