// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): the functions of
// Debian's libfreetype6 that the stand-in hands its work on to. FT_Long, FT_Pos, FT_Fixed and FT_F26Dot6 are C
// longs, pointer-sized on Linux (LP64), so they are passed as IntPtr; FT_ULong as UIntPtr; FT_Bool is a byte.
using System;
using System.Runtime.InteropServices;

namespace SharpFont.Interop
{
    internal static class FT
    {
        // Loaded from the system by the dynamic linker (Debian package libfreetype6).
        private const string LibraryName = "libfreetype.so.6";

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Init_FreeType(out IntPtr library);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Done_FreeType(IntPtr library);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_New_Face(IntPtr library, byte[] filepathname, IntPtr faceIndex, out IntPtr face);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_New_Memory_Face(IntPtr library, IntPtr fileBase, IntPtr fileSize, IntPtr faceIndex, out IntPtr face);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Done_Face(IntPtr face);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Set_Char_Size(IntPtr face, IntPtr charWidth, IntPtr charHeight, uint horzResolution, uint vertResolution);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Set_Charmap(IntPtr face, IntPtr charmap);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Load_Glyph(IntPtr face, uint glyphIndex, int loadFlags);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint FT_Get_Name_Index(IntPtr face, byte[] glyphName);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint FT_Get_Char_Index(IntPtr face, UIntPtr charcode);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern UIntPtr FT_Get_First_Char(IntPtr face, out uint glyphIndex);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern UIntPtr FT_Get_Next_Char(IntPtr face, UIntPtr charCode, out uint glyphIndex);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Get_Glyph(IntPtr slot, out IntPtr glyph);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void FT_Done_Glyph(IntPtr glyph);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Glyph_Transform(IntPtr glyph, ref FTMatrix matrix, ref FTVector delta);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Glyph_To_Bitmap(ref IntPtr glyph, int renderMode, ref FTVector26Dot6 origin, byte destroy);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Glyph_Stroke(ref IntPtr glyph, IntPtr stroker, byte destroy);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Glyph_StrokeBorder(ref IntPtr glyph, IntPtr stroker, byte inside, byte destroy);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Stroker_New(IntPtr library, out IntPtr stroker);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void FT_Stroker_Set(IntPtr stroker, IntPtr radius, int lineCap, int lineJoin, IntPtr miterLimit);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void FT_Stroker_Done(IntPtr stroker);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Outline_Get_BBox(IntPtr outline, out BBox bbox);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void FT_Outline_Transform(IntPtr outline, ref FTMatrix matrix);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void FT_Outline_Translate(IntPtr outline, IntPtr xOffset, IntPtr yOffset);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Outline_Decompose(IntPtr outline, ref OutlineFuncsRec funcInterface, IntPtr user);

        internal static IntPtr Long(long value)
        {
            return new IntPtr(value);
        }
    }
}
