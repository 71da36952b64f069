using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

/// <summary>
/// Opens an enhanced metafile and builds an ImageContent from its records. OnRecord sizes the image
/// from the header record and strokes a pie into it for each record of type 55. All work happens in
/// the constructor, so Size is ready when construction returns, or stays null if the file could not
/// be opened.
/// </summary>
class MetafileReader
{
	private ImageContent image;



	public ImageContent Size
	{
		get
		{
			return this.image;
		}
	}

	public MetafileReader(string path)
	{
		IntPtr enh_metafile = GdiNative.GetEnhMetaFile(path);
		if (enh_metafile != IntPtr.Zero)
		{
			int headerSize = Marshal.SizeOf(typeof(GdiNative.EnhMetaHeader));
			IntPtr headerBuffer = Marshal.AllocHGlobal(headerSize);
			GdiNative.GetEnhMetaFileHeader(enh_metafile, (uint)headerSize, headerBuffer);
			GdiNative.EnhMetaHeader header = (GdiNative.EnhMetaHeader)Marshal.PtrToStructure(headerBuffer, typeof(GdiNative.EnhMetaHeader));
			Marshal.FreeHGlobal(headerBuffer);
			// With a zero device context the records are only handed to OnRecord, not played back.
			GdiNative.EnumEnhMetaFile(IntPtr.Zero, enh_metafile, new GdiNative.EnumRecordCallback(this.OnRecord), IntPtr.Zero, IntPtr.Zero);
			GdiNative.DeleteEnhMetaFile(enh_metafile);
		}
	}

	private int OnRecord(IntPtr deviceContext, IntPtr handleTable, IntPtr record, int handleCount, IntPtr data)
	{
		uint recordType = ((GdiNative.RecordHeader)Marshal.PtrToStructure(record, typeof(GdiNative.RecordHeader))).RecordType;
		switch (recordType)
		{
		case 1u:
		{
			GdiNative.EnhMetaHeader header = (GdiNative.EnhMetaHeader)Marshal.PtrToStructure(record, typeof(GdiNative.EnhMetaHeader));
			// Frame is in hundredths of a millimeter, and DeviceSize over MillimeterSize gives
			// pixels per millimeter: a 21000-unit frame on a 1920 px, 480 mm device gives
			// 21000*1920*10/(480*1000) = 840.
			uint width = (uint)((float)Math.Abs(header.Frame.Right - header.Frame.Left) * (float)header.DeviceSize.Width * 10f / ((float)header.MillimeterSize.Width * 1000f));
			uint height = (uint)((float)Math.Abs(header.Frame.Bottom - header.Frame.Top) * (float)header.DeviceSize.Height * 10f / ((float)header.MillimeterSize.Height * 1000f));
			this.image = new ImageContent(width, height);
			break;
		}
		case 14u:
			break;
		default:
			if (recordType == 55u)
			{
				GdiNative.RecordWithBounds bounds = (GdiNative.RecordWithBounds)Marshal.PtrToStructure(record, typeof(GdiNative.RecordWithBounds));
				// The header record comes first in an enhanced metafile, so image is set by now;
				// bounds 10..110 by 20..80 pass 50 and 30 twice.
				this.image.StrokePie(new PathSink(), (float)(bounds.Bounds.Right - bounds.Bounds.Left) / 2f, (float)(bounds.Bounds.Bottom - bounds.Bounds.Top) / 2f, (float)(bounds.Bounds.Right - bounds.Bounds.Left) / 2f, (float)(bounds.Bounds.Bottom - bounds.Bounds.Top) / 2f, 0f, 270f);
			}
			break;
		}
		// Returning 1 lets the enumeration go on to the next record.
		return 1;
	}
}
