/*
 * Crops a bitmap to its content. It finds the content bounds on a quarter-size copy by comparing
 * the first byte of each pixel against a threshold, then scales those bounds back up, pads and
 * clamps them, and copies that region out of the original. The threshold comes either from
 * AutoThresholdCalculator on the full bitmap or from an Otsu-style split of a histogram of the
 * sampled bytes, adjusted by Factor. The caller's bitmap is disposed and replaced with the crop,
 * and the crop's top-left in original coordinates is returned.
 */
using System.Drawing;
using System.Drawing.Imaging;

class ContentCropper
{
    /// <summary>
    /// Selects which side of the threshold counts as content. With Dark, bytes above the threshold
    /// are content, as on a dark background. With Light, bytes below it are.
    /// </summary>
    public enum Polarity : int
    {
        Dark = 0,

        Light = 1,

    };

    /// <summary>
    /// Selects whether the threshold comes from AutoThresholdCalculator or from the histogram of
    /// the sampled copy.
    /// </summary>
    internal enum ThresholdMode : int
    {
        Automatic = 0,

        Manual = 1,

    };

    /// <summary>
    /// This is the row step for the histogram and for the outer loops of the edge scans. The inner
    /// scans still move one pixel at a time.
    /// </summary>
    public static int SampleStep = 1;

    // sample factor, the lower - the faster.
    public static double Scale = 1.0 / 4;

    /// <summary>
    /// For Dark polarity the histogram threshold is multiplied by this value and capped at 127; for
    /// Light it is divided. An Otsu level of 80 gives 100 for Dark and 64 for Light.
    /// </summary>
    public static float Factor = 1.25f;

    // Blur size factor (for original-scale images).
    // Blur is increased with scaling down
    private static double _blurRadius = 2;

    /// <summary>
    /// Only the Automatic branch calls AutoThresholdCalculator. Any other value uses
    /// ComputeThreshold on the sampled histogram.
    /// </summary>
    private static ThresholdMode _thresholdMode = ThresholdMode.Automatic;


