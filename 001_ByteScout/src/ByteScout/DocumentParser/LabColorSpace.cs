/*
 * Builds a PDF tint function from color space array text and turns tint values into RGB triples.
 * The constructor splits the array into tokens and loads the tint function, either from an
 * indirect reference at the end of the array or from an inline dictionary. It may also read a
 * second referenced object that describes the color space, keeping it as colorSpaceObject when it
 * holds a dictionary, or replacing alternateSpace with an ICC-based space name. For function types
 * 0 and 2 it also derives componentCount from the alternate space. EvaluateRgb then evaluates the
 * function and maps the result through Lab, CMYK, gray or plain scaling, and the static helpers do
 * the Lab to XYZ to sRGB steps.
 */
using System;
using System.Drawing;
using System.Text;

namespace ByteScout.DocumentParser
{
    class LabColorSpace : PdfFunction
    {
        /// <summary>
        /// Set to black only when the array text contains /Black. EvaluateRgb uses it as its last
        /// fallback.
        /// </summary>
        private Color tintColor;
        /// <summary>
        /// Starts as the third token of the array and may be replaced by an ICC-based space name.
        /// EvaluateRgb branches on it for CMYK and gray.
        /// </summary>
        private string alternateSpace;
        /// <summary>
        /// Non-null only when a referenced color space object held a dictionary. Its Comment holds
        /// the first token of that object's text, which EvaluateRgb compares with /Lab.
        /// </summary>
        protected StreamObject colorSpaceObject;
        public LabColorSpace(string strData, PdfDocument Parser)
            : base(Parser)
        {
            var strWorking = PdfUtil.NormalizeSpaces(strData);
            var split = PdfUtil.SplitTokens(strWorking);
            alternateSpace = split[2];

            int iRef = 0;
            // When the array ends in an indirect reference "n g R", n is the object number of the
            // tint function and is passed to Initialize with no inline text.
            if (split[split.Length - 1] == "R" && PdfUtil.IsInteger(split[split.Length - 2]) && PdfUtil.TryParseInt(split[split.Length - 3], ref iRef))
            {
                Initialize(iRef, null, Parser);

                iRef = 0;
                // The three tokens before that reference may form a second reference, which is
                // read as the object describing the color space.
                if (split[split.Length - 4] == "R" && PdfUtil.IsInteger(split[split.Length - 5]) &&
                    PdfUtil.TryParseInt(split[split.Length - 6], ref iRef))
                {
                    // Read the function iref
                    colorSpaceObject = Parser.GetStreamByNumber(iRef);
                    var strFunc = "";

                    // The text comes from the stream data if there is any, otherwise from the
                    // /ObjectAsArray entry. If neither is present, the empty string leads to
                    // colorSpaceObject being cleared below.
                    if (colorSpaceObject.Data != null)
                        strFunc = Encoding.ASCII.GetString(colorSpaceObject.Data);
                    else
                    {
                        if (colorSpaceObject.Dictionary["/ObjectAsArray"] != null)
                            strFunc = colorSpaceObject.Dictionary["/ObjectAsArray"];
                    }
                    strFunc = strFunc.Replace("\r", " ").Replace("\n", " ").Trim();
                    strFunc = PdfUtil.CleanText(strFunc);
                    if (PdfUtil.StartsWithChar(strFunc, '['))
                        strFunc = strFunc.Substring(1, strFunc.Length - 2).Trim();
                    strFunc = PdfUtil.NormalizeSpaces(strFunc);
                    var startDictionary = strFunc.IndexOf("<<");
                    var endDictionary = strFunc.IndexOf(">>");

                    // Only the text from the first "<<" to the first ">>" is parsed as the
                    // dictionary. The first token of the object text, for example /Lab, becomes
                    // Comment.
                    if (startDictionary > -1 && endDictionary > -1)
                    {
                        var strDictionary = strFunc.Substring(startDictionary, endDictionary - startDictionary + 2);
                        colorSpaceObject = new StreamObject(-1, -1, new PdfDictionary(strDictionary), null);
                        colorSpaceObject.Comment = strFunc.Split(' ')[0];
                    }
                    else if (strFunc.IndexOf("/ICCBased") > -1)
                    {
                        var itemSplit = strFunc.Split(' ');
                        // Expects exactly "/ICCBased n g R". Object n is resolved to a space name
                        // that replaces alternateSpace.
                        if (itemSplit.Length == 4 && itemSplit[3] == "R")
                        {
                            var iIccRef = PdfUtil.ParseInt(itemSplit[1]);

                            colorSpaceObject = null;
                            alternateSpace = Parser.GetIccColorSpace(iIccRef);
                        }
                    }
                    else
                        colorSpaceObject = null;
                }
            }
            else
            {
                // do while we continue to strip input up to <
                while (strWorking.Length > 0 && !PdfUtil.StartsWithChar(strWorking, '<'))
                    strWorking = strWorking.Substring(1).Replace("\r", " ").Replace("\n", " ");
                // Without a trailing reference the function is inline: leading characters are
                // dropped one at a time until the text starts with '<', and the rest goes to
                // Initialize with object number -1.
                Initialize(-1, strWorking, Parser);
            }

            if (strWorking.IndexOf("/Black") > -1)
                tintColor = Color.Black;

            // stream is filled by Initialize, so this check relies on the function having been
            // loaded above. For function types 0 and 2, the alternate space decides
            // componentCount.
            if (stream.Dictionary["/FunctionType"] == "0" || stream.Dictionary["/FunctionType"] == "2")
            {
                var aa = split[split.Length - 4];

                iRef = 0;

                // Tokens six to four from the end are checked again for a reference. If one is
                // found, its object text is wrapped as "<</ColorSpace ...>>" so that
                // GetColorSpaceName can resolve it.
                if (split.Length > 5 && split[split.Length - 4] == "R" && PdfUtil.IsInteger(split[split.Length - 5]) &&
                    PdfUtil.TryParseInt(split[split.Length - 6], ref iRef))
                {
                    // Read the function iref
                    var color = Parser.GetStreamByNumber(iRef);
                    if (color.Data != null)
                        aa = Encoding.ASCII.GetString(color.Data);
                    else
                    {
                        if (color.Dictionary["/ObjectAsArray"] != null)
                            aa = color.Dictionary["/ObjectAsArray"];
                    }
                    aa = aa.Replace("\r", " ").Replace("\n", " ").Trim();
                    if (PdfUtil.StartsWithChar(aa, '['))
                        aa = aa.Substring(1, aa.Length - 2).Trim();

                    color = new StreamObject(-1, -1, new PdfDictionary("<</ColorSpace " + aa + ">>"), null);
                    aa = Parser.GetColorSpaceName(ref color);
                }
                else
                {
                    // Otherwise, a token ending in ']' means the alternate space is an inline
                    // array, and the text of the first [...] in strWorking is wrapped the same
                    // way.
                    if (PdfUtil.EndsWith(aa, ']'))
                    {
                        aa = strWorking.Substring(strWorking.IndexOf("[") + 1);
                        aa = aa.Substring(0, aa.IndexOf("]")).Trim();
                        aa = aa.Replace("\r", " ").Replace("\n", " ").Trim();

                        var color = new StreamObject(-1, -1, new PdfDictionary("<</ColorSpace " + aa + ">>"), null);
                        aa = Parser.GetColorSpaceName(ref color);
                    }
                }
                // /DeviceRGB gives 3, /DeviceCMYK gives 4, and any other name, including an
                // unresolved raw token, gives 1.
                componentCount = aa == "/DeviceRGB" ? 3 : (aa == "/DeviceCMYK" ? 4 : 1);
            }
        }


