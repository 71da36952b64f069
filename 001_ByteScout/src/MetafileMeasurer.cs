/*
 * Measures an EMF file during construction. It opens the file, copies the header through a block
 * of unmanaged memory that it then frees, walks every record through OnRecord and releases the
 * handle. The header record creates a PageTemplate sized in device pixels, and each arc record
 * strokes an elliptic arc onto that canvas. Other record types are ignored, and Canvas stays null
 * if the file cannot be opened.
 */
using System;
using System.Runtime.InteropServices;

internal class MetafileMeasurer
{
    private PageTemplate canvas;

    public PageTemplate Canvas =>
        canvas;

    public MetafileMeasurer(string path)
    {
        IntPtr handle = EnhancedMetafileNative.GetEnhMetaFile(path);
        if (handle != IntPtr.Zero)
        {
            int size = Marshal.SizeOf(typeof(EnhancedMetafileNative.MetafileHeader));
            IntPtr buffer = Marshal.AllocHGlobal(size);
            EnhancedMetafileNative.GetEnhMetaFileHeader(handle, (uint)size, buffer);
            EnhancedMetafileNative.MetafileHeader header = (EnhancedMetafileNative.MetafileHeader)Marshal.PtrToStructure(buffer, typeof(EnhancedMetafileNative.MetafileHeader));
            Marshal.FreeHGlobal(buffer);
            EnhancedMetafileNative.EnumEnhMetaFile(IntPtr.Zero, handle, new EnhancedMetafileNative.EnumProc(OnRecord), IntPtr.Zero, IntPtr.Zero);
            EnhancedMetafileNative.DeleteEnhMetaFile(handle);
        }
    }

    private int OnRecord(IntPtr hdc, IntPtr handleTable, IntPtr record, int objectCount, IntPtr data)
    {
        uint type = ((EnhancedMetafileNative.RecordHeader)Marshal.PtrToStructure(record, typeof(EnhancedMetafileNative.RecordHeader))).Type;
        switch (type)
        {
            case EnhancedMetafileNative.HeaderType:
                {
                    EnhancedMetafileNative.MetafileHeader header = (EnhancedMetafileNative.MetafileHeader)Marshal.PtrToStructure(record, typeof(EnhancedMetafileNative.MetafileHeader));
                    // Frame is in hundredths of a millimetre, and DeviceSize over MillimeterSize
                    // is pixels per millimetre. For example, a frame 21000 wide with 1920 px over
                    // 508 mm gives 21000·1920·10/508000 ≈ 793.7, truncated to 793. Math.Abs keeps
                    // the result positive for reversed edges.
                    uint width = (uint)(Math.Abs(header.Frame.Right - header.Frame.Left) * (float)header.DeviceSize.Cx * 10f / (header.MillimeterSize.Cx * 1000f));
                    uint height = (uint)(Math.Abs(header.Frame.Bottom - header.Frame.Top) * (float)header.DeviceSize.Cy * 10f / (header.MillimeterSize.Cy * 1000f));
                    canvas = new PageTemplate(width, height);
                    break;
                }
            case EnhancedMetafileNative.ArcToType:
                {
                    // This step needs the header record to be enumerated before any arc record,
                    // since canvas is null until then.
                    EnhancedMetafileNative.ArcToRecord arc = (EnhancedMetafileNative.ArcToRecord)Marshal.PtrToStructure(record, typeof(EnhancedMetafileNative.ArcToRecord));
                    // Center and both radii are half the bounds width and height, and the sweep
                    // runs from 0 through 270 degrees.
                    canvas.StrokeEllipticArc(new PathShape2(), (arc.Bounds.Right - arc.Bounds.Left) / 2f, (arc.Bounds.Bottom - arc.Bounds.Top) / 2f, (arc.Bounds.Right - arc.Bounds.Left) / 2f, (arc.Bounds.Bottom - arc.Bounds.Top) / 2f, 0f, 270f);
                    break;
                }
        }
        // A nonzero return tells EnumEnhMetaFile to go on to the next record.
        return 1;
    }
}
