// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): an FT_Vector in
// 26.6 pixel units (used as the origin when a glyph is turned into a bitmap), laid out as in libfreetype6 on Linux.
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    [StructLayout(LayoutKind.Sequential)]
    public struct FTVector26Dot6
    {
        private IntPtr x;
        private IntPtr y;

        public FTVector26Dot6(Fixed26Dot6 x, Fixed26Dot6 y)
        {
            this.x = new IntPtr(x.Value);
            this.y = new IntPtr(y.Value);
        }
    }
}
