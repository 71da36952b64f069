// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): FreeType's
// FT_Vector, laid out as in libfreetype6 on Linux (two C longs), so outline callbacks receive it by reference.
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    [StructLayout(LayoutKind.Sequential)]
    public struct FTVector
    {
        private IntPtr x;
        private IntPtr y;

        public FTVector(Fixed16Dot16 x, Fixed16Dot16 y)
        {
            this.x = new IntPtr(x.Value);
            this.y = new IntPtr(y.Value);
        }

        /// <summary>The X coordinate, its raw FreeType value read as 16.16.</summary>
        public Fixed16Dot16 X
        {
            get { return Fixed16Dot16.FromRawValue((int)x.ToInt64()); }
        }

        /// <summary>The Y coordinate, its raw FreeType value read as 16.16.</summary>
        public Fixed16Dot16 Y
        {
            get { return Fixed16Dot16.FromRawValue((int)y.ToInt64()); }
        }
    }
}
