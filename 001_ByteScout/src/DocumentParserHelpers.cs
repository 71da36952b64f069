using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ByteScout.DocumentParser;
using BitMiracle.LibTiff.Classic;

/// <summary>
/// Extraction class
/// </summary>
class StreamDecryptor : IDisposable
{
    /// <summary>
    /// Password event handler
    /// </summary>
    private DocumentParser.PasswordEventHandler _passwordEventHandler;

    /// <summary>
    /// Opened PDF
    /// </summary>
    private PdfDocument2 _pdf;

    /// <summary>
    /// Opened document w docjector
    /// </summary>
    private Tiff _document;

    private int _pageCount = 1;

    /// <summary>
    /// ctor
    /// </summary>
    public StreamDecryptor(DocumentParser.PasswordEventHandler pwHandler)
    {
        this._passwordEventHandler = pwHandler;
    }

    /// <summary>
    /// Disposes used resources and destroys everything
    /// </summary>
    public void Dispose()
    {
        this._passwordEventHandler = null;
        CloseSource();
    }

    /// <summary>
    /// Opens document to be portioned
    /// </summary>
    private void OpenSource(Stream stream)
    {
        // skip back, to the beginning of the file stream!
        long source_position = stream.Position;
        byte[] bytes = new byte[4];
        {
            int count = stream.Read(bytes, 0, 4);
        }
        // skip back, to the beginning of the file stream!
        stream.Position = source_position;

        string header = Encoding.ASCII.GetString(bytes);

        bool is_pdf = (header == "%PDF");
        bool is_docx = (header == "PK\x3\x4" || header == "PK\x5\x6");

        if (is_pdf)
        {
            // Open PDF and apply optional password
            try
            {
                _pdf = new PdfDocument2(stream);
            }
            catch (EncryptionException)
            {
                if (this._passwordEventHandler != null)
                {
                    string password;
                    _passwordEventHandler(this, out password);
                    _pdf = new PdfDocument2(stream, password);
                }
            }
            catch (StreamException)
            {
                throw new ParserDamagedDocumentException("PDF document is damaged");
            }

            // if still no pdf then the password was wrong
            if (_pdf == null)
            {
                throw new ParserInvalidPasswordException("Invalid PDF password");
            }
            _pageCount = _pdf.Pages.Count;
        }
        else if (is_docx)
        {
            this._document = Tiff.ClientOpen("", "", stream, new EmptyStreamAdapter());
            this._pageCount = this._document.NumberOfDirectories();
        }
        else
        {
            throw new ParserDamagedDocumentException("Source file is damaged or unsupported format");
        }
    }

    /// <summary>
    /// Closes and clears all used streams
    /// </summary>
    private void CloseSource()
    {
        if (_pdf != null)
        {
            _pdf.Dispose();
        }

        _pdf = null;

        if (_document != null)
        {
            _document.Dispose();
        }
        _document = null;
    }

    /// <summary>
    /// Returns portion of source document, with selected pages
    /// </summary>
    internal Stream CreatePortion(Stream stream, int fromPage, int toPage)
    {
        // automatically open pdf
        OpenSource(stream);

        // Pages to include in the extraction
        List<int> pages = new List<int>();

        // Add page numbers to pages list
        if (fromPage < 0)
        {
            fromPage = 0;
        }

        // make sure max is present in the document
        if (toPage < 0 || toPage > _pageCount - 1)
        {
            toPage = _pageCount - 1;
        }

        if (fromPage > toPage)
        {
            throw new ParserException("No pages to extract");
        }

        for (int i = fromPage; i <= toPage; i++)
        {
            pages.Add(i);
        }

        return SaveAs(pages);
    }

    /// <summary>
    /// Create portion
    /// </summary>
    internal Stream CreatePortion(Stream stream, string pagesCsv)
    {
        // just automatically open pdf
        OpenSource(stream);

        return SaveAs(Utilities.ParseRanges(pagesCsv, _pageCount));
    }

    /// <summary>
    /// Create portion
    /// </summary>
    internal Stream CreatePortion(Stream stream, IList<int> pages)
    {
        // just automatically open pdf
        OpenSource(stream);

        return SaveAs(pages);
    }

    /// <summary>
    /// Saves only specified pages of the source document
    /// </summary>
    private Stream SaveAs(IList<int> pages)
    {
        MemoryStream extractedStream = new MemoryStream();

        // Remove unnecessary pages from pdf document
        // and save clean PDF to stream
        if (_pdf != null)
        {
            for (int i = _pageCount - 1; i >= 0; i--)
            {
                if (!pages.Contains(i))
                {
                    _pdf.Pages.RemoveAt(i);
                }
            }

            _pdf.Save(extractedStream);
        }
        else
        {
            RenderState2 state = new RenderState2();

            using (Tiff writer = Tiff.ClientOpen("", "", extractedStream, new EmptyStreamAdapter()))
            {
                for (int i = 0; i < _pageCount; i++)
                {
                    if (pages.Contains(i))
                    {
                        state.Shape = Shape.None;
                        state.Width = state.DefaultWidth;
                        state.Height = state.DefaultHeight;
                        state.Direction = Direction.None;
                        state.Rotation = 0;
                        state.Left = -1;
                        state.Top = -1;
                        state.Scale = state.DefaultScale;
                        _document.SetDirectory((short)i);
                        state.CopyPage(_document, writer);
                        writer.WriteDirectory();
                    }
                }

                extractedStream.Flush();
            }
        }

        // closing the rest
        CloseSource();

        return extractedStream;
    }

}
