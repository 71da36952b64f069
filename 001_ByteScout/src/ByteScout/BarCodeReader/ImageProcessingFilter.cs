using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Options of the <see cref="ImageProcessingFilterType.Median"/> filter.
	/// </summary>
	internal class MedianFilterOptions : IImageProcessingFilterOptions
	{
		/// <summary>
		/// Median filter block size.
		/// </summary>
		public int BlockSize { get; set; } = 3;

		/// <summary>
		/// Creates instance of the <see cref="MedianFilterOptions"/>.
		/// </summary>
		public MedianFilterOptions() { }

		/// <summary>
		/// Creates instance of the <see cref="MedianFilterOptions"/> with given <paramref name="blockSize"/>.
		/// </summary>
		/// <param name="blockSize">Median filter block size.</param>
		public MedianFilterOptions(int blockSize) => BlockSize = blockSize;

		/// <summary>
		/// Serialization for profile
		/// </summary>
		/// <returns></returns>
		public object[] SerializeForProfile() =>
			BlockSize != 3 // default
				? new object[] { BlockSize }
				: new object[0];

		/// <summary>
		/// Makes cloned instance
		/// </summary>
		/// <returns></returns>
		public IImageProcessingFilterOptions Clone() => new MedianFilterOptions(BlockSize);
	}
}
namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Options of the <see cref="ImageProcessingFilterType.Blur"/> filter.        
	/// </summary>
	internal class BlurFilterOptions : IImageProcessingFilterOptions
	{
		/// <summary>
		/// Blur block size.
		/// </summary>
		public int BlockSize { get; set; } = 2;

		/// <summary>
		/// Creates instance of the <see cref="BlurFilterOptions"/>.
		/// </summary>
		public BlurFilterOptions() { }

		/// <summary>
		/// Creates instance of the <see cref="BlurFilterOptions"/> with given <paramref name="blockSize"/>.
		/// </summary>
		/// <param name="blockSize">Blur block size.</param>
		public BlurFilterOptions(int blockSize) => BlockSize = blockSize;

		/// <summary>
		/// Serialization for profile
		/// </summary>
		/// <returns></returns>
		public object[] SerializeForProfile() =>
			BlockSize != 2 // default value
				? new object[] { BlockSize }
				: new object[0];

		/// <summary>
		/// Makes cloned instance
		/// </summary>
		/// <returns></returns>
		public IImageProcessingFilterOptions Clone() => new BlurFilterOptions(BlockSize);
	}
}
namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Options of the <see cref="ImageProcessingFilterType.Contrast"/> filter.
	/// </summary>
	internal class ContrastFilterOptions : IImageProcessingFilterOptions
	{
		/// <summary>
		/// Amount of the contrast.
		/// </summary>
		public int Contrast { get; set; }

		/// <summary>
		/// Creates instance of the <see cref="ContrastFilterOptions"/>.
		/// </summary>
		public ContrastFilterOptions(int contrast) => Contrast = contrast;

		/// <summary>
		/// Serialization for profile
		/// </summary>
		/// <returns></returns>
		public object[] SerializeForProfile() =>
			new object[] { Contrast };

		/// <summary>
		/// Makes cloned instance
		/// </summary>
		/// <returns></returns>
		public IImageProcessingFilterOptions Clone() => new ContrastFilterOptions(Contrast);
	}
}
namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Options of the <see cref="ImageProcessingFilterType.Scale"/> filter.
	/// </summary>
	internal class ScaleFilterOptions : IImageProcessingFilterOptions
	{
		/// <summary>
		/// Scale multiplier.
		/// </summary>
		public double ScaleFactor { get; set; }

		/// <summary>
		/// The scale algorithm for specific InterpolationMode.
		/// </summary>
		public InterpolationMode InterpolationMode { get; set; }

		/// <summary>
		/// Auto scale is enabled when AutoSizeLimit greater than 0 in pixels
		/// </summary>
		public int AutoSizeLimit { get; set; }

		/// <summary>
		/// Auto scale small images less auto scale ratio.
		/// </summary>
		public bool EnlargeSmallImages { get; set; }

		/// <summary>
		/// Creates instance of the <see cref="ScaleFilterOptions"/>.
		/// </summary>
		public ScaleFilterOptions()
		{
			this.ScaleFactor = 2.0;
			this.InterpolationMode = InterpolationMode.HighQualityBicubic;
			this.AutoSizeLimit = 0;
		}

		/// <summary>
		/// Creates instance of the <see cref="ScaleFilterOptions"/> with given <paramref name="scaleFactor"/>.
		/// </summary>
		/// <param name="scaleFactor">Scale multiplier</param>
		public ScaleFilterOptions(double scaleFactor)
		{
			this.ScaleFactor = scaleFactor;
			this.InterpolationMode = InterpolationMode.HighQualityBicubic;
			this.AutoSizeLimit = 0;
		}

		/// <summary>
		/// Creates instance of the <see cref="ScaleFilterOptions"/> with given <paramref name="scaleFactor"/> and <paramref name="interpolationMode"/>.
		/// </summary>
		/// <param name="scaleFactor">Scale multiplier.</param>
		/// <param name="interpolationMode">The scale algorithm for specific <see cref="InterpolationMode"/>.</param>
		public ScaleFilterOptions(double scaleFactor, InterpolationMode interpolationMode)
		{
			this.ScaleFactor = scaleFactor;
			this.InterpolationMode = interpolationMode;
			this.AutoSizeLimit = 0;
		}

		/// <summary>
		/// Creates instance of the <see cref="ScaleFilterOptions"/> with given <paramref name="autoSizeLimit"/>.
		/// </summary>
		/// <param name="autoSizeLimit">Auto scale limit in pixels</param>
		public ScaleFilterOptions(int autoSizeLimit)
		{
			this.ScaleFactor = 1.0;
			this.InterpolationMode = InterpolationMode.HighQualityBicubic;
			this.AutoSizeLimit = autoSizeLimit;
		}

		/// <summary>
		/// Creates instance of the <see cref="ScaleFilterOptions"/> with given <paramref name="autoSizeLimit"/> and <paramref name="interpolationMode"/>.
		/// </summary>
		/// <param name="autoSizeLimit">Auto scale limit in pixels</param>
		/// <param name="interpolationMode">The scale algorithm for specific <see cref="InterpolationMode"/>.</param>
		public ScaleFilterOptions(int autoSizeLimit, InterpolationMode interpolationMode)
		{
			this.ScaleFactor = 1.0;
			this.InterpolationMode = interpolationMode;
			this.AutoSizeLimit = autoSizeLimit;
		}

		/// <summary>
		/// Creates instance of the <see cref="ScaleFilterOptions"/> with given <paramref name="autoSizeLimit"/>.
		/// </summary>
		/// <param name="autoSizeLimit">Auto scale limit in pixels</param>
		public ScaleFilterOptions(int autoSizeLimit, bool enlargeSmallImages)
		{
			this.ScaleFactor = 1.0;
			this.InterpolationMode = InterpolationMode.HighQualityBicubic;
			this.AutoSizeLimit = autoSizeLimit;
			this.EnlargeSmallImages = enlargeSmallImages;
		}

		/// <summary>
		/// Creates instance of the <see cref="ScaleFilterOptions"/> with given <paramref name="autoSizeLimit"/> and <paramref name="interpolationMode"/>.
		/// </summary>
		/// <param name="autoSizeLimit">Auto scale limit in pixels</param>
		/// <param name="interpolationMode">The scale algorithm for specific <see cref="InterpolationMode"/>.</param>
		public ScaleFilterOptions(int autoSizeLimit, bool enlargeSmallImages, InterpolationMode interpolationMode)
		{
			this.ScaleFactor = 1.0;
			this.InterpolationMode = interpolationMode;
			this.AutoSizeLimit = autoSizeLimit;
			this.EnlargeSmallImages = enlargeSmallImages;
		}

		/// <summary>
		/// Serialization for profile
		/// </summary>
		/// <returns></returns>
		public object[] SerializeForProfile() =>
			// if ScaleFactor is 1 - use auto scale
			this.ScaleFactor == 1.0
				? new object[] { this.AutoSizeLimit, this.EnlargeSmallImages }
				: new object[] { this.ScaleFactor };

		/// <summary>
		/// Makes cloned instance
		/// </summary>
		/// <returns></returns>
		public IImageProcessingFilterOptions Clone() => new ScaleFilterOptions()
		{
			ScaleFactor = this.ScaleFactor,
			InterpolationMode = this.InterpolationMode,
			AutoSizeLimit = this.AutoSizeLimit,
			EnlargeSmallImages = this.EnlargeSmallImages
		};
	}
}
namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Options of the <see cref="ImageProcessingFilterType.Gamma"/> filter.
	/// </summary>
	internal class GammaFilterOptions : IImageProcessingFilterOptions
	{
		/// <summary>
		/// Increase of the image brightens and highlights details.
		/// </summary>
		public double Gamma { get; set; }

		/// <summary>
		/// Creates instance of the <see cref="GammaFilterOptions"/>.
		/// </summary>
		public GammaFilterOptions() => Gamma = 1.4;

		/// <summary>
		/// Creates instance of the <see cref="GammaFilterOptions"/> with given <paramref name="gamma"/>.
		/// </summary>
		/// <param name="gamma">Brightness multiplier.</param>
		public GammaFilterOptions(double gamma) => Gamma = gamma;

		/// <summary>
		/// Serialization for profile
		/// </summary>
		/// <returns></returns>
		public object[] SerializeForProfile() =>
			new object[] { Gamma };

		/// <summary>
		/// Makes cloned instance
		/// </summary>
		/// <returns></returns>
		public IImageProcessingFilterOptions Clone() => new GammaFilterOptions(Gamma);
	}
}