        /// <summary>
        /// Lab spaces are handled first. Otherwise the base result is returned unless the function
        /// is type 4, in which case the raw outputs are mapped according to alternateSpace.
        /// </summary>
        public override int[] EvaluateRgb(double dTint)
        {
            // see if we have a Lab color space
            if (colorSpaceObject != null && colorSpaceObject.Comment == "/Lab")
            {
                var aaa = Evaluate(dTint);
                // and clip the range
                if (colorSpaceObject.Dictionary["/Range"] != null)
                {
                    string strRange = colorSpaceObject.Dictionary["/Range"];
                    strRange = document.ResolveIndirect(strRange);
                    var dRange = PdfUtil.ParseDoubleArray(strRange);
                    // Range is read as [amin amax bmin bmax] and clamps only the a and b
                    // components, leaving L as evaluated.
                    if (aaa[1] < dRange[0]) aaa[1] = dRange[0];
                    else if (aaa[1] > dRange[1]) aaa[1] = dRange[1];
                    if (aaa[2] < dRange[2]) aaa[2] = dRange[2];
                    else if (aaa[2] > dRange[3]) aaa[2] = dRange[3];
                }

                string strWhitePoint = colorSpaceObject.Dictionary["/WhitePoint"];
                strWhitePoint = document.ResolveIndirect(strWhitePoint);
                var dWhitePoint = PdfUtil.ParseDoubleArray(strWhitePoint);
                // WhitePoint scales the XYZ result, so L=100 with a=b=0 maps exactly to the white
                // point.
                return XyzToSrgb(LabToXyz(aaa, dWhitePoint));
            }

            var color = base.EvaluateRgb(dTint);
            if (FunctionType != 4)
                return color;
            // is this an indexed color using RGB mapped from CMYK?
            if (stream.Dictionary.Contains("/Domain") && stream.Dictionary.Contains("/Range") && stream.Data != null)
            {
                var colorTint = Evaluate(dTint);
                color = new int[colorTint.Length];
                // CMYK is converted with the plain (1-c)(1-k) form. For example, c=0.5, m=y=0,
                // k=0.2 gives R=255*0.5*0.8=102 and G=B=204.
                if (alternateSpace == "/DeviceCMYK")
                {
                    double t = (1 - colorTint[3]);
                    color[0] = (int)(255.0 * (1.0 - colorTint[0]) * t);
                    color[1] = (int)(255.0 * (1.0 - colorTint[1]) * t);
                    color[2] = (int)(255.0 * (1.0 - colorTint[2]) * t);
                    return color;
                }
                if (colorTint.Length == 1)
                {
                    // A single gray output is copied to all three channels; 0.5 gives 127 for each
                    // after truncation.
                    if (alternateSpace == "/DeviceGray")
                    {
                        color = new int[3];
                        color[0] = (int)(colorTint[0] * 255.0);
                        color[1] = (int)(colorTint[0] * 255.0);
                        color[2] = (int)(colorTint[0] * 255.0);
                        return color;
                    }
                }
                // Any other case scales each output by 255 with truncation and keeps the number of
                // outputs.
                for (int i=0; i < colorTint.Length; i++)
                    color[i] = (int)(colorTint[i] * 255.0);
                return color;
            }
            // Without Domain, Range and data, the base result is kept but its first three entries
            // are overwritten with tintColor.
            color[0] = tintColor.R;
            color[1] = tintColor.G;
            color[2] = tintColor.B;
            return color;
        }

