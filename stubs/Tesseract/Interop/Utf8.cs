// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): the C API takes and
// gives NUL-terminated UTF-8 strings; these helpers convert them.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Tesseract.Interop
{
    internal static class Utf8
    {
        /// <summary>NUL-terminated UTF-8 bytes of the text, or null for a null text (a NULL pointer).</summary>
        internal static byte[] ToNative(string text)
        {
            if (text == null)
            {
                return null;
            }

            byte[] bytes = new byte[Encoding.UTF8.GetByteCount(text) + 1];
            Encoding.UTF8.GetBytes(text, 0, text.Length, bytes, 0);
            return bytes;
        }

        /// <summary>Reads a NUL-terminated UTF-8 string; null for a NULL pointer.</summary>
        internal static string FromNative(IntPtr pointer)
        {
            if (pointer == IntPtr.Zero)
            {
                return null;
            }

            int length = 0;
            while (Marshal.ReadByte(pointer, length) != 0)
            {
                length++;
            }

            byte[] bytes = new byte[length];
            Marshal.Copy(pointer, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
