/*
 * Combines a set of small command types with BlendOps, a pair of pixel-by-pixel bitmap blends.
 * Each command type implements ContentCommand: it carries a settable Text string and reports one
 * fixed EntryKind. Each blend copies layerA into a new Bitmap and opens Argb32Buffer views on the
 * two inputs and the copy. It then walks an overlap region, positioning all three buffers at
 * matching coordinates before reading A and B and writing the result. Multiply scales each channel
 * of A by the matching channel of B, while ColorBlend keeps A's channel proportions but moves its
 * luminance to B's. Pixels outside the overlap keep layerA's values, and the loops assign channels
 * only through the buffer over the copy.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Touchless.Vision.Camera
{
	///////////////////////////////////////
	// SimpleColorFilter
	///////////////////////////////////////
	#region SimpleColorFilter

	internal struct StringEntry1 : ContentCommand
	{
		/// <summary>
		/// Backing store for Text. It stays null until Text is set, because a struct's default
		/// value leaves reference fields null.
		/// </summary>
		private string text;
		/// <summary>
		/// Because this type is a struct, setting Text on a copy (one passed by value or read out
		/// of a collection) leaves the original entry unchanged.
		/// </summary>
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		/// <summary>
		/// Constant kind that identifies this entry to ContentCommand users. It never depends on
		/// Text, so two entries of the same type always report the same kind.
		/// </summary>
		public EntryKind Type
		{
			get { return EntryKind.SimpleRedFilter; }
		}
	}

	internal struct StringEntry2 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.SimpleGreenFilter; }
		}
	}

	internal struct StringEntry3 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.SimpleBlueFilter; }
		}
	}
	#endregion

	///////////////////////////////////////
	// ReverseSimpleColorFilter
	///////////////////////////////////////
	#region ReverseSimpleColorFilter

	internal struct StringEntry4 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.ReverseSimpleRedFilter; }
		}
	}

	internal struct StringEntry5 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.ReverseSimpleGreenFilter; }
		}
	}

	internal struct StringEntry6 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.ReverseSimpleBlueFilter; }
		}
	}
	#endregion

	///////////////////////////////////////
	// RGBColorFilter
	///////////////////////////////////////
	#region HSLRGBColorFilter

	internal struct StringEntry7 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.HSLRedFilter; }
		}
	}

	internal struct StringEntry8 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.HSLGreenFilter; }
		}
	}

	internal struct StringEntry9 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.HSLBlueFilter; }
		}
	}
	#endregion

	///////////////////////////////////////
	// ReverseRGBColorFilter
	///////////////////////////////////////
	#region ReverseHSLRGBColorFilter

	internal struct StringEntry10 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.ReverseHSLRedFilter; }
		}
	}

	internal struct StringEntry11 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.ReverseHSLGreenFilter; }
		}
	}

	internal struct StringEntry12 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.ReverseHSLBlueFilter; }
		}
	}
	#endregion

	///////////////////////////////////////
	// RedChannel
	///////////////////////////////////////
	#region ChannelFilter

	internal struct StringEntry13 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.RedChannel; }
		}
	}

	internal struct StringEntry14 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.GreenChannel; }
		}
	}

	internal struct StringEntry15 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.BlueChannel; }
		}
	}
	#endregion

	///////////////////////////////////////
	// InvertChannelFilter
	///////////////////////////////////////
	#region InvertChannelFilter

	internal struct StringEntry16 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.InvertRedFilter; }
		}
	}

	internal struct StringEntry17 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.InvertGreenFilter; }
		}
	}

	/// <summary>
	/// Unlike the neighbouring entries, this one is a class, so every reference to an instance
	/// shares one text field. Its getter also carries no Tag attribute.
	/// </summary>
	internal class StringEntry18 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.InvertBlueFilter; }
		}
	}
	#endregion

	///////////////////////////////////////
	// ByteColorFilter
	///////////////////////////////////////
	#region ByteColorFilter

	internal struct StringEntry19 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.ByteRedFilter; }
		}
	}

	internal struct StringEntry20 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.ByteGreenFilter; }
		}
	}

	internal struct StringEntry21 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.ByteBlueFilter; }
		}
	}
	#endregion

	///////////////////////////////////////
	// ReverseByteColorFilter
	///////////////////////////////////////
	#region ReverseByteColorFilter

	internal struct StringEntry22 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.ReverseByteRedFilter; }
		}
	}

	internal struct StringEntry23 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.ReverseByteGreenFilter; }
		}
	}

	internal struct StringEntry24 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.ReverseByteBlueFilter; }
		}
	}
	#endregion

	///////////////////////////////////////
	// FurtherEntries
	///////////////////////////////////////
	#region FurtherEntries

	internal struct StringEntry25 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			// From here on, each entry type still maps to one numbered kind, fixed by its Type
			// getter.
			get { return EntryKind.Kind50; }
		}
	}

	internal struct StringEntry26 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind51; }
		}
	}

	internal struct StringEntry27 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind52; }
		}
	}

	internal struct StringEntry28 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind53; }
		}
	}

	internal struct StringEntry29 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind54; }
		}
	}

	internal struct StringEntry30 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind55; }
		}
	}

	internal struct StringEntry31 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind56; }
		}
	}

	internal struct StringEntry32 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind57; }
		}
	}

	internal struct StringEntry33 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind58; }
		}
	}

	internal struct StringEntry34 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind59; }
		}
	}

	internal struct StringEntry35 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind60; }
		}
	}

	internal struct StringEntry36 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind61; }
		}
	}

	internal struct StringEntry37 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind62; }
		}
	}

	internal struct StringEntry38 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind63; }
		}
	}

	internal struct StringEntry39 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind64; }
		}
	}

	internal struct StringEntry40 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind65; }
		}
	}

	internal struct StringEntry41 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind66; }
		}
	}

	internal struct StringEntry42 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind67; }
		}
	}

	internal struct StringEntry43 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind68; }
		}
	}

	internal struct StringEntry44 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind69; }
		}
	}

	internal struct StringEntry45 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind70; }
		}
	}

	internal struct StringEntry46 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind69; }
		}
	}

	internal struct StringEntry47 : ContentCommand
	{
		private string text;
		public string Text
		{
			set { text = value; }
			[Tag]
			get { return text; }
		}
		public EntryKind Type
		{
			get { return EntryKind.Kind70; }
		}
	}
	#endregion


	///////////////////////////////////
	// ImageBlendingAlgorithms
	///////////////////////////////////
	#region ImageBlendingAlgorithms

	internal class BlendOps {
		///////////////////////////////
		// Summary:
		//     Apply MultiplyBlend Algorithm
		// Parameters:
		//   layerA:
		//     Layer A
		//   layerB:
		//     Layer B
		// Returns:
		//      The resulting image of A + B
		public static Bitmap Multiply(Bitmap layerA, Bitmap layerB)
		{
			// Whole-image form: the region starts at 0,0 in both layers and spans all of layerA.
			// MultiplyRegion then trims it to what layerB can cover.
			return MultiplyRegion(layerA, 0, 0, layerA.Width, layerA.Height, layerB, 0, 0);
		}

		///////////////////////////////
		// Summary:
		//     Apply MultiplyBlend Algorithm
		// Parameters:
		//   layerA:
		//     Layer A
		//   layerB:
		//     Layer B
		public static Bitmap MultiplyRegion(Bitmap layerA, int x, int y,
				int width, int height,
				Bitmap layerB, int x1, int y1)
		{
			// Overlap width: width is first capped at layerA.Width and then x is subtracted, so
			// width acts as a right-hand bound rather than a span. The result is also capped by
			// what remains of layerB after x1. For example, layerA 100 wide, width 50, x 10,
			// layerB 40 wide and x1 5 give min(50-10, 40-5) = 35 columns. A zero or negative
			// result skips the loops, and an unchanged copy of layerA is returned.
			int minWidth = Math.Min(Math.Min(layerA.Width, width)-x, layerB.Width-x1);
			// Same bound for rows, using the heights, y and y1.
			int minHeight = Math.Min(Math.Min(layerA.Height, height)-y, layerB.Height-y1);

			// The result starts as a copy of layerA, so every pixel the loops do not reach keeps
			// layerA's color.
			Bitmap newlayer = new Bitmap(layerA);

			using (Argb32Buffer sourceBitmap = new Argb32Buffer(layerA))
			{
				using (Argb32Buffer layer2Bitmap = new Argb32Buffer(layerB))
				{
					using (Argb32Buffer updatedBitmap = new Argb32Buffer(newlayer))
					{
						// Inside the loops, each buffer's channels are read or written only right
						// after LocatePixel on that buffer. This pairs A and the output at (x+xk,
						// y+yk) with B at (x1+xk, y1+yk).
						for (int yk = 0; yk < minHeight; yk++)
						{
							for (int xk = 0; xk < minWidth; xk++)
							{
								sourceBitmap.LocatePixel(x + xk, y + yk);
								layer2Bitmap.LocatePixel(x1 + xk, y1 + yk);
								updatedBitmap.LocatePixel(x + xk, y + yk);
								// Integer multiply then divide by 255 keeps each channel in 0..255
								// and truncates. For example, 200 and 128 give 25600 / 255 = 100.
								// A B channel of 255 leaves A's channel as it is, and 0 gives 0.
								// No alpha value is assigned.
								updatedBitmap.Red = (byte)((sourceBitmap.Red * layer2Bitmap.Red) / 255);
								updatedBitmap.Green = (byte)((sourceBitmap.Green * layer2Bitmap.Green) / 255);
								updatedBitmap.Blue = (byte)((sourceBitmap.Blue * layer2Bitmap.Blue) / 255);
							}
						}
					}
				}
			}
			return newlayer;
		}
		///////////////////////////////
		// Summary:
		//     Compute the luminance of a color
		//
		// Parameters:
		//   Red:
		//   Green:
		//   Blue:
		private static double Luminance(double red, double green, double blue)
		{
			// Weighted sum whose weights add up to 1.0, so a gray input (v, v, v) returns v.
			// Callers pass channels already scaled to 0..1.
			return 0.3 * red + 0.59 * green + 0.11 * blue;
		}

		///////////////////////////////
		// Summary:
		//     Clamp RGB colors to [0, 1] in a Luminance-preserving way
		private static double[] ClipColor(double red, double green, double blue)
		{
			// light, n and x are computed once from the input values. Both branches below scale
			// around this light and use these n and x, even after the first branch has changed the
			// channels.
			double light = Luminance(red, green, blue);
			double n = Math.Min(red, Math.Min(green, blue));
			double x = Math.Max(red, Math.Max(green, blue));

			// Pulls every channel toward light by the same factor, so the smallest channel lands
			// on 0. Because the weights sum to 1, the luminance of the result is still light.
			if (n < 0.0)
			{
				red = light + (red - light) * light / (light - n);
				green = light + (green - light) * light / (light - n);
				blue = light + (blue - light) * light / (light - n);
			}
			// Likewise scales toward light so the largest channel lands on 1, keeping luminance.
			// Channels already within 0..1 skip both branches and pass through unchanged.
			if (x > 1.0)
			{
				red = light + (red - light) * (1.0 - light) / (x - light);
				green = light + (green - light) * (1.0 - light) / (x - light);
				blue = light + (blue - light) * (1.0 - light) / (x - light);
			}

			// Returned in the order red, green, blue at indices 0, 1 and 2; ColorBlendRegion reads
			// them in that order.
			double[] resultcolors = new double[3];

			resultcolors[0] = red;
			resultcolors[1] = green;
			resultcolors[2] = blue;

			return resultcolors;
		}

		///////////////////////////////
		// Summary:
		//     Set the luminance of a color
		private static double[] SetLuminance(double red, double green, double blue, double targetLuminance)
		{
			// Adding the same diffLum to all three channels shifts luminance by exactly diffLum,
			// since the weights sum to 1. That shift can push channels outside 0..1, which
			// ClipColor then pulls back. For example, (1.0, 0.5, 0.0) has luminance 0.595; a
			// target of 0.8 gives (1.205, 0.705, 0.205), which ClipColor maps to about (1.0,
			// 0.753, 0.506) with luminance still 0.8.
			double diffLum = targetLuminance - Luminance(red, green, blue);
			red += diffLum;
			green += diffLum;
			blue += diffLum;

			return ClipColor(red, green, blue);
		}
		///////////////////////////////
		// Summary:
		//     Apply Hue & Luminance Algorithm
		// Parameters:
		//   layerA:
		//     Layer A
		//   layerB:
		//     Layer B
		// Returns:
		//      The resulting image of A + B
		public static Bitmap ColorBlend(Bitmap layerA, Bitmap layerB)
		{
			// Whole-image form, built the same way as Multiply: origin 0,0 in both layers, extent
			// of layerA.
			return ColorBlendRegion(layerA, 0, 0, layerA.Width, layerA.Height, layerB, 0, 0);
		}
		///////////////////////////////
		// Summary:
		//     Apply Hue & Luminance Algorithm
		// Parameters:
		//   layerA:
		//     Layer A
		//   layerB:
		//     Layer B
		public static Bitmap ColorBlendRegion(Bitmap layerA, int x, int y,
				int width, int height,
				Bitmap layerB, int x1, int y1)
		{
			// The overlap is computed as in MultiplyRegion, with the same treatment of width and
			// height as bounds and the same unchanged-copy result when it is empty.
			int minWidth = Math.Min(Math.Min(layerA.Width, width) - x, layerB.Width - x1);
			int minHeight = Math.Min(Math.Min(layerA.Height, height) - y, layerB.Height - y1);

			Bitmap newlayer = new Bitmap(layerA);

			using (Argb32Buffer sourceBitmap = new Argb32Buffer(layerA))
			{
				using (Argb32Buffer layer2Bitmap = new Argb32Buffer(layerB))
				{
					using (Argb32Buffer updatedBitmap = new Argb32Buffer(newlayer))
					{
						for (int yk = 0; yk < minHeight; yk++)
						{
							for (int xk = 0; xk < minWidth; xk++)
							{
								// Channels of both inputs are divided by 255.0 before use, so
								// Luminance and SetLuminance work in 0..1 rather than 0..255.
								sourceBitmap.LocatePixel(x + xk, y + yk);
								layer2Bitmap.LocatePixel(x1 + xk, y1 + yk);
								updatedBitmap.LocatePixel(x + xk, y + yk);

								// targetLuminance is from layerB
								double targetLuminance = Luminance(layer2Bitmap.Red / 255.0, layer2Bitmap.Green / 255.0, layer2Bitmap.Blue / 255.0);

								// Apply the luminance from layerB to layerA
								double[] colors = SetLuminance(sourceBitmap.Red / 255.0, sourceBitmap.Green / 255.0, sourceBitmap.Blue / 255.0, targetLuminance);

								// Write to the output buffer
								updatedBitmap.Red = (byte)(colors[0] * 255.0);
								// Each channel is scaled back to 0..255 and the cast truncates
								// instead of rounding. For example, 0.753 * 255 = 192.0 becomes
								// 192. Alpha is not assigned here either.
								updatedBitmap.Green = (byte)(colors[1] * 255.0);
								updatedBitmap.Blue = (byte)(colors[2] * 255.0);
								
							}
						}
					}
				}
			}
			// The returned Bitmap is a separate object from layerA and layerB, and the caller owns
			// it.
			return newlayer;
		}

	}	
	#endregion
}
