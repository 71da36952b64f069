/*
 * Converts one PDF page into absolutely positioned HTML. Text runs become styled spans, raster
 * images are written to an images folder beside the source file or embedded as base64 data URIs,
 * vector drawing is rasterized onto a page-sized canvas, and form widgets and annotations become
 * inputs, selects, popups and link overlays. BuildPageHtml wraps BuildOverlayHtml (forms, then
 * annotations) and BuildContentHtml in a page div whose z-index classes come from BuildStylesheet.
 * Content and stamp rendering share the agvv and agvw sets, so an image number already recorded
 * there is not saved again. A separate extraction API (GetAnnotationCount, GetAnnotationBitmap,
 * GetAnnotationBounds, GetAnnotationStream) works over the list that CollectImages builds from
 * raster segments and annotation appearances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Text;
using PDFCore.Font;

internal class PageHtmlRenderer : AnnotationRenderer
{
    /// <summary>
    /// When true, ahas is asked for segments with its third argument false. BuildContentHtml then
    /// keeps every non-blank text segment without trimming it, and AppendSegmentHtml emits one span
    /// per character instead of one per segment.
    /// </summary>
    public bool ExcludeHidden;
    /// <summary>
    /// When true, text fields become spans showing their value instead of inputs or textareas, and
    /// top-level /Tx widgets are skipped entirely by BuildFormHtml.
    /// </summary>
    public bool PlainTextForms;
    /// <summary>
    /// When true, SaveImage and RenderVectorImage encode into a MemoryStream and return a base64
    /// data URI. When false they write files into the .images folder and return the file path.
    /// </summary>
    public bool InlineImages;
    /// <summary>
    /// Whether to scale down raster images that are much larger than their place on the page.
    /// </summary>
    public bool ScaleImages = true;
    /// <summary>
    /// These values equal the z-index numbers written by BuildStylesheet: page 0, vector 1, image
    /// 2, text 3, annotation 5 and control 10. Controls therefore stack above everything, and text
    /// stacks above drawn images.
    /// </summary>
    private const int ControlLayer = 10;
    private const int AnnotationLayer = 5;
    private const int TextLayer = 3;
    private const int ImageLayer = 2;
    private const int VectorLayer = 1;
    private const int PageLayer = 0;
    /// <summary>
    /// Standard and vendor-prefixed transform property openers. BuildImageHtml appends the same
    /// transform functions after each one and closes it with a semicolon, so all four carry
    /// identical rotate, translate and scale values.
    /// </summary>
    private static readonly string[] TransformPrefixes = new string[4]
    {
        "transform-origin:left 0px 0px;transform:",
        "-webkit-transform-origin:0px 0px;-webkit-transform:",
        "-moz-transform-origin:0px 0px;-moz-transform:",
        "-o-transform-origin:left 0%;-o-transform:"
    };
    /// <summary>
    /// Null until CollectImages fills it. The index passed to the GetAnnotation* methods refers to
    /// this list, and ClearVisibleAnnotations resets it so the next call rebuilds it.
    /// </summary>
    private List<TextSegment> pageImages;
    /// <summary>
    /// Filled once from ahas by GetPageSegments and emptied by BuildContentHtml after the segments
    /// have been sorted into text, image and vector lists.
    /// </summary>
    private List<TextSegment> pageSegments;
    private bool disposed;
    /// <summary>
    /// Maps an int taken from an MD5 hash of a bibm image stream to a decoded bitmap copy, so
    /// identical repeated image data is decoded once. Dispose passes every entry to aeyr.
    /// </summary>
    private Hashtable imageCache = new Hashtable();
    /// <summary>
    /// -1 means that no bibm image has been numbered yet; SaveImage checks and sets it when
    /// numbering bibm images.
    /// </summary>
    private int lastInlineImageNumber = -1;

    protected PageHtmlRenderer(int pageObjectNumber, PdfDocument document) : base(pageObjectNumber, document)
    {
    }

    protected PageHtmlRenderer(PdfDictionary page, PdfDocument document) : base(page, document)
    {
    }

    protected PageHtmlRenderer()
    {
        // The parameterless form gets only the default switches and no page.
        InitializeState();
    }

    /// <summary>
    /// Kind must be set here before any image is saved, because it picks both the background colour
    /// and the output format.
    /// </summary>
    private PageHtmlRenderer(int pageObjectNumber, PdfDocument document, PdfHelpers.ImageType imageType) : base(pageObjectNumber, document)
    {
        InitializeState();
        PageIndex = -1;
        // PageIndex is the position in document.bhvm of the entry whose bhwa equals the object
        // number. If no entry matches it stays -1, and that -1 then appears as the prefix of saved
        // image file names.
        for (int index = 0; index < document.bhvm.Count; index++)
        {
            if (document.bhvm[index].bhwa == pageObjectNumber)
            {
                PageIndex = index;
                break;
            }
        }
        Kind = imageType;
        biei = bieh / bieu;
    }

    /// <summary>
    ///  Initializes this instance.
    /// </summary>
    public void InitializeState()
    {
        // agsl must be true for BuildOverlayHtml to emit any form or annotation HTML. agsm and
        // agsn are, together with agsl, the three switches any one of which lets annotations
        // through in BuildAnnotationHtml.
        agsl = true;
        agsm = true;
        agsn = true;
        aguc = true;
        agtz = false;
    }

    /// <summary>
    ///  Releases allocated resources.
    /// </summary>
    public override void Dispose()
    {
        if (!disposed)
        {
            if (pageImages != null)
            {
                pageImages.Clear();
                pageImages = null;
            }
            pageSegments?.Clear();
            pageSegments = null;
        }
        // Every cached bitmap copy is handed to aeyr before the table is emptied, because the
        // cache holds its own copies apart from the bitmaps that were drawn.
        foreach (DictionaryEntry cached in imageCache)
        {
            Bitmap img = (Bitmap)cached.Value;
            PdfHelpers.aeyr(ref img);
        }
        imageCache.Clear();
        base.Dispose();
    }

    /// <summary>
    ///  Retrieves the raster image.
    /// </summary>
    ///  
    /// <returns>
    ///  The raster image <see cref="T:System.Drawing.Bitmap" />.
    /// </returns>
    /// 
    /// <param name="segment">
    ///  The image segment.
    /// </param>
    public Bitmap RenderAnnotationBitmap(TextSegment segment)
    {
        // agdx resolves the segment to its image stream in Document. The stream's bhvy is used
        // again below by ahzn.
        PdfStream stream = segment.agdx(Document);
        Bitmap bitmap = null;
        Bitmap result = null;
        try
        {
            // A decoder exception is swallowed and treated like a null result, so an undecodable
            // image yields null instead of an error.
            try
            {
                bitmap = ImageDecoder.ahzm(stream, Document);
            }
            catch
            {
            }
            if (bitmap == null)
            {
                return null;
            }
            // ahzn post-processes the decoded image using the stream's bhvy and the segment, and
            // may replace the bitmap through its ref parameter.
            ImageDecoder.ahzn(stream.bhvy, Document, ref bitmap, segment);
            // The image is copied onto a fresh 32-bit ARGB bitmap of the same size. For unknown or
            // webp Kind the background stays transparent; for any other Kind it is white, so
            // transparency in the source is flattened onto white for those formats.
            result = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
            using Graphics graphics = Graphics.FromImage(result);
            ApplyRenderHints(graphics, biee, bief, bieg);
            if (Kind == PdfHelpers.ImageType.unknown || Kind == PdfHelpers.ImageType.webp)
            {
                graphics.Clear(Color.Transparent);
            }
            else
            {
                graphics.Clear(Color.White);
            }
            // If drawing fails, the caller still receives the cleared background instead of null.
            try
            {
                graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
            }
            catch (Exception)
            {
            }
        }
        finally
        {
            // The decoded bitmap reaches aeyr on every path, including the early null return. Only
            // result, which the caller owns, leaves the method.
            PdfHelpers.aeyr(ref bitmap);
        }
        return result;
    }

    /// <summary>
    /// Writes one raster image segment out and returns its file path or data URI, or an empty
    /// string when nothing was written. Callers test for the empty string before recording the
    /// image in agvv or agvw and before building its HTML. The ref canvas is touched only when a
    /// 1×1 image is drawn as vector content instead.
    /// </summary>
    private string SaveImage(TextSegment segment, ref Bitmap canvas)
    {
        Bitmap bitmap = RenderAnnotationBitmap(segment);
        if (bitmap == null)
        {
            return "";
        }
        try
        {
            // PageRenderer instances get no image output from here. The bitmap is still decoded
            // first and then handed to aeyr by the finally block.
            if (this is PageRenderer)
            {
                return "";
            }
            // A 1×1 bitmap is not saved as a file. It is drawn onto the shared vector canvas
            // through RenderVectorImage, with the bitmap passed as the preloaded image, and the
            // resulting info is kept on segment.Tag.
            if (bitmap.Width == 1 && bitmap.Height == 1)
            {
                object tag = bitmap;
                RenderVectorImage(segment, deferSave: true, ref tag, segment.bica, ref canvas);
                segment.Tag = tag;
                return "";
            }
            // Downscaling happens only when both dimensions exceed the placed size by more than
            // 100 pixels. Example: a 2000×1000 bitmap placed at 400×300 passes both tests. Because
            // it is wider than tall, the width stays 400 and the height becomes
            // round(1000·400/2000) = 200, keeping the source aspect.
            if (ScaleImages)
            {
                Matrix2 matrix = segment.bich.afvd();
                // The placed size is the matrix extents bibb and bibc times the horizontal and
                // vertical output scales, rounded by afad.
                int targetHeight = PdfHelpers.afad((double)matrix.bibc * agwe);
                int targetWidth = PdfHelpers.afad((double)matrix.bibb * ScaleX);
                if (bitmap.Width > targetWidth + 100 && bitmap.Height > targetHeight + 100)
                {
                    if (bitmap.Width > bitmap.Height)
                    {
                        // Math.Max(1, …) keeps a zero-sized source dimension from causing a
                        // division by zero.
                        targetHeight = (int)Math.Round((double)bitmap.Height * (double)targetWidth / (double)Math.Max(1, bitmap.Width));
                    }
                    else
                    {
                        targetWidth = (int)Math.Round((double)bitmap.Width * (double)targetHeight / (double)Math.Max(1, bitmap.Height));
                    }
                    Bitmap scaled = new Bitmap(targetWidth, targetHeight, PixelFormat.Format32bppArgb);
                    using (Graphics graphics = Graphics.FromImage(scaled))
                    {
                        ApplyRenderHints(graphics, biee, bief, bieg);
                        if (Kind == PdfHelpers.ImageType.unknown || Kind == PdfHelpers.ImageType.webp)
                        {
                            graphics.Clear(Color.Transparent);
                        }
                        else
                        {
                            graphics.Clear(Color.White);
                        }
                        graphics.DrawImage(bitmap, new Rectangle(0, 0, targetWidth, targetHeight));
                    }
                    // The oversized original goes to aeyr and is replaced, so the finally block
                    // acts on the scaled copy.
                    PdfHelpers.aeyr(ref bitmap);
                    bitmap = scaled;
                }
            }
            // Non-bibm images are numbered by bica. bibm images are numbered from
            // lastInlineImageNumber. The number only feeds the file name.
            int imageNumber = (!segment.bibm) ? segment.bica : segment.agbb;
            if (segment.bibm)
            {
                imageNumber = lastInlineImageNumber + 1;
                if (lastInlineImageNumber == -1)
                {
                    lastInlineImageNumber = Document.bhvr + 1;
                }
            }
            Stream stream = null;
            string imagePath = null;
            if (InlineImages)
            {
                stream = new MemoryStream();
            }
            else
            {
                // Files go into a folder beside Document.bhuj named afcx(Document.bhui) plus
                // .images, which is created on first use.
                string directoryName = Path.Combine(Path.GetDirectoryName(Document.bhuj), PdfHelpers.afcx(Document.bhui) + ".images");
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                // Names are the page index, the letter i, the image number, and the Kind name as
                // the extension. For PageIndex 0, image 12 and Kind png this gives 0i12.png. If
                // that file already exists the number is bumped to 0i13.png instead of overwriting
                // it.
                imagePath = directoryName + "\\" + PageIndex + "i" + imageNumber + "." + Enum.GetName(typeof(PdfHelpers.ImageType), Kind);
                while (File.Exists(imagePath))
                {
                    imageNumber++;
                    imagePath = directoryName + "\\" + PageIndex + "i" + imageNumber + "." + Enum.GetName(typeof(PdfHelpers.ImageType), Kind);
                }
                stream = File.OpenWrite(imagePath);
            }
            // Kind picks the GDI+ encoder, and its enum name also serves as the file extension and
            // the data URI subtype. Kinds not listed here, such as unknown, write nothing to the
            // stream.
            switch (Kind)
            {
                case PdfHelpers.ImageType.jpg:
                    bitmap.Save(stream, ImageFormat.Jpeg);
                    break;
                case PdfHelpers.ImageType.bmp:
                    bitmap.Save(stream, ImageFormat.Bmp);
                    break;
                case PdfHelpers.ImageType.emf:
                    bitmap.Save(stream, ImageFormat.Emf);
                    break;
                case PdfHelpers.ImageType.tif:
                    bitmap.Save(stream, ImageFormat.Tiff);
                    break;
                case PdfHelpers.ImageType.gif:
                    bitmap.Save(stream, ImageFormat.Gif);
                    break;
                case PdfHelpers.ImageType.png:
                    bitmap.Save(stream, ImageFormat.Png);
                    break;
                case PdfHelpers.ImageType.webp:
                    // webp output is produced by JpegEncoder at quality 75, and only when
                    // PlatformInfo.aesz() returns true. Otherwise the stream is left empty.
                    if (PlatformInfo.aesz())
                    {
                        using (JpegEncoder encoder = new JpegEncoder())
                        {
                            byte[] data = encoder.acvk(bitmap, 75);
                            stream.Write(data, 0, data.Length);
                        }
                    }
                    break;
            }
            stream.Flush();
            if (InlineImages)
            {
                // Inline mode returns data:image/ plus the Kind name plus ;base64, followed by the
                // encoded bytes, for example data:image/png;base64,… for png.
                imagePath = "data:image/" + Enum.GetName(typeof(PdfHelpers.ImageType), Kind) + ";base64," + Convert.ToBase64String(((MemoryStream)stream).ToArray());
            }
            stream.Dispose();
            return imagePath;
        }
        finally
        {
            // The bitmap, original or scaled, is handed to aeyr whether saving succeeded or threw.
            PdfHelpers.aeyr(ref bitmap);
        }
    }

    /// <summary>
    /// Draws one segment onto a shared page-sized canvas and, when deferSave is false, crops and
    /// saves the canvas as one image. Callers pass deferSave true for each segment of a run, then
    /// call again with a null segment and deferSave false to flush. On success, info becomes
    /// object[]{path, Point, Size} for BuildImageHtml, the canvas is disposed and set to null so
    /// the next run starts blank, and true is returned.
    /// </summary>
    private bool RenderVectorImage(TextSegment segment, bool deferSave, ref object info, int imageNumber, ref Bitmap canvas)
    {
        bool result = false;
        if (segment != null)
        {
            if (canvas == null)
            {
                // The canvas is the page extent bieu × biev scaled by ScaleX and agwe, so segments
                // can be drawn at page positions. It is transparent for unknown or webp Kind and
                // white otherwise.
                canvas = new Bitmap((int)(bieu * ScaleX), (int)(biev * agwe), PixelFormat.Format32bppArgb);
                using (Graphics graphics = Graphics.FromImage(canvas))
                {
                    if (Kind == PdfHelpers.ImageType.unknown || Kind == PdfHelpers.ImageType.webp)
                    {
                        graphics.Clear(Color.Transparent);
                    }
                    else
                    {
                        graphics.Clear(Color.White);
                    }
                }
            }
            Graphics canvasGraphics = Graphics.FromImage(canvas);
            // TryApplyClip sets the segment's clip on a Graphics object created just for this call
            // and disposed afterwards, so one segment's clip does not carry over to the next.
            PageRenderer.TryApplyClip(segment, null, canvasGraphics);
            try
            {
                // A bica of -1 sends the segment to ahdx, which is skipped when bice or bicf is
                // set. Any other bica goes to DrawImageSegment, with info as the preloaded bitmap:
                // the 1×1 image from SaveImage, or null to decode the stream.
                if (segment.bica == -1)
                {
                    if (!segment.bice && !segment.bicf)
                    {
                        ahdx(ref segment, ref canvasGraphics, null);
                    }
                }
                else
                {
                    DrawImageSegment(segment, ref canvasGraphics, ref info);
                }
            }
            finally
            {
                canvasGraphics.Dispose();
            }
        }
        if (!deferSave && canvas != null)
        {
            // afdp returns an image of the canvas and its location through the out parameter. That
            // Point and the image size are what BuildImageHtml later uses to place the vector div.
            Image image = PdfHelpers.afdp(canvas, out Point location);
            if (image != null)
            {
                try
                {
                    Stream stream = null;
                    string imagePath = null;
                    if (InlineImages)
                    {
                        stream = new MemoryStream();
                    }
                    else
                    {
                        string directoryName = Path.Combine(Path.GetDirectoryName(Document.bhuj), PdfHelpers.afcx(Document.bhui) + ".images");
                        if (!Directory.Exists(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }
                        // Vector files use the letter v, for example 0v5.png. Unlike SaveImage, an
                        // existing file of that name is opened for writing rather than skipped.
                        imagePath = Path.Combine(directoryName, PageIndex + "v" + imageNumber + "." + Enum.GetName(typeof(PdfHelpers.ImageType), Kind));
                        stream = File.OpenWrite(imagePath);
                    }
                    switch (Kind)
                    {
                        case PdfHelpers.ImageType.jpg:
                            image.Save(stream, ImageFormat.Jpeg);
                            break;
                        case PdfHelpers.ImageType.bmp:
                            image.Save(stream, ImageFormat.Bmp);
                            break;
                        case PdfHelpers.ImageType.emf:
                            image.Save(stream, ImageFormat.Emf);
                            break;
                        case PdfHelpers.ImageType.tif:
                            image.Save(stream, ImageFormat.Tiff);
                            break;
                        case PdfHelpers.ImageType.gif:
                            image.Save(stream, ImageFormat.Gif);
                            break;
                        case PdfHelpers.ImageType.png:
                            image.Save(stream, ImageFormat.Png);
                            break;
                        case PdfHelpers.ImageType.webp:
                            if (PlatformInfo.aesz())
                            {
                                using (JpegEncoder encoder = new JpegEncoder())
                                {
                                    byte[] data = encoder.acvk((Bitmap)image, 75);
                                    stream.Write(data, 0, data.Length);
                                }
                            }
                            break;
                    }
                    stream.Flush();
                    if (InlineImages)
                    {
                        imagePath = "data:image/" + Enum.GetName(typeof(PdfHelpers.ImageType), Kind) + ";base64," + Convert.ToBase64String(((MemoryStream)stream).ToArray());
                    }
                    stream.Dispose();
                    result = true;
                    // info replaces whatever the caller passed in. BuildImageHtml reads index 0 as
                    // the src, index 1 as the top-left Point and index 2 as the Size.
                    info = new object[3] { imagePath, location, new Size(image.Width, image.Height) };
                }
                finally
                {
                    // image may be the canvas itself, so it is disposed separately only when it is
                    // a different object. Once an image was produced the canvas is disposed and
                    // nulled, which is why the next run starts on a fresh canvas.
                    if (image != canvas)
                    {
                        image.Dispose();
                    }
                    canvas.Dispose();
                    canvas = null;
                }
            }
        }
        return result;
    }

    private void DrawImageSegment(TextSegment segment, ref Graphics graphics, ref object preloaded)
    {
        // useRectangle is false here, so the image is drawn through the three-point overload and
        // the default rectangle is never used.
        DrawImage(segment, ref graphics, false, default(Rectangle), ref preloaded);
    }

    private void DrawImage(TextSegment segment, ref Graphics graphics, bool useRectangle, Rectangle target, ref object preloaded)
    {
        // Maps the unit square through the segment matrix, converts it to canvas pixels and draws
        // the bitmap as a parallelogram, so rotation, skew and flips in the matrix reach the
        // canvas.
        ApplyRenderHints(graphics, biee, bief, bieg);
        Matrix2 matrix = segment.bich.afvd();
        // bifd and bifc shift the matrix translation by the same amounts BuildImageHtml adds
        // before placing images.
        matrix[2, 0] += bifd;
        matrix[2, 1] += bifc;
        // For an unrotated matrix with positive scale, after the y flip below these corners become
        // top-left, top-right, bottom-right and bottom-left. Only corners 0, 1 and 3 are passed to
        // DrawImage.
        PdfPoint[] corners = new PdfPoint[4]
        {
            new PdfPoint(0.0, 1.0),
            new PdfPoint(1.0, 1.0),
            new PdfPoint(1.0, 0.0),
            new PdfPoint(0.0, 0.0)
        };
        corners[0] = matrix.afvc(corners[0]);
        corners[1] = matrix.afvc(corners[1]);
        corners[2] = matrix.afvc(corners[2]);
        corners[3] = matrix.afvc(corners[3]);
        // The margins project aguk and agul through aezt(biew). When that value is 0, marginTop is
        // agul and marginLeft is aguk; when it is π/2 the two swap.
        double marginTop = Math.Abs(Math.Cos(PdfHelpers.aezt(biew))) * (double)agul + Math.Abs(Math.Sin(PdfHelpers.aezt(biew))) * (double)aguk;
        double marginLeft = Math.Abs(Math.Sin(PdfHelpers.aezt(biew))) * (double)agul + Math.Abs(Math.Cos(PdfHelpers.aezt(biew))) * (double)aguk;
        for (int i = 0; i < 4; i++)
        {
            corners[i].bico -= marginLeft;
            // Flipping against biev turns upward-growing y into downward-growing canvas rows. With
            // biev 792, zero margin and y 100, the row is 692.
            corners[i].bicp = (double)biev + marginTop - corners[i].bicp;
        }
        Bitmap bitmap = null;
        // The bitmap source is preloaded when given, else segment.agau when agav is set, else the
        // decoded stream.
        if (preloaded != null)
        {
            bitmap = preloaded as Bitmap;
        }
        else if (segment.agav)
        {
            bitmap = segment.agau;
        }
        else
        {
            PdfStream stream = segment.agdx(Document);
            Bitmap decoded = null;
            try
            {
                if (segment.bibm)
                {
                    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                    // Only the first four bytes of the hash form the key.
                    int cacheKey = BitConverter.ToInt32(md5.ComputeHash(stream.bhvz), 0);
                    Bitmap cached = (Bitmap)imageCache[cacheKey];
                    if (cached != null)
                    {
                        decoded = new Bitmap(cached);
                    }
                    else
                    {
                        decoded = ImageDecoder.ahzm(stream, Document);
                        if (decoded != null)
                        {
                            imageCache[cacheKey] = new Bitmap(decoded);
                        }
                    }
                }
                else
                {
                    decoded = ImageDecoder.ahzm(stream, Document);
                }
                // An undecodable stream skips drawing without an error; decoder exceptions are
                // rethrown as RenderError.
                if (decoded == null)
                {
                    return;
                }
                ImageDecoder.ahzn(stream.bhvy, Document, ref decoded, segment);
                bitmap = decoded;
            }
            catch (Exception ex)
            {
                throw new RenderError(ex.Message, ex);
            }
        }
        // The image is culled when corners 0, 1 and 3 all lie beyond the same page edge, tested in
        // page units before scaling. Any overlap keeps the image.
        if ((corners[0].bico < 0.0 && corners[1].bico < 0.0 && corners[3].bico < 0.0) || (corners[0].bico > (double)bieu && corners[1].bico > (double)bieu && corners[3].bico > (double)bieu) || (corners[0].bicp < 0.0 && corners[1].bicp < 0.0 && corners[3].bicp < 0.0) || (corners[0].bicp > (double)biev && corners[1].bicp > (double)biev && corners[3].bicp > (double)biev))
        {
            return;
        }
        // Points become pixels: x times ScaleX, y times agwe plus biem, each rounded by afad.
        for (int j = 0; j < 4; j++)
        {
            corners[j].bico = PdfHelpers.afad(corners[j].bico * ScaleX);
            corners[j].bicp = PdfHelpers.afad(corners[j].bicp * agwe + biem);
        }
        if (!useRectangle)
        {
            try
            {
                // GDI+ takes the three points as the destination's upper-left, upper-right and
                // lower-left, and infers the fourth corner from them.
                graphics.DrawImage(bitmap, new PointF[3]
                {
                    corners[0].aghx(),
                    corners[1].aghx(),
                    corners[3].aghx()
                });
                // Drawing failures are ignored. The finally block still hands the bitmap to aeyr.
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                PdfHelpers.aeyr(ref bitmap);
            }
        }
        // The rectangle path draws axis-aligned into target and ignores the computed corners.
        graphics.DrawImage(bitmap, target);
        PdfHelpers.aeyr(ref bitmap);
    }

    /// <summary>
    ///  Creates a renderer for every page of a PDF document.
    /// </summary>
    /// 
    /// <returns>
    ///  One renderer per page.
    /// </returns>
    /// 
    /// <param name="document">
    ///  The PDF file.
    /// </param>
    /// 
    /// <param name="imageType">
    ///  PDF image type enum.
    /// </param>
    public static PageHtmlRenderer[] CreateForDocument(PdfDocument document, PdfHelpers.ImageType imageType)
    {
        // Creates one renderer per bhvm entry, in order. Each constructor scans bhvm again to find
        // its PageIndex, so the work grows with the square of the page count.
        List<PageHtmlRenderer> list = new List<PageHtmlRenderer>();
        for (int index = 0; index < document.bhvm.Count; index++)
        {
            PageHtmlRenderer item = new PageHtmlRenderer(document.bhvm[index].bhwa, document, imageType);
            list.Add(item);
        }
        return list.ToArray();
    }

    /// <summary>
    ///  Creates a renderer for a single page.
    /// </summary>
    /// 
    /// <returns>
    ///  The page renderer.
    /// </returns>
    /// 
    /// <param name="pageObjectNumber">
    ///  The object number of the page.
    /// </param>
    /// 
    /// <param name="document">
    ///  The PDF file.
    /// </param>
    /// 
    /// <param name="imageType">
    ///  PDF image type enum.
    /// </param>
    public static PageHtmlRenderer Create(int pageObjectNumber, PdfDocument document, PdfHelpers.ImageType imageType)
    {
        return new PageHtmlRenderer(pageObjectNumber, document, imageType);
    }

    private string BuildImageHtml(TextSegment segment, object vectorInfo)
    {
        // Used for vector segments, whose src comes from the info array rather than from a source
        // string.
        return BuildImageHtml(segment, vectorInfo, "");
    }

    /// <summary>
    /// Emits an absolutely positioned div holding an img for a raster or vector segment. Vector
    /// segments (bibz) take src, top-left and size from the object[] that RenderVectorImage stored.
    /// Raster segments take size from the matrix extents and position from its translation, plus
    /// offsets chosen by rotation angle and flips. Only bibm segments get CSS transforms and the
    /// legacy filter.
    /// </summary>
    private string BuildImageHtml(TextSegment segment, object vectorInfo, string source)
    {
        Matrix2 matrix = segment.bich.afvd();
        int imageNumber = segment.bibm ? segment.agbb : segment.bica;
        matrix[2, 0] += bifd;
        matrix[2, 1] += bifc;
        string imagePath = "";
        // Both sizes are at least 1 pixel, so a degenerate matrix still yields a visible element.
        double height = Math.Max(1.0, matrix.bibc * agwe);
        double width = Math.Max(1.0, matrix.bibb * ScaleX);
        double top = 0.0;
        double left = 0.0;
        int angle = 0;
        double radians = 0.0;
        bool flipX = false;
        bool flipY = false;
        double offsetX = 0.0;
        double offsetY = 0.0;
        double marginTop = 0.0;
        double marginLeft = 0.0;
        if (segment.bibz)
        {
            try
            {
                // A vector whose info is not the expected three-element array, for example null
                // after a save produced no image, throws inside this block and becomes an HTML
                // comment instead of a div.
                imagePath = (string)((object[])vectorInfo)[0];
                Point location = (Point)((object[])vectorInfo)[1];
                left = location.X;
                top = location.Y;
                matrix[2, 0] = left + bifd;
                matrix[2, 1] = top + bifc;
                Size size = (Size)((object[])vectorInfo)[2];
                height = size.Height;
                width = size.Width;
            }
            catch
            {
                return "<!-- error converting vector to image for HTML -->";
            }
        }
        else
        {
            // Without a source, the path is rebuilt from PageIndex, the image number and Kind,
            // inside the same folder SaveImage writes to.
            if (string.IsNullOrEmpty(source))
            {
                string directoryName = Path.Combine(Path.GetDirectoryName(Document.bhuj), PdfHelpers.afcx(Document.bhui) + ".images");
                imagePath = directoryName + "\\\\" + PageIndex + "i" + imageNumber + "." + Enum.GetName(typeof(PdfHelpers.ImageType), Kind);
            }
            else
            {
                imagePath = source;
            }
            // bibd supplies the rotation in whole degrees; bibf and bibg supply the flips.
            angle = matrix.bibd;
            radians = angle * Math.PI / 180.0;
            flipX = matrix.bibf;
            flipY = matrix.bibg;
            offsetX = 0.0;
            // By default the div is lifted by its height, because after the biev flip the matrix
            // translation sits at the image's lower edge. When bibg is set at angle 0, that lift
            // is dropped.
            offsetY = -1.0 * height;
            if (angle == 0)
            {
                // When bibf is set at angle 0, the anchor is taken as the right edge, so offsetX
                // moves left by the width.
                if (flipX)
                {
                    offsetX -= width;
                }
                if (flipY)
                {
                    offsetY = 0.0;
                }
            }
            else if (angle >= 0 && angle <= 90)
            {
                // From 0 to 90 degrees only the vertical lift changes, scaled by the cosine. At 60
                // degrees and height 40, offsetY = −40·0.5 = −20.
                offsetY = -1.0 * height * Math.Cos(radians);
            }
            else if (angle < 0 && angle >= -90)
            {
                offsetX = height * Math.Sin(radians);
                offsetY = -1.0 * height * Math.Cos(radians) + width * Math.Sin(radians);
                if (flipY)
                {
                    offsetX -= width * Math.Cos(radians);
                }
            }
            // Angles between −90 and −270 are reduced to the remaining angle past −180 or −270
            // before taking sines and cosines. Angles above 90 or below −270 match no branch and
            // keep the default offsets.
            if (angle < -90 && angle >= -180)
            {
                double rest = (180f + angle) * Math.PI / 180.0;
                offsetY = -1.0 * width * Math.Sin(rest);
                offsetX = -1.0 * width * Math.Cos(rest) - height * Math.Sin(rest);
                if (flipY)
                {
                    offsetX += width * Math.Cos(rest) + height * Math.Sin(rest);
                }
                if (flipX)
                {
                    offsetY += height * Math.Cos(rest) - width * Math.Sin(rest);
                }
            }
            if (angle < -180 && angle >= -270)
            {
                double rest = (270f + angle) * Math.PI / 180.0;
                offsetX = -1.0 * width * Math.Sin(rest);
                offsetY = 0.0;
            }
            // These are the same angle-projected margins as in DrawImage, so the HTML placement
            // matches the canvas placement.
            marginTop = Math.Abs(Math.Cos(PdfHelpers.aezt(biew))) * (double)agul + Math.Abs(Math.Sin(PdfHelpers.aezt(biew))) * (double)aguk;
            marginLeft = Math.Abs(Math.Sin(PdfHelpers.aezt(biew))) * (double)agul + Math.Abs(Math.Cos(PdfHelpers.aezt(biew))) * (double)aguk;
        }
        string cssClass = "image";
        if (segment.bibz)
        {
            top += biem;
            cssClass = "vector";
        }
        else
        {
            // Example with agwe and ScaleX 1, biev 792, translation (72, 100), zero margins, biem
            // 0, height 50 and angle 0: top = 792 − 100 − 50 = 642 and left = 72.
            top = agwe * (biev - (matrix[2, 1] - marginTop)) + offsetY + biem;
            left = ScaleX * (matrix[2, 0] - marginLeft) + offsetX;
        }
        StringBuilder html = new StringBuilder();
        // Numbers use invariant culture with one decimal, so CSS never receives a comma as the
        // decimal separator.
        html.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"{0}\" style=\"left:{1:F1}px;top:{2:F1}px;", cssClass, left, top);
        if (segment.bibm)
        {
            if (angle == 0)
            {
                if (flipX || flipY)
                {
                    // For x, translate(width) applied after scaleX(-1) maps the mirrored 0…−width
                    // range back onto 0…width around the top-left origin.
                    string translate = flipX ? width.ToString(CultureInfo.InvariantCulture) + "px, " : "0px, ";
                    translate += flipY ? (-1.0 * height).ToString(CultureInfo.InvariantCulture) + "px" : "0px";
                    foreach (string prefix in TransformPrefixes)
                    {
                        html.Append(prefix + "translate(" + translate + ")");
                        if (flipX)
                        {
                            html.Append(" scaleX(-1)");
                        }
                        if (flipY)
                        {
                            html.Append(" scaleY(-1)");
                        }
                        html.Append(";");
                    }
                    // The same flips are repeated in the legacy filter property.
                    html.Append("filter:");
                    if (flipY)
                    {
                        html.Append(" FlipV");
                    }
                    if (flipX)
                    {
                        html.Append(" FlipH");
                    }
                    html.Append(";");
                }
            }
            else
            {
                // Rotated bibm images get a translate, computed per quadrant and rounded to whole
                // pixels, after rotate(), to pull the rotated box back onto its anchor. At 90
                // degrees and height 40, lift is 40, shiftY is −40 and shiftX rounds to 0.
                double shiftY = 0.0;
                double shiftX = 0.0;
                if (angle > 0 && angle <= 90)
                {
                    double lift = height * Math.Sin(radians);
                    shiftY = -1.0 * lift * Math.Sin(radians);
                    shiftX = lift * Math.Cos(radians);
                }
                if (angle < 0 && angle >= -90)
                {
                    double shift = -1.0 * width * Math.Sin(radians);
                    shiftX = shift * Math.Sin(radians);
                    shiftY = shift * Math.Cos(radians);
                    if (flipY)
                    {
                        shiftX += width * Math.Cos(radians);
                    }
                }
                if (angle < -90 && angle >= -180)
                {
                    double rest = (180f + angle) * Math.PI / 180.0;
                    double across = height * Math.Cos(rest) + width * Math.Sin(rest);
                    double along = width * Math.Cos(rest);
                    if (flipY)
                    {
                        along -= width * Math.Cos(rest) + height * Math.Sin(rest);
                    }
                    if (flipX)
                    {
                        across -= height * Math.Cos(rest) - width * Math.Sin(rest);
                    }
                    shiftX = -1.0 * along * Math.Cos(rest);
                    shiftY = along * Math.Sin(rest);
                    shiftY += -1.0 * across * Math.Sin(Math.PI / 2.0 - rest);
                    shiftX += -1.0 * across * Math.Cos(Math.PI / 2.0 - rest);
                }
                if (angle < -180 && angle >= -270)
                {
                    double rest = (270f + angle) * Math.PI / 180.0;
                    double along = height * Math.Sin(rest);
                    double across = width * Math.Sin(rest) + height * Math.Cos(rest);
                    shiftX = -1.0 * across * Math.Sin(rest);
                    shiftY = -1.0 * across * Math.Cos(rest);
                    shiftX += along * Math.Cos(rest);
                    shiftY += -1.0 * along * Math.Sin(rest);
                }
                string translate = ((int)Math.Round(shiftX, 0)).ToString() + "px, " + ((int)Math.Round(shiftY, 0)).ToString() + "px";
                CultureInfo invariantCulture = CultureInfo.InvariantCulture;
                foreach (string prefix in TransformPrefixes)
                {
                    html.Append(prefix + "rotate(" + angle + "deg) translate(" + translate + ")");
                    if (flipY)
                    {
                        html.Append(" scaleX(-1)");
                    }
                    if (flipX)
                    {
                        html.Append(" scaleY(-1)");
                    }
                    html.Append(";");
                }
                // Matrix terms are rounded to 12 decimals, so values such as cos 90°, about
                // 6.1e-17 in double, print as 0 instead of in exponent notation.
                double m11 = Math.Round(Math.Cos(radians), 12);
                double m12 = -1.0 * Math.Round(Math.Sin(radians), 12);
                double m21 = Math.Round(Math.Sin(radians), 12);
                double m22 = Math.Round(Math.Cos(radians), 12);
                html.Append("filter:progid:DXImageTransform.Microsoft.Matrix(M11=" + m11.ToString(invariantCulture) + ", M12=" + m12.ToString(invariantCulture) + ", M21=" + m21.ToString(invariantCulture) + ", M22=" + m22.ToString(invariantCulture) + ", sizingMethod='auto expand')");
                if (flipX)
                {
                    html.Append(" FlipV");
                }
                if (flipY)
                {
                    html.Append(" FlipH");
                }
                html.Append(";");
            }
        }
        // Data URIs are emitted as they are. File paths are URI-escaped with backslashes restored,
        // and the file name becomes the alt text.
        if (InlineImages)
        {
            html.AppendFormat(CultureInfo.InvariantCulture, "\"><img width=\"{0}\" height=\"{1}\" src=\"{2}\"", PdfHelpers.afad(width), PdfHelpers.afad(height), imagePath);
        }
        else
        {
            html.AppendFormat(CultureInfo.InvariantCulture, "\"><img width=\"{0}\" height=\"{1}\" src=\"{2}\" alt=\"{3}\"", PdfHelpers.afad(width), PdfHelpers.afad(height), Uri.EscapeUriString(imagePath).Replace("%5C", "\\"), Path.GetFileName(imagePath));
        }
        html.AppendLine("/></div>");
        return html.ToString();
    }

    protected override string BuildOverlayHtml()
    {
        // agsl gates all overlay output. Forms come before annotations in the markup, and their
        // stacking is set by their z-index classes.
        if (agsl)
        {
            return BuildFormHtml() + BuildAnnotationHtml();
        }
        return "";
    }

    /// <summary>
    /// Renders an annotation appearance at (x, y) as a series of annotation divs. Text segments
    /// become escaped text, and raster images are saved at most once per recorded image number and
    /// placed with BuildImageHtml. Each segment gets its own div, opened with its style and closed
    /// with a line break.
    /// </summary>
    protected string RenderStampHtml(PdfDictionary annotation, double y, double x)
    {
        // BuildAppearance turns the annotation's appearance into segments positioned at the given
        // page point.
        List<TextSegment> segments = BuildAppearance(annotation, y, x, null);
        string html = "";
        TextSegment pendingVector = null;
        Bitmap canvas = null;
        foreach (TextSegment item in segments)
        {
            if (item.biby && item.bica == -1)
            {
                continue;
            }
            string fontStyle = "";
            if (item.bicd != null)
            {
                // The font family style applies only when the segment has a font; image segments
                // get an empty string.
                fontStyle = FontFamilyStyle(item.bicd);
            }
            html += "<div class=\"annotation\" style=\"" + ahdc(item) + BuildTextTransformStyle(item.bich, item, item.bicg) + __n5253f3f7924cbb8608be6d86(item.bicg, item, item.bich) + ahdt(item) + fontStyle + ahdc(item) + "\">";
            if (!item.biby)
            {
                if (pendingVector != null && (Kind == PdfHelpers.ImageType.unknown || Kind == PdfHelpers.ImageType.webp))
                {
                    pendingVector.Tag = null;
                    if (RenderVectorImage(null, deferSave: false, ref pendingVector.Tag, pendingVector.agbb, ref canvas))
                    {
                        pendingVector.bibn = BuildImageHtml(pendingVector, pendingVector.Tag);
                        html += pendingVector.bibn;
                    }
                    pendingVector = null;
                    item.bibn = PdfHelpers.afec(item.bibn);
                    html += PdfHelpers.aezy(item.bibn);
                }
                else
                {
                    item.bibn = PdfHelpers.afec(item.bibn);
                    html += PdfHelpers.aezy(item.bibn);
                }
            }
            else if (item.bica != -1)
            {
                // agvw tracks bibm images by agbb and agvv tracks other images by bica. An image
                // already recorded, whether by this stamp or by page content, is skipped, and a
                // number is recorded only after a non-empty save.
                if ((item.bibm && !agvw.Contains(item.agbb)) || (!item.bibm && !agvv.Contains(item.bica)))
                {
                    string source = SaveImage(item, ref canvas);
                    if (source != "")
                    {
                        if (item.bibm)
                        {
                            agvw.Add(item.agbb);
                        }
                        else
                        {
                            agvv.Add(item.bica);
                        }
                        item.bibn = BuildImageHtml(item, item.Tag, source);
                        html += item.bibn;
                    }
                }
            }
            else
            {
                object info = null;
                RenderVectorImage(item, deferSave: true, ref info, item.agbb, ref canvas);
                item.Tag = info;
                pendingVector = item;
            }
            html += "</div>\r\n";
        }
        if (pendingVector != null)
        {
            pendingVector.Tag = null;
            if (RenderVectorImage(null, deferSave: false, ref pendingVector.Tag, pendingVector.agbb, ref canvas))
            {
                pendingVector.bibn = BuildImageHtml(pendingVector, pendingVector.Tag);
                html += pendingVector.bibn;
            }
        }
        // Whatever canvas remains is handed to aeyr at the end.
        PdfHelpers.aeyr(ref canvas);
        return html;
    }

    private string BuildAnnotationHtml()
    {
        // Walks agvo and emits one of three outputs, depending on subtype: a titled hit box plus
        // the appearance for stamps; a hidden popup with a toggle link for markup types that have
        // contents; or a clickable overlay for links whose /A action has a /URI that passes
        // HasSafeScheme. Other subtypes produce nothing.
        PdfDictionary[] annotations = agvo;
        if (annotations == null)
        {
            return string.Empty;
        }
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < annotations.Length; i++)
        {
            PdfDictionary annotation = annotations[i];
            if (annotation.aeif("/Stamp"))
            {
                // Each kind is skipped only when agsm, agsl and agsn are all false.
                if (!agsm && !agsl && !agsn)
                {
                    continue;
                }
                string rect = annotation["/Rect"];
                double[] bounds = ParseBounds(rect);
                // /T and /Contents go into the title attribute through SecurityElement.Escape, so
                // quotes, ampersands and angle brackets become entities. The box uses the
                // ParseBounds rectangle with the page rotation style applied.
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation\" style=\"{0}left:{1:F1}px;top:{2:F1}px;width:{3:F1}px;height:{4:F1}px;\" title=\"{5}\r\n {6}\"></div>", BuildRotationStyle(biew, bounds[2], bounds[3]), bounds[0], bounds[1], bounds[2], bounds[3], System.Security.SecurityElement.Escape(Document.aemh(annotation["/T"])), System.Security.SecurityElement.Escape(Document.aemh(annotation["/Contents"]))).AppendLine();
                if (annotation["/AP"] == null)
                {
                    continue;
                }
                // The raw /Rect text, such as [10 20 110 70], is stripped of its brackets and
                // split. Its first two numbers, 10 and 20 here, anchor the appearance.
                rect = rect.Substring(1, rect.Length - 2).Trim();
                string[] values = rect.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                double x = PdfHelpers.afah(values[0]);
                double y = PdfHelpers.afah(values[1]);
                stringBuilder.Append(RenderStampHtml(annotation, y, x));
            }
            else
            {
                if (annotation.aeif("/Text") || annotation.aeif("/Line") || annotation.aeif("/Square") || annotation.aeif("/Circle") || annotation.aeif("/Polygon") || annotation.aeif("/PolyLine") || annotation.aeif("/Highlight") || annotation.aeif("/Underline") || annotation.aeif("/Squiggly") || annotation.aeif("/Strikeout"))
                {
                    if (!agsm && !agsl && !agsn)
                    {
                        continue;
                    }
                    double[] bounds = ParseBounds(annotation["/Rect"]);
                    // The popup is pushed 200 scaled units left of the annotation box, and its
                    // trigger link sits 130 pixels right of that. With ScaleX 1 and a box left of
                    // 300, the popup is at 100 and the link at 230.
                    bounds[0] -= 200.0 * ScaleX;
                    string contents = PdfHelpers.aezy(Document.aemh(annotation["/Contents"])).Trim();
                    string author = PdfHelpers.aezy(Document.aemh(annotation["/T"]));
                    string elementId = "annot" + annotation["/MyAdictId"];
                    // Annotations whose escaped and trimmed contents are empty get no popup at
                    // all.
                    if (contents.Length <= 0)
                    {
                        continue;
                    }
                    // CRLF, CR and LF each become <p/>, so a two-line note renders as two
                    // paragraphs.
                    contents = contents.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<p/>");
                    // The popup starts hidden. The Annotation link makes it visible, and the
                    // author link inside it hides it again, both by the element id annot plus
                    // /MyAdictId.
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation2\" style=\"left:{0:F1}px;top:{1:F1}px;\"><a href=\"#\" onclick=\"document.getElementById('{2}').style.visibility='visible';return false;\">Annotation</a></div>", bounds[0] + 130.0, bounds[1], elementId).AppendLine().AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation2\" id=\"{0}\" style=\"overflow:auto;visibility:hidden;word-wrap:break-word;font-size:12px;border:1px solid black;background-color:white;left:{1:F1}px;top:{2:F1}px;width:197px;height:240px;\">", elementId, bounds[0], bounds[1])
                        .AppendFormat("<a href=\"#\" onclick=\"document.getElementById('{0}').style.visibility='hidden';return false;\">{1}</a><p/><hr/><p/>{2}</div>", elementId, author, contents).AppendLine();
                    continue;
                }
                // Only /Link annotations with no /Dest but with an /A action become overlays, and
                // only while agsp is set.
                if (!annotation.aeif("/Link") || annotation["/Dest"] != null || annotation["/A"] == null || !agsp)
                {
                    continue;
                }
                string action = annotation["/A"];
                PdfDictionary actionDictionary = null;
                // /A is either an inline dictionary starting with << or an indirect reference
                // whose first token is the object number; for example, 12 0 R resolves object 12
                // through aemu.
                if (PdfHelpers.afau(action, "<<"))
                {
                    actionDictionary = new PdfDictionary(action);
                }
                else
                {
                    int key = PdfHelpers.aezd(action.Split(new char[2] { ' ', '\n' })[0]);
                    actionDictionary = Document.aemu(key);
                }
                if (actionDictionary["/URI"] == null)
                {
                    continue;
                }
                // URIs whose scheme HasSafeScheme rejects are dropped before any markup is
                // written.
                if (!HasSafeScheme(Document.aemh(actionDictionary["/URI"])))
                {
                    continue;
                }
                double[] linkBounds = ParseBounds(annotation["/Rect"]);
                // The title gets the URI after aezy, with quotes replaced by &quot;. The onclick
                // target goes through EscapeScriptString so it stays inside its single-quoted
                // string. The GIF data URI is only a filler image sized to the link box and styled
                // by .dummyimg.
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation\" style=\"cursor:pointer;{0}left:{1:F1}px;top:{2:F1}px;width:{3:F1}px;height:{4:F1}px;\" ", BuildRotationStyle(biew, linkBounds[2], linkBounds[3]), linkBounds[0], linkBounds[1], linkBounds[2], linkBounds[3]).AppendFormat("title=\"{0}\" onclick=\"document.location='{1}';\"><img class=\"dummyimg\" width=\"{2}\" height=\"{3}\" src=\"data:image/gif;base64,R0lGODlhAQABAJH/AP///wAAAMDAwAAAACH5BAEAAAIALAAAAAABAAEAQAICVAEAOw==\" /></div>", (PdfHelpers.aezy(Document.aemh(actionDictionary["/URI"])) ?? "").Replace("\"", "&quot;"), EscapeScriptString(Document.aemh(actionDictionary["/URI"])), PdfHelpers.afad(linkBounds[2]), PdfHelpers.afad(linkBounds[3]))
                    .AppendLine();
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Decides whether a link URI may be used. Null is rejected. Otherwise all control and
    /// whitespace characters are removed first, so a space or tab inside the scheme cannot split
    /// it. A value with no colon, or whose first colon follows a /, ? or #, has no scheme and
    /// passes; otherwise the lower-cased text before the colon must not be javascript, vbscript or
    /// data. Example: VBScript:x fails, /a?b:c passes.
    /// </summary>
    private static bool HasSafeScheme(string uri)
    {
        if (uri == null)
        {
            return false;
        }
        StringBuilder compact = new StringBuilder(uri.Length);
        foreach (char c in uri)
        {
            if (c > ' ' && !char.IsWhiteSpace(c))
            {
                compact.Append(c);
            }
        }
        string value = compact.ToString();
        int colon = value.IndexOf(':');
        if (colon < 0 || value.IndexOfAny(new char[3] { '/', '?', '#' }, 0, colon) >= 0)
        {
            return true;
        }
        string scheme = value.Substring(0, colon).ToLowerInvariant();
        return scheme != "javascript" && scheme != "vbscript" && scheme != "data";
    }

    private static string EscapeScriptString(string value)
    {
        if (value == null)
        {
            return "";
        }
        StringBuilder escaped = new StringBuilder(value.Length);
        foreach (char c in value)
        {
            if (c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c < ' ' || c == '\u2028' || c == '\u2029')
            {
                escaped.AppendFormat(CultureInfo.InvariantCulture, "\\u{0:x4}", (int)c);
            }
            else
            {
                escaped.Append(c);
            }
        }
        return escaped.ToString();
    }

    private string BuildFormHtml()
    {
        // Converts /Widget annotations into HTML controls. Fields with their own /FT (choice
        // lists, empty text fields, buttons) are handled directly; fields without one take /FT
        // from their /Parent object. Non-widgets and other field types are skipped.
        StringBuilder stringBuilder = new StringBuilder();
        PdfDictionary[] widgets = agvo;
        if (widgets == null)
        {
            return string.Empty;
        }
        foreach (PdfDictionary widget in widgets)
        {
            if (!widget.aeif("/Widget"))
            {
                continue;
            }
            if (widget["/FT"] != null)
            {
                if (widget["/FT"] == "/Ch")
                {
                    List<string> rawOptions = new List<string>();
                    if (widget["/Opt"] != null)
                    {
                        string options = widget["/Opt"];
                        // An /Opt value that does not start with [ is an indirect reference; its
                        // first token is the object number passed to aenq.
                        if (!PdfHelpers.afaw(options, '['))
                        {
                            int key = PdfHelpers.aezd(options.Split(new char[2] { ' ', '\n' })[0]);
                            options = Document.aenq(key);
                        }
                        // Scans for parenthesised strings and keeps a backslash together with the
                        // next character, so an escaped ) does not end an option. Text outside
                        // parentheses is ignored. Example: [(A)(B\)C)] yields A and B\)C.
                        bool inString = false;
                        string current = "";
                        for (int j = 0; j < options.Length; j++)
                        {
                            char ch = options[j];
                            if (!inString && ch == '(')
                            {
                                inString = true;
                                continue;
                            }
                            if (!inString)
                            {
                                continue;
                            }
                            if (ch == ')')
                            {
                                rawOptions.Add(current);
                                current = "";
                                inString = false;
                            }
                            else if (ch == '\\')
                            {
                                current += ch;
                                current += options[j + 1];
                                j++;
                            }
                            else
                            {
                                current += ch;
                            }
                        }
                    }
                    string[] optionTexts = new string[rawOptions.Count];
                    for (int k = 0; k < rawOptions.Count; k++)
                    {
                        // Each option is wrapped back in parentheses and decoded with aemh, the
                        // same decoder used for the other PDF strings here.
                        optionTexts[k] = Document.aemh("(" + rawOptions[k] + ")");
                    }
                    // Option parsing runs before this check, so it happens even when agte, agtd
                    // and agtf are all false.
                    if (!agte && !agtd && !agtf)
                    {
                        continue;
                    }
                    double[] bounds = ParseBounds(widget["/Rect"]);
                    // The font size is the box height minus 5; anything above (int)(12·FontScale)
                    // drops to (int)(10·FontScale). With FontScale 1, height 16 gives 11, while
                    // height 18 gives 13, which becomes 10.
                    double fontSize = bounds[3] - 5.0;
                    if (fontSize > (int)(12.0 * FontScale))
                    {
                        fontSize = (int)(10.0 * FontScale);
                    }
                    string flagsText = widget["/Ff"] ?? "0";
                    // /Ff is read as one int; BitArray index 17 is the bit with value 131072. When
                    // that bit is clear, the select gets the multiple attribute.
                    BitArray flags = new BitArray(new int[1] { PdfHelpers.aezd(flagsText) });
                    string multiple = (!flags[17]) ? "multiple " : "";
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<select class=\"control\" style=\"font-size:{0:F1}px;{1}left:{2:F1}px;top:{3:F1}px;font-size:{4:F1}px;width:{5:F1}px;height:{6:F1}px;\" {7}name=\"{8}\">", fontSize, BuildRotationStyle(biew, bounds[2], bounds[3]), bounds[0], bounds[1], fontSize, bounds[2], bounds[3], multiple, System.Security.SecurityElement.Escape(Document.aemh(widget["/T"])))
                        .AppendLine();
                    // /V overrides /DV. This text is compared with each option only when /I lists
                    // no indexes.
                    string selectedValue = "";
                    if (widget["/DV"] != null)
                    {
                        selectedValue = PdfHelpers.aezy(Document.aemh(widget["/DV"]));
                    }
                    if (widget["/V"] != null)
                    {
                        selectedValue = PdfHelpers.aezy(Document.aemh(widget["/V"]));
                    }
                    List<int> selectedIndexes = new List<int>();
                    if (widget["/I"] != null)
                    {
                        string indexes = widget["/I"];
                        if (!PdfHelpers.afaw(indexes, '['))
                        {
                            int key = PdfHelpers.aezd(indexes.Split(new char[2] { ' ', '\n' })[0]);
                            indexes = Document.aenq(key);
                        }
                        // /I, direct or referenced, is stripped of its brackets and split into
                        // zero-based option indexes; each listed index marks that option selected.
                        indexes = indexes.Substring(1, indexes.Length - 2).Trim();
                        string[] indexValues = indexes.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string item in indexValues)
                        {
                            selectedIndexes.Add(PdfHelpers.aezd(item));
                        }
                    }
                    if (selectedIndexes.Count > 0)
                    {
                        int optionIndex = 0;
                        foreach (string option in optionTexts)
                        {
                            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<option style=\"font-size:{0:F1}px;\"", fontSize);
                            if (selectedIndexes.Contains(optionIndex))
                            {
                                stringBuilder.Append(" selected");
                            }
                            stringBuilder.AppendFormat(" value=\"{0}\">{0}</option>", System.Security.SecurityElement.Escape(option)).AppendLine();
                            optionIndex++;
                        }
                    }
                    else
                    {
                        foreach (string option in optionTexts)
                        {
                            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<option style=\"font-size:{0:F1}px;\"", fontSize);
                            if (option == selectedValue)
                            {
                                stringBuilder.Append(" selected");
                            }
                            stringBuilder.AppendFormat(" value=\"{0}\">{0}</option>", System.Security.SecurityElement.Escape(option)).AppendLine();
                        }
                    }
                    stringBuilder.AppendLine("</select>");
                }
                else if (widget["/FT"] == "/Tx")
                {
                    // Top-level text fields are skipped when agsr is false or PlainTextForms is
                    // set, and also when /DV or /V holds non-blank text. Only empty fields get an
                    // input here.
                    if (!agsr || PlainTextForms)
                    {
                        continue;
                    }
                    string defaultValue = Document.aemh(widget["/DV"]);
                    string value = Document.aemh(widget["/V"]);
                    if ((defaultValue != null && defaultValue.Trim().Length != 0) || (value != null && value.Trim().Length != 0))
                    {
                        continue;
                    }
                    double[] bounds = ParseBounds(widget["/Rect"]);
                    double fontSize = bounds[3] - 5.0;
                    if (fontSize > 12.0 * FontScale)
                    {
                        fontSize = 10.0 * FontScale;
                    }
                    string flagsText = widget["/Ff"] ?? "0";
                    BitArray flags = new BitArray(new int[1] { PdfHelpers.aezd(flagsText) });
                    // Index 12 (value 4096) selects a textarea and index 13 (value 8192) a
                    // password input. Multiline wins when both bits are set.
                    bool multiline = flags[12];
                    bool password = flags[13];
                    string inputType = (multiline ? "" : (password ? "password" : "text"));
                    string name = System.Security.SecurityElement.Escape(Document.aemh(widget["/T"]));
                    if (multiline)
                    {
                        stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<textarea class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\">", BuildRotationStyle(biew, bounds[2], bounds[3]), fontSize, bounds[0], bounds[1], bounds[2], bounds[3], name).AppendLine("</textarea>");
                        continue;
                    }
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"{7}\" class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" />", BuildRotationStyle(biew, bounds[2], bounds[3]), fontSize, bounds[0], bounds[1], bounds[2], bounds[3], name, inputType).AppendLine();
                }
                else
                {
                    if (!(widget["/FT"] == "/Btn"))
                    {
                        continue;
                    }
                    string flagsText = widget["/Ff"] ?? "0";
                    // Button flags come from the widget's own /Ff. A missing /Ff defaults to 0,
                    // which AppendButtonHtml renders as a checkbox.
                    AppendButtonHtml(widget, flagsText, stringBuilder);
                }
            }
            else
            {
                if (widget["/Parent"] == null)
                {
                    continue;
                }
                string parentReference = widget["/Parent"];
                // /Parent is an indirect reference; only its first token, the object number, is
                // used.
                parentReference = parentReference.Split(new char[2] { ' ', '\n' })[0];
                PdfDictionary parent = Document.aemu(PdfHelpers.aezd(parentReference));
                if (parent["/FT"] == "/Tx")
                {
                    // Kid text fields are emitted when any of agsr, agss or agst is set.
                    if (!agsr && !agss && !agst)
                    {
                        continue;
                    }
                    double[] bounds = ParseBounds(widget["/Rect"]);
                    double fontSize = bounds[3] - 5.0;
                    if (fontSize > 12.0 * FontScale)
                    {
                        fontSize = 10.0 * FontScale;
                    }
                    if (PlainTextForms)
                    {
                        stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<span class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;text-align:left\">", BuildRotationStyle(biew, bounds[2], bounds[3]), fontSize, bounds[0], bounds[1], bounds[2], bounds[3]);
                        // The parent's /DV is preferred, and /V is used only when /DV is missing
                        // or blank. A missing value becomes an empty string.
                        string spanValue = Document.aemh(parent["/DV"]);
                        if (spanValue == null || spanValue.Trim().Length == 0)
                        {
                            spanValue = Document.aemh(parent["/V"]);
                        }
                        if (spanValue == null)
                        {
                            spanValue = "";
                        }
                        stringBuilder.Append(System.Security.SecurityElement.Escape(spanValue)).AppendLine("</span>");
                    }
                    else
                    {
                        stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<textarea class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;", BuildRotationStyle(biew, bounds[2], bounds[3]), fontSize, bounds[0], bounds[1], bounds[2], bounds[3]);
                        string areaValue = Document.aemh(parent["/DV"]);
                        if (areaValue == null || areaValue.Trim().Length == 0)
                        {
                            areaValue = Document.aemh(parent["/V"]);
                        }
                        if (areaValue == null)
                        {
                            areaValue = "";
                        }
                        stringBuilder.Append("\" name=\"").Append(System.Security.SecurityElement.Escape(Document.aemh(parent["/T"]))).Append("\">")
                            .Append(System.Security.SecurityElement.Escape(areaValue))
                            .AppendLine("</textarea>");
                    }
                }
                else
                {
                    if (!(parent["/FT"] == "/Btn"))
                    {
                        continue;
                    }
                    // Kid buttons use the parent's /Ff but the kid widget's own /Rect and
                    // appearance.
                    string flagsText = parent["/Ff"] ?? "0";
                    AppendButtonHtml(widget, flagsText, stringBuilder);
                }
            }
        }
        return stringBuilder.ToString();
    }

    private void AppendButtonHtml(PdfDictionary widget, string flagsText, StringBuilder html)
    {
        // The button kind comes from the flags: index 16 (value 65536) makes a push button, index
        // 15 (value 32768) a radio button, and anything else a checkbox. Each kind has its own
        // three-switch gate.
        BitArray flags = new BitArray(new int[1] { PdfHelpers.aezd(flagsText) });
        if (flags[16])
        {
            if (!agsx && !agsy && !agsz)
            {
                return;
            }
            double[] bounds = ParseBounds(widget["/Rect"]);
            // Push-button captions use the height minus 6, capped at 10·FontScale.
            double fontSize = bounds[3] - 6.0;
            if (fontSize > 10.0 * FontScale)
            {
                fontSize = 10.0 * FontScale;
            }
            // The caption is the /CA entry of the /MK dictionary, or empty when /MK is missing.
            PdfDictionary appearance = Document.aemv(widget["/MK"]);
            string caption = ((appearance != null) ? Document.aemh(appearance["/CA"]) : "");
            html.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"button\" class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" value=\"{7}\"/>", BuildRotationStyle(biew, bounds[2], bounds[3]), fontSize, bounds[0], bounds[1], bounds[2], bounds[3], System.Security.SecurityElement.Escape(Document.aemh(widget["/T"])), System.Security.SecurityElement.Escape(caption)).AppendLine();
        }
        else if (flags[15])
        {
            if (!agta && !agtb && !agtc)
            {
                return;
            }
            double[] bounds = ParseBounds(widget["/Rect"]);
            // Radio buttons are grouped by the parent's /T. The group value /V, with its leading /
            // removed, is compared with this widget's state name, read via aeim from its /AP /N
            // dictionary. A /V of /Yes matches a state name Yes and renders checked.
            PdfDictionary parent = Document.aemv(widget["/Parent"]);
            string name = Document.aemh((parent != null) ? parent["/T"] : widget["/T"]);
            string selected = Document.aemh((parent != null) ? parent["/V"] : widget["/T"]);
            selected = selected?.TrimStart('/');
            PdfDictionary appearance = Document.aemv(widget["/AP"]);
            string state = Document.aemv(appearance["/N"]).aeim().TrimStart('/');
            string checkedAttribute = ((!(selected == state)) ? "" : " checked=\"checked\"");
            // Radio and checkbox inputs sit 4 pixels left of the rect and take only its height.
            html.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"radio\" class=\"control\" style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\" value=\"{5}\"{6} />", BuildRotationStyle(biew, bounds[2], bounds[3]), bounds[0] - 4.0, bounds[1], bounds[3], System.Security.SecurityElement.Escape(name), System.Security.SecurityElement.Escape(state), checkedAttribute).AppendLine();
        }
        else
        {
            if (!agsu && !agsv && !agsw)
            {
                return;
            }
            double[] bounds = ParseBounds(widget["/Rect"]);
            string name = widget["/T"];
            // A checkbox counts as checked unless /AS is exactly /Off, so a widget with no /AS
            // renders checked.
            int isChecked = 1;
            if (widget["/AS"] != null && widget["/AS"] == "/Off")
            {
                isChecked = 0;
            }
            string checkedAttribute = ((isChecked != 1) ? "" : "checked=\"checked\" ");
            html.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"checkbox\" class=\"control\" style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\" {5}/>", BuildRotationStyle(biew, bounds[2], bounds[3]), bounds[0] - 4.0, bounds[1], bounds[3], System.Security.SecurityElement.Escape(name), checkedAttribute).AppendLine();
        }
    }

    public virtual string BuildPageHtml(int pageIndex)
    {
        // Builds one page as a fixed-size div: width ScaleX·bieu and height agwe·biev, with
        // overlay HTML first and content second, framed by HTML comments numbered from 1. For
        // pageIndex 0 this gives <!-- page 1 begin -->.
        StringBuilder stringBuilder = new StringBuilder();
        double height = agwe * (double)biev;
        double width = ScaleX * (double)bieu;
        stringBuilder.AppendLine(string.Format(CultureInfo.CurrentCulture, "<!-- page {0} begin -->", pageIndex + 1)).AppendFormat(CultureInfo.InvariantCulture, "<div class=\"page\" style=\"width:{0:F1}px;height:{1:F1}px;\">", width, height).AppendLine()
            .AppendLine(BuildOverlayHtml())
            .AppendLine(BuildContentHtml())
            .AppendLine("</div>")
            .AppendLine(string.Format(CultureInfo.CurrentCulture, "<!-- page {0} end -->", pageIndex + 1))
            .AppendLine("<p></p>");
        return stringBuilder.ToString();
    }

    private List<TextSegment> GetPageSegments()
    {
        // ahas is called once and its result cached. ExcludeHidden passes false as the third
        // argument, otherwise true.
        if (pageSegments == null)
        {
            if (ExcludeHidden)
            {
                pageSegments = ahas(ague, false, false);
            }
            else
            {
                pageSegments = ahas(ague, false, true);
            }
        }
        return pageSegments;
    }

    private string BuildContentHtml()
    {
        // Sorts the page segments into text, raster images and vector runs, then emits text spans
        // first and image and vector divs after them. ahan's result bypasses the position
        // filtering for images and for per-character trimming.
        bool includeAll = ahan();
        GetPageSegments();
        List<TextSegment> textSegments = new List<TextSegment>();
        List<KeyValuePair<TextSegment, string>> images = new List<KeyValuePair<TextSegment, string>>();
        List<TextSegment> vectors = new List<TextSegment>();
        double left = agug;
        double right = agui;
        double top = ClipTop;
        double bottom = ClipBottom;
        double textTop = ClipTop;
        double textBottom = ClipBottom;
        // With a negative agul the text clip bounds are negated, matching the biev shift applied
        // to each text segment below.
        if (agul < 0.0)
        {
            textTop = 0.0 - ClipTop;
            textBottom = 0.0 - ClipBottom;
        }
        TextSegment pendingVector = null;
        Bitmap canvas = null;
        StringBuilder stringBuilder;
        for (int i = 0; i < pageSegments.Count; i++)
        {
            TextSegment segment = pageSegments[i];
            if (segment.biby)
            {
                if (segment.bica != -1)
                {
                    // An image is saved only when agth is set, its matrix origin lies inside
                    // left..right and top..bottom (or includeAll is true), and its number is not
                    // already in agvw or agvv. The number is recorded only after a non-empty save,
                    // so a later segment with the same number can try again.
                    if (agth && (includeAll || (!(segment.bich[2, 0] < left) && !(segment.bich[2, 0] > right) && !(segment.bich[2, 1] < top) && !(segment.bich[2, 1] > bottom))) && ((segment.bibm && !agvw.Contains(segment.agbb)) || (!segment.bibm && !agvv.Contains(segment.bica))))
                    {
                        string source = SaveImage(segment, ref canvas);
                        if (source != "")
                        {
                            if (segment.bibm)
                            {
                                agvw.Add(segment.agbb);
                            }
                            else
                            {
                                agvv.Add(segment.bica);
                            }
                            images.Add(new KeyValuePair<TextSegment, string>(segment, source));
                        }
                    }
                }
                else if (agti)
                {
                    // Vector segments are drawn onto the shared canvas now and their saving is
                    // deferred. pendingVector remembers the latest one, so the flushed image takes
                    // its agbb and its Tag.
                    object info = null;
                    RenderVectorImage(segment, deferSave: true, ref info, segment.agbb, ref canvas);
                    segment.Tag = info;
                    pendingVector = segment;
                }
                continue;
            }
            if (pendingVector != null)
            {
                // Only for unknown or webp Kind does a text segment end a vector run. For other
                // kinds, vectors keep accumulating on the same canvas until the final flush.
                if (Kind == PdfHelpers.ImageType.unknown || Kind == PdfHelpers.ImageType.webp)
                {
                    pendingVector.Tag = null;
                    if (RenderVectorImage(null, deferSave: false, ref pendingVector.Tag, pendingVector.agbb, ref canvas))
                    {
                        vectors.Add(pendingVector);
                    }
                    pendingVector = null;
                }
            }
            if (agul < 0.0)
            {
                // biev is added to the y translation of both matrices, which changes the segment
                // objects themselves.
                segment.bich.biba = biev + segment.bich.biba;
                segment.bicg.biba = biev + segment.bicg.biba;
            }
            // A text segment is kept when aguf is set or its start lies inside the clip box. With
            // aguf set, every segment reaches the per-character trimming below.
            if (aguf || (!(segment.bich[2, 0] < left) && !(segment.bich[2, 0] > right) && !(segment.bich[2, 1] < textTop) && !(segment.bich[2, 1] > textBottom)))
            {
                // Empty segments and segments made only of spaces produce no output.
                bool onlySpaces = true;
                string text = segment.bibn;
                for (int j = 0; j < text.Length; j++)
                {
                    if (text[j] != ' ')
                    {
                        onlySpaces = false;
                        break;
                    }
                }
                if (onlySpaces)
                {
                    continue;
                }
                if (ExcludeHidden)
                {
                    textSegments.Add(segment);
                    continue;
                }
                if (includeAll || !aguf)
                {
                    textSegments.Add(segment);
                    continue;
                }
                // Per-character trimming walks the advances in agbo, keeps characters whose start
                // and end both pass the clip tests, and stops at the first failing character after
                // a kept one; bich and bicg are then narrowed to the kept run. With glyphs
                // starting at x 90 and 100, advances of 10 and right bound 105, only the first
                // glyph is kept.
                Matrix2 charMatrix = segment.bich.afvd();
                double x = segment.bich[2, 0];
                double y = segment.bich[2, 1];
                AdjustForRotation(biew, segment, ref x, ref y);
                bool started = false;
                stringBuilder = new StringBuilder();
                for (int k = 0; k < segment.agbo.Count; k++)
                {
                    bool inside = false;
                    if (charMatrix[2, 0] >= left && charMatrix[2, 0] <= right && y >= textTop && charMatrix[2, 1] <= textBottom)
                    {
                        inside = true;
                    }
                    else if (started)
                    {
                        segment.bicg = charMatrix.afvd();
                        break;
                    }
                    Matrix2 charStart = charMatrix.afvd();
                    charMatrix = charMatrix.afvf(segment.agbo[k]);
                    if (inside && charMatrix[2, 0] >= left && charMatrix[2, 0] <= right && y >= textTop && charMatrix[2, 1] <= textBottom)
                    {
                        if (!started)
                        {
                            started = true;
                            segment.bich = charStart.afvd();
                        }
                        stringBuilder.Append(segment.bibp[k]);
                    }
                    else if (started)
                    {
                        segment.bicg = charStart.afvd();
                        break;
                    }
                }
                if (stringBuilder.Length > 0)
                {
                    segment.bibn = stringBuilder.ToString();
                    textSegments.Add(segment);
                }
            }
        }
        // The last vector run is flushed whatever the Kind, so every run ends up as one image.
        if (pendingVector != null)
        {
            pendingVector.Tag = null;
            if (RenderVectorImage(null, deferSave: false, ref pendingVector.Tag, pendingVector.agbb, ref canvas))
            {
                vectors.Add(pendingVector);
            }
        }
        // The cached segment list is cleared here; the local lists keep the references needed for
        // output.
        pageSegments.Clear();
        TextSegment previous = null;
        stringBuilder = new StringBuilder();
        for (int l = 0; l < textSegments.Count; l++)
        {
            TextSegment current = textSegments[l];
            // A new outer span carrying ahdc, ahdt, the font family, agmh and agmi is opened only
            // when ageq(previous, true) is false, so consecutive segments for which it returns
            // true share one outer span.
            if (!current.ageq(previous, true))
            {
                if (previous != null)
                {
                    stringBuilder.AppendLine("</span>");
                }
                stringBuilder.Append("<span style=\"");
                stringBuilder.Append(ahdc(current));
                stringBuilder.Append(ahdt(current));
                stringBuilder.Append(FontFamilyStyle(current.bicd));
                stringBuilder.Append(current.bicd.agmh());
                stringBuilder.Append(current.bicd.agmi());
                stringBuilder.AppendLine("\">");
            }
            AppendSegmentHtml(ref current, ref previous, ref stringBuilder);
            previous = current;
        }
        if (previous != null)
        {
            stringBuilder.AppendLine("</span>");
        }
        // Images and vectors are appended after all text, in the order they were met; their
        // z-index classes, not document order, decide what appears on top.
        if (agth)
        {
            for (int m = 0; m < images.Count; m++)
            {
                KeyValuePair<TextSegment, string> entry = images[m];
                TextSegment image = entry.Key;
                stringBuilder.Append(BuildImageHtml(image, image.Tag, entry.Value));
            }
        }
        if (agti)
        {
            for (int n = 0; n < vectors.Count; n++)
            {
                TextSegment vector = vectors[n];
                stringBuilder.Append(BuildImageHtml(vector, vector.Tag));
            }
        }
        // Any canvas not consumed by a flush is handed to aeyr here.
        PdfHelpers.aeyr(ref canvas);
        return stringBuilder.ToString();
    }

    private List<TextSegment> CollectImages()
    {
        // Builds and caches the list used by the GetAnnotation* methods. It holds the page's
        // raster segments whose origin lies inside the clip box (or all of them when ahan is
        // true), followed by image segments from the appearances of annotations of the listed
        // subtypes.
        if (pageImages != null)
        {
            return pageImages;
        }
        bool includeAll = ahan();
        double left = agug;
        double right = agui;
        double top = ClipTop;
        double bottom = ClipBottom;
        GetPageSegments();
        pageImages = new List<TextSegment>();
        for (int i = 0; i < pageSegments.Count; i++)
        {
            TextSegment segment = pageSegments[i];
            if (segment.biby && segment.bica != -1)
            {
                if (includeAll || (!(segment.bich.biaz < left) && !(segment.bich.biaz > right) && !(segment.bich.biba < top) && !(segment.bich.biba > bottom)))
                {
                    pageImages.Add(segment);
                }
            }
        }
        if (agvo != null)
        {
            PdfDictionary[] annotations = agvo;
            foreach (PdfDictionary annotation in annotations)
            {
                // Compared with the popup list in BuildAnnotationHtml, this subtype list adds /Ink
                // and /FileAttachment and leaves out /Highlight.
                if (!annotation.aeif("/Text") && !annotation.aeif("/Line") && !annotation.aeif("/Square") && !annotation.aeif("/Circle") && !annotation.aeif("/Polygon") && !annotation.aeif("/PolyLine") && !annotation.aeif("/Underline") && !annotation.aeif("/Squiggly") && !annotation.aeif("/Strikeout") && !annotation.aeif("/Ink") && !annotation.aeif("/FileAttachment"))
                {
                    continue;
                }
                string rect = annotation["/Rect"];
                // A /Rect given by reference is resolved through aeow to its array text.
                if (PdfHelpers.aeyw(rect))
                {
                    rect = Document.aeow(rect).Trim();
                }
                double x = 0.0;
                double y = 0.0;
                rect = rect.Substring(1, rect.Length - 2).Trim();
                string[] values = rect.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // x and y take the smaller value of each coordinate pair, so a rect written with
                // swapped corners still yields its lower-left. For example, [200 50 100 10] gives
                // 100 and 10 before aguk and agul are subtracted.
                if (PdfHelpers.afah(values[0]) < PdfHelpers.afah(values[2]))
                {
                    x = PdfHelpers.afah(values[0]) - (double)aguk;
                }
                else
                {
                    x = PdfHelpers.afah(values[2]) - (double)aguk;
                }
                if (PdfHelpers.afah(values[1]) < PdfHelpers.afah(values[3]))
                {
                    y = PdfHelpers.afah(values[1]) - (double)agul;
                }
                else
                {
                    y = PdfHelpers.afah(values[3]) - (double)agul;
                }
                // With UseTransform, the point goes through afvi with bies, biet and biew before y
                // is flipped against biev.
                if (UseTransform)
                {
                    Matrix2 transform = new Matrix2();
                    transform[2, 0] = x;
                    transform[2, 1] = y;
                    transform = transform.afvi(bies, biet, biew);
                    x = transform[2, 0];
                    y = transform[2, 1];
                }
                y = (double)biev - y;
                string[] rectValues = new string[values.Length];
                values.CopyTo(rectValues, 0);
                List<TextSegment> appearance = null;
                if (annotation["/AP"] != null)
                {
                    appearance = BuildAppearance(annotation, y, x, null);
                }
                if (appearance == null || appearance.Count <= 0)
                {
                    continue;
                }
                foreach (TextSegment item in appearance)
                {
                    // Text segments, and image segments with a negative bica and no agau, are
                    // skipped.
                    if (!item.biby || (item.bica < 0 && item.agau == null))
                    {
                        continue;
                    }
                    // Appearance images are filtered by the annotation rect's first corner in raw
                    // PDF numbers, not by their own position.
                    PdfPoint corner = new PdfPoint(PdfHelpers.afah(rectValues[0]), PdfHelpers.afah(rectValues[1]));
                    if (includeAll || (!(corner.bico < left) && !(corner.bico > right) && !(corner.bicp < top) && !(corner.bicp > bottom)))
                    {
                        pageImages.Add(item);
                    }
                }
            }
        }
        return pageImages;
    }

    /// <summary>
    ///  Gets the number of raster images on a PDF page.
    /// </summary>
    /// 
    /// <returns>
    ///  The number of raster images within a page.
    /// </returns>
    public int GetAnnotationCount()
    {
        if (pageImages == null)
        {
            CollectImages();
        }
        return pageImages.Count;
    }

    /// <summary>
    ///  Releases the cached image list to free memory after the image count has been requested for several pages.
    /// </summary>
    public void ClearVisibleAnnotations()
    {
        // Setting the list to null makes the next GetAnnotationCount, GetAnnotationBitmap or
        // GetAnnotationBounds call rebuild it through CollectImages.
        pageImages = null;
    }

    /// <summary>
    ///  Retrieves the raster image at the specified index.
    /// </summary>
    /// 
    /// <returns>
    ///  The image at the specified index.
    /// </returns>
    /// 
    /// <param name="index">
    ///  The index.
    /// </param>
    /// 
    /// <param name="withTransparency">
    ///  Whether to return the image with transparency.
    /// </param>
    public Bitmap GetAnnotationBitmap(int index, bool withTransparency)
    {
        if (pageImages == null)
        {
            CollectImages();
        }
        // With transparency, the bitmap comes straight from RenderAnnotationBitmap. Without it,
        // GetImageWithoutTransparency resizes it to the placement aspect and rotates it.
        if (withTransparency)
        {
            return RenderAnnotationBitmap(pageImages[index]);
        }
        return GetImageWithoutTransparency(pageImages[index]);
    }

    /// <summary>
    ///  Retrieves the raw stream of the image at the specified index.
    /// </summary>
    ///  
    /// <returns>
    ///  The image stream <see cref="T:PdfStream" />.
    /// </returns>
    /// 
    /// <param name="index">
    ///  The index.
    /// </param>
    public PdfStream GetAnnotationStream(int index)
    {
        // This method does not build pageImages; another GetAnnotation* call must have filled it
        // first.
        return pageImages[index].agdx(Document);
    }

    /// <summary>
    ///  Retrieves the boundary of an image on the PDF page.
    /// </summary>
    ///  
    /// <returns>
    ///  The boundary <see cref="T:RectangleF" />.
    /// </returns>
    /// 
    /// <param name="index">
    ///  The index.
    /// </param>
    /// 
    /// <param name="untransformed">
    ///  Whether to return the boundary in page coordinates without rotation.
    /// </param>
    public RectangleF GetAnnotationBounds(int index, bool untransformed)
    {
        if (pageImages == null)
        {
            CollectImages();
        }
        TextSegment segment = pageImages[index];
        PointF[] points;
        if (untransformed)
        {
            // Untransformed bounds run from bich's origin to bicg's origin, so the width or height
            // can be negative. Both are 0 when bicg is null.
            return new RectangleF((float)segment.bich.biaz, (float)segment.bich.biba, (segment.bicg != null) ? ((float)(segment.bicg.biaz - segment.bich.biaz)) : 0f, (segment.bicg != null) ? ((float)(segment.bicg.biba - segment.bich.biba)) : 0f);
        }
        // Transformed bounds take the four corners from ahcx and return their axis-aligned box.
        // The path types 0, 1, 1, 1 mean one start point followed by three line points.
        PdfPoint[] corners = ahcx(segment);
        points = new PointF[4]
        {
            corners[0].aghx(),
            corners[1].aghx(),
            corners[2].aghx(),
            corners[3].aghx()
        };
        return new GraphicsPath(points, new byte[4] { 0, 1, 1, 1 }).GetBounds();
    }

    /// <summary>
    ///  Retrieves raster image without transparency.
    /// </summary>
    ///  
    /// <returns>
    ///  The resulting image <see cref="T:Bitmap" />.
    /// </returns>
    /// 
    /// <param name="segment">
    ///  The image segment.
    /// </param>
    private Bitmap GetImageWithoutTransparency(TextSegment segment)
    {
        Bitmap bitmap = RenderAnnotationBitmap(segment);
        if (bitmap == null)
        {
            return null;
        }
        // The scale makes the output follow the placement aspect bibb:bibc while keeping the
        // bitmap's pixel density. A 400×300 bitmap placed at 200×100 gives scale 2 and a 400×200
        // result, so the source is stretched.
        Matrix2 matrix = segment.bich.afvd();
        double scale;
        if (bitmap.Width > matrix.bibb)
        {
            scale = (double)bitmap.Width / matrix.bibb;
        }
        else if (bitmap.Height > matrix.bibc)
        {
            scale = (double)bitmap.Height / matrix.bibc;
        }
        else
        {
            scale = (double)bitmap.Width / matrix.bibb;
        }
        int width = Math.Max(1, PdfHelpers.afad((double)matrix.bibb * scale));
        int height = Math.Max(1, PdfHelpers.afad((double)matrix.bibc * scale));
        Bitmap scaled = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        using (Graphics graphics = Graphics.FromImage(scaled))
        {
            ApplyRenderHints(graphics, biee, bief, bieg);
            // Only unknown Kind keeps a transparent background here. webp gets white, unlike in
            // RenderAnnotationBitmap.
            if (Kind == PdfHelpers.ImageType.unknown)
            {
                graphics.Clear(Color.Transparent);
            }
            else
            {
                graphics.Clear(Color.White);
            }
            graphics.DrawImage(bitmap, new Rectangle(0, 0, width, height));
        }
        PdfHelpers.aeyr(ref bitmap);
        bitmap = scaled;
        // bibs requests a rotation: 90 degrees with bibt, 270 with bibu, otherwise 180.
        if (segment.bibs)
        {
            if (segment.bibt)
            {
                bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
            }
            else if (segment.bibu)
            {
                bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
            }
            else
            {
                bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
            }
        }
        return bitmap;
    }

    private void AppendSegmentHtml(ref TextSegment segment, ref TextSegment previous, ref StringBuilder html)
    {
        // Form control segments become text fields and annotation segments become checkboxes.
        // Type3 text is replayed through each glyph's content stream. Other text becomes
        // positioned spans, one per character when ExcludeHidden is set.
        if (segment.agal == FieldType.control)
        {
            AppendTextFieldHtml(ref segment, ref html);
            return;
        }
        if (segment.agal == FieldType.annotation)
        {
            AppendCheckBoxHtml(ref segment, ref html);
            return;
        }
        if (segment.bicd.Type == FontType.Type3)
        {
            Matrix2 glyphMatrix = segment.bich.afvd();
            // The font matrix is premultiplied only when both diagonal entries are ±1.
            if (Math.Abs(segment.bicd.agku[0, 0]) == 1.0 && Math.Abs(segment.bicd.agku[1, 1]) == 1.0)
            {
                glyphMatrix = segment.bicd.agku * glyphMatrix;
            }
            // The glyph count is the smaller of the number of codes in agbr and the number of
            // advances in agbo.
            for (int index = 0; index < Math.Min(segment.agbr.Count, segment.agbo.Count); index++)
            {
                Matrix2 glyphStart = glyphMatrix.afvd();
                glyphMatrix = glyphMatrix.afvf((double)segment.agbo[index]);
                // Character codes map through bida to a glyph name and through bidj to the glyph's
                // stream object number. Codes with no bida entry draw nothing but still advance.
                if (segment.bicd.bida[Convert.ToInt32(segment.agbr[index])] != null)
                {
                    int glyphObjectNumber = (int)segment.bicd.bidj[segment.bicd.bida[Convert.ToInt32(segment.agbr[index])]];
                    // Each glyph gets its own processor, with caching enabled, and a synthetic
                    // page dictionary with empty /Resources whose /Contents points at the glyph
                    // stream.
                    ContentStreamProcessor processor = new ContentStreamProcessor(DefaultFontName, false, biew, bies, biet, biev, aguk, agum, agul, agun, ScaleX, agwe, biem, false);
                    PdfDictionary glyphPage = new PdfDictionary("<</Resources <<>>>>");
                    glyphPage.Add("/Contents", "[" + glyphObjectNumber + " 0 obj]");
                    Matrix2 drawMatrix = segment.bich.afvd();
                    Matrix2 fontMatrix = segment.bicd.agku.afvd();
                    // x is scaled by agfu and agfr/100, and y by agfu. When the result is not a
                    // plain ±1 diagonal, it is combined with the segment matrix, and the
                    // translation becomes the font matrix offset plus the glyph start.
                    fontMatrix[0, 0] *= (double)segment.bicb.agfu * (segment.bicb.agfr / 100.0);
                    fontMatrix[1, 1] *= segment.bicb.agfu;
                    if (Math.Abs(fontMatrix[0, 0]) != 1.0 || Math.Abs(fontMatrix[1, 1]) != 1.0 || fontMatrix[0, 1] != 0.0 || fontMatrix[1, 0] != 0.0)
                    {
                        drawMatrix *= fontMatrix;
                        drawMatrix[2, 0] = fontMatrix.biaz + glyphStart.biaz;
                        drawMatrix[2, 1] = fontMatrix.biba + glyphStart.biba;
                    }
                    else
                    {
                        drawMatrix[2, 0] = glyphStart.biaz;
                        drawMatrix[2, 1] = glyphStart.biba;
                    }
                    processor.ShouldUseCache = true;
                    List<TextSegment> glyphSegments = processor.ProcessPageWithContext(ref glyphPage, ref Document, false, drawMatrix, segment.bicc.aftp, segment.bicc.aftq, false, null, null);
                    TextSegment previousGlyph = null;
                    Bitmap canvas = null;
                    // Glyph text recurses into this method. Glyph vectors are drawn and saved at
                    // once, with the canvas released after each one. Glyph images are copied with
                    // agct and saved through SaveImage.
                    foreach (TextSegment glyphSegment in glyphSegments)
                    {
                        TextSegment current = glyphSegment;
                        if (!glyphSegment.biby)
                        {
                            AppendSegmentHtml(ref current, ref previousGlyph, ref html);
                        }
                        else if (glyphSegment.bibz)
                        {
                            object info = null;
                            if (RenderVectorImage(glyphSegment, deferSave: false, ref info, glyphSegment.agbb, ref canvas))
                            {
                                glyphSegment.bibn = BuildImageHtml(glyphSegment, info);
                                html.Append(glyphSegment.bibn);
                            }
                            PdfHelpers.aeyr(ref canvas);
                        }
                        else
                        {
                            TextSegment image = glyphSegment.agct();
                            string source = SaveImage(image, ref canvas);
                            if (source != "")
                            {
                                image.bibn = BuildImageHtml(image, image.Tag, source);
                                html.Append(image.bibn);
                            }
                        }
                        previousGlyph = current;
                    }
                }
            }
            return;
        }
        // When bicw is set and the font dictionary has no /Encoding, each character is remapped
        // through agog before output.
        if (segment.bicd.bicw && segment.bicd.bhvy["/Encoding"] == null)
        {
            StringBuilder decoded = new StringBuilder();
            string text = segment.bibn;
            foreach (char ch in text)
            {
                decoded.Append(segment.bicd.agog(ch));
            }
            segment.bibn = decoded.ToString();
        }
        if (ExcludeHidden)
        {
            Matrix2 charMatrix = segment.bich.afvd();
            // A negative agfu mirrors x before the characters are walked.
            if (segment.bicb.agfu < 0.0)
            {
                Matrix2 mirror = new Matrix2();
                mirror[0, 0] = -1.0;
                mirror[1, 1] = 1.0;
                charMatrix = mirror * charMatrix;
            }
            for (int k = 0; k < segment.agbo.Count; k++)
            {
                bool startInside = charMatrix[2, 0] >= (double)agug && charMatrix[2, 0] <= (double)agui && charMatrix[2, 1] >= (double)ClipTop && charMatrix[2, 1] <= (double)ClipBottom;
                Matrix2 charStart = charMatrix.afvd();
                charMatrix = charMatrix.afvf((double)segment.agbo[k]);
                // With aguf set, a character is dropped unless both its start and end lie inside
                // agug..agui and ClipTop..ClipBottom. Spaces are always dropped.
                if (aguf && (!startInside || !(charMatrix[2, 0] >= (double)agug) || !(charMatrix[2, 0] <= (double)agui) || !(charMatrix[2, 1] >= (double)ClipTop) || !(charMatrix[2, 1] <= (double)ClipBottom)))
                {
                    continue;
                }
                if (segment.bibp[k] == ' ')
                {
                    continue;
                }
                string transformStyle = BuildTextTransformStyle(charStart, segment, charMatrix);
                string positionStyle = __n5253f3f7924cbb8608be6d86(charMatrix, segment, charStart);
                string decorationStyle = TextDecorationStyle(segment);
                // Each character is escaped with aezy and styled from its own start and end
                // matrices.
                html.AppendFormat("<span class=\"text\" style=\"{0}{1}{2}\">", transformStyle, positionStyle, decorationStyle).Append(PdfHelpers.aezy(segment.bibp[k].ToString())).AppendLine("</span>");
            }
            return;
        }
        // One span covers the whole segment, with bich as start and bicg as end. With bien set,
        // the escaped text also goes through aezi.
        html.AppendFormat("<span class=\"text\" style=\"{0}{1}{2}\">", BuildTextTransformStyle(segment.bich, segment, segment.bicg), __n5253f3f7924cbb8608be6d86(segment.bicg, segment, segment.bich), TextDecorationStyle(segment)).Append(bien ? PdfHelpers.aezi(PdfHelpers.aezy(segment.bibn)) : PdfHelpers.aezy(segment.bibn)).AppendLine("</span>");
    }

    private void AppendCheckBoxHtml(ref TextSegment segment, ref StringBuilder html)
    {
        // Checkboxes from form segments are gated by agsu, agsv and agsw, and are checked when
        // agao is 1.
        if (!agsu && !agsv && !agsw)
        {
            return;
        }
        // The position math matches AppendTextFieldHtml: subtract aguk and agul, optionally
        // transform with afvi, flip y against biev, then add the angle-dependent shifts from ahdn
        // and ahdo.
        double x = segment.bich.biaz - (double)aguk;
        double y = segment.bich.biba - (double)agul;
        double width = (segment.bicg.biaz - segment.bich.biaz) * ScaleX;
        double height = Math.Abs((segment.bicg.biba - segment.bich.biba) * agwe);
        if (UseTransform)
        {
            Matrix2 transform = new Matrix2();
            transform[2, 0] = x;
            transform[2, 1] = y;
            transform = transform.afvi(bies, biet, biew);
            x = transform[2, 0];
            y = transform[2, 1];
        }
        y = (double)biev - y;
        // Angles above 90 are shifted by −360, so 270 becomes −90, as in BuildRotationStyle.
        int angle = biew;
        if (angle > 90)
        {
            angle -= 360;
        }
        double shiftX = ahdn(angle, width, height);
        double shiftY = ahdo(angle, width, height);
        double left = ScaleX * (x + bifd) + shiftX;
        double top = agwe * (y + bifc) + shiftY + biem;
        // The input is drawn 2 pixels left of the computed position.
        html.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"checkbox\" class=\"control\"style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\"", BuildRotationStyle(biew, width, height), left - 2.0, top, height, System.Security.SecurityElement.Escape(segment.agam));
        if (segment.agao == 1)
        {
            html.Append(" checked=\"true\"");
        }
        html.AppendLine("/>");
    }

    private void AppendTextFieldHtml(ref TextSegment segment, ref StringBuilder html)
    {
        // Emits a text field for a form control segment. With PlainTextForms it is a span;
        // otherwise it is a textarea when multiline, else a password or text input. Each carries
        // segment.agam as the name and bibn as the value.
        if (!agsr && !agss && !agst)
        {
            return;
        }
        double x = segment.bich.biaz - (double)aguk;
        double y = segment.bich.biba - (double)agul;
        double width = (segment.bicg.biaz - segment.bich.biaz) * ScaleX;
        double height = Math.Abs((segment.bicg.biba - segment.bich.biba) * agwe);
        if (UseTransform)
        {
            Matrix2 transform = new Matrix2();
            transform[2, 0] = x;
            transform[2, 1] = y;
            transform = transform.afvi(bies, biet, biew);
            x = transform[2, 0];
            y = transform[2, 1];
        }
        y = (double)biev - y;
        int angle = biew;
        if (angle > 90)
        {
            angle -= 360;
        }
        double shiftX = ahdn(angle, width, height);
        double shiftY = ahdo(angle, width, height);
        // Unlike the checkbox, left and top are rounded to one decimal here.
        double left = Math.Round(ScaleX * (x + bifd) + shiftX, 1);
        double top = Math.Round(agwe * (y + bifc) + shiftY + biem, 1);
        // The font size is the height minus 5, replaced by 10·FontScale when above 12·FontScale; a
        // height of 30 at FontScale 1 gives 10.
        double fontSize = height - 5.0;
        if (fontSize > 12.0 * FontScale)
        {
            fontSize = 10.0 * FontScale;
        }
        if (PlainTextForms)
        {
            html.AppendFormat(CultureInfo.InvariantCulture, "<span class=\"text\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;text-align:left\">", BuildRotationStyle(biew, width, height), fontSize, left, top, width, height).Append(System.Security.SecurityElement.Escape(segment.bibn)).Append("</span>");
            return;
        }
        bool multiline = (segment.agan & FieldFlags.constPDF_TEXT_FIELD_FLAGS_MULTILINE) != 0;
        bool password = (segment.agan & FieldFlags.constPDF_TEXT_FIELD_FLAGS_PASSWORD) != 0;
        string inputType = (multiline ? "" : (password ? "password" : "text"));
        if (multiline)
        {
            html.AppendFormat(CultureInfo.InvariantCulture, "<textarea class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\">", BuildRotationStyle(biew, width, height), fontSize, left, top, width, height, System.Security.SecurityElement.Escape(segment.agam)).Append(System.Security.SecurityElement.Escape(segment.bibn))
                .AppendLine("</textarea>");
            return;
        }
        html.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"{7}\" class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" value=\"{8}\" />", BuildRotationStyle(biew, width, height), fontSize, left, top, width, height, System.Security.SecurityElement.Escape(segment.agam), inputType, System.Security.SecurityElement.Escape(segment.bibn)).AppendLine();
    }

    private string BuildRotationStyle(int angle, double width, double height)
    {
        // Builds CSS that rotates an element about its top-left corner by angle degrees, adds a
        // translate that moves the rotated box back over its place, and repeats the rotation for
        // the legacy filter property. Returns an empty string when the normalized angle is 0.
        string style = "";
        int normalized = angle;
        // Angles above 90 are lowered by 360 for the offset math: 180 becomes −180, 270 becomes
        // −90, and 360 becomes 0 and yields no style. rotate() still receives the original angle.
        if (normalized > 90)
        {
            normalized -= 360;
        }
        if (normalized == 0)
        {
            return "";
        }
        double offsetTop = 0.0;
        double offsetLeft = 0.0;
        double radians = (double)normalized * Math.PI / 180.0;
        double originalRadians = angle * Math.PI / 180.0;
        // At 90 degrees with height 20, lift is 20, offsetTop is −20 and offsetLeft rounds to 0,
        // giving rotate(90deg) translate(0px, -20px).
        if (normalized > 0 && normalized <= 90)
        {
            double lift = height * Math.Sin(radians);
            offsetTop = -1.0 * lift * Math.Sin(radians);
            offsetLeft = lift * Math.Cos(radians);
        }
        if (normalized < 0 && normalized >= -90)
        {
            double shift = -1.0 * width * Math.Sin(radians);
            offsetLeft = shift * Math.Sin(radians);
            offsetTop = shift * Math.Cos(radians);
        }
        if (normalized < -90 && normalized >= -180)
        {
            double rest = (180f + (float)normalized) * Math.PI / 180.0;
            double along = width * Math.Cos(rest);
            double across = width * Math.Sin(rest) + height * Math.Cos(rest);
            offsetTop = -1.0 * along * Math.Sin(radians);
            offsetLeft = along * Math.Cos(radians);
            offsetTop += across * Math.Cos(radians);
            offsetLeft += across * Math.Sin(radians);
        }
        if (normalized < -180 && normalized >= -270)
        {
            double along = -1.0 * (width * Math.Cos(radians)) + height * Math.Sin(radians);
            double across = -1.0 * height * Math.Cos(radians);
            offsetTop = -1.0 * along * Math.Sin(radians);
            offsetLeft = along * Math.Cos(radians);
            offsetTop += across * Math.Cos(radians);
            offsetLeft += across * Math.Sin(radians);
        }
        // Offsets are rounded to whole pixels before formatting.
        string translate = ((int)Math.Round(offsetLeft, 0)).ToString() + "px, " + ((int)Math.Round(offsetTop, 0)).ToString() + "px";
        style += "transform-origin:0px 0px;transform:rotate(" + angle + "deg) translate(" + translate + ");";
        style = style + "-webkit-transform-origin:0px 0px;-webkit-transform:rotate(" + angle + "deg) translate(" + translate + ");";
        style = style + "-moz-transform-origin:0px 0px;-moz-transform:rotate(" + angle + "deg) translate(" + translate + ");";
        style = style + "-o-transform-origin:0px 0px;-o-transform:rotate(" + angle + "deg) translate(" + translate + ");";
        // The filter matrix uses the original angle, rounded to 12 decimals so near-zero terms
        // print as 0.
        double m11 = Math.Round(Math.Cos(originalRadians), 12);
        double m12 = -1.0 * Math.Round(Math.Sin(originalRadians), 12);
        double m21 = Math.Round(Math.Sin(originalRadians), 12);
        double m22 = Math.Round(Math.Cos(originalRadians), 12);
        CultureInfo invariantCulture = CultureInfo.InvariantCulture;
        style = style + "filter:progid:DXImageTransform.Microsoft.Matrix(M11=" + m11.ToString(invariantCulture) + ", M12=" + m12.ToString(invariantCulture) + ", M21=" + m21.ToString(invariantCulture) + ", M22=" + m22.ToString(invariantCulture) + ", sizingMethod='auto expand');";
        return style;
    }

    private string BuildTextTransformStyle(Matrix2 start, TextSegment segment, Matrix2 end)
    {
        // Returns opacity and rotation CSS for a run from start to end. The angle comes from the
        // font matrix after scaling and combining with start, and the width is the scaled distance
        // between the two origins. Returns an empty string when the font or its agku matrix is
        // missing.
        PdfFont font = segment.bicd;
        if (font == null)
        {
            return string.Empty;
        }
        if (segment.bicd.agku == null)
        {
            return string.Empty;
        }
        Matrix2 fontMatrix = segment.bicd.agku.afvd();
        // The font matrix is enlarged ×100 for Type3 fonts whose bidl lies between 1 and 160, and
        // ×1000 whenever bidl exceeds 160, before agfu and agfr are applied.
        if (segment.bicd.bidl > 1.0 && segment.bicd.bidl < 160.0 && segment.bicd.Type == FontType.Type3)
        {
            fontMatrix[0, 0] *= 100.0;
            fontMatrix[1, 1] *= 100.0;
        }
        else if (segment.bicd.bidl > 160.0)
        {
            fontMatrix[0, 0] *= 1000.0;
            fontMatrix[1, 1] *= 1000.0;
        }
        fontMatrix[0, 0] *= segment.bicb.agfu * (segment.bicb.agfr / 100.0);
        fontMatrix[1, 1] *= segment.bicb.agfu;
        fontMatrix *= start.afvd();
        double height = ahdu(segment);
        double dx = (end[2, 0] - start[2, 0]) * (double)ScaleX;
        double dy = (end[2, 1] - start[2, 1]) * (double)agwe;
        // With dx of 30 and dy of 40 pixels, the width is 50.
        double width = Math.Sqrt(Math.Pow(dx, 2.0) + Math.Pow(dy, 2.0));
        int angle = fontMatrix.bibd;
        // When agfo equals 3.0, the text keeps its place in the layout but is fully transparent.
        string opacity = (segment.bicb.agfo != 3.0) ? string.Empty : "opacity:0;filter:alpha(opacity=0);";
        return opacity + BuildRotationStyle(angle, width, height);
    }

    public static string BuildStylesheet(string extraStyles)
    {
        // The interpolated braces hold constant z-index values that match the layer constants,
        // with .annotation2 popups at 7, between annotations and controls. extraStyles is appended
        // unchanged before </style> when it is not empty.
        return $"<style>\r\n" +
            $".page {{ background-color:white; position:relative; z-index:{0}; }}\r\n" +
            $".vector {{ position:absolute; z-index:{1}; }}\r\n" +
            $".image {{ position:absolute; z-index:{2}; }}\r\n" +
            $".text {{ position:absolute; z-index:{3}; opacity:inherit; white-space:nowrap; }}\r\n" +
            $".annotation {{ position:absolute; z-index:{5}; }}\r\n" +
            $".control {{ position:absolute; z-index:{10}; }}\r\n" +
            $".annotation2 {{ position:absolute; z-index:{7}; }}\r\n" +
            $".dummyimg {{ vertical-align: top; border: none; }}\r\n" +
            $"{(!string.IsNullOrEmpty(extraStyles) ? extraStyles : string.Empty)}\r\n</style>";
    }
}
