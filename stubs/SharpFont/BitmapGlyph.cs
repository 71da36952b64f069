// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): a glyph that is a
// bitmap (FT_BitmapGlyph); it is a view of its Glyph and lives as long as that glyph.
using System.Runtime.InteropServices;
using SharpFont.Interop;

namespace SharpFont
{
    public sealed class BitmapGlyph
    {
        private readonly Glyph glyph;

        internal BitmapGlyph(Glyph glyph)
        {
            this.glyph = glyph;
        }

        public FTBitmap Bitmap
        {
            get
            {
                BitmapGlyphRec record = (BitmapGlyphRec)Marshal.PtrToStructure(glyph.Reference, typeof(BitmapGlyphRec));
                return new FTBitmap(record.bitmap);
            }
        }
    }
}
