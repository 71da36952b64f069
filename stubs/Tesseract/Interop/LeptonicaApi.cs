// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): the functions of
// Debian's Leptonica (liblept5, pulled in by libtesseract5) that the stand-in uses to hand images to Tesseract.
using System;
using System.Runtime.InteropServices;

namespace Tesseract.Interop
{
    internal static class LeptonicaApi
    {
        // Loaded from the system by the dynamic linker (Debian package liblept5).
        private const string LibraryName = "liblept.so.5";

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr pixCreate(int width, int height, int depth);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr pixRead(byte[] filename);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void pixDestroy(ref IntPtr pix);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr pixGetData(IntPtr pix);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int pixGetWpl(IntPtr pix);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int pixSetResolution(IntPtr pix, int xres, int yres);
    }
}