    public static System.Drawing.Point DetectBoundsAndCrop(ref Bitmap bitmap, Polarity polarity)
    {
        // ResizeBitmap disposes the bitmap it is given, so it works on a clone to keep the
        // caller's bitmap alive for the final crop.
        Bitmap sampledBitmap = (Bitmap)bitmap.Clone();
        // With Scale 0.25, a 2000×1000 image is analysed as 500×250, and every bound found below
        // is in these sampled coordinates.
        BitmapResizer.ResizeBitmap(ref sampledBitmap, Scale, System.Drawing.Drawing2D.InterpolationMode.Bicubic);
        int[] histogram = new int[256];
        int width = sampledBitmap.Width;
        int height = sampledBitmap.Height;
        BitmapData bitmapDate = sampledBitmap.LockBits(new Rectangle(0, 0, width, height),
                                                       ImageLockMode.ReadOnly,
                                                       sampledBitmap.PixelFormat);
        // This is the number of bytes per pixel. Only the first byte of each pixel is read as its
        // gray value, which in GDI+'s 24bpp and 32bpp layouts is the blue channel.
        int pixlWidth = Image.GetPixelFormatSize(sampledBitmap.PixelFormat) / 8;

        // Stride includes any row padding, so the buffer size and the row offsets below are based
        // on it rather than on width times bytes per pixel.
        int bytes = bitmapDate.Stride * bitmapDate.Height;

        //存储每一个像素
        byte[] rgbValue = new byte[bytes];

        System.Runtime.InteropServices.Marshal.Copy(bitmapDate.Scan0, rgbValue, 0, bytes);

        // The histogram counts one sample per SampleStep rows and columns.
        for (int height1 = 0; height1 < height; height1 = height1 + SampleStep)
        {
            //循环遍历,已知的一个方框的大小SampleStep
            int index1 = height1 * bitmapDate.Stride;
            for (int width1 = 0; width1 < width; width1 = width1 + SampleStep)
            {
                byte grayvalue = rgbValue[index1];
                histogram[grayvalue]++;
                index1 += pixlWidth * SampleStep;
            }
        }

        int border;
        if (_thresholdMode == ThresholdMode.Automatic)
        {
            // This branch thresholds the full-size original, not the sampled copy, so the
            // histogram built above goes unused here.
            border = new AutoThresholdCalculator().GetThreshold(bitmap);
        }
        else if (polarity == Polarity.Dark)
        {
            // For example, an Otsu level of 110 × 1.25 gives 137, which is then capped to 127.
            border = (int)(ComputeThreshold(histogram) * Factor);
            if (border > 127)
            {
                border = 127;
            }
        }
        else
        {
            // get Greyvalue by Otsu method
            border = (int)(ComputeThreshold(histogram) / Factor);
        }
        // left ends up as the smallest content column over all scanned rows. It stays int.MaxValue
        // if no pixel passes the test.
        int left = int.MaxValue; //calcu left border
        for (int height1 = 0; height1 < height; height1 = height1 + SampleStep)
        {
            int index1 = height1 * bitmapDate.Stride;
            for (int width1 = 0; width1 < width; index1 = index1 + pixlWidth, width1++)
            {
                if (polarity == Polarity.Dark)
                {
                    if (rgbValue[index1] > border && width1 < left)
                    {
                        left = width1;
                    }
                }
                else if (polarity == Polarity.Light)
                {
                    if (rgbValue[index1] < border && width1 < left)
                    {
                        left = width1;
                    }
                }
            }
        }
        // right holds the smallest distance from the right edge to a content pixel, starting at
        // width to mean none found. Column 0 is never tested because the loop stops at width1 > 0.
        int right = width;
        for (int height1 = 0; height1 < height; height1 = height1 + SampleStep)
        {
            int index1 = height1 * bitmapDate.Stride + (width - 1) * pixlWidth;
            // right
            for (int width1 = width - 1; width1 > 0; index1 = index1 - pixlWidth, width1--)
            {
                if (polarity == Polarity.Dark)
                {
                    if (rgbValue[index1] > border)
                    {
                        int rightTemp = width - 1 - width1;
                        if (rightTemp < right)
                        {
                            right = rightTemp;
                        }
                    }
                }
                else if (polarity == Polarity.Light)
                {
                    if (rgbValue[index1] < border)
                    {
                        int rightTemp = width - 1 - width1;
                        if (rightTemp < right)
                        {
                            right = rightTemp;
                        }
                    }
                }
            }
        }
        // This turns the distance back into an exclusive right edge. With a width of 500 and the
        // rightmost content at column 449, the distance is 50 and right becomes 450.
        right = width - right;
        // top mirrors left but scans each column downward, keeping the smallest content row.
        int top = int.MaxValue; //现在计算上边
        for (int tempWidth = 0; tempWidth < width; tempWidth = tempWidth + SampleStep)
        {
            //从左到右
            for (int temp = 0; temp < height; temp++)
            {
                int index2 = temp * bitmapDate.Stride + tempWidth * pixlWidth;

                if (polarity == Polarity.Dark)
                {
                    if (rgbValue[index2] > border && temp < top)
                    {
                        top = temp;
                    }
                }
                else if (polarity == Polarity.Light)
                {
                    if (rgbValue[index2] < border && temp < top)
                    {
                        top = temp;
                    }
                }
            }
        }
        // As with right, bottom first holds the distance from the bottom edge to the lowest
        // content pixel. Row 0 is not tested.
        int bottom = height;
        for (int tempWidth = 0; tempWidth < width; tempWidth = tempWidth + SampleStep)
        {
            // from left 
            for (int temp = height - 1; temp > 0; temp--)
            {
                int index11 = temp * bitmapDate.Stride + tempWidth * pixlWidth;
                if (polarity == Polarity.Dark)
                {
                    if (rgbValue[index11] > border)
                    {
                        int topTemp = height - 1 - temp;
                        if (topTemp < bottom)
                        {
                            bottom = topTemp;
                        }
                    }
                }
                else if (polarity == Polarity.Light)
                {
                    if (rgbValue[index11] < border)
                    {
                        int topTemp = height - 1 - temp;
                        if (topTemp < bottom)
                        {
                            bottom = topTemp;
                        }
                    }
                }
            }
        }
        // As with right, this turns the distance into an exclusive bottom edge.
        bottom = height - bottom;
        sampledBitmap.UnlockBits(bitmapDate);
        sampledBitmap.Dispose();
        // Dividing by Scale maps the sampled bounds back to the original, so left 100 at Scale
        // 0.25 becomes x 400.
        Rectangle bitmapArea = new Rectangle((int)(left / Scale),
                                             (int)(top / Scale),
                                             (int)((right - left) / Scale),
                                             (int)((bottom - top) / Scale));

        // With Scale 0.25 and radius 2, this is (0.5 / 0.25) × 2 = 4 pixels of margin on each side
        // in original pixels.
        int padding = (int)((0.5 / Scale) * _blurRadius);
        int rectangleX = bitmapArea.X - padding;
        int rectangleY = bitmapArea.Y - padding;
        // The padded origin is clamped at 0, and the width and height below are trimmed so the
        // rectangle stays inside the original bitmap.
        if (rectangleX < 0)
        {
            rectangleX = 0;
        }
        if (rectangleY < 0)
        {
            rectangleY = 0;
        }
        int rectangleWidth = bitmapArea.Width + 2 * padding;
        int rectangleHeight = bitmapArea.Height + 2 * padding;
        if (rectangleWidth + rectangleX > bitmap.Width)
        {
            rectangleWidth = bitmap.Width - rectangleX;
        }
        if (rectangleHeight + rectangleY > bitmap.Height)
        {
            rectangleHeight = bitmap.Height - rectangleY;
        }
        bitmapArea = new Rectangle(rectangleX, rectangleY, rectangleWidth, rectangleHeight);
        // The returned location lets the caller map coordinates in the cropped image back onto the
        // original.
        Bitmap temp1 = CreateCroppedBitmap(bitmap, bitmapArea);
        bitmap.Dispose();
        bitmap = temp1; //return
        return bitmapArea.Location;
    }

