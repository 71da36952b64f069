// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): a FreeType bitmap
// (FT_Bitmap) of a bitmap glyph, and its copy into a System.Drawing bitmap.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using SharpFont.Interop;

namespace SharpFont
{
    public sealed class FTBitmap
    {
        // FT_Pixel_Mode values.
        private const byte PixelModeMono = 1;
        private const byte PixelModeGray = 2;

        private readonly BitmapRec record;

        internal FTBitmap(BitmapRec record)
        {
            this.record = record;
        }

        /// <summary>
        /// A 32 bpp ARGB bitmap of the glyph's size in the colour, each pixel's alpha being the colour's alpha
        /// scaled by the glyph's coverage there (anti-aliased gray levels, or on/off for monochrome bitmaps).
        /// </summary>
        public Bitmap ToGdipBitmap(Color color)
        {
            int width = (int)record.width;
            int height = (int)record.rows;
            if (record.pixel_mode != PixelModeGray && record.pixel_mode != PixelModeMono)
            {
                throw new NotSupportedException("FreeType pixel mode " + record.pixel_mode + " is not supported.");
            }

            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                int maxGray = Math.Max(1, record.num_grays - 1);
                int rgb = color.ToArgb() & 0x00FFFFFF;
                int[] row = new int[width];
                byte[] source = new byte[Math.Abs(record.pitch)];
                for (int y = 0; y < height; y++)
                {
                    // A positive pitch runs down from the top row; a negative one runs up from the bottom row.
                    long offset = record.pitch >= 0 ? (long)y * record.pitch : (long)(height - 1 - y) * -record.pitch;
                    Marshal.Copy(new IntPtr(record.buffer.ToInt64() + offset), source, 0, source.Length);
                    for (int x = 0; x < width; x++)
                    {
                        int coverage;
                        if (record.pixel_mode == PixelModeMono)
                        {
                            coverage = (source[x >> 3] & (0x80 >> (x & 7))) != 0 ? 255 : 0;
                        }
                        else
                        {
                            coverage = source[x] * 255 / maxGray;
                        }

                        int alpha = color.A * coverage / 255;
                        row[x] = (alpha << 24) | rgb;
                    }

                    Marshal.Copy(row, 0, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), width);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }

            return bitmap;
        }
    }
}
