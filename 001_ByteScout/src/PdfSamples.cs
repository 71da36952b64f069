/*
 * Sample routines that build PDF content by writing drawing and text operators straight to a page
 * canvas. The first copies pages into a target and outlines each text run found on the source
 * pages with a randomly coloured rectangle. The other two each create a one-page Letter document,
 * write text inside a BeginText/EndText pair, save it, and may launch the file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal class PdfSamples
{
    /// <summary>
    /// The first loop appends every source page to the target, and the second loop then reads
    /// target.Pages[i] as the copy of source page i. That pairing holds only if the target starts
    /// with no pages.
    /// </summary>
    public static void CopyWithRandomColors(PdfDocument2 source, PdfDocument2 target)
    {
        // The seed is fixed, so the same colour sequence comes out on every run. Next(255) yields
        // 0 to 254 for each channel.
        var random = new System.Random(255);
        for (int i = 0; i < source.Pages.Count; i++)
        {
            target.Pages.Add(source.Pages[i]);
        }
        for (int i = 0; i < source.Pages.Count; i++)
        {
            var array = new List<TextRun>();
            // Text runs are collected starting from the identity matrix {1,0,0,1,0,0}, using one
            // page property looked up by key and the page's resources.
            PathRenderer.CollectTextRuns(array, new float[6] { 1f, 0f, 0f, 1f, 0f, 0f }, source.Pages[i].GetProperties()[ResourceStrings.DecodeString("", 62159)], source.Pages[i].Resources);
            for (int j = 0; j < array.Count; j++)
            {
                // The rectangle's y value is flipped against the page height. For a height of 792
                // and a run at Y 100 with Height 12, it is 792 − 112 = 680. The width is the run's
                // font size, and the height is 1.2 times the run's height.
                target.Pages[i].Renderer.StrokeRect(new PathShape2(new RgbColor((byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255)), 0.01f), array[j].Position.X, source.Pages[i].Renderer.Height - (array[j].Position.Y + array[j].Height), array[j].FontSize, array[j].Height * 1.2f);
            }
        }
    }
    public static void BuildSampleDocument()
    {
        var document = new PdfDocument2()
        {
            Pages =
            {
                new Annotation(PageSize.Letter)
            }
        };
        PdfCanvas canvas = document.Pages[0].Renderer;
        var font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
        new PdfFont2(Bytescout.PDF.StandardFonts.CourierBold, 6f);
        string sampleText = ResourceStrings.DecodeString("", 59737);
        // The text is registered with the font backend before the font resource is written and
        // before it is converted to glyphs below.
        font.Backend.RegisterText(sampleText);
        font.WriteFontResource(canvas.ContentStream, canvas.Resources);
        // This matrix flips the y axis and shifts it by the page height, which puts the origin at
        // the top-left with y growing downward.
        canvas.WriteOperator(new ConcatMatrix(1f, 0f, 0f, -1f, 0f, canvas.Height));
        canvas.WriteOperator(default(BeginText));
        // The text matrix flips y again so glyphs are not mirrored under the flipped page matrix.
        // It places the first baseline one line height below the top.
        canvas.WriteOperator(new SetTextMatrix(1f, 0f, 0f, -1f, 0f, font.GetLineHeight()));
        font.GetCharWidth(' ');
        font.WriteFontResource(canvas.ContentStream, canvas.Resources);
        canvas.WriteOperator(new SetTextLeading(font.GetLineHeight()));
        canvas.WriteOperator(new ShowTextObject(font.Backend.ToGlyphs(sampleText)));
        canvas.WriteOperator(new EndText());
        canvas.WriteOperator(new LineWidth(0.001f));
        // Each pair draws a vertical line across the full page at the x position equal to the
        // measured width of a string. Under the flipped matrix, canvas.Height is the bottom edge
        // and 0 is the top.
        canvas.WriteOperator(new MoveTo(font.MeasureWidth(ResourceStrings.DecodeString("", 57507)), canvas.Height));
        canvas.WriteOperator(new LineTo(font.MeasureWidth(ResourceStrings.DecodeString("", 57507)), 0f));
        canvas.WriteOperator(default(FillStroke));
        canvas.WriteOperator(new MoveTo(font.MeasureWidth(ResourceStrings.DecodeString("", 58865)), canvas.Height));
        canvas.WriteOperator(new LineTo(font.MeasureWidth(ResourceStrings.DecodeString("", 58865)), 0f));
        canvas.WriteOperator(default(FillStroke));
        canvas.WriteOperator(new MoveTo(font.MeasureWidth(ResourceStrings.DecodeString("", 59735)), canvas.Height));
        canvas.WriteOperator(new LineTo(font.MeasureWidth(ResourceStrings.DecodeString("", 59735)), 0f));
        canvas.WriteOperator(default(FillStroke));
        canvas.WriteOperator(new MoveTo(font.MeasureWidth(ResourceStrings.DecodeString("", 57821)), canvas.Height));
        canvas.WriteOperator(new LineTo(font.MeasureWidth(ResourceStrings.DecodeString("", 57821)), 0f));
        canvas.WriteOperator(default(FillStroke));
        string fileName = ResourceStrings.DecodeString("", 59300);
        document.Save(fileName);
        Process.Start(fileName);
    }

    /// <summary>
    /// The file name is basePath with a decoded suffix appended and no separator inserted.
    /// </summary>
    public static void SaveReport(string basePath, bool openAfterSave)
    {
        var document = new PdfDocument2()
        {
            Pages =
            {
                new Annotation(PageSize.Letter)
            }
        };
        PdfCanvas canvas = document.Pages[0].Renderer;
        var font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
        string sampleText = ResourceStrings.DecodeString("", 61650);
        canvas.WriteOperator(default(BeginText));
        font.WriteFontResource(canvas.ContentStream, canvas.Resources);
        // These three text-position moves add up. The first shifts the line start by (100, −100),
        // NextLine advances by the current leading, and the last moves down one font line height.
        canvas.WriteOperator(new MoveTextPositionAndSetLeading(100f, -100f));
        canvas.WriteOperator(default(NextLine));
        canvas.WriteOperator(new MoveTextPosition(0f, -font.GetLineHeight()));
        font.Backend.RegisterText(sampleText);
        canvas.WriteOperator(new ShowTextObject(font.Backend.ToGlyphs(sampleText)));
        canvas.WriteOperator(new EndText());
        string fileName = basePath + ResourceStrings.DecodeString("", 58195);
        document.Save(fileName);
        if (openAfterSave)
        {
            Process.Start(fileName);
        }
    }
}
