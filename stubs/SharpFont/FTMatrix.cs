// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): FreeType's
// FT_Matrix of 16.16 numbers, laid out as in libfreetype6 on Linux (four C longs).
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    [StructLayout(LayoutKind.Sequential)]
    public struct FTMatrix
    {
        private IntPtr xx;
        private IntPtr xy;
        private IntPtr yx;
        private IntPtr yy;

        /// <summary>The four coefficients as raw 16.16 values (65536 is 1).</summary>
        public FTMatrix(int xx, int xy, int yx, int yy)
        {
            this.xx = new IntPtr(xx);
            this.xy = new IntPtr(xy);
            this.yx = new IntPtr(yx);
            this.yy = new IntPtr(yy);
        }
    }
}
