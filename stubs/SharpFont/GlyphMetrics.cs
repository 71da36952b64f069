// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): the metrics of a
// loaded glyph (FT_Glyph_Metrics), as they were when read from the slot.
using SharpFont.Interop;

namespace SharpFont
{
    public sealed class GlyphMetrics
    {
        private readonly GlyphMetricsRec record;

        internal GlyphMetrics(GlyphMetricsRec record)
        {
            this.record = record;
        }

        public Fixed26Dot6 Width
        {
            get { return Fixed26Dot6.FromRawValue((int)record.width.ToInt64()); }
        }

        public Fixed26Dot6 Height
        {
            get { return Fixed26Dot6.FromRawValue((int)record.height.ToInt64()); }
        }

        public Fixed26Dot6 HorizontalBearingX
        {
            get { return Fixed26Dot6.FromRawValue((int)record.horiBearingX.ToInt64()); }
        }

        public Fixed26Dot6 HorizontalBearingY
        {
            get { return Fixed26Dot6.FromRawValue((int)record.horiBearingY.ToInt64()); }
        }
    }
}
