/*
 * Maps a flat list of x,y coordinates from one box into another, flipping the vertical axis
 * against the target box's Bottom.
 */
using System.Drawing;

internal static class LayoutHelper
{
    internal static PdfArray ComputeLayout(PdfArray points, RectangleF sourceBox, RectangleF targetBox, bool relative)
    {
        PdfArray result = new PdfArray();
        for (int num = 0; num < points.Count; num++)
        {
            PdfNumber number = points[num] as PdfNumber;
            if (number == null)
            {
                result.Add(new PdfNumber(0.0));
                continue;
            }
            double num3 = number.GetValue();
            // Even indexes are x and odd indexes are y. A non-number becomes 0 but keeps its slot,
            // so the pairing holds. In absolute mode, source Bottom 100, target Bottom 500 and y
            // 80 give 500 - (100 - 80) = 480.
            if (num % 2 == 0)
            {
                if (relative)
                {
                    result.Add(new PdfNumber(num3 + (double)targetBox.Left));
                }
                else
                {
                    result.Add(new PdfNumber((double)(-(double)sourceBox.Left) + num3 + (double)targetBox.Left));
                }
            }
            else if (relative)
            {
                result.Add(new PdfNumber((double)targetBox.Bottom - num3));
            }
            else
            {
                result.Add(new PdfNumber((double)targetBox.Bottom - ((double)sourceBox.Bottom - num3)));
            }
        }
        return result;
    }
}
