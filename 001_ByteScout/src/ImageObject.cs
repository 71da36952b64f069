using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Represents PDF page.
/// </summary>
internal class ImageObject : BlockLayout
{

    /// <summary>
    /// Creates the object for the page with the given object number.
    /// </summary>
    public static ImageObject ForObjectNumber(int pageNum, PdfDocument PdfFile)
    {
        return new ImageObject(pageNum, PdfFile);
    }

    /// <summary>
    /// Create array that represents all pages.
    /// </summary>
    /// <param name="PdfFile"></param>
    /// <returns></returns>
    public static ImageObject[] CreateAll(PdfDocument PdfFile)
    {
        var listRet = new List<ImageObject>();
        for (int i = 0; i < PdfFile.Pages.Count; i++)
        {
            PageNode pdfPage = PdfFile.Pages[i];
            ImageObject tpage;
            // A page with no object number is matched by its dictionary instead.
            if (pdfPage.ObjectNumber == -1 && pdfPage.Dictionary != null)
                tpage = new ImageObject(pdfPage.Dictionary, PdfFile);
            else
                tpage = new ImageObject(pdfPage.ObjectNumber, PdfFile);
            // Every page object built here is set to a scale of 1.
            tpage.Scale = 1d;
            listRet.Add(tpage);

        }
        return listRet.ToArray();
    }

    /// <summary>
    /// Create class for the page with the given object number.
    /// </summary>
    /// <param name="object_number">Object number of the page.</param>
    /// <param name="pdfFile">PdfDocument with all pdf objects.</param>
    protected ImageObject(int object_number, PdfDocument pdfFile)
        : base(object_number, pdfFile)
    {
        Searchable = false;
        for (int i = 0; i < pdfFile.Pages.Count; i++)
        {
            if (pdfFile.Pages[i].ObjectNumber == object_number)
            {
                // ContextId is the page's position in m_pdfPages. It is left unset when no page
                // has this object number.
                ContextId = i;
                break;
            }
        }
        TrimOutput = true;
        GroupMode = Interpolation.None;
    }

    private ImageObject(PdfDictionary pageDict, PdfDocument pdfFile)
        : base(pageDict, pdfFile)
    {
        ContextId = -1;
        for (int i = 0; i < pdfFile.Pages.Count; i++)
        {
            // Pages are matched by hash code, so two dictionaries with equal hashes take the first
            // index. ContextId stays -1 when none match.
            if (pdfFile.Pages[i].Dictionary.GetHashCode() == pageDict.GetHashCode())
            {
                ContextId = i;
                break;
            }
        }
        TrimOutput = true;
        GroupMode = Interpolation.None;
    }

    public virtual string GetContent()
    {
        var sb = new StringBuilder();

        bool hadText = HasText();
        string rest = null;
        if (hadText)
        {
            rest = RenderContent();
            sb.Append(rest);
            // A line break is added only after non-empty text that IsLineBreak rejects, so the two
            // parts do not run together.
            if (rest.Length > 0 && !PdfUtil.EndsWithNewLine(rest))
                sb.Append("\r\n");
        }

        // With PreserveOrder, markup replaces the plain joined lines.
        if (PreserveOrder)
            rest = BuildMarkup();
        else
            rest = JoinText(CollectLines(AlternateOrder, AllowOverflow, false));
        sb.Append(rest);
        // The trailing line break is added only when the page had text to begin with.
        if (hadText && rest.Length > 0 && !PdfUtil.EndsWithNewLine(rest))
            sb.Append("\r\n");
        return sb.ToString();
    }

    /// <summary>
    /// Tells whether the page has annotations (form fields among them), whose text RenderContent
    /// puts before the page text.
    /// </summary>
    private bool HasText()
    {
        return Annotations != null && Annotations.Length > 0;
    }

    /// <summary>
    /// Rebuilds the page's lines with the given flags (RefreshAppearance caches them in
    /// PreviousOutput) and returns copies, so joining runs does not change the stored output.
    /// </summary>
    private List<TextSegment> CollectLines(bool includeText, bool includeImages, bool includeVectors)
    {
        RefreshAppearance(includeText, includeImages, includeVectors);
        List<TextSegment> lines = new List<TextSegment>();
        foreach (TextSegment segment in PreviousOutput)
            lines.Add(segment.Duplicate());
        return lines;
    }
}
