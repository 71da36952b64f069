using System;
using System.Drawing;
using System.Runtime.InteropServices;

/// <summary>
/// The GDI calls FontChecks uses around the script engine: device contexts, selecting and deleting
/// fonts, text colours and drawing text into a rectangle.
/// </summary>
internal static class NativeGdi
{
	/// <summary>
	/// RECT: the rectangle text is drawn into or clipped to.
	/// </summary>
	public struct DrawContext
	{
		public int Left;

		public int Top;

		public int Right;

		public int Bottom;

		public DrawContext(Rectangle rect)
		{
			this.Left = rect.Left;
			this.Top = rect.Top;
			this.Right = rect.Right;
			this.Bottom = rect.Bottom;
		}
	}

	[DllImport("user32", EntryPoint = "GetDC")]
	public static extern IntPtr GetDC(IntPtr window);

	[DllImport("user32", EntryPoint = "ReleaseDC")]
	public static extern int ReleaseDC(IntPtr window, IntPtr dc);

	[DllImport("user32", EntryPoint = "DrawTextW", CharSet = CharSet.Unicode)]
	public static extern int DrawText(IntPtr dc, string text, int length, ref DrawContext rect, int format);

	[DllImport("gdi32", EntryPoint = "SelectObject")]
	public static extern IntPtr SelectObject(IntPtr dc, IntPtr gdiObject);

	[DllImport("gdi32", EntryPoint = "DeleteObject")]
	public static extern bool DeleteObject(IntPtr gdiObject);

	[DllImport("gdi32", EntryPoint = "CreateCompatibleDC")]
	public static extern IntPtr CreateCompatibleDC(IntPtr dc);

	[DllImport("gdi32", EntryPoint = "SetTextColor")]
	public static extern int SetTextColor(IntPtr dc, int color);

	[DllImport("gdi32", EntryPoint = "SetBkColor")]
	public static extern int SetBkColor(IntPtr dc, int color);
}