    /// <summary>
    /// to get the border for splite background and image in the bitmap]
    /// </summary>
    /// <param name="histogram"></param>
    /// <returns></returns>
    private static int ComputeThreshold(int[] histogram)
    {
        float average = 0.0f;
        int temp = 0;
        // Two passes of a three-tap integer mean smooth the histogram. The second pass writes back
        // into the caller's array, and the two end bins stay unsmoothed.
        int[] smoothedgtData = new int[256];
        smoothedgtData[0] = histogram[0];
        smoothedgtData[255] = histogram[255];
        for (int j = 1; j < 255; j++) //平滑运算
        {
            smoothedgtData[j] = (histogram[j - 1] + histogram[j] + histogram[j + 1]) / 3;
        }
        for (int j = 1; j < 255; j++) //平滑运算
        {
            histogram[j] = (smoothedgtData[j - 1] + smoothedgtData[j] + smoothedgtData[j + 1]) / 3;
        }
        for (int j = 0; j < 256; j++) //求灰度直方图中每个象素度平均值
        {
            average += j * histogram[j];
            temp += histogram[j];
        }
        for (int j = 0; j < 256; j++) //求灰度直方图中每个象素度平均值
        {
            average += j * histogram[j];
            temp += histogram[j];
        }
        float temp1 = 0.0f;
        int n0 = 0;
        int n1 = 0;
        float varValue = 0.0f;
        int grayLevel = 0;
        // Otsu's method treats each level i as a split: n0 pixels at or below it, n1 above. It
        // scores the split by n0·n1·(mean0 − mean1)² and keeps the level with the largest score.
        for (int i = 0; i < 256; i++) //求出最佳阈值,及该阈值下分割后图像的灰度平均值
        {
            n0 += histogram[i];
            // Leading empty bins have no lower class yet, so they are skipped instead of dividing
            // by zero.
            if (n0 == 0) //没有分出前景后景
            {
                continue;
            }
            n1 = temp - n0;
            if (n1 == 0)
            {
                break;
            } //n1为0,表示分出的背景象素个数为0,没有分出前景后景,不成立
            temp1 += i * histogram[i];
            float me0 = temp1 / n0;
            float ue1 = (average - temp1) / n1;
            float varValueI = n0 * (float)n1 * (me0 - ue1) * (me0 - ue1); //灰度类间方差
            // Because the comparison is strict, the lowest level wins when several share the
            // maximum score.
            if (varValueI > varValue)
            {
                varValue = varValueI;
                grayLevel = i;
            }
        }
        return grayLevel;
    }

    /// <summary>
    /// Copies area from the source at 1:1 scale into a new bitmap of the default pixel format. The
    /// source resolution is kept so the physical size stays consistent.
    /// </summary>
    private static Bitmap CreateCroppedBitmap(Bitmap clonedBitmap, Rectangle area)
    {
        Bitmap bitmap = new Bitmap(area.Width, area.Height);
        bitmap.SetResolution(clonedBitmap.HorizontalResolution, clonedBitmap.VerticalResolution);
        using (Graphics g = Graphics.FromImage(bitmap))
        {
            g.DrawImage(clonedBitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), area, GraphicsUnit.Pixel);
        }
        return bitmap;
    }
}
