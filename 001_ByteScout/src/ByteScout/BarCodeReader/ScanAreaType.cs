using System;

namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Part of the page to scan. Custom (zero) scans the rectangle given beside it; the quarters
	/// combine, and all four together are the whole page.
	/// </summary>
	[Flags]
	public enum ScanAreaType
	{
		Custom = 0,
		TopLeftQuarter = 1,
		TopRightQuarter = 2,
		BottomLeftQuarter = 4,
		BottomRightQuarter = 8,
		WholePage = TopLeftQuarter | TopRightQuarter | BottomLeftQuarter | BottomRightQuarter
	}
}