        public static int[] XyzToSrgb(double[] cieXYZ)
        {
            // A fixed 3×3 matrix turns XYZ into linear RGB. Each channel then goes through Gamma
            // and is rounded to the 0–255 range.
            double linearR = cieXYZ[0]*3.1338561D + cieXYZ[1]*-1.6168667D + cieXYZ[2]*-0.4906146D;
            double linearG = cieXYZ[0]*-0.9787684D + cieXYZ[1]*1.9161415D + cieXYZ[2]*0.033454D;
            double linearB = cieXYZ[0]*0.0719453D + cieXYZ[1]*-0.2289914D + cieXYZ[2]*1.4052427D;
            linearR = Gamma(linearR);
            linearG = Gamma(linearG);
            linearB = Gamma(linearB);

            return new int[]
                       {
                           (int) Math.Round(linearR*255),
                           (int) Math.Round(linearG*255),
                           (int) Math.Round(linearB*255)
                       };
        }

        /// <summary>
        /// Applies the sRGB transfer curve: inputs below 0.0031308 are scaled by 12.92, others use
        /// 1.055·j^(1/2.4) − 0.055, and the result is clamped to [0, 1]. Example: 0.002 gives
        /// 0.02584, which XyzToSrgb rounds to 7.
        /// </summary>
        private static double Gamma(double j)
        {
            double linear = j;
            const double expBase = 0.0031308D;
            if (linear < expBase)
                j = 12.9200000000000D*j;
            else
                j = 1.0550000000000D * Math.Pow(j, 1.0D / 2.4D) - 0.0550000000000D;
            if (j < 0.0D)
                j = 0.0D;
            else if (j > 1.0D)
                j = 1.0D;
            return j;
        }

        public static double[] LabToXyz(double[] cieLAB, double[] whitePoint)
        {
            // L sets fy, and a and b shift it to fx and fz. For example, L=50 with a=b=0 gives
            // fx=fy=fz=66/116≈0.569, whose cube ≈0.184 then scales each white point component.
            double fy = (cieLAB[0] + 16.0D) / 116.0D;
            double fx = fy + (cieLAB[1] / 500.0D);
            double fz = fy - (cieLAB[2] / 200.0D);

            return new double[]
                       {
                           whitePoint[0]*LABInverseF(fx),
                           whitePoint[1]*LABInverseF(fy),
                           whitePoint[2]*LABInverseF(fz)
                       };
        }

        /// <summary>
        /// Above 6/29 the input is cubed, and below it the linear segment 3(6/29)²(t − 4/29) is
        /// used. Both give (6/29)³ at t = 6/29, so the curve has no jump there.
        /// </summary>
        private static double LABInverseF(double j)
        {
            double dThresh = 6.0 / 29.0D;
            double dRet = 0D;
            if (j < dThresh)
                dRet = (3.0 * dThresh * dThresh) * (j - (4.0 / 29.0));
            else
                dRet = Math.Pow(j, 3.0);
            return dRet;
        }
    }
}
