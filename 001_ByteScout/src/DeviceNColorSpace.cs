/*
 * Parses a PDF DeviceN colour space array and turns its component values into 8-bit RGB. The
 * constructor splits the array text into tokens and gathers the colorant names that sit between
 * the inner brackets. It then reads the alternate space and the tint transform, each of which is
 * either inline or an "objNum gen R" reference resolved through the PdfDocument kept in
 * DecoderRef. ConvertToRgb runs the tint function when one was read and its domain fits the input
 * count, then maps the result through the alternate space. Otherwise it uses direct formulas for a
 * CMYK colorant set or a single black colorant.
 */
using System;
using System.Collections.Generic;
using System.Text;

class DeviceNColorSpace
{
    /// <summary>
    /// Colorant names, each starting with '/'. Tokens that follow a name without a slash of their
    /// own are joined onto it with a space.
    /// </summary>
    private string[] Colorants;
    private string AlternativeColorSpace;
    /// <summary>
    /// Tint transform; stays null when no reference follows the alternate space, which sends
    /// ConvertToRgb to the direct colorant formulas.
    /// </summary>
    protected PdfFunction TintSpace;
    private PdfDocument DecoderRef;

    public DeviceNColorSpace(string value, PdfDocument decoder)
    {

        DecoderRef = decoder;
        var Fields = PdfUtil.SplitArrayTokens(PdfUtil.StripArrayBrackets(value));

        if (Fields[0] != "/DeviceN" && Fields[1] != "[")
            throw new ControlException("Cannot create DeviceN Colorspace, Invalid String: " + value);

        List<string> colorants = new List<string>();
        // Tokens 0 and 1 are the family name and the opening bracket of the colorant list, so
        // names start at index 2.
        int index = 2;

        StringBuilder currentTerm = new StringBuilder();
        for (; index < Fields.Length; index++)
        {
            if (Fields[index] == "]")
                break;
            // Each token starting with '/' closes the name built so far, so tokens "/Spot", "Red",
            // "/Black" give the names "/Spot Red" and "/Black".
            if (Fields[index][0] == '/')   // seperate names - they seem to have space in them
            {
                if (currentTerm.Length > 0) colorants.Add(currentTerm.ToString().Trim());
                currentTerm = new StringBuilder();
            }
            currentTerm.Append(Fields[index] + " ");
        }

        // The last name has no following slash to close it, so it is added here.
        if (currentTerm.Length > 0) colorants.Add(currentTerm.ToString().Trim());



        Colorants = colorants.ToArray();

        // read space and tint space
        if (index + 3 < Fields.Length)
        {
            int obj = 0;

            // index still rests on the closing "]", so a reference to the alternate space takes
            // the next three tokens: object number, generation and "R".
            if (Fields[index + 3] == "R" && PdfUtil.IsInteger(Fields[index + 2]) && PdfUtil.TryParseInt(Fields[index+1], ref obj))
            {
                var referenceObj = decoder.GetStreamByNumber(obj);

                // A referenced object with data but no dictionary has its bytes taken as the
                // alternate space text.
                if (referenceObj.Dictionary == null && referenceObj.Data != null && referenceObj.Data.Length > 0)
                {
                    AlternativeColorSpace = PdfUtil.BytesToString(referenceObj.Data).Trim();
                }
                else if (referenceObj.Dictionary != null && referenceObj.Dictionary.ContainsKey("/ObjectAsArray")) //ICC
                {
                    var Fields2 = referenceObj.Dictionary["/ObjectAsArray"].Split();
                    // For an ICCBased array that points at a stream, the alternate space comes
                    // from that ICC stream's dictionary.
                    if (Fields2[0] == "[/ICCBased" && Fields2.Length >= 4 && Fields2[3][0] == 'R')
                    {
                        int inref = PdfUtil.ParseInt(Fields2[1]);

                        var iccObject = decoder.GetStreamByNumber(inref);

                        AlternativeColorSpace = PdfDocument.IccAlternateSpace(iccObject.Dictionary);
                    }
                    else
                        AlternativeColorSpace = referenceObj.Dictionary["/ObjectAsArray"];
                }
                // Leaves index on the "R", so the tint function check below again looks three
                // tokens ahead.
                index += 3;
            }
            else
            {
                // Inline alternate space: a single token such as a name, and index moves onto it.
                AlternativeColorSpace = Fields[index + 1];
                index++;
            }

        }
        if (index + 3 < Fields.Length)
        {
            int obj = 0;

            if (Fields[index + 3] == "R" && PdfUtil.IsInteger(Fields[index + 2]) && PdfUtil.TryParseInt(Fields[index + 1], ref obj))
            { 
                TintSpace = new PdfFunction(obj, decoder);
            }
        }
    }

