// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): a Leptonica image
// (PIX) made from a System.Drawing bitmap or read from a file, shared by the Tesseract and Tesseract4 images.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Tesseract.Interop
{
    internal sealed class PixImage : IDisposable
    {
        private IntPtr handle;

        private PixImage(IntPtr handle)
        {
            this.handle = handle;
        }

        internal IntPtr Handle
        {
            get
            {
                if (handle == IntPtr.Zero)
                {
                    throw new ObjectDisposedException("Pix");
                }

                return handle;
            }
        }

        /// <summary>
        /// Copies the bitmap into a 32 bpp PIX (one word per pixel, red in the high byte) and carries its
        /// resolution over, so that Tesseract sees the image's real dpi.
        /// </summary>
        internal static PixImage FromBitmap(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }

            int width = bitmap.Width;
            int height = bitmap.Height;
            IntPtr pix = LeptonicaApi.pixCreate(width, height, 32);
            if (pix == IntPtr.Zero)
            {
                throw new InvalidOperationException("Leptonica could not create a " + width + "x" + height + " image.");
            }

            try
            {
                LeptonicaApi.pixSetResolution(pix, (int)Math.Round(bitmap.HorizontalResolution), (int)Math.Round(bitmap.VerticalResolution));
                IntPtr data = LeptonicaApi.pixGetData(pix);
                int wordsPerLine = LeptonicaApi.pixGetWpl(pix);

                BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    unsafe
                    {
                        for (int y = 0; y < height; y++)
                        {
                            uint* source = (uint*)((byte*)locked.Scan0 + (long)y * locked.Stride);
                            uint* target = (uint*)data + (long)y * wordsPerLine;
                            for (int x = 0; x < width; x++)
                            {
                                // 0xAARRGGBB becomes Leptonica's 0xRRGGBBAA.
                                uint argb = source[x];
                                target[x] = (argb << 8) | (argb >> 24);
                            }
                        }
                    }
                }
                finally
                {
                    bitmap.UnlockBits(locked);
                }
            }
            catch
            {
                LeptonicaApi.pixDestroy(ref pix);
                throw;
            }

            return new PixImage(pix);
        }

        /// <summary>Reads an image file with Leptonica (PNG, TIFF, JPEG, BMP…).</summary>
        internal static PixImage Load(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            IntPtr pix = LeptonicaApi.pixRead(Utf8.ToNative(path));
            if (pix == IntPtr.Zero)
            {
                throw new IOException("Leptonica could not read the image file \"" + path + "\".");
            }

            return new PixImage(pix);
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                LeptonicaApi.pixDestroy(ref handle);
                handle = IntPtr.Zero;
            }
        }
    }
}
