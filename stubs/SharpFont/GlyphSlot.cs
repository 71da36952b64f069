// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): the glyph slot
// (FT_GlyphSlot) of a face, holding the glyph last loaded; it belongs to the face.
using System;
using System.Runtime.InteropServices;
using SharpFont.Interop;

namespace SharpFont
{
    public sealed class GlyphSlot
    {
        private static readonly int OutlineOffset = Marshal.OffsetOf(typeof(GlyphSlotRec), "outline").ToInt32();

        private readonly IntPtr reference;

        internal GlyphSlot(IntPtr reference)
        {
            this.reference = reference;
        }

        /// <summary>Metrics of the loaded glyph (26.6 pixels; font units when loaded unscaled).</summary>
        public GlyphMetrics Metrics
        {
            get
            {
                GlyphSlotRec record = (GlyphSlotRec)Marshal.PtrToStructure(reference, typeof(GlyphSlotRec));
                return new GlyphMetrics(record.metrics);
            }
        }

        /// <summary>The outline of the loaded glyph, inside the slot: changing it changes the slot.</summary>
        public Outline Outline
        {
            get { return new Outline(new IntPtr(reference.ToInt64() + OutlineOffset)); }
        }

        /// <summary>A copy of the loaded glyph (FT_Get_Glyph) that outlives the next load.</summary>
        public Glyph GetGlyph()
        {
            IntPtr glyph;
            FreeTypeException.Check(FT.FT_Get_Glyph(reference, out glyph));
            return new Glyph(glyph);
        }
    }
}
