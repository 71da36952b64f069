/*
 * Finds which PDF streams to flag and writes a rewritten document in which those flags are
 * applied. Process sets up one flag per stream and marks streams page by page with MarkPageImages.
 * It then calls Rebuild, which passes every stream and its flag to PdfRewriter and reloads the
 * result as the current document. RenderPages offers another way to set flags, from rendered page
 * image data, but Process does not call it. OnWatermark is raised as a progress tick during the
 * scans and the rewrite.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

internal class ImageCompactor : System.IDisposable
{
    public delegate void ProgressCallback();
    public ProgressCallback OnWatermark;
    private PdfDocument m_pdfFile;
    /// <summary>
    /// Indexed by position in Streams, not by object number; MarkPageImages and RenderPages only
    /// ever set entries to true, and Rebuild hands the array to WriteDocument.
    /// </summary>
    private bool[] remAlphaObjIdx;
    public ImageCompactor(PdfDocument pdfFile)
    {
        this.m_pdfFile = pdfFile;
    }

    public void Dispose()
    {
        // Only the callback is cleared; the PdfDocument is not disposed here.
        OnWatermark = null;
    }

    protected void InitializePageFlags()
    {
        remAlphaObjIdx = null;
        // One flag per object, indexed like Streams. Objects added after this call have no
        // flag.
        remAlphaObjIdx = new bool[m_pdfFile.Streams.Count];
        for (int i = 0; i < remAlphaObjIdx.Length; i++)
        {
            remAlphaObjIdx[i] = false;
        }
    }

    public void MarkPageImages(PageNode pdfPage)
    {
        PdfPageRenderer PdfSharpDevice = new PdfPageRenderer(pdfPage.ObjectNumber, m_pdfFile, PdfUtil.ImageType.png);
        PdfSharpDevice.ParseContent(false);
        var arrLookingObj = PdfSharpDevice.ContentItems;

        var arrIDs = new List<int>();

        for (int i = 0; i < m_pdfFile.Streams.Count; i++)
        {

            // Fires on every tenth stream, so 25 streams give ticks at i = 0, 10 and 20.
            if (i % 10 == 0 && OnWatermark != null)
                OnWatermark();

            bool needFind = false;
            var curObj = m_pdfFile.Streams[i];
            int curID = -1;
            // Mask targets are collected across all streams and applied in the second pass; a
            // stream can add up to three ids, and duplicates are harmless because only membership
            // is tested.
            if (curObj.Dictionary["/Mask"] != null && PdfUtil.TryParseReference(curObj.Dictionary["/Mask"], out curID))
            {
                arrIDs.Add(curID);
            }
            if (curObj.Dictionary["/ImageMask"] != null && PdfUtil.TryParseReference(curObj.Dictionary["/ImageMask"], out curID))
            {
                arrIDs.Add(curID);
            }
            if (curObj.Dictionary["/SMask"] != null && PdfUtil.TryParseReference(curObj.Dictionary["/SMask"], out curID))
            {
                arrIDs.Add(curID);
            }

            // Apart from comparing index with this stream's Generation, the test ignores the
            // stream, so any item with UsedForText set flags every stream.
            foreach (TextSegment img in arrLookingObj)
            {
                if ((img.IsText && !img.IsFloating && (img.index == -1 || img.index == curObj.Generation))
                    || img.UsedForText)
                {
                    needFind = true;
                    break;
                }
            }
            if (needFind)
                remAlphaObjIdx[i] = true;
        }

        // mark objects referenced as masks
        for (int i = 0; i < m_pdfFile.Streams.Count; i++)
        {
            var curObj = m_pdfFile.Streams[i];
            // Streams are matched to mask references by Generation, the same number compared with
            // content item indexes above.
            if (arrIDs.IndexOf(curObj.Generation) < 0)
                continue; // no such resource
            remAlphaObjIdx[i] = true;
        }

    }
    public void RenderPages(PageNode pdfPage)
    {

        PdfPageRenderer[] ar_pdfSharpDevice = PdfPageRenderer.CreateForAllPages(m_pdfFile, PdfUtil.ImageType.png);

        foreach (PdfPageRenderer PdfSharpDevice in ar_pdfSharpDevice)
        {
            int wd, hg;
            wd = (int)System.Math.Round(PdfSharpDevice.RotatedWidth);
            hg = (int)System.Math.Round(PdfSharpDevice.RotatedHeight);
            Bitmap BMP = new Bitmap(wd, hg, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Graphics _target = Graphics.FromImage(BMP);
            try
            {
                PdfSharpDevice.SkipImages = true;
                PdfSharpDevice.HasSoftMask = true;
                PdfSharpDevice.HasBlendMode = true;
                // Zoom is set to the rounded pixel width of the rotated page.
                PdfSharpDevice.Zoom = wd;
                PdfSharpDevice.RenderPage(ref _target, ref BMP);
            }
            finally
            {
                // The Graphics object is released even when RenderPage throws.
                _target.Dispose();
            }
        }

        for (int i = 0; i < m_pdfFile.Streams.Count; i++)
        {

            if (i % 10 == 0 && OnWatermark != null)
                OnWatermark();

            var curObj = m_pdfFile.Streams[i];
            var findkey = new ObjectRef(curObj.Generation, 0);
            // Pages are searched from last to first, and the first one that lists this image
            // decides alone: if page 3 has it with a non-white alpha, earlier pages are never
            // checked.
            int endPg = m_pdfFile.m_pageImages.Count - 1;
            while (endPg >= 0)
            {
                if (m_pdfFile.m_pageImages[endPg].images.ContainsKey(findkey))
                {
                    if (!m_pdfFile.m_pageImages[endPg].imageParameters[m_pdfFile.m_pageImages[endPg].images[findkey]].isFullWhiteAlpha)
                        break;
                    remAlphaObjIdx[i] = true;
                    break;
                }
                endPg--;
            }
        }
    }

    public void Process()
    {
        // Must run first, because both marking methods index remAlphaObjIdx, which is null until
        // this call.
        InitializePageFlags();
        for (int i = 0; i < m_pdfFile.Pages.Count; i++)
        {
            PageNode pdfPage = m_pdfFile.Pages[i];
            MarkPageImages(pdfPage);
        }
        Rebuild();
    }

    public void SaveTo(Stream outStream)
    {

        // Rewound because the stream's position is wherever the last read or write left it.
        m_pdfFile.InputStream.Seek(0, SeekOrigin.Begin);
        PdfUtil.CopyStream(m_pdfFile.InputStream, outStream);
    }
    public void Rebuild()
    {
        try
        {
            MemoryStream resPdfMs = new MemoryStream();
            using (var ad = new PdfRewriter(m_pdfFile, resPdfMs))
            {
                ad.Progress = CallDetectEvent_WM_FOUND;
                ad.WriteDocument(m_pdfFile.Streams, remAlphaObjIdx);
            }
            // From here on, SaveTo copies the rewritten bytes, but remAlphaObjIdx is still sized
            // for the old stream list.
            m_pdfFile.InputStream = null;
            m_pdfFile = null;
            m_pdfFile = new PdfDocument(resPdfMs);
        }
        catch (CancelledException)
        {
            throw;
        }
        catch (System.Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Given to the rewriter as its Progress handler, so rewrite steps raise the same OnWatermark
    /// ticks.
    /// </summary>
    private void CallDetectEvent_WM_FOUND()
    {
        if (OnWatermark != null)
        {
            OnWatermark();
        }
    }
}