    // number of values are in the range 0 -> 1
    public byte[] ConvertToRgb(double[] values)
    {
        PdfFunction alternative = TintSpace;

        // Domain holds a min/max pair per input, so a two-colorant space needs a Domain of four
        // numbers.
        if (alternative != null && values.Length == alternative.Domain.Length / 2)
        {
            values = alternative.Evaluate(values);

            // The resolved text is written back into AlternativeColorSpace, so later calls skip
            // the lookup; the ICC branch then falls through to the DeviceCMYK and DeviceRGB checks
            // using what GetIccColorSpace returned.
            if ( AlternativeColorSpace.IndexOf("/ICCBased")>-1)
            {
                if (PdfUtil.IsReferenceValue(AlternativeColorSpace))
                    AlternativeColorSpace = PdfUtil.StripArrayBrackets(DecoderRef.ResolveIndirect(AlternativeColorSpace));

                string[] icc = AlternativeColorSpace.Split(' ');
                if (icc.Length == 4 && icc[3] == "R")
                {
                    int objectNum = PdfUtil.ParseInt(icc[1]);
                    AlternativeColorSpace = DecoderRef.GetIccColorSpace(objectNum);
                }
            }
            else
            if (AlternativeColorSpace.IndexOf("/Lab") > -1)
            {
                // lab colour space gets converted first to CIE then to RGB.
                if (PdfUtil.IsReferenceValue(AlternativeColorSpace))
                    AlternativeColorSpace = PdfUtil.StripArrayBrackets(DecoderRef.ResolveIndirect(AlternativeColorSpace));

                // Drops the four characters "/Lab" at the start, leaving the dictionary text.
                var dic = new PdfDictionary(AlternativeColorSpace.Trim().Substring(4));

                // Range is read as [amin amax bmin bmax], so only a* and b* (values 1 and 2) are
                // clamped, while L* is left as it is.
                if (dic["/Range"] != null)
                {
                    var rangeTemp = dic["/Range"];
                    rangeTemp = DecoderRef.ResolveIndirect(rangeTemp);
                    double[] range = PdfUtil.ParseDoubleArray(rangeTemp);

                    if (values[1] < range[0])
                        values[1] = range[0]; //min
                    else if (values[1] > range[1]) values[1] = range[1]; //max
                    if (values[2] < range[2]) values[2] = range[2]; //min
                    else if (values[2] > range[3]) values[2] = range[3]; //max
                }


                var t = dic["/WhitePoint"];
                t = DecoderRef.ResolveIndirect(t);
                double[] whitepoint = PdfUtil.ParseDoubleArray(t);

                int[] CIE = LabColorSpace.XyzToSrgb(LabColorSpace.LabToXyz(values, whitepoint));

                return new byte[] { (byte)CIE[0], (byte)CIE[1], (byte)CIE[2] };


            }
            // Tint outputs in 0..1 are scaled and truncated per ink, so 0.5 becomes 127, before
            // the document's CMYK converter makes RGB.
            if(AlternativeColorSpace=="/DeviceCMYK" && values.Length==4)
            {
                return DecoderRef.CmykConverter.ConvertPixel(
                (byte)(values[0]*255),
                (byte)(values[1]*255),
                (byte)(values[2]*255),
                (byte)(values[3]*255));
            }
            if (AlternativeColorSpace == "/DeviceRGB" && values.Length==3)
            {
                return new byte[] {(byte)(values[0]*255),
                (byte)(values[1]*255),
                (byte)(values[2]*255)};
            }

            // An alternate space not handled above, or an output count that doesn't match it,
            // gives no colour.
            return null;
        }

        // Without a tint function, the direct formulas need one value per colorant.
        if (values.Length != Colorants.Length)
            return null;

        byte[] byteReturn = new byte[3];
        if (Colorants.Length == 4 && Colorants[0] == "/Cyan" && Colorants[1] == "/Magenta" && Colorants[2] == "/Yellow" && Colorants[3] == "/Black")
        {
            // k is what black leaves; with C = 0.2 and K = 0.5, red becomes 255 * 0.8 * 0.5 = 102.
            double k = 1 - values[3];

            byteReturn[0] = (byte)(255 *(1-values[0])*k);
            byteReturn[1] = (byte)(255 * (1-values[1])*k);
            byteReturn[2] = (byte)(255 * (1-values[2])*k);
        }
        else if (Colorants.Length == 1 && Colorants[0] == "/Black")
        {
            // A single black ink maps 0 to white (255) and 1 to black, on all three channels.
            byteReturn[0] = (byte)(255 * (1 - values[0]));
            byteReturn[1] = byteReturn[0];
            byteReturn[2] = byteReturn[0];
        }

        // Other colorant sets leave the new array at zero, which is black.
        return byteReturn;

    }

}
