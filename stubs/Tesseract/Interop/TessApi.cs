// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): the functions of the
// C API of Debian's libtesseract5 (tesseract/capi.h) that the stand-in hands its work on to.
using System;
using System.Runtime.InteropServices;

namespace Tesseract.Interop
{
    internal static class TessApi
    {
        // Loaded from the system by the dynamic linker (Debian package libtesseract5).
        private const string LibraryName = "libtesseract.so.5";

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr TessBaseAPICreate();

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void TessBaseAPIDelete(IntPtr handle);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int TessBaseAPIInit2(IntPtr handle, byte[] datapath, byte[] language, int oem);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void TessBaseAPIEnd(IntPtr handle);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int TessBaseAPISetDebugVariable(IntPtr handle, byte[] name, byte[] value);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void TessBaseAPISetPageSegMode(IntPtr handle, int mode);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void TessBaseAPISetImage2(IntPtr handle, IntPtr pix);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int TessBaseAPIRecognize(IntPtr handle, IntPtr monitor);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr TessBaseAPIGetIterator(IntPtr handle);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr TessBaseAPIAnalyseLayout(IntPtr handle);

        // The script name comes back as a pointer into the engine's own character set tables; it is not read.
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int TessBaseAPIDetectOrientationScript(IntPtr handle, out int orientDeg, out float orientConf, out IntPtr scriptName, out float scriptConf);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void TessBaseAPIClear(IntPtr handle);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void TessDeleteText(IntPtr text);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void TessPageIteratorDelete(IntPtr handle);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int TessPageIteratorBoundingBox(IntPtr handle, int level, out int left, out int top, out int right, out int bottom);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void TessPageIteratorOrientation(IntPtr handle, out int orientation, out int writingDirection, out int textlineOrder, out float deskewAngle);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void TessResultIteratorDelete(IntPtr handle);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr TessResultIteratorGetPageIterator(IntPtr handle);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int TessResultIteratorNext(IntPtr handle, int level);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr TessResultIteratorGetUTF8Text(IntPtr handle, int level);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern float TessResultIteratorConfidence(IntPtr handle, int level);
    }
}
