// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): the functions
// that Outline.Decompose calls for each piece of an outline (FT_Outline_Funcs), and their delegate types.
using System;
using System.Runtime.InteropServices;
using SharpFont.Interop;

namespace SharpFont
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int MoveToFunc(ref FTVector to, IntPtr user);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int LineToFunc(ref FTVector to, IntPtr user);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int ConicToFunc(ref FTVector control, ref FTVector to, IntPtr user);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int CubicToFunc(ref FTVector control1, ref FTVector control2, ref FTVector to, IntPtr user);

    public sealed class OutlineFuncs
    {
        public MoveToFunc MoveFunction { get; set; }

        public LineToFunc LineFunction { get; set; }

        public ConicToFunc ConicFunction { get; set; }

        public CubicToFunc CubicFunction { get; set; }

        /// <summary>The native record; the delegates must stay referenced (by this object) while FreeType calls them.</summary>
        internal OutlineFuncsRec ToRecord()
        {
            if (MoveFunction == null || LineFunction == null || ConicFunction == null || CubicFunction == null)
            {
                throw new InvalidOperationException("All four outline functions must be set.");
            }

            OutlineFuncsRec record = new OutlineFuncsRec();
            record.move_to = Marshal.GetFunctionPointerForDelegate(MoveFunction);
            record.line_to = Marshal.GetFunctionPointerForDelegate(LineFunction);
            record.conic_to = Marshal.GetFunctionPointerForDelegate(ConicFunction);
            record.cubic_to = Marshal.GetFunctionPointerForDelegate(CubicFunction);
            return record;
        }
    }
}
