/*
 * Turns one page of a PDF into recognized text segments. RecognizeText first finds and checks the
 * language-data folder. It then asks PrepareImage for a 24bpp bitmap, either taken from the
 * document's frame image or rendered from the page, then cropped or clipped, deskewed and
 * filtered. It may turn that bitmap by the detected orientation, runs a version 3 or version 4
 * engine chosen from the data files, and converts each word's pixel box into page points.
 * PrepareImage also fills the caller's region lists with line boxes and captures a pixel grid
 * before any turn, which GetDominantColor later reads through a rotation mapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using PDFCore.Converter;
using ImageProcessingFilterType = PDFCore.Converter.ImageProcessingFilterType;

/// <summary>
/// Performs OCR on page images
/// </summary>
internal static class OcrPipeline
{
    /// <summary>
    /// OCRs the image of the page and returns the recognized text segments.
    /// </summary>
    internal static List<TextSegment> RecognizeText(OcrOptions options, out float confidence)
    {
        // Resolves the data folder when none was given: an "ocrdata" folder beside the executing
        // assembly, or ".\ocrdata" relative to the working directory when the assembly has no file
        // location. DataPath is set only if that folder exists.
        if (string.IsNullOrEmpty(options.DataPath))
        {
            string location = System.Reflection.Assembly.GetExecutingAssembly().Location;
            
            string dataPath = (string.IsNullOrEmpty(location)) ? @".\ocrdata" : Path.Combine(Path.GetDirectoryName(location), "ocrdata");
            if (Directory.Exists(dataPath))
            {
                options.DataPath = dataPath;
            }
        }
        
        // Trailing slashes are stripped so the EndsWith check below and Path.Combine see a bare
        // folder name, e.g. "C:\data\tessdata\" becomes "C:\data\tessdata".
        options.DataPath = options.DataPath.TrimEnd("\\/".ToCharArray());
        
        // The version is 3 or 4, taken from the first byte of each listed language file, or 0 when
        // none of them exists; 0 takes the version 4 path below.
        int version = GetLanguageDataVersion(options.Language, options.DataPath);
        // Version 3 data is accepted only from a folder whose name ends in "tessdata"; the
        // orientation-data check below runs only for the other versions.
        if (version == 3) //version 3.x
        {
            if (!options.DataPath.EndsWith("tessdata"))
            {
                throw new ControlException("Invalid OCR language data folder. The folder with the language files of this version must be strongly named \"tessdata\".");
            }
            
        }
        else if ((options.DetectOrientation && !File.Exists(Path.Combine(options.DataPath, "osd.traineddata"))))
        {
            throw new ControlException("Could not find file " + options.DataPath + @"\'osd.traineddata' that is required for page orientation detection.
You can download it from https://github.com/bytescout/ocrdata");
        }

        // Whatever the version, at least one .traineddata file must be in the folder, otherwise
        // OCR stops here.
        if (Directory.GetFiles(options.DataPath, "*.traineddata").Length == 0)
        {
            throw new ControlException("Couldn't find OCR language files in folder \"" + options.DataPath + "\"");
        }

        Bitmap image = null;
        
        // Clockwise degrees by which the image is turned after orientation detection;
        // GetDominantColor uses it to map word boxes on the turned image back onto the pixel grid
        // captured before the turn.
        int rotation = 0;
        
        try
        {
            uint[][] pixels;
            // pixels is filled only when DetectTextColor is set, because that flag is passed as
            // capturePixels; pageHeight is not used here.
            image = PrepareImage(options, out double pageHeight, options.DetectTextColor, out pixels);
            
            List<TextSegment> segments = new List<TextSegment>();
            OcrEngine engine = null;
            // The inner finally disposes the engine even when recognition throws; the outer catch
            // then wraps the error.
            try
            {
                // The engine class follows the data version; version 0 (no listed file found) also
                // gets the version 4 engine.
                if (version == 3)
                {
                    engine = new Tesseract3Engine(options.DataPath);
                }
                else
                {
                    engine = new Tesseract4Engine(options.DataPath, options.UseVersion4Engine);
                }
                
                engine.Whitelist = options.VariableWhitelist;
                engine.Blacklist = options.VariableBlacklist;
                // PreserveLineBreaks switches the engine to sparse-text mode.
                engine.UseSparseText = options.PreserveLineBreaks;
                
                if (options.DetectOrientation)
                {
                    float orientationConfidence;
                    PageOrientation2 orientation;
                    engine.DetectOrientation(image, options.DataPath, options.Language, out orientation, out orientationConfidence);
                    // The page is turned only for a non-upright result with confidence of at least
                    // 5; weaker results leave the image as prepared.
                    if (orientation != PageOrientation2.PageUp && orientationConfidence >= 5f)
                    {
#region
                        switch (orientation)
                        {
                            // options.Rotation records the detected side in degrees (90, 180, 270
                            // for right, down, left), while the image is turned clockwise by the
                            // complementary angle, kept in rotation: right gives 90 and a
                            // 270-degree turn.
                            case PageOrientation2.PageRight:
                                options.Rotation = 90;
                                image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                rotation = 270;
                                break;
                            case PageOrientation2.PageDown:
                                options.Rotation = 180;
                                image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                rotation = 180;
                                break;
                            case PageOrientation2.PageLeft:
                                options.Rotation = 270;
                                image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                rotation = 90;
                                break;
                        }
#endregion
                    }
                }
                
                RecognizedWord[] words;

                // Without a segmentation mode the engine's default word call is used; otherwise
                // the mode string is parsed into an enum, and any unparseable value falls back to
                // Auto.
                if (string.IsNullOrEmpty(options.PageSegmentationMode))
                {
                    words = engine.GetWords(image, options.Language);
                }
                else if (version == 3)
                {
                    Tesseract.PageSegMode mode3;
                    try
                    {
                        mode3 = (Tesseract.PageSegMode)Enum.Parse(typeof(Tesseract.PageSegMode), options.PageSegmentationMode);
                    }
                    catch
                    {
                        mode3 = Tesseract.PageSegMode.Auto;
                    }
                    
                    // Words are requested at word level; the as-cast matches the engine created
                    // above for the same version.
                    words = (engine as Tesseract3Engine).RecognizeWords(image, options.Language, mode3, Tesseract.PageIteratorLevel.Word);
                }
                else
                {
                    Tesseract4.PageSegMode mode4;
                    try
                    {
                        mode4 = (Tesseract4.PageSegMode)Enum.Parse(typeof(Tesseract.PageSegMode), options.PageSegmentationMode);
                    }
                    catch
                    {
                        mode4 = Tesseract4.PageSegMode.Auto;
                    }
                    
                    words = (engine as Tesseract4Engine).RecognizeWords(image, options.Language, mode4, Tesseract4.PageIteratorLevel.Word);
                }
                
                // Confidence is the mean word confidence, e.g. words at 80, 90 and 70 give 80; it
                // stays 0 when nothing was recognized.
                confidence = 0;

                if (words != null && words.Length > 0) {

                    for (int i = 0; i < words.Length; i++)
                    {
                        confidence += words[i].Confidence;
                    }
                    
                    confidence = confidence / words.Length;
                }
              
                foreach (RecognizedWord word in words)
                {
                    // Words with no text or an empty box are dropped here, so they add no segment,
                    // though they still counted in the confidence mean.
                    if (!(string.IsNullOrEmpty(word.Text)) && !word.Bounds.IsEmpty)
                    {
                        string line = word.Text;
                        
                        if (options.Replacements != null)
                        {
                            // Replacements run before the geometry, so the character count used
                            // below is that of the replaced text.
                            line = ApplyReplacements(line, options.Replacements);
                        }
                        
                        // Pixel boxes become page points: divide by the image resolution, multiply
                        // by 72 and offset by the crop origin. Image y grows downward and page y
                        // upward, so y is subtracted from Top. At 300 dpi with Left 0 and Top 792,
                        // Bounds X 300 and Bottom 600 give (72, 648).
                        Matrix2 bottomLeft = new Matrix2()
                        {
                            X = options.Left + (word.Bounds.X / image.HorizontalResolution) * 72,
                            Y = options.Top - word.Bounds.Bottom / image.VerticalResolution * 72
                        };
                        
                        Matrix2 topRight = new Matrix2()
                        {
                            X = options.Left + word.Bounds.Right / image.HorizontalResolution * 72,
                            Y = options.Top - word.Bounds.Y / image.VerticalResolution * 72
                        };
                        
                        // Box height in points; it becomes the value stored in ZoomX and the
                        // cached scale.
                        double height = topRight.Y - bottomLeft.Y;
                        
                        GradientOptions gradient = new GradientOptions()
                        {
                            ZoomX = height
                        };

                        PdfFont font = new PdfFont("?");
                        List<double> widths = new List<double>();

                        // Each character gets an equal share of the box width, e.g. a 36-point box
                        // holding 6 characters gives 6 points per character.
                        double charWidth = (topRight.X - bottomLeft.X) / line.Length;
                        
                        // One code per character for ASCII text; Encoding.ASCII turns any other
                        // character into '?'.
                        List<byte> codes = new List<byte>(Encoding.ASCII.GetBytes(line));

                        for (int i = 0; i < line.Length; i++)
                        {
                            widths.Add(charWidth);
                        }
                        
                        GraphicsStyle style = new GraphicsStyle()
                        {
                            FillColor = Color.Black,
                            StrokeColor = Color.Black
                        };
                        
                        // The same width list is passed for both width arguments.
                        TextSegment segment = new TextSegment(bottomLeft, topRight, line, gradient, style, font, widths, widths, codes);

                        segment.ControlKind = Step.ImageText;
                        // The word's confidence is kept on the segment as its Level.
                        segment.Level = word.Confidence;

                        // pixels is non-null here because it was captured under the same flag; the
                        // word colour is the most common pixel value in its box, and it overrides
                        // the black fill.
                        if (options.DetectTextColor)
                        {
                            word.Color = GetDominantColor(pixels, word.Bounds, rotation);
                            segment.Scheme.FillColor = word.Color;
                        }
                        
                        segment.SetCachedScale(height);
                        
                        segments.Add(segment);
                    }
                }
            }
            finally
            {
                engine?.Dispose();
            }
            
            // The list can be empty when no word had both text and a box.
            return segments;
            
        }
        catch (Exception exception)
        {
            // Every failure inside this try, including those from image preparation and the
            // engine, reaches the caller as a ControlException prefixed "OCR failed.", with the
            // cause kept as the inner exception.
            throw new ControlException("OCR failed. " + exception.Message, exception);
        }
        finally
        {
            // The prepared bitmap is owned here and disposed whether or not recognition succeeded.
            image?.Dispose();
        }
    }

    private static uint[][] GetPixels(Bitmap bitmap)
    {
        // Copies the bitmap into a row-major grid, pixels[y][x]. LockBits asks for 24bpp RGB,
        // whose bytes are stored blue, green, red; adding 255 as the fourth byte and reading them
        // as a uint gives 0xFFRRGGBB on little-endian machines, the layout Color.ToArgb uses.
        uint[][] result = new uint[bitmap.Height][];
        
        int width = bitmap.Width;
        int height = bitmap.Height;
        
        BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
        
        int stride = data.Stride;
        
        IntPtr scan0 = data.Scan0;

        unsafe {
                
            byte * pointer = (byte*)scan0.ToPointer();
            
            for (int y = 0; y < height; y++)
            {
                result[y] = new UInt32[width];
                
                for (int x = 0; x < width; x++)
                {
                    // Rows are addressed by Stride rather than width*3 because each locked row may
                    // be padded; e.g. width 5 holds 15 data bytes but has a stride of 16.
                    int offset = y * stride + x * 3;
                    
                    byte[] bytes = new byte[4];
                    
                    bytes[0] = pointer[offset];
                    bytes[1] = pointer[offset + 1];
                    bytes[2] = pointer[offset + 2];
                    bytes[3] = 255;
                    
                    result[y][x] = BitConverter.ToUInt32(bytes, 0);
                }
            }
        }

        // Bits are unlocked only after the whole copy, so the pointer stays valid throughout.
        bitmap.UnlockBits(data);
        
        return result;
    }

    /// <summary>
    /// Counts each distinct pixel value inside the word box and returns the most frequent one,
    /// skipping opaque white when any other value occurs. bounds is in the coordinates of the
    /// turned image, while pixels was captured before the turn.
    /// </summary>
    private static Color GetDominantColor(uint[][] pixels, Rectangle bounds, int rotation)
    {
        Dictionary<uint, int> counts = new Dictionary<uint, int>();
        
        for (int y = bounds.Y; y < bounds.Bottom; y++)
        {
            for (int x = bounds.X; x < bounds.Right; x++)
            {
                uint pixel;
                
                // For rotation 90, a turned point (x, y) came from row H-1-x, column y of the
                // original, where H is the original height; with H = 50, (10, 5) reads row 39,
                // column 5.
                if (rotation == 90)
                {
                    int row = pixels.Length - x - 1;
                    pixel = pixels[row][y];
                }
                else if (rotation == 180)
                {
                    // For rotation 180, both axes flip; for an original 100 wide and 50 high, (10,
                    // 5) reads row 44, column 89.
                    int column = pixels[0].Length - x - 1;
                    int row = pixels.Length - y - 1;
                    pixel = pixels[row][column];
                }
                else if (rotation == 270)
                {
                    // For rotation 270, a turned point (x, y) came from row x, column W-1-y, where
                    // W is the original width; with W = 100, (10, 5) reads row 10, column 94.
                    int column = pixels[0].Length - y - 1;
                    int row = x;
                    pixel = pixels[row][column];
                }
                else
                {
                    // With no turn the box indexes the grid directly.
                    pixel = pixels[y][x];
                }
                
                if (counts.TryGetValue(pixel, out int count))
                {
                    counts[pixel] = count + 1;
                }
                else
                {
                    counts[pixel] = 1;
                }
            }
        }
        
        uint[] buf = new uint[counts.Count];
        
        counts.Keys.CopyTo(buf, 0);
        
        // Keys sort by ascending count, so the most frequent value ends up last; order among equal
        // counts is not fixed, since Array.Sort is unstable.
        Array.Sort(buf, (first, second) => counts[first] - counts[second]);
        
        // Opaque black is returned when the box covers no pixels.
        uint color = 0xFF000000;
        
        if (buf.Length != 0)
        {
            color = buf[buf.Length - 1];

            // 0xFFFFFFFF is opaque white; the runner-up replaces it only when there is one.
            if (color == 0xFFFFFFFF && buf.Length > 1)
            {
                color = buf[buf.Length - 2];
            }
        }
        
        // The unsigned ARGB value is reinterpreted as a signed int for Color.FromArgb, which keeps
        // all four channels.
        return Color.FromArgb((int)color);
    }

    private static int GetLanguageDataVersion(string languages, string dataPath)
    {
        // Stays 0 when no listed language has a file, which RecognizeText treats like version 4.
        int version = 0;

        // Language is a '+'-joined list such as "eng+deu"; empty entries from doubled separators
        // are ignored, and languages without a file are skipped.
        foreach (string language in languages.Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string fileName = Path.Combine(dataPath, language + ".traineddata");
            if (File.Exists(fileName))
            {
                using (FileStream stream = File.OpenRead(fileName))
                {
                    // The first byte decides the version: 24 means 4, any other value means 3.
                    int fileVersion = (stream.ReadByte() == 24) ? 4 : 3;
                    // All found files must share one version, since a single engine is created for
                    // them; a mix fails before any OCR starts.
                    if (version != 0 && version != fileVersion)
                    {
                        throw new ControlException("Please use OCR language files of the same version.");
                    }
                    version = fileVersion;
                }
            }
        }
        
        return version;
    }
    /// <summary>
    /// Creates image to OCR
    /// </summary>
    internal static Bitmap PrepareImage(OcrOptions options, out double pageHeight, bool capturePixels, out uint[][] pixels)
    {
        // Returns a 24bpp bitmap in one of two ways: the page's frame bitmap, cropped in pixels,
        // when ImageMode is enabled, or a fresh render clipped by the renderer. Both then run the
        // same order: Binarize deskews, pixel capture, region collection, then the other filters.
        Bitmap bitmap = null;
        
        // Stays null unless capturePixels is set.
        pixels = null;
        
        if (options.PdfDocument.ImageMode == Toggle.Enabled)
        {
            bitmap = options.PdfDocument.GetFrameBitmap(options.PageIndex);
            
            // Page height in points from the frame, e.g. 3300 pixels at 300 dpi gives 792.
            pageHeight = bitmap.Height / bitmap.VerticalResolution * 72f;
            
            // All four bounds at zero means the whole frame; otherwise they form a point rectangle
            // with a bottom-left origin.
            if (options.Left != 0 || options.Bottom != 0 || options.Right != 0 || options.Top != 0)
            {
                // Points become pixels with a top-left origin, y measured down from Top. With page
                // height 792, Left 72, Right 272, Top 700 and Bottom 500 at 300 dpi, the crop
                // starts at (300, 383.3) and is 833.3 pixels square.
                RectangleF cropArea = new RectangleF((float)(options.Left / 72.0 * bitmap.HorizontalResolution), (float)((pageHeight - options.Top) / 72.0 * bitmap.VerticalResolution), (float)((options.Right - options.Left) / 72.0 * bitmap.HorizontalResolution), (float)((options.Top - options.Bottom) / 72.0 * bitmap.VerticalResolution));
                
                // Parts outside the frame are cut away; a rectangle that misses the frame entirely
                // becomes a 1x1 crop, so Clone still gets a valid area.
                cropArea.Intersect(new RectangleF(0, 0, bitmap.Width, bitmap.Height));
                
                if (cropArea.IsEmpty)
                {
                    cropArea = new RectangleF(0, 0, 1, 1);
                }
                
                // The clone replaces the frame bitmap, which is disposed at once.
                Bitmap cropped = bitmap.Clone(cropArea, bitmap.PixelFormat);
                bitmap.Dispose();
                bitmap = cropped;
            }
            
            // GetPixels and the later steps get a 24bpp RGB bitmap.
            ConvertTo24bpp(ref bitmap);
            
            // Binarize steps run first, as deskews, before pixels and lines are read, so colours
            // and regions come from the straightened image; the filter switch below has no case
            // for them.
            foreach (FilterStep step in options.Filters)
            {
                if (step.FilterType == ImageProcessingFilterType.Binarize)
                {
                    ImageDeskewer.Deskew(ref bitmap, (step.Option as EpsilonOption).Epsilon);
                }
            }
            
            // Pixels are captured before the remaining filters, so word colours come from
            // unfiltered values.
            if (capturePixels)
            {
                pixels = GetPixels(bitmap);
            }
            
            // Line boxes are collected only if the caller supplied at least one list to receive
            // them.
            if (options.PrimaryRegions != null || options.SecondaryRegions != null)
            {
                List<LineFinder.Segment> primarySegments = new List<LineFinder.Segment>();
                List<LineFinder.Segment> secondarySegments = new List<LineFinder.Segment>();
                
                // Line segments are found in pixels, sorted into two lists, then each list is
                // merged.
                LineFinder.CollectLines(ref bitmap, ref primarySegments, ref secondarySegments);
                
                primarySegments = LineFinder.MergeSegments(primarySegments);
                secondarySegments = LineFinder.MergeSegments(secondarySegments);
                
                // add graphics glyphs
                for (int i = 0; options.SecondaryRegions != null && i < secondarySegments.Count; i++)
                {
                    // Secondary segments are boxed with Length as height and Width as width, at
                    // least 1 point wide. y is measured down from the page top, with pageHeight -
                    // Top as the crop's top edge; e.g. page 792, Top 700, Start.Y 300 at 300 dpi
                    // gives 92 + 72 = 164.
                    var segment = secondarySegments[i];
                    
                    double x = options.Left + segment.Start.X / bitmap.HorizontalResolution * 72f;
                    double y = pageHeight - options.Top + segment.Start.Y / bitmap.VerticalResolution * 72f;
                    double width = Math.Max(1.0, segment.Width / bitmap.HorizontalResolution * 72f);
                    double height = segment.Length / bitmap.VerticalResolution * 72f;
                    
                    options.SecondaryRegions.Add(new BoundingBox(x, y, x + width, y + height));
                }
                
                // add text glyphs
                for (int i = 0; options.PrimaryRegions != null && i < primarySegments.Count; i++)
                {
                    // Primary segments swap the roles: Length is the box width and Width its
                    // height, with at least 1 point of height.
                    var segment = primarySegments[i];
                    
                    double x = options.Left + segment.Start.X / bitmap.HorizontalResolution * 72f;
                    double y = pageHeight - options.Top + segment.Start.Y / bitmap.VerticalResolution * 72f;
                    double width = segment.Length / bitmap.HorizontalResolution * 72f;
                    double height = Math.Max(1.0, segment.Width / bitmap.VerticalResolution * 72f);
                    
                    options.PrimaryRegions.Add(new BoundingBox(x, y, x + width, y + height));
                }
            }
            
            // The remaining filters run in list order, and each may replace the bitmap through
            // ref.
            foreach (FilterStep step in options.Filters)
            {
                switch (step.FilterType)
                {
                    case ImageProcessingFilterType.Dilate:
                        GrayMorphology.ApplyGrayMorphology(ref bitmap);
                        break;
                    
                    case ImageProcessingFilterType.RemoveVerticalLines:
                        LineFinder.DetectAndDraw(ref bitmap, true);
                        break;
                    
                    case ImageProcessingFilterType.RemoveHorizontalLines:
                        LineFinder.DetectAndDraw(ref bitmap, false);
                        break;
                    
                    case ImageProcessingFilterType.Median:
                        // Count is used for both sides of the median window.
                        int size = (step.Option as RepeatCountOption).Count;
                        MedianFilter.ApplyMedian(ref bitmap, size, size);
                        break;
                    
                    case ImageProcessingFilterType.Gamma:
                        double gamma = (step.Option as DoubleOption).Value;
                        GammaCorrection.ApplyGamma(ref bitmap, gamma);
                        break;
                    
                    case ImageProcessingFilterType.Contrast:
                        ContrastAdjuster.AdjustContrast(ref bitmap, (step.Option as IntOption).Offset);
                        break;
                    
                    case ImageProcessingFilterType.Grayscale:
                        ImageHelpers.ConvertToGrayscale8bpp(ref bitmap);
                        break;
                    
                    case ImageProcessingFilterType.Invert:
                        ColorInverter.InvertColors(ref bitmap);
                        break;
                    
                    case ImageProcessingFilterType.Scale:
                        const double noScale = 1.0;
                        
                        var scaleOption = step.Option as InterpolatedScaleOption;
                        
                        double scale = scaleOption.Scale;
                        
                        // A scale of exactly 1 skips the resize.
                        if (Math.Abs(scale - noScale) > double.Epsilon)
                        {
                            BitmapResizer.ResizeBitmap(ref bitmap, scale, scaleOption.Interpolation);
                        }

                        break;
                    
                    case ImageProcessingFilterType.Fit:
                        
                        InterpolatedIntOption fitOption = step.Option as InterpolatedIntOption;
                        
                        // Fit shrinks only when a side exceeds Steps, scaling the longer side down
                        // to Steps; e.g. 4000x3000 with Steps 2000 gives factor 0.5. A square
                        // image uses Height, which is the same.
                        if (bitmap.Width > fitOption.Steps || bitmap.Height > fitOption.Steps)
                        {
                            double factor;
                            if (bitmap.Width > bitmap.Height)
                            {
                                factor = (float) fitOption.Steps / bitmap.Width;
                            }
                            else
                            {
                                factor = (float) fitOption.Steps / bitmap.Height;
                            }
                            
                            if (Math.Abs(factor - 1) > double.Epsilon)
                            {
                                BitmapResizer.ResizeBitmap(ref bitmap, factor, (step.Option as InterpolatedIntOption).Interpolation);
                            }
                        }

                        break;
                }
            }
            
        }
        else
        {
            // Renders the page into a white 24bpp bitmap at Dpi instead of reading a frame; the
            // renderer is disposed in the finally below.
            PdfPageRenderer renderer = PdfPageRenderer.CreateFromForm(options.OutputTarget, options.PdfDocument, PdfUtil.ImageType.png);
            
            try
            {
                // Height in points of the rotated page, used below to measure region boxes from
                // the page top.
                pageHeight = renderer.RotatedHeight;
                
                renderer.FilterByClip = true;
                
                // Clip bounds are set only when a crop was requested; FilterByClip is on either
                // way.
                if (options.Left != 0 || options.Bottom != 0 || options.Right != 0 || options.Top != 0)
                {
                    renderer.ClipLeft = options.Left;
                    renderer.ClipTop = options.Bottom;
                    renderer.ClipRight = options.Right;
                    renderer.ClipBottom = options.Top;
                }
                
                // Pixel size: rotated points rounded to a whole number, scaled by Dpi/72, plus
                // 0.5, then rounded. E.g. 595.3 points at 300 dpi: 595 gives 2479.17, plus 0.5 is
                // 2479.67, giving 2480.
                int width = (int)Math.Round(Math.Round(renderer.RotatedWidth, 0, MidpointRounding.AwayFromZero) / 72.0 * options.Dpi + 0.5, 0);
                int height = (int)Math.Round(Math.Round(renderer.RotatedHeight, 0, MidpointRounding.AwayFromZero) / 72.0 * options.Dpi + 0.5, 0);
                
                bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                Graphics graphics = Graphics.FromImage(bitmap);
                
                // White fills whatever the render leaves undrawn.
                graphics.Clear(Color.White);
                
                // Zoom is set to the target pixel width.
                renderer.Zoom = width;
                renderer.RulesA = WriteMode.HighQuality;
                renderer.RulesB = WriteMode.HighQuality;
                renderer.RulesC = WriteMode.HighQuality;

                // Each listed OCR mode selects whether text (SkipImages), images (HasSoftMask) and
                // vector graphics (HasBlendMode) are drawn. Any other value keeps the renderer's own settings.
                if (options.Orientation == ErrorCode2.TextFromImagesAndVectorsOnly)
                {
                    renderer.SkipImages = false;
                    renderer.HasSoftMask = true;
                    renderer.HasBlendMode = true;
                }
                else if (options.Orientation == ErrorCode2.TextFromImagesAndVectorsAndRepairedFonts)
                {
                    renderer.SkipImages = true;
                    renderer.HasSoftMask = true;
                    renderer.HasBlendMode = true;
                }
                else if (options.Orientation == ErrorCode2.TextFromRepairedFontsOnly)
                {
                    renderer.SkipImages = true;
                    renderer.HasSoftMask = false;
                    renderer.HasBlendMode = false;
                }
                else if (options.Orientation == ErrorCode2.TextFromImagesAndRepairedFonts)
                {
                    renderer.SkipImages = true;
                    renderer.HasSoftMask = true;
                    renderer.HasBlendMode = false;
                }
                else if (options.Orientation == ErrorCode2.TextFromImagesOnly)
                {
                    renderer.SkipImages = false;
                    renderer.HasSoftMask = true;
                    renderer.HasBlendMode = false;
                }
                else if (options.Orientation == ErrorCode2.TextFromImagesAndFonts)
                {
                    renderer.SkipImages = false;
                    renderer.HasSoftMask = true;
                    renderer.HasBlendMode = false;
                }
                else if (options.Orientation == ErrorCode2.TextFromVectorsOnly)
                {
                    renderer.SkipImages = false;
                    renderer.HasSoftMask = false;
                    renderer.HasBlendMode = true;
                }
                else if (options.Orientation == ErrorCode2.TextFromImagesAndVectorsAndFonts)
                {
                    renderer.SkipImages = false;
                    renderer.HasSoftMask = true;
                    renderer.HasBlendMode = true;
                }
                else if (options.Orientation == ErrorCode2.TextFromVectorsAndRepairedFonts)
                {
                    renderer.SkipImages = true;
                    renderer.HasSoftMask = false;
                    renderer.HasBlendMode = true;
                }
                else if (options.Orientation == ErrorCode2.TextFromVectorsAndFonts)
                {
                    renderer.SkipImages = false;
                    renderer.HasSoftMask = false;
                    renderer.HasBlendMode = true;
                }
                
                renderer.FieldKind = ErrorCode2.None;
                // Glyphs are loaded with full hinting, as the image exporter does for its "Stronger" font
                // hinting (the setting is static: it stays until the next render sets it).
                FontRenderSettings.LoadMode = SegmentMode.CleartypeHorizontal;
                
                // draws the image to the specified Graphics
                renderer.RenderPage(ref graphics, ref bitmap);
                
                // From here the steps match the frame branch, except that region units come from
                // Dpi rather than the bitmap resolution.
                ConvertTo24bpp(ref bitmap);
                
                foreach (FilterStep step in options.Filters)
                {
                    if (step.FilterType == ImageProcessingFilterType.Binarize)
                    {
                        ImageDeskewer.Deskew(ref bitmap, (step.Option as EpsilonOption).Epsilon);
                    }
                }
                
                if (capturePixels)
                {
                    pixels = GetPixels(bitmap);
                }
                
                if (options.PrimaryRegions != null || options.SecondaryRegions != null) // fill glyphs
                {
                    List<LineFinder.Segment> primarySegments = new List<LineFinder.Segment>();
                    List<LineFinder.Segment> secondarySegments = new List<LineFinder.Segment>();
                    
                    LineFinder.CollectLines(ref bitmap, ref primarySegments, ref secondarySegments);
                    
                    primarySegments = LineFinder.MergeSegments(primarySegments);
                    secondarySegments = LineFinder.MergeSegments(secondarySegments);

                    for (int i = 0; options.SecondaryRegions != null && i < secondarySegments.Count; i++)
                    {
                        var segment = secondarySegments[i];
                        
                        // Pixels become points at Dpi; e.g. Start.X 600 at 300 dpi with Left 0
                        // gives x 144.
                        double x = options.Left + segment.Start.X / options.Dpi * 72f;
                        double y = pageHeight - options.Top + segment.Start.Y / options.Dpi * 72f;
                        double boxWidth = Math.Max(1.0, segment.Width / options.Dpi * 72f);
                        double boxHeight = segment.Length / options.Dpi * 72f;
                        
                        options.SecondaryRegions.Add(new BoundingBox(x, y, x + boxWidth, y + boxHeight));
                    }
                    
                    for (int i = 0; options.PrimaryRegions != null && i < primarySegments.Count; i++)
                    {
                        var segment = primarySegments[i];
                        
                        double x = options.Left + segment.Start.X / options.Dpi * 72f;
                        double y = pageHeight - options.Top + segment.Start.Y / options.Dpi * 72f;
                        double boxWidth = segment.Length / options.Dpi * 72f;
                        double boxHeight = Math.Max(1.0, segment.Width / options.Dpi * 72f);
                        
                        options.PrimaryRegions.Add(new BoundingBox(x, y, x + boxWidth, y + boxHeight));
                    }
                }
                
                foreach (FilterStep step in options.Filters) // apply filters
                {
                    switch (step.FilterType)
                    {
                        case ImageProcessingFilterType.Dilate:
                            GrayMorphology.ApplyGrayMorphology(ref bitmap);
                            break;
                        
                        case ImageProcessingFilterType.RemoveVerticalLines:
                            LineFinder.DetectAndDraw(ref bitmap, true);
                            break;
                        
                        case ImageProcessingFilterType.RemoveHorizontalLines:
                            LineFinder.DetectAndDraw(ref bitmap, false);
                            break;
                        
                        case ImageProcessingFilterType.Median:
                            int size = (step.Option as RepeatCountOption).Count;
                            MedianFilter.ApplyMedian(ref bitmap, size, size);
                            break;
                        
                        case ImageProcessingFilterType.Gamma:
                            double gamma = (step.Option as DoubleOption).Value;
                            GammaCorrection.ApplyGamma(ref bitmap, gamma);
                            break;
                        
                        case ImageProcessingFilterType.Contrast:
                            ContrastAdjuster.AdjustContrast(ref bitmap, (step.Option as IntOption).Offset);
                            break;
                        
                        case ImageProcessingFilterType.Grayscale:
                            ImageHelpers.ConvertToGrayscale8bpp(ref bitmap);
                            break;
                        
                        case ImageProcessingFilterType.Invert:
                            ColorInverter.InvertColors(ref bitmap);
                            break;
                        
                        case ImageProcessingFilterType.Scale:
                            const double noScale = 1.0;
                            double scale = (step.Option as InterpolatedScaleOption).Scale;
                            if (Math.Abs(scale - noScale) > double.Epsilon)
                            {
                                BitmapResizer.ResizeBitmap(ref bitmap, scale, (step.Option as InterpolatedScaleOption).Interpolation);
                            }
                            break;
                        
                        case ImageProcessingFilterType.Fit:
                            
                            InterpolatedIntOption fitOption = step.Option as InterpolatedIntOption;

                            if (bitmap.Width > fitOption.Steps || bitmap.Height > fitOption.Steps)
                            {
                                double factor;
                                if (bitmap.Width > bitmap.Height)
                                {
                                    factor = (float)fitOption.Steps / bitmap.Width;
                                }
                                else
                                {
                                    factor = (float)fitOption.Steps / bitmap.Height;
                                }
                                
                                if (Math.Abs(factor - 1) > double.Epsilon)
                                {
                                    BitmapResizer.ResizeBitmap(ref bitmap, factor, (step.Option as InterpolatedIntOption).Interpolation);
                                }
                            }
                            
                            break;
                    }
                }

                // Dpi is stamped after all filters, including any resize, and RecognizeText
                // divides word boxes by this resolution to get points.
                bitmap.SetResolution(options.Dpi, options.Dpi);
                
                graphics.Dispose();
            }
            finally
            {
                renderer?.Dispose();
            }
        }
        
        return bitmap;
    }

    /// <summary>
    /// Each replacement runs on the previous result, in list order: regex items via Regex.Replace
    /// with their options, others as plain ordinal string replacement. E.g. "0"→"O" then "O"→"Q"
    /// turns "10" into "1Q". Every item must be a RegexReplacement, or the foreach cast throws.
    /// </summary>
    internal static string ApplyReplacements(string text, ArrayList replacements)
    {
        foreach (RegexReplacement replacement in replacements)
        {
            text = replacement.IsRegex ? Regex.Replace(text, replacement.Pattern, replacement.Replacement, replacement.Options) : text.Replace(replacement.Pattern, replacement.Replacement);
        }
        
        return text;
    }
    /// <summary>
    /// copies source image to new 24bpp RGB image
    /// </summary>
    private static void ConvertTo24bpp(ref Bitmap bitmap)
    {
        // Bitmaps already in 24bpp are kept as they are; others are redrawn into a new 24bpp
        // bitmap with the same resolution, so point conversions stay correct, and the original is
        // disposed and replaced through ref.
        PixelFormat format = bitmap.PixelFormat;
        
        if (format != PixelFormat.Format24bppRgb)
        {
            Bitmap copy = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);
            copy.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);

            using (Graphics graphics = Graphics.FromImage(copy))
            {
                graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
            }

            PdfUtil.DisposeBitmap(ref bitmap);
            bitmap = copy;
        }
    }

    /// <summary>
    /// Mutable set of inputs for RecognizeText and PrepareImage; DataPath, Rotation and the two
    /// region lists are also written during a run.
    /// </summary>
    internal class OcrOptions
    {
        internal PdfDocument PdfDocument;
        internal BlockLayout OutputTarget;
        internal int PageIndex;
        /// <summary>
        /// Folder holding .traineddata files; filled in when empty and stripped of trailing slashes
        /// by RecognizeText.
        /// </summary>
        internal string DataPath;
        /// <summary>
        /// One language name, or several joined with '+'.
        /// </summary>
        internal string Language;
        /// <summary>
        /// Render resolution, used only when the page is rendered rather than taken from a frame.
        /// </summary>
        internal float Dpi;
        /// <summary>
        /// Chooses which page content the renderer draws; see the mode list in PrepareImage.
        /// </summary>
        internal ErrorCode2 Orientation;
        /// <summary>
        /// Left, Bottom, Right and Top form the crop rectangle in points with a bottom-left origin;
        /// all zero means the whole page.
        /// </summary>
        internal double Left;
        internal double Bottom;
        internal double Right;
        internal double Top;
        internal bool DetectOrientation;
        /// <summary>
        /// Detected orientation in degrees (90, 180 or 270), written only when the page is turned.
        /// </summary>
        internal int Rotation;
        /// <summary>
        /// Holds RegexReplacement items applied to each word's text; null skips replacement.
        /// </summary>
        internal ArrayList Replacements;
        internal bool UseVersion4Engine;
        internal string VariableWhitelist;
        internal string VariableBlacklist;
        internal bool DetectTextColor;
        /// <summary>
        /// When non-null, PrepareImage appends line boxes in points, with y measured from the page
        /// top.
        /// </summary>
        internal List<BoundingBox> PrimaryRegions;
        internal List<BoundingBox> SecondaryRegions;
        internal bool PreserveLineBreaks = false;
        internal string PageSegmentationMode;
        /// <summary>
        /// Processing steps in list order; Binarize steps are handled first, as deskews.
        /// </summary>
        internal List<FilterStep> Filters = new List<FilterStep>();

        public OcrOptions()
        {
        }
    }
}

/// <summary>
/// Immutable description of one text replacement for ApplyReplacements: a pattern, its replacement,
/// whether the pattern is a regular expression, and the regex options used only in that case.
/// </summary>
internal class RegexReplacement
{
    private readonly string pattern;
    private readonly string replacement;
    private readonly bool isRegex;
    private readonly RegexOptions options;

    internal string Pattern
    {
        get { return pattern; }
    }

    internal string Replacement
    {
        get { return replacement; }
    }

    internal bool IsRegex
    {
        get { return isRegex; }
    }

    internal RegexOptions Options
    {
        get { return options; }
    }

    internal RegexReplacement(string pattern, string replacement, bool isRegex, RegexOptions options)
    {
        this.pattern = pattern;
        this.replacement = replacement;
        this.isRegex = isRegex;
        this.options = options;
    }
}
