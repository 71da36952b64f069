// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): the FreeType
// constants the callers name, with libfreetype6's values (freetype.h, ftimage.h, ftstroke.h).
using System;

namespace SharpFont
{
    /// <summary>FT_LOAD_* flags.</summary>
    [Flags]
    public enum LoadFlags
    {
        Default = 0x0,
        Render = 0x4
    }

    /// <summary>FT_LOAD_TARGET_* values (the render mode shifted into bits 16 to 19 of the load flags).</summary>
    public enum LoadTarget
    {
        Normal = 0x00000,
        Light = 0x10000,
        Mono = 0x20000
    }

    /// <summary>FT_Render_Mode.</summary>
    public enum RenderMode
    {
        Normal = 0
    }

    /// <summary>FT_Glyph_Format: four-character tags.</summary>
    public enum GlyphFormat
    {
        Outline = 0x6F75746C
    }

    /// <summary>FT_Stroker_LineCap.</summary>
    public enum StrokerLineCap
    {
        Round = 1
    }

    /// <summary>FT_Stroker_LineJoin.</summary>
    public enum StrokerLineJoin
    {
        Round = 0
    }
}
