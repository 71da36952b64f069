/*
 * Static page-size helpers that work in points. GetPageSize returns a rectangle at the origin for
 * a named format and swaps width and height for landscape. TryParseSize splits a text size into
 * exactly two parts and converts each one through ParseLength. On failure it either throws
 * ArgumentException or returns false with both outputs set to zero, depending on aThrowException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;

/// <summary>
/// A collection of static pdf helper methods
/// </summary>
internal static partial class PageSizing
{
    /// <summary>
    /// Points per unit, the same values as the UnitFactors table. The cm value is 72 divided by
    /// 2.54, and mm is a tenth of it.
    /// </summary>
    private const float FactorPx = 1f;
    private const float FactorCm = 28.346457f;
    private const float FactorIn = 72f;
    private const float FactorMm = 2.8346457f;
    private const float FactorPt = 1f;
    private const float FactorMu = 0.75f;

    public static RectangleF GetPageSize(PageFormat pSize, PageOrientation pOrientation)
    {
        // Starts at (0,0) with size zero. A format with no case below stays 0 by 0, even after the
        // landscape swap.
        var toReturn = new RectangleF();

        switch (pSize)
        {
            case PageFormat.A0:
                toReturn.Size = new SizeF(2383.94f, 3370.39f);
                break;
            case PageFormat.A1:
                toReturn.Size = new SizeF(1683.78f, 2383.94f);
                break;
            case PageFormat.A2:
                toReturn.Size = new SizeF(1190.55f, 1683.78f);
                break;
            case PageFormat.A3:
                toReturn.Size = new SizeF(841.89f, 1190.55f);
                break;
            case PageFormat.A4:
                toReturn.Size = new SizeF(595.28f, 841.89f);
                break;
            case PageFormat.A5:
                toReturn.Size = new SizeF(419.53f, 595.28f);
                break;
            case PageFormat.A6:
                toReturn.Size = new SizeF(297.64f, 419.53f);
                break;
            case PageFormat.C4:
            case PageFormat.B4:
                toReturn.Size = new SizeF(708.66f, 1000.63f);
                break;
            case PageFormat.C3:
            case PageFormat.B5:
                toReturn.Size = new SizeF(498.9f, 708.66f);
                break;
            case PageFormat.C5:
                toReturn.Size = new SizeF(323.15f, 459.21f);
                break;
            case PageFormat.C6:
                toReturn.Size = new SizeF(311.81f, 623.62f);
                break;
            case PageFormat.Legal:
                toReturn.Size = new SizeF(612, 1008);
                break;
            case PageFormat.Letter:
                toReturn.Size = new SizeF(612, 792);
                break;
            case PageFormat.HalfLetter:
                toReturn.Size = new SizeF(396, 612); // 5.5 * 72, 8.5 * 72
                break;
            case PageFormat.GovernmentLegal:
                toReturn.Size = new SizeF(612, 936); // 8.5 * 72, 13 * 72
                break;
            case PageFormat.Executive:
                toReturn.Size = new SizeF(522, 756); // 7.25 * 72, 10.5 * 72
                break;
            case PageFormat.MonarchEnvelope:
                toReturn.Size = new SizeF(279, 540); // 3.875 * 72, 7.5 * 72
                break;
        }

        // For example, A4 at 595.28 by 841.89 becomes 841.89 by 595.28. Portrait and any other
        // orientation keep the size as listed.
        if (pOrientation == PageOrientation.Landscape)
            toReturn.Size = new SizeF(toReturn.Height, toReturn.Width);

        return toReturn;
    }
    public static bool TryParseSize(string aSize, out float rWidth, out float rHeight, bool aThrowException = true)
    {
        try
        {
            string[] array = null;
            // Spaces, hyphens and commas all separate the parts, and empty entries are removed.
            // "8.5in,11in" gives two parts, but "21 cm, 29.7 cm" gives four, so a unit must be
            // written directly after its number.
            array = aSize.Split(new char[]
            {
        ' ',
        '-',
        ','
            }, StringSplitOptions.RemoveEmptyEntries);
            string[] array2 = array;
            if (array2 == null || array2.Length != 2)
            {
                // This throw is caught by the ArgumentException handler below, which throws it
                // again.
                if (aThrowException)
                    throw new ArgumentException($"Can't parse size string {aSize}");
                rWidth = 0;
                rHeight = 0;
                return false;
            }
            else
            {
                // An exception from ParseLength for either part goes to one of the handlers below.
                // Before that happens, the outputs are set to zero there.
                rWidth = ParseLength(array2[0].Trim());
                rHeight = ParseLength(array2[1].Trim());
                return true;
            }
        }
        catch (ArgumentException e)
        {
            if (aThrowException)
                throw e;
            rWidth = rHeight = 0;
            return false;
        }
        catch (Exception e)
        {
            if (aThrowException)
                throw new ArgumentException($"Can't parse size string {aSize}");
            rWidth = rHeight = 0;
            return false;
        }
    }
    /// <summary>
    /// Points per unit, keyed by a two-letter suffix.
    /// </summary>
    private static readonly Dictionary<string, float> UnitFactors = new Dictionary<string, float>
    {
        {
            "px",
            1f
        },
        {
            "cm",
            28.346457f
        },
        {
            "in",
            72f
        },
        {
            "mm",
            2.8346457f
        },
        {
            "pt",
            1f
        },
        {
            "mu",
            0.75f
        }
    };
}
