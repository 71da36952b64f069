// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): the leading
// fields of FreeType's public records (freetype.h, ftglyph.h, ftimage.h of libfreetype6 2.12), laid out as the
// C compiler lays them out on Linux (LP64), so that the stand-in can read them from the native memory.
using System;
using System.Runtime.InteropServices;

namespace SharpFont.Interop
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct FaceRec
    {
        internal IntPtr num_faces;
        internal IntPtr face_index;
        internal IntPtr face_flags;
        internal IntPtr style_flags;
        internal IntPtr num_glyphs;
        internal IntPtr family_name;
        internal IntPtr style_name;
        internal int num_fixed_sizes;
        internal IntPtr available_sizes;
        internal int num_charmaps;
        internal IntPtr charmaps;
        internal IntPtr generic_data;
        internal IntPtr generic_finalizer;
        internal BBox bbox;
        internal ushort units_per_EM;
        internal short ascender;
        internal short descender;
        internal short height;
        internal short max_advance_width;
        internal short max_advance_height;
        internal short underline_position;
        internal short underline_thickness;
        internal IntPtr glyph;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct GlyphMetricsRec
    {
        internal IntPtr width;
        internal IntPtr height;
        internal IntPtr horiBearingX;
        internal IntPtr horiBearingY;
        internal IntPtr horiAdvance;
        internal IntPtr vertBearingX;
        internal IntPtr vertBearingY;
        internal IntPtr vertAdvance;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct BitmapRec
    {
        internal uint rows;
        internal uint width;
        internal int pitch;
        internal IntPtr buffer;
        internal ushort num_grays;
        internal byte pixel_mode;
        internal byte palette_mode;
        internal IntPtr palette;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct OutlineRec
    {
        internal short n_contours;
        internal short n_points;
        internal IntPtr points;
        internal IntPtr tags;
        internal IntPtr contours;
        internal int flags;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct GlyphSlotRec
    {
        internal IntPtr library;
        internal IntPtr face;
        internal IntPtr next;
        internal uint glyph_index;
        internal IntPtr generic_data;
        internal IntPtr generic_finalizer;
        internal GlyphMetricsRec metrics;
        internal IntPtr linearHoriAdvance;
        internal IntPtr linearVertAdvance;
        internal IntPtr advance_x;
        internal IntPtr advance_y;
        internal int format;
        internal BitmapRec bitmap;
        internal int bitmap_left;
        internal int bitmap_top;
        internal OutlineRec outline;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct GlyphRec
    {
        internal IntPtr library;
        internal IntPtr clazz;
        internal int format;
        internal IntPtr advance_x;
        internal IntPtr advance_y;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct BitmapGlyphRec
    {
        internal GlyphRec root;
        internal int left;
        internal int top;
        internal BitmapRec bitmap;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct OutlineFuncsRec
    {
        internal IntPtr move_to;
        internal IntPtr line_to;
        internal IntPtr conic_to;
        internal IntPtr cubic_to;
        internal int shift;
        internal IntPtr delta;
    }
}
