// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): a FreeType
// stroker (FT_Stroker) that draws the border of outlines.
using System;
using SharpFont.Interop;

namespace SharpFont
{
    public sealed class Stroker : IDisposable
    {
        private IntPtr reference;

        public Stroker(Library library)
        {
            if (library == null)
            {
                throw new ArgumentNullException("library");
            }

            FreeTypeException.Check(FT.FT_Stroker_New(library.Reference, out reference));
        }

        internal IntPtr Reference
        {
            get
            {
                if (reference == IntPtr.Zero)
                {
                    throw new ObjectDisposedException("Stroker");
                }

                return reference;
            }
        }

        /// <summary>Radius in the outline's units (26.6 pixels for scaled glyphs), the caps and joins, and the 16.16 miter limit.</summary>
        public void Set(int radius, StrokerLineCap lineCap, StrokerLineJoin lineJoin, Fixed16Dot16 miterLimit)
        {
            FT.FT_Stroker_Set(Reference, FT.Long(radius), (int)lineCap, (int)lineJoin, FT.Long(miterLimit.Value));
        }

        public void Dispose()
        {
            if (reference != IntPtr.Zero)
            {
                FT.FT_Stroker_Done(reference);
                reference = IntPtr.Zero;
            }
        }
    }
}
