using System;
using System.Collections.Generic;
using System.IO;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Makes the document the parser reads: a range or a list of pages of the input, or the
    /// input opened with its password, written to a new stream. The password is asked through
    /// the parser's handler when the input turns out to be encrypted.
    /// </summary>
    internal class PageExtractor : IDisposable
    {
        private readonly DocumentParser.PasswordEventHandler passwordHandler;
        private PdfDocument2 document;

        internal PageExtractor(DocumentParser.PasswordEventHandler passwordHandler)
        {
            this.passwordHandler = passwordHandler;
        }

        /// <summary>
        /// Pages from index up to endPage (exclusive; -1 to the end), as ParseDocumentPageRange passes them.
        /// </summary>
        internal Stream Create(Stream input, int index, int endPage)
        {
            Open(input, null);
            MemoryStream output = new MemoryStream();
            document.SavePages(output, index, (endPage == -1 ? document.Pages.Count : endPage) - index);
            output.Position = 0;
            return output;
        }

        internal Stream Create(Stream input, string password)
        {
            Open(input, password);
            MemoryStream output = new MemoryStream();
            document.Save(output);
            output.Position = 0;
            return output;
        }

        internal Stream Create(Stream input, IList<int> pageIndexes)
        {
            Open(input, null);
            using (PdfDocument2 subset = new PdfDocument2())
            {
                foreach (int pageIndex in pageIndexes)
                {
                    subset.Pages.Add(document.Pages[pageIndex]);
                }
                MemoryStream output = new MemoryStream();
                subset.Save(output);
                output.Position = 0;
                return output;
            }
        }

        private void Open(Stream input, string password)
        {
            if (password != null)
            {
                document = new PdfDocument2(input, password);
                return;
            }
            long startPosition = input.Position;
            try
            {
                document = new PdfDocument2(input);
            }
            catch (EncryptionException)
            {
                if (passwordHandler == null)
                {
                    throw;
                }
                string requestedPassword;
                passwordHandler(this, out requestedPassword);
                input.Position = startPosition;
                document = new PdfDocument2(input, requestedPassword);
            }
        }

        public void Dispose()
        {
            if (document != null)
            {
                document.Dispose();
                document = null;
            }
        }
    }
}
