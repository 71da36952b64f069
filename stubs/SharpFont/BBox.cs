// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): FreeType's
// FT_BBox, laid out as in libfreetype6 on Linux (four C longs), in the units of the outline it was taken from.
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    [StructLayout(LayoutKind.Sequential)]
    public struct BBox
    {
        private IntPtr xMin;
        private IntPtr yMin;
        private IntPtr xMax;
        private IntPtr yMax;

        /// <summary>The highest Y of the box (yMax).</summary>
        public int Top
        {
            get { return (int)yMax.ToInt64(); }
        }
    }
}
