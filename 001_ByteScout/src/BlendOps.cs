/// <summary>
/// Builds a new bitmap, copied from the source, that blends the source with an overlay pixel by
/// pixel. It can either multiply the colour channels or give each source pixel the overlay pixel's
/// luminosity. Each whole-image method calls its region counterpart with the full source bounds and
/// overlay origin 0,0. A region method clamps the area to both images, then walks it row by row.
/// For each pixel it points three Argb32Bitmap views at matching pixels with SetOffsets before
/// reading and writing Red, Green and Blue. Alpha is never written, and pixels outside the area
/// keep the source's values.
/// </summary>
internal class BlendOps {
    public static System.Drawing.Bitmap Multiply(System.Drawing.Bitmap source, System.Drawing.Bitmap overlay) {
        return MultiplyRegion(source, 0, 0, source.Width, source.Height, overlay, 0, 0);
    }
    public static System.Drawing.Bitmap MultiplyRegion(System.Drawing.Bitmap source, int left, int top, int right, int bottom, System.Drawing.Bitmap overlay, int overlayLeft, int overlayTop) {
        // Right and bottom act as exclusive limits. For example, source width 100, left 10, right
        // 80, overlay width 50 and overlayLeft 5 give min(70, 45) = 45 columns. A zero or negative
        // size skips the loops and returns the unchanged copy.
        int width = System.Math.Min(System.Math.Min(source.Width, right) - left, overlay.Width - overlayLeft);
        int height = System.Math.Min(System.Math.Min(source.Height, bottom) - top, overlay.Height - overlayTop);
        System.Drawing.Bitmap result = new System.Drawing.Bitmap(source);
        using (Argb32Bitmap src = new Argb32Bitmap(source)) {
            using (Argb32Bitmap ovl = new Argb32Bitmap(overlay)) {
                using (Argb32Bitmap dst = new Argb32Bitmap(result)) {
                    for (int row = 0; row < height; row++) {
                        for (int col = 0; col < width; col++) {
                            src.SetOffsets(left + col, top + row);
                            ovl.SetOffsets(overlayLeft + col, overlayTop + row);
                            dst.SetOffsets(left + col, top + row);
                            // The product is at most 65025, so it fits in an int, and dividing by
                            // 255 keeps it in 0..255. For example, 200 and 128 give 25600 / 255 =
                            // 100 after integer division.
                            dst.Red = (byte)(src.Red * ovl.Red / 255);
                            dst.Green = (byte)(src.Green * ovl.Green / 255);
                            dst.Blue = (byte)(src.Blue * ovl.Blue / 255);
                        }
                    }
                }
            }
        }
        return result;
    }
    private static double Luminosity(double red, double green, double blue) {
        // The weights sum to 1, so a grey (v, v, v) has luminosity v. Adding one amount to every
        // channel raises luminosity by exactly that amount.
        return 0.3 * red + 0.59 * green + 0.11 * blue;
    }
    /// <summary>
    /// Scales every channel's distance from the luminosity by one factor, so the smallest channel
    /// lands on 0 or the largest on 1 while luminosity stays fixed. For example, (1.3, 0.3, 0.3)
    /// has luminosity 0.6 and scales by 0.4 / 0.7 to about (1.0, 0.43, 0.43).
    /// </summary>
    private static double[] ClipColor(double red, double green, double blue) {
        double lum = Luminosity(red, green, blue);
        double min = System.Math.Min(red, System.Math.Min(green, blue));
        double max = System.Math.Max(red, System.Math.Max(green, blue));
        if (min < 0d) {
            red = lum + (red - lum) * lum / (lum - min);
            green = lum + (green - lum) * lum / (lum - min);
            blue = lum + (blue - lum) * lum / (lum - min);
        }
        if (max > 1d) {
            red = lum + (red - lum) * (1d - lum) / (max - lum);
            green = lum + (green - lum) * (1d - lum) / (max - lum);
            blue = lum + (blue - lum) * (1d - lum) / (max - lum);
        }
        return new double[]{red, green, blue};
    }
    private static double[] SetLuminosity(double red, double green, double blue, double lum) {
        // Shifting every channel by delta puts the luminosity exactly on lum before clipping.
        double delta = lum - Luminosity(red, green, blue);
        red += delta;
        green += delta;
        blue += delta;
        return ClipColor(red, green, blue);
    }
    public static System.Drawing.Bitmap LuminosityBlend(System.Drawing.Bitmap source, System.Drawing.Bitmap overlay) {
        return LuminosityBlendRegion(source, 0, 0, source.Width, source.Height, overlay, 0, 0);
    }
    public static System.Drawing.Bitmap LuminosityBlendRegion(System.Drawing.Bitmap source, int left, int top, int right, int bottom, System.Drawing.Bitmap overlay, int overlayLeft, int overlayTop) {
        int width = System.Math.Min(System.Math.Min(source.Width, right) - left, overlay.Width - overlayLeft);
        int height = System.Math.Min(System.Math.Min(source.Height, bottom) - top, overlay.Height - overlayTop);
        System.Drawing.Bitmap result = new System.Drawing.Bitmap(source);
        using (Argb32Bitmap src = new Argb32Bitmap(source)) {
            using (Argb32Bitmap ovl = new Argb32Bitmap(overlay)) {
                using (Argb32Bitmap dst = new Argb32Bitmap(result)) {
                    for (int row = 0; row < height; row++) {
                        for (int col = 0; col < width; col++) {
                            src.SetOffsets(left + col, top + row);
                            ovl.SetOffsets(overlayLeft + col, overlayTop + row);
                            dst.SetOffsets(left + col, top + row);
                            double lum = Luminosity(ovl.Red / 255d, ovl.Green / 255d, ovl.Blue / 255d);
                            double[] rgb = SetLuminosity(src.Red / 255d, src.Green / 255d, src.Blue / 255d, lum);
                            // The cast truncates, so 0.664 * 255 = 169.3 is stored as 169.
                            dst.Red = (byte)(rgb[0] * 255d);
                            dst.Green = (byte)(rgb[1] * 255d);
                            dst.Blue = (byte)(rgb[2] * 255d);
                        }
                    }
                }
            }
        }
        return result;
    }
}
