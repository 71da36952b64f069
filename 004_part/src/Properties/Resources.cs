using System.Drawing;

namespace BarCodeReader.Properties
{
	/// <summary>
	/// The program's image resources. The art is missing: each image is a blank bitmap of the size
	/// its control shows (24 x 24 on the tool strips, 344 x 308 for the orientation pictures).
	/// </summary>
	internal class Resources
	{
		private const int ToolImageSize = 24;
		private const int PictureWidth = 344;
		private const int PictureHeight = 308;

		/// <summary>
		/// Each getter makes a new bitmap on every read and keeps none. Each caller owns and
		/// disposes the one it gets, and two reads never give the same object.
		/// </summary>
		private static Bitmap ToolImage()
		{
			return new Bitmap(ToolImageSize, ToolImageSize);
		}

		private static Bitmap Picture()
		{
			return new Bitmap(PictureWidth, PictureHeight);
		}

		internal static Bitmap PreviousPageIcon { get { return ToolImage(); } }

		internal static Bitmap OkIcon { get { return ToolImage(); } }

		internal static Bitmap NextPageIcon { get { return ToolImage(); } }

		internal static Bitmap bhwh { get { return ToolImage(); } }

		/// <summary>
		/// Tiled behind the image panel and the picture box.
		/// </summary>
		internal static Bitmap BackgroundTile { get { return new Bitmap(16, 16); } }

		internal static Bitmap SettingsIcon { get { return ToolImage(); } }

		internal static Bitmap DocsIcon { get { return ToolImage(); } }

		internal static Bitmap bhwr { get { return ToolImage(); } }

		internal static Bitmap OpenIcon { get { return ToolImage(); } }

		internal static Bitmap DocumentationFileIcon { get { return ToolImage(); } }

		internal static Bitmap Vertical_From_Bottom_To_Top { get { return Picture(); } }

		internal static Bitmap Vertical_From_Top_To_Bottom { get { return Picture(); } }

		internal static Bitmap Horizontal_From_Left_To_Right { get { return Picture(); } }

		internal static Bitmap Horizontal_From_Right_To_Left { get { return Picture(); } }

		internal static Bitmap Diagonal_Bold_45_From_Bottom_Left_To_Top_Right { get { return Picture(); } }

		internal static Bitmap Diagonal_Bold_45_From_Top_Right_To_Bottom_Left { get { return Picture(); } }

		internal static Bitmap Diagonal_Bold_45_From_Top_Left_To_Bottom_Right { get { return Picture(); } }

		internal static Bitmap Diagonal_Bold_45_From_Bottom_Right_To_Top_Left { get { return Picture(); } }

		internal static Bitmap Diagonal_Bold_22_From_Bottom_Left_To_Top_Right { get { return Picture(); } }

		internal static Bitmap Diagonal_Bold_22_From_Top_Right_To_Bottom_Left { get { return Picture(); } }

		internal static Bitmap Diagonal_Bold_22_From_Top_Left_To_Bottom_Right { get { return Picture(); } }

		internal static Bitmap Diagonal_Bold_22_From_Bottom_Right_To_Top_Left { get { return Picture(); } }

		internal static Bitmap Diagonal_Bold_11_From_Bottom_Left_To_Top_Right { get { return Picture(); } }

		internal static Bitmap Diagonal_Bold_11_From_Top_Right_To_Bottom_Left { get { return Picture(); } }

		internal static Bitmap Diagonal_Bold_11_From_Top_Left_To_Bottom_Right { get { return Picture(); } }

		internal static Bitmap Diagonal_Bold_11_From_Bottom_Right_To_Top_Left { get { return Picture(); } }
	}
}
