// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): one FreeType
// library instance (FT_Library) of libfreetype6.
using System;
using SharpFont.Interop;

namespace SharpFont
{
    public sealed class Library : IDisposable
    {
        private IntPtr reference;

        public Library()
        {
            FreeTypeException.Check(FT.FT_Init_FreeType(out reference));
        }

        internal IntPtr Reference
        {
            get
            {
                if (reference == IntPtr.Zero)
                {
                    throw new ObjectDisposedException("Library");
                }

                return reference;
            }
        }

        /// <summary>Frees the library and every face, glyph slot and stroker still made from it.</summary>
        public void Dispose()
        {
            if (reference != IntPtr.Zero)
            {
                FT.FT_Done_FreeType(reference);
                reference = IntPtr.Zero;
            }
        }
    }
}
