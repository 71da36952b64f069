// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): a glyph image
// (FT_Glyph) of its own, taken from a glyph slot, that can be stroked, transformed and turned into a bitmap.
using System;
using System.Runtime.InteropServices;
using SharpFont.Interop;

namespace SharpFont
{
    public sealed class Glyph : IDisposable
    {
        // FT_GLYPH_FORMAT_BITMAP ('bits').
        private const int BitmapFormat = 0x62697473;

        private IntPtr reference;

        internal Glyph(IntPtr reference)
        {
            this.reference = reference;
        }

        internal IntPtr Reference
        {
            get
            {
                if (reference == IntPtr.Zero)
                {
                    throw new ObjectDisposedException("Glyph");
                }

                return reference;
            }
        }

        public GlyphFormat Format
        {
            get { return (GlyphFormat)((GlyphRec)Marshal.PtrToStructure(Reference, typeof(GlyphRec))).format; }
        }

        /// <summary>
        /// Replaces this glyph by its stroke (FT_Glyph_Stroke). The glyph it was before is freed either way:
        /// with destroy FreeType frees it, without it this object frees it, as nothing else holds it.
        /// </summary>
        public void Stroke2(Stroker stroker, bool destroy)
        {
            if (stroker == null)
            {
                throw new ArgumentNullException("stroker");
            }

            IntPtr before = Reference;
            IntPtr after = before;
            FreeTypeException.Check(FT.FT_Glyph_Stroke(ref after, stroker.Reference, destroy ? (byte)1 : (byte)0));
            if (!destroy && after != before)
            {
                FT.FT_Done_Glyph(before);
            }

            reference = after;
        }

        /// <summary>
        /// A new glyph holding the inside or the outside border of this one's stroke (FT_Glyph_StrokeBorder).
        /// With destroy this glyph is freed and can no longer be used.
        /// </summary>
        public Glyph StrokeBorder(Stroker stroker, bool inside, bool destroy)
        {
            if (stroker == null)
            {
                throw new ArgumentNullException("stroker");
            }

            IntPtr border = Reference;
            FreeTypeException.Check(FT.FT_Glyph_StrokeBorder(ref border, stroker.Reference, inside ? (byte)1 : (byte)0, destroy ? (byte)1 : (byte)0));
            if (destroy && border != reference)
            {
                reference = IntPtr.Zero;
            }

            return new Glyph(border);
        }

        /// <summary>Transforms an outline glyph by the 16.16 matrix, then moves it by delta (FT_Glyph_Transform).</summary>
        public void Transform(FTMatrix matrix, FTVector delta)
        {
            FreeTypeException.Check(FT.FT_Glyph_Transform(Reference, ref matrix, ref delta));
        }

        /// <summary>
        /// Replaces this glyph by its bitmap (FT_Glyph_To_Bitmap), rendered from the origin given in 26.6 pixels.
        /// As with Stroke2, the glyph it was before is freed either way.
        /// </summary>
        public void ToBitmap(RenderMode renderMode, FTVector26Dot6 origin, bool destroy)
        {
            IntPtr before = Reference;
            IntPtr after = before;
            FreeTypeException.Check(FT.FT_Glyph_To_Bitmap(ref after, (int)renderMode, ref origin, destroy ? (byte)1 : (byte)0));
            if (!destroy && after != before)
            {
                FT.FT_Done_Glyph(before);
            }

            reference = after;
        }

        /// <summary>This glyph seen as a bitmap glyph; it must be one (after ToBitmap).</summary>
        public BitmapGlyph ToBitmapGlyph()
        {
            if (((GlyphRec)Marshal.PtrToStructure(Reference, typeof(GlyphRec))).format != BitmapFormat)
            {
                throw new InvalidOperationException("The glyph is not a bitmap glyph; call ToBitmap first.");
            }

            return new BitmapGlyph(this);
        }

        public void Dispose()
        {
            if (reference != IntPtr.Zero)
            {
                FT.FT_Done_Glyph(reference);
                reference = IntPtr.Zero;
            }
        }
    }
}
