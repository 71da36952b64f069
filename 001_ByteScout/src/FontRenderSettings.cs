/*
 * Loads glyphs from a SharpFont face and turns them into GDI+ bitmaps. A glyph can be chosen by
 * index, name or character; the name and character overloads resolve it to an index and pass it to
 * the index overload. That overload loads the glyph in the way the shared static LoadMode selects,
 * so LoadMode must be set before loading. It returns null when loading fails or the glyph has zero
 * width. makeDotNetGlyph then renders the loaded slot as fill, stroke or both, depending on
 * textMode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using SharpFont;

internal class FontRenderSettings
{
    /// <summary>
    /// Tries the charmaps in order, starting at index, and skips each one the face rejects. It
    /// returns the index of the first one accepted, or charMaps.Length if none is accepted. For
    /// example, if map 0 throws and map 1 is set, it returns 1. An index already at or past the end
    /// comes back unchanged.
    /// </summary>
    public static int FaceSetCharmap(Face face, CharMap[] charMaps, int index)
    {
        while (index < charMaps.Length)
        {
            try
            {
                face.SetCharmap(charMaps[index]);
            }
            catch (FreeTypeException)
            {
                index++;
                continue;
            }

            break;
        }

        return index;
    }

    public static GlyphSlot getGlyphSlot(uint glyphindex, Face face)
    {
        try
        {
            // Antialias loads with light hinting and ClearType loads with normal hinting. None
            // renders a monochrome bitmap straight away during the load.
            switch (FontRenderSettings.LoadMode)
            {
                case SegmentMode.Antialias:
                    face.LoadGlyph(glyphindex, LoadFlags.Default, LoadTarget.Light);
                    break;
                case SegmentMode.CleartypeHorizontal:
                    face.LoadGlyph(glyphindex, LoadFlags.Default, LoadTarget.Normal);
                    break;
                case SegmentMode.None:
                    face.LoadGlyph(glyphindex, LoadFlags.Render, LoadTarget.Mono);
                    break;
            }
        }
        catch (FreeTypeException)
        {
            return null;
        }

        GlyphSlot glyph = face.Glyph;
        // A glyph with zero width, such as a blank, has nothing to draw, so it is treated the same
        // as a failed load.
        if ((float)glyph.Metrics.Width == 0f)
        {
            return null;
        }

        return glyph;
    }

    public static GlyphSlot getGlyphSlot(string glyphname, Face face)
    {
        // PDF glyph names arrive in name form, so "/A" is trimmed to "A" before the face lookup.
        if (PdfUtil.StartsWithText(glyphname, "/"))
        {
            glyphname = glyphname.Substring(1);
        }

        uint nameIndex = face.GetNameIndex(glyphname);
        // A zero index means the face has no glyph by that name.
        if (nameIndex == 0u)
        {
            return null;
        }

        return FontRenderSettings.getGlyphSlot(nameIndex, face);
    }

    public static GlyphSlot getGlyphSlot(char ch, Face face, string fontName = null)
    {
        uint num = face.GetCharIndex(System.Convert.ToUInt32(ch));
        // Glyph index 0 is the missing glyph, so a character the charmap lacks gets null even when
        // an override exists for it.
        if (num == 0u)
        {
            return null;
        }

        Dictionary<int, uint> dictionary;
        if (fontName != null && FontGlyphOverrides.GlyphIndexTable.TryGetValue(fontName, out dictionary))
        {
            uint overrideIndex;
            // The char is used as its integer code to look up the per-font replacement index.
            if (dictionary.TryGetValue(ch, out overrideIndex))
            {
                num = overrideIndex;
            }
        }

        return FontRenderSettings.getGlyphSlot(num, face);
    }

    /// <summary>
    /// Walks the face's charmap in code order and returns the glyph index of the ix-th entry,
    /// counting from 1. For ix = 3, the first GetNextChar raises num4 to 2 and the second raises it
    /// to 3, so the third entry's glyph index is returned. An ix of 0, or one beyond the glyph
    /// count, gives 0.
    /// </summary>
    public static uint findIndex(uint ix, Face face)
    {
        uint num3;
        uint firstChar = face.GetFirstChar(out num3);
        if (ix == 1u)
        {
            return num3;
        }

        uint num4 = 1u;
        int glyphCount = face.GlyphCount;
        while (num4 <= glyphCount)
        {
            firstChar = face.GetNextChar(firstChar, out num3);
            num4 += 1u;
            if (num4 == ix)
            {
                return num3;
            }
        }

        return 0u;
    }

    /// <summary>
    /// Returns null for a glyph with zero height and for textMode 3. Mode 1 draws the outline only,
    /// in color2. Mode 2 draws fill plus outline. Any other mode draws a plain fill in color,
    /// optionally narrowed to width. Bearings always come from the slot's metrics.
    /// </summary>
    public static GlyphBitmap makeDotNetGlyph(Library library, GlyphSlot glyphSlot, Color color, Color color2, int textMode, double outlineWidth, double width)
    {
        if (glyphSlot.Metrics.Height == (Fixed26Dot6)0)
        {
            return null;
        }

        if (textMode == 3)
        {
            return null;
        }

        Glyph glyph = glyphSlot.GetGlyph();
        Bitmap bitmap;
        switch (textMode)
        {
            case 1:
                {
                    Stroker stroker = new Stroker(library);
                    // A radius of 64 in 26.6 fixed point is one pixel.
                    stroker.Set(64, StrokerLineCap.Round, StrokerLineJoin.Round, new Fixed16Dot16(0));
                    glyph.Stroke2(stroker, true);
                    glyph.ToBitmap(RenderMode.Normal, default(FTVector26Dot6), true);
                    bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color2);
                    break;
                }

            case 2:
                {
                    Stroker stroker2 = new Stroker(library);
                    try
                    {
                        // Only outline glyphs can be stroked. Other formats jump to the catch,
                        // which falls back to a plain fill.
                        if (glyph.Format != GlyphFormat.Outline)
                        {
                            throw new Exception();
                        }

                        // The width is converted to 26.6 fixed point; for example, 1.5 becomes 96.
                        stroker2.Set((int)(outlineWidth * 64.0), StrokerLineCap.Round, StrokerLineJoin.Round, new Fixed16Dot16(0));
                        if (color.ToArgb() != color2.ToArgb())
                        {
                            // When the colors differ, the fill is rendered first. A fresh copy of
                            // the glyph is then taken from the slot, because rendering consumed
                            // the previous one, and that copy is stroked.
                            glyph.ToBitmap(RenderMode.Normal, default(FTVector26Dot6), true);
                            bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                            glyph.Dispose();
                            glyph = glyphSlot.GetGlyph();
                            glyph.Stroke2(stroker2, true);
                            glyph.ToBitmap(RenderMode.Normal, default(FTVector26Dot6), true);
                            Bitmap bitmap2 = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color2);
                            Bitmap bitmap3 = new Bitmap(bitmap2.Width, bitmap2.Height);
                            // The stroked bitmap is larger than the fill, so the fill is centered
                            // inside it. For example, a 20×24 stroke over an 18×22 fill gives an
                            // offset of (1, 1).
                            float num2 = (bitmap2.Width - bitmap.Width) / 2f;
                            float num3 = (bitmap2.Height - bitmap.Height) / 2f;
                            Graphics graphics = Graphics.FromImage(bitmap3);
                            try
                            {
                                graphics.DrawImage(bitmap, num2, num3, bitmap.Width, bitmap.Height);
                                // The stroke is drawn after the fill so the outline stays on top.
                                graphics.DrawImage(bitmap2, 0, 0, bitmap2.Width, bitmap2.Height);
                            }
                            finally
                            {
                                if (graphics != null)
                                {
                                    graphics.Dispose();
                                }
                            }

                            bitmap = bitmap3;
                        }
                        else
                        {
                            // When both colors are the same, the outside border grows the glyph
                            // outward, so fill and outline come out as one shape in one color.
                            glyph = glyph.StrokeBorder(stroker2, false, true);
                            glyph.ToBitmap(RenderMode.Normal, default(FTVector26Dot6), true);
                            bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                        }
                    }
                    catch (Exception)
                    {
                        glyph.ToBitmap(RenderMode.Normal, default(FTVector26Dot6), true);
                        bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                    }
                    stroker2.Dispose();
                    break;
                }

            default:
                {
                    glyph.ToBitmap(RenderMode.Normal, default(FTVector26Dot6), true);
                    bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                    // The glyph is narrowed only when a nonzero width is smaller than the rendered
                    // width. For example, width 8 against a 10-pixel bitmap gives a ratio of 0.8,
                    // and the x scale becomes 52428 in 16.16 fixed point. The glyph is then
                    // re-rendered from a fresh copy taken from the slot.
                    if (width != 0.0 && width < bitmap.Width)
                    {
                        double num4 = width / bitmap.Width;
                        FTMatrix ftmatrix = new FTMatrix((int)(num4 * 65536.0), 0, 0, 65536);
                        FTVector ftvector = new FTVector(new Fixed16Dot16(0), new Fixed16Dot16(0));
                        glyph = glyphSlot.GetGlyph();
                        glyph.Transform(ftmatrix, ftvector);
                        glyph.ToBitmap(RenderMode.Normal, default(FTVector26Dot6), true);
                        bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                    }
                    break;
                }
        }

        glyph.Dispose();

        return new GlyphBitmap(bitmap, (double)glyphSlot.Metrics.HorizontalBearingX, (double)glyphSlot.Metrics.HorizontalBearingY);
    }

    public FontRenderSettings()
    {
    }

    /// <summary>
    /// Shared by every caller. It must be set before getGlyphSlot is called, because it decides
    /// both the hinting and whether the slot already holds a bitmap.
    /// </summary>
    internal static SegmentMode LoadMode;
}
