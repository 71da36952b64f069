// Stand-in for the native library loader of the Tesseract OCR wrapper (outside code that no served package
// provides). On Windows the callers unpack their own Tesseract and Leptonica DLLs from embedded resources into a
// temporary folder and point CustomSearchPath at it. This stand-in loads nothing from there: its P/Invoke
// declarations name Debian's system libraries (libtesseract.so.5, liblept.so.5), which the dynamic linker finds,
// so the path is only kept.
namespace InteropDotNet
{
    public sealed class LibraryLoader
    {
        private static readonly LibraryLoader instance = new LibraryLoader();

        private LibraryLoader()
        {
        }

        public static LibraryLoader Instance
        {
            get { return instance; }
        }

        /// <summary>Folder where the callers put native libraries; kept, not used for loading (see above).</summary>
        public string CustomSearchPath { get; set; }
    }
}
