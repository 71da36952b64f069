using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Bytescout.PDFRenderer;
using BitMiracle.LibTiff.Classic;

/// <summary>
/// Provides rendering of pages or images from given PDF source
/// </summary>
internal class PageImageExporter : PdfDocument3, IPageExporter, IImageWriter, IDisposable
{
	#region Constructors

	/// <summary>
	/// Creates raster engine without a source
	/// </summary>
	public PageImageExporter()
	{
	}

	/// <summary>
	/// Creates raster engine for specified source
	/// </summary>
	/// <param name="sourcePath">Path of source pdf file</param>
	/// <param name="password">The password that secures the document</param>
	public PageImageExporter(string sourcePath, string password) : base( sourcePath,password)
	{
	}

	#endregion
	#region Rendering pages

	/// <summary>
	/// Retrieves specified page as image
	/// </summary>
	/// <param name="pageNumber">Zero based number of page</param>
	/// <param name="dpi">Desired horizontal resolution of file</param>
	/// <returns>Bitmap of rendered page</returns>
	[System.Runtime.InteropServices.ComVisible(false)]
	public Image RenderImage(int pageNumber, float dpi)
	{
		return  RenderImage(pageNumber, dpi, (RenderSettings)null);
	}

	/// <summary>
	/// Retrieves specified page as image
	/// </summary>
	/// <param name="pageNumber">Zero based number of page</param>
	/// <param name="dpi">Desired horizontal resolution of file</param>
	/// <param name="options">Rendering parameters</param>
	/// <returns>Bitmap of rendered page</returns>
	[System.Runtime.InteropServices.ComVisible(false)]
	public Image RenderImage(int pageNumber, float dpi, RenderSettings options)
	{
		return GetPageImage(pageNumber, dpi, -1, -1, options);
	}

	/// <summary>
	/// Retrieves specified page as image
	/// </summary>
	/// <param name="pageNumber">Zero based number of page</param>
	/// <param name="width">Desired width of page image</param>
	/// <param name="height">Desired height of page image</param>
	/// <returns>Bitmap of rendered page</returns>
	[System.Runtime.InteropServices.ComVisible(false)]
	public Image RenderImage(int pageNumber, int width, int height)
	{
		return RenderImage(pageNumber, width, height, (RenderSettings)null);
	}

	/// <summary>
	/// Retrieves specified page as image
	/// </summary>
	/// <param name="pageNumber">Zero based number of page</param>
	/// <param name="width">Desired width of page image</param>
	/// <param name="height">Desired height of page image</param>
	/// <param name="options">Rendering parameters</param>
	/// <returns>Bitmap of rendered page</returns>
	[System.Runtime.InteropServices.ComVisible(false)]
	public Image RenderImage(int pageNumber, int width, int height, RenderSettings options)
	{
		return GetPageImage(pageNumber, 96, width, height, options);
	}

	private Image GetPageImage(int pageNumber, float dpi, int requiredWidth, int requiredHeight, RenderSettings options)
	{
		if (Options2.IsTrial && !Options2.IsLicensed) { throw new DocumentException(ResourceStrings.DecodeString("", 59816)); }
		if (spineDocument == null) { throw new DocumentException(ResourceStrings.DecodeString("", 61057)); } if (!ImageHelpers.ContainsIndex(spineDocument.Pages, pageNumber)) { string msg =  ResourceStrings.DecodeString("", 59765) ; throw new IndexOutOfRangeException(msg); }
		
		if (options == null) { options = defaultRenderOptions ;}
		ApplyOptions(options);

		try
		{
			using (PdfPageRenderer gc = 
					   PdfPageRenderer.CreateForPage2(pageNumber, spineDocument, PdfUtil.ImageType.png))
			{
				gc.ProgressCallback =  new BlockLayout.ProgressHandler(HandleProgress);
				gc.FilterByClip = true;
				ApplyRenderBounds(gc, bounds) ;

				int width, height;
				double ratio = gc.RotatedWidth / gc.RotatedHeight;
				
				float resolution=0;
				if (requiredWidth > 0)
				{
					width = requiredWidth;
					height = requiredHeight > 0 ? requiredHeight : ImageHelpers.RoundDoubleToInt(requiredWidth / ratio);
					resolution = (float)((width / gc.RotatedWidth) * 72);
				}
				else if (requiredHeight > 0)
				{
					width = (requiredWidth > 0 ? requiredWidth : ImageHelpers.RoundDoubleToInt(requiredHeight * ratio));
					height = requiredHeight;
					resolution = (float)((height / gc.RotatedHeight) * 72);
				}
				else
				{
					width = ImageHelpers.RoundDoubleToInt(gc.RotatedWidth / 72 * dpi);
					height = ImageHelpers.RoundDoubleToInt(gc.RotatedHeight / 72 * dpi);
					resolution = dpi;
				}

				Bitmap bitmap =  new Bitmap (width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

				Graphics graphics = Graphics.FromImage(bitmap);
				
				try
				{
					graphics.Clear(options.NightMode?Color.Black:Color.White);
					
					gc.SkipImages = options.RenderText;
					gc.HasSoftMask = options.RenderImages;
					gc.HasBlendMode = options.RenderVector;
					gc.hasTextLayer = !options.RenderCurves;

					gc.Zoom = width;
					gc.RulesB = (WriteMode) options.VectorSmoothingMode;
					gc.RulesC = (WriteMode) options.ImageInterpolationMode;
					gc.RulesA = (WriteMode) options.TextSmoothingMode;
					gc.invertColors = options.NightMode;
					
					if (options.TextSmoothingMode == GraphicsTransformationQuality.HighSpeed)
						FontRenderSettings.LoadMode = SegmentMode.None;
					else
						switch (options.FontHinting)
						{
							case FontHintingMode.Default:
								FontRenderSettings.LoadMode = SegmentMode.Antialias;
								break;
							case FontHintingMode.Stronger:
								FontRenderSettings.LoadMode = SegmentMode.CleartypeHorizontal;
								break;
					}
					
					if (Options2.ShowWatermark)
					{
						string watermarkType = null;
						if (Options2.IsTrial)
							watermarkType = ResourceStrings.DecodeString("", 58534);
						else if (!Options2.AllowCopy || !Options2.AllowPrint || !Options2.CanWriteText)
							watermarkType = ResourceStrings.DecodeString("", 57768);
						else
							throw new DocumentException(ResourceStrings.DecodeString("", 61118) );

						using (System.Drawing.Font font = 
								   new System.Drawing.Font(ResourceStrings.DecodeString("", 61882), 
										0.11111111f*resolution, 
										FontStyle.Regular, GraphicsUnit.Point))
						{
							using (System.Drawing.Brush brush = 
									   new System.Drawing.SolidBrush(Color.Gray))
							{
								graphics.DrawString(watermarkType, font, brush, 30, 30);
							}
						}
					}else
						gc.RenderPage(ref graphics, ref bitmap);
					
				}
				finally
				{
					graphics.Dispose();
				}
				
				bitmap.RotateFlip((System.Drawing.RotateFlipType)options.OutputRotation);

				Bytescout.PDFRenderer.ImageBitsPerPixel indexedBitsInfo = options.BitsPerPixel;

				if (options.TiffCompression == TIFFCompression.CCITT3 ||
					options.TiffCompression == TIFFCompression.CCITT4 )
				{
					indexedBitsInfo = Bytescout.PDFRenderer.ImageBitsPerPixel.BPP1;
				}

				switch (indexedBitsInfo)
				{
					case Bytescout.PDFRenderer.ImageBitsPerPixel.BPP1:

						if (options.OneBitAlgorithm == default(OneBitConversionAlgorithm)) 
						{
							Bitmap clonedBitmap = (Bitmap)bitmap.Clone();

							ImageHelpers.Thresholding.ToGrayscale(clonedBitmap);						// 1) convert to grayscale
							int thresh = ImageHelpers.Thresholding.ComputeOtsuThreshold (clonedBitmap);			// 2) calculate threshold
							ImageHelpers.Thresholding.ApplyBinaryThreshold (clonedBitmap, thresh);				// 3) convert image to binary 

							Bitmap NewImage = clonedBitmap.Clone(new Rectangle(0,0,bitmap.Width, bitmap.Height),System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
							clonedBitmap.Dispose();
							bitmap.Dispose();									// 4) Dispose 24bpp image
							bitmap = NewImage;
						}
						else if (options.OneBitAlgorithm == OneBitConversionAlgorithm.BayerOrderedDithering) 
						{
							ImageHelpers.ConvertToBlackAndWhite (ref bitmap);								// just convert image
						}
						break;

					case Bytescout.PDFRenderer.ImageBitsPerPixel.BPP8:							
						Bitmap indexedBitMap = bitmap.Clone(new Rectangle(0,0,bitmap.Width, bitmap.Height),
							System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
						bitmap.Dispose();
						bitmap = indexedBitMap;
						break;

					case Bytescout.PDFRenderer.ImageBitsPerPixel.BPP32:
						Bitmap indexedBitMap32 = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
							System.Drawing.Imaging.PixelFormat.Format32bppArgb);
						bitmap.Dispose();
						bitmap = indexedBitMap32;
						break;
				}

				if (options.OutputResolution > 0.0f)
				{
					bitmap.SetResolution(options.OutputResolution, options.OutputResolution);
				}
				else
				{
					bitmap.SetResolution(resolution,resolution);
				}

				return bitmap;
			}
		}
		catch(CancelledException)
		{
			throw new ExportCanceledException();
		}
		catch(DocumentException)
		{
			throw;
		}
		catch (Exception ex)
		{
			throw new DocumentException(ResourceStrings.DecodeString("", 60310) + ex.Message, ex);
		}
	}

	#endregion
	#region Rendering pages to files

	/// <summary>
	/// Renders specified page to file
	/// </summary>
	/// <param name="outputFilePath">Resulting image file path</param>
	/// <param name="format">Format of resulting file</param>
	/// <param name="pageNumber">Zero based number of page</param>
	/// <param name="dpi">Desired horizontal resolution of file</param>
	public void SaveImage(string outputFilePath, ImageFormatKind format, int pageNumber, float dpi)
	{
		SaveImage(outputFilePath, format, pageNumber, dpi, (RenderSettings)null) ;
	}

	/// <summary>
	/// Renders specified page to file
	/// </summary>
	/// <param name="outputFilePath">Resulting image file path</param>
	/// <param name="format">Format of resulting file</param>
	/// <param name="pageNumber">Zero based number of page</param>
	/// <param name="dpi">Desired horizontal resolution of file</param>
	/// <param name="options">Rendering options</param>
	public void SaveImage(string outputFilePath, ImageFormatKind format, int pageNumber, float dpi, RenderSettings options)
	{
		using (FileStream resultStream =  new FileStream (outputFilePath, FileMode.Create, FileAccess.Write))
		{
			SaveImage((Stream)resultStream, format, pageNumber, dpi, options);
		}
	}

	/// <summary>
	/// Renders specified page to file
	/// </summary>
	/// <param name="outputFilePath">Resulting image file path</param>
	/// <param name="format">Format of resulting file</param>
	/// <param name="pageNumber">Zero based number of page</param>
	/// <param name="width">Desired width of resulting file</param>
	/// <param name="height">Desired height of resulting file</param>
	public void SaveImage(string outputFilePath, ImageFormatKind format, int pageNumber, int width, int height)
	{
		SaveImage(outputFilePath, format, pageNumber, width, height, (RenderSettings)null);
	}

	/// <summary>
	/// Renders specified page to file
	/// </summary>
	/// <param name="outputFilePath">Resulting image file path</param>
	/// <param name="format">Format of resulting file</param>
	/// <param name="pageNumber">Zero based number of page</param>
	/// <param name="width">Desired width of resulting file</param>
	/// <param name="height">Desired height of resulting file</param>
	/// <param name="options">Rendering options</param>
	public void SaveImage(string outputFilePath, ImageFormatKind format, int pageNumber, int width, int height, RenderSettings options )
	{
		using (FileStream resultStream =  new FileStream (outputFilePath, FileMode.Create, FileAccess.Write))
		{
			SaveImage((Stream)resultStream, format, pageNumber, width, height, options);
		}
	}

	/// <summary>
	/// Renders specified page to stream
	/// </summary>
	/// <param name="stream">Stream where image will be saved</param>
	/// <param name="format">Format of resulting image</param>
	/// <param name="pageNumber">Zero based number of page</param>
	/// <param name="dpi">Desired horizontal resolution of file</param>
	[System.Runtime.InteropServices.ComVisible(false)]
	public void SaveImage(Stream stream, ImageFormatKind format, int pageNumber, float dpi)
	{
		SaveImage(stream, format, pageNumber, dpi, (RenderSettings)null);
	}

	/// <summary>
	/// Renders specified page to stream
	/// </summary>
	/// <param name="stream">Stream where image will be saved</param>
	/// <param name="format">Format of resulting image</param>
	/// <param name="pageNumber">Zero based number of page</param>
	/// <param name="dpi">Desired horizontal resolution of file</param>
	/// <param name="options">Rendering options</param>
	[System.Runtime.InteropServices.ComVisible(false)]
	public void SaveImage(Stream stream, ImageFormatKind format, int pageNumber, float dpi, RenderSettings options)
	{
		using (Image resultImage =  RenderImage(pageNumber, dpi, options))
		{
			SaveImage(resultImage, stream, format, options);
		}
	}

	/// <summary>
	/// Renders specified page to stream
	/// </summary>
	/// <param name="stream">Stream where image will be saved</param>
	/// <param name="format">Format of resulting image</param>
	/// <param name="pageNumber">Zero based number of page</param>
	/// <param name="width">Desired width of resulting file</param>
	/// <param name="height">Desired height of resulting file</param>
	[System.Runtime.InteropServices.ComVisible(false)]
	public void SaveImage(
		Stream stream, ImageFormatKind format, int pageNumber, int width, int height)
	{
		SaveImage(stream, format, pageNumber, width, height, (RenderSettings)null);
	}

	/// <summary>
	/// Renders specified page to stream
	/// </summary>
	/// <param name="stream">Stream where image will be saved</param>
	/// <param name="format">Format of resulting image</param>
	/// <param name="pageNumber">Zero based number of page</param>
	/// <param name="width">Desired width of resulting file</param>
	/// <param name="height">Desired height of resulting file</param>
	/// <param name="options">Rendering options</param>
	[System.Runtime.InteropServices.ComVisible(false)]
	public void SaveImage(Stream stream, ImageFormatKind format, int pageNumber, int width, int height, RenderSettings options )
	{
		using (Image resultImage =  RenderImage(pageNumber, width, height, options))
		{
			SaveImage(resultImage, stream, format, options);
		}
	}

	private void SaveImage(Image image, Stream stream, ImageFormatKind format, RenderSettings options)
	{
		if (options == null) { options = defaultRenderOptions ;}

		try
		{
			// JPEG is saved through its encoder so that the quality setting is applied
			if (format == ImageFormatKind.jpeg)
			{
				
				ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
				ImageCodecInfo jpegCodecInfo = null;
	
				for (int i = 0; i < info.Length; i++)
				{
					if (info[i].MimeType == ResourceStrings.DecodeString("", 60879))
					{
						jpegCodecInfo = info[i];
					}
				}
			
				EncoderParameters parameters = new EncoderParameters(1);
				parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)options.JpegQuality);
				image.Save(stream, jpegCodecInfo, parameters);
			} else
				image.Save(stream, GetImageFormat(format));
			stream.Flush();
		}
		catch (Exception ex)
		{
			throw new DocumentException(ResourceStrings.DecodeString("", 61279),  ex);
		}
	}

	private System.Drawing.Imaging.ImageFormat GetImageFormat(ImageFormatKind format)
	{
		switch (format)
		{
			case ImageFormatKind.bmp:
				return System.Drawing.Imaging.ImageFormat.Bmp;
			case ImageFormatKind.gif:
				return System.Drawing.Imaging.ImageFormat.Gif;
			case ImageFormatKind.jpeg:
				return System.Drawing.Imaging.ImageFormat.Jpeg;
			case ImageFormatKind.png:
				return System.Drawing.Imaging.ImageFormat.Png;
			case ImageFormatKind.tiff:
				return System.Drawing.Imaging.ImageFormat.Tiff;
			default:
				return System.Drawing.Imaging.ImageFormat.Png;
		}
	}

	/// <summary>
	/// Renders selected pages to single TIFF file
	/// </summary>
	/// <param name="outputFile">Path of TIFF file</param>
	/// <param name="fromPageNumber">Starting page number</param>
	/// <param name="toPageNumber">Finishing page number</param>
	/// <param name="dpi">Dpi</param>
	public void SaveTiff(
		string outputFile, int fromPageNumber, int toPageNumber, float dpi)
	{
		SaveTiff(outputFile, fromPageNumber, toPageNumber, dpi, new RenderSettings()) ;
	}

	/// <summary>
	/// Renders selected pages to single TIFF file
	/// </summary>
	/// <param name="outputFile">Path of TIFF file</param>
	/// <param name="fromPageNumber">Starting page number</param>
	/// <param name="toPageNumber">Finishing page number</param>
	/// <param name="dpi">Dpi</param>
	/// <param name="options">Rendering options</param>
	public void SaveTiff(
		string outputFile, int fromPageNumber, int toPageNumber, float dpi, RenderSettings options)
	{
		using (FileStream resultStream =  new FileStream (outputFile, FileMode.Create, FileAccess.ReadWrite))
		{
			SaveTiff((Stream)resultStream, fromPageNumber, toPageNumber, dpi, options);
		}
	}

	/// <summary>
	/// Renders selected pages to single TIFF file
	/// </summary>
	/// <param name="outputFile">Path of TIFF file</param>
	/// <param name="fromPageNumber">Starting page number</param>
	/// <param name="toPageNumber">Finishing page number</param>
	/// <param name="width">Desired width of resulting file</param>
	/// <param name="height">Desired height of resulting file</param>
	public void SaveTiff(
		string outputFile, int fromPageNumber, int toPageNumber, int width, int height)
	{
		SaveTiff(outputFile, fromPageNumber, toPageNumber, width, height, new RenderSettings()) ;
	}

	/// <summary>
	/// Renders selected pages to single TIFF file
	/// </summary>
	/// <param name="outputFile">Path of TIFF file</param>
	/// <param name="fromPageNumber">Starting page number</param>
	/// <param name="toPageNumber">Finishing page number</param>
	/// <param name="width">Desired width of resulting file</param>
	/// <param name="height">Desired height of resulting file</param>
	/// <param name="options">Rendering options</param>
	public void SaveTiff(
		string outputFile, int fromPageNumber, int toPageNumber, int width, int height, RenderSettings options)
	{
		using (FileStream resultStream =  new FileStream (outputFile, FileMode.Create, FileAccess.ReadWrite))
		{
			SaveTiff((Stream)resultStream, fromPageNumber, toPageNumber, width, height, options);
		}
	}

	/// <summary>
	/// Renders selected pages to single TIFF stream
	/// </summary>
	/// <param name="outputStream">TIFF Stream</param>
	/// <param name="fromPageNumber">Starting page number</param>
	/// <param name="toPageNumber">Finishing page number</param>
	/// <param name="dpi">Dpi</param>
	[System.Runtime.InteropServices.ComVisible(false)]
	public void SaveTiff(
		Stream outputStream, int fromPageNumber, int toPageNumber, float dpi)
	{
		SaveTiff(outputStream, fromPageNumber, toPageNumber, dpi, new RenderSettings());
	}

	/// <summary>
	/// Renders selected pages to single TIFF stream
	/// </summary>
	/// <param name="outputStream">TIFF Stream</param>
	/// <param name="fromPageNumber">Starting page number</param>
	/// <param name="toPageNumber">Finishing page number</param>
	/// <param name="dpi">Dpi</param>
	/// <param name="options">Rendering options</param>
	[System.Runtime.InteropServices.ComVisible(false)]
	public void SaveTiff(
		Stream outputStream, int fromPageNumber, int toPageNumber, float dpi, RenderSettings options)
	{
		RenderPagesToTIFFStream (
			outputStream, fromPageNumber, toPageNumber, -1, -1, dpi, options);
	}

	/// <summary>
	/// Renders selected pages to single TIFF stream
	/// </summary>
	/// <param name="outputStream">TIFF Stream</param>
	/// <param name="fromPageNumber">Starting page number</param>
	/// <param name="toPageNumber">Finishing page number</param>
	/// <param name="width">Desired width of resulting file</param>
	/// <param name="height">Desired height of resulting file</param>
	[System.Runtime.InteropServices.ComVisible(false)]
	public void SaveTiff(
		Stream outputStream, int fromPageNumber, int toPageNumber, int width, int height)
	{
		SaveTiff(outputStream, fromPageNumber, toPageNumber, width, height, new RenderSettings());
	}

	/// <summary>
	/// Renders selected pages to single TIFF stream
	/// </summary>
	/// <param name="outputStream">Stream of resulting TIFF file</param>
	/// <param name="fromPageNumber">Starting page number</param>
	/// <param name="toPageNumber">Finishing page number</param>
	/// <param name="width">Desired width of resulting file</param>
	/// <param name="height">Desired height of resulting file</param>
	/// <param name="options">Rendering options</param>
	[System.Runtime.InteropServices.ComVisible(false)]
	public void SaveTiff(
		Stream outputStream, int fromPageNumber, int toPageNumber, int width, int height, RenderSettings options )
	{
		RenderPagesToTIFFStream (
			outputStream, fromPageNumber, toPageNumber, width, height, 96, options);
	}

	
	private void RenderPagesToTIFFStream(
		Stream outputStream, int fromPageNumber, int toPageNumber,
		int requiredWidth, int requiredHeight, float dpi, RenderSettings options)
	{
		if (spineDocument == null) { throw new DocumentException(ResourceStrings.DecodeString("", 59547)); } if (!ImageHelpers.ContainsIndex(spineDocument.Pages, fromPageNumber)) { string msg =  ResourceStrings.DecodeString("", 61787) ; throw new IndexOutOfRangeException(msg);
		}

		if (toPageNumber == -1)
		{
			toPageNumber = Finish() - 1;
		}
		if (!ImageHelpers.ContainsIndex(spineDocument.Pages, toPageNumber)) 
		{ 
			string msg =  ResourceStrings.DecodeString("", 60410) ; 
			throw new IndexOutOfRangeException(msg );
		}
		if (fromPageNumber>toPageNumber)
		{
			throw new ArgumentException(ResourceStrings.DecodeString("", 61137) );
		}

		if (options == null) { options = defaultRenderOptions ;}
		ApplyOptions(options) ;

		// Jpeg compressed TIFF files are written through the TIFF writer
		if (options.TiffCompression == TIFFCompression.JPEG)
		{
			int numPages = toPageNumber - fromPageNumber + 1;
			
			using (Tiff tiff = Tiff.ClientOpen(ResourceStrings.DecodeString("", 61683), ResourceStrings.DecodeString("", 61106), outputStream, new TiffStream()))
			{
				int c = 0;
				for ( int i = fromPageNumber;  i <= toPageNumber; i++)
				{
					using (Bitmap resultImage = (Bitmap)GetPageImage(i, dpi, requiredWidth, requiredHeight, options))
					{
						// convert image to TIFF compatible format
						byte[] buffer = GetBitmapBytes (resultImage, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

						// set TIFF page parameters
						tiff.SetField(TiffTag.IMAGEWIDTH, new object[] { resultImage.Width });
						tiff.SetField(TiffTag.IMAGELENGTH, new object[] { resultImage.Height });
						tiff.SetField(TiffTag.ROWSPERSTRIP, new object[] { resultImage.Height });
						tiff.SetField(TiffTag.SAMPLESPERPIXEL, new object[] { 3 });
						tiff.SetField(TiffTag.BITSPERSAMPLE, new object[] { 8 });
						tiff.SetField(TiffTag.XRESOLUTION, new object[] { options.OutputResolution > 0.0f ? options.OutputResolution : dpi });
						tiff.SetField(TiffTag.YRESOLUTION, new object[] { options.OutputResolution > 0.0f ? options.OutputResolution : dpi });
						tiff.SetField(TiffTag.PHOTOMETRIC, new object[] { Photometric.YCBCR });
						tiff.SetField(TiffTag.PLANARCONFIG, new object[] { PlanarConfig.CONTIG });
						tiff.SetField(TiffTag.COMPRESSION, new object[] { Compression.JPEG });
						tiff.SetField(TiffTag.JPEGCOLORMODE, new object[] { JpegColorMode.RGB });
						tiff.SetField(TiffTag.JPEGTABLESMODE, new object[] { JpegTablesMode.NONE });
						tiff.SetField(TiffTag.JPEGQUALITY, new object[] { options.JpegQuality });
						tiff.SetField(TiffTag.SUBFILETYPE, new object[] { FileType.PAGE });
						tiff.SetField(TiffTag.PAGENUMBER, new object[] { c, numPages });

						// put pixel data into the order the TIFF writer expects
						SwapRedAndBlue (buffer, resultImage.Width, resultImage.Height);
						RemoveStridePadding (buffer, resultImage.Width, resultImage.Height);

						// save image data
						tiff.WriteEncodedStrip(0, buffer, resultImage.Height * resultImage.Width * 3);

						// save page
						tiff.WriteDirectory();
					}
					c++;
				}
				tiff.Flush();
				outputStream.Flush();
			}
		} else
		{
			
			System.Drawing.Imaging.EncoderParameters imageParameters = null;
			System.Drawing.Imaging.Encoder paramEncoder = System.Drawing.Imaging.Encoder.SaveFlag;
	
			System.Drawing.Imaging.Encoder compressionEncoder = System.Drawing.Imaging.Encoder.Compression;

			ImageCodecInfo encoderInfo = ImageHelpers.FindImageCodec(ResourceStrings.DecodeString("", 58685));
			long compr = GetCompressionValue(options.TiffCompression) ;

			
			Image origImg = null;
			
			for (int i = fromPageNumber; i <= toPageNumber; i++)
			{
				Bitmap resultImage = (Bitmap)GetPageImage(i, dpi, requiredWidth, requiredHeight, options);
				
				if (options.OutputResolution > 0.0f)
				{
					resultImage.SetResolution (options.OutputResolution, options.OutputResolution) ;
				}
				
				try
				{
					imageParameters = new EncoderParameters(2);
					imageParameters.Param[1] = new EncoderParameter(compressionEncoder, compr);

					if (i == fromPageNumber)
					{
						origImg = resultImage;
						imageParameters.Param[0] = new EncoderParameter(paramEncoder, (long)EncoderValue.MultiFrame);
						origImg.Save(outputStream, encoderInfo, imageParameters);
					}
					else
					{
						imageParameters.Param[0] = new EncoderParameter(paramEncoder, (long)EncoderValue.FrameDimensionPage);
						origImg.SaveAdd(resultImage, imageParameters);
					}
				}
				finally
				{
					if (i != fromPageNumber && resultImage != null)
					{
						resultImage.Dispose();
					}
				}
			}
		
			imageParameters = new EncoderParameters(1);
			imageParameters.Param[0] = new EncoderParameter(paramEncoder, (long)EncoderValue.Flush);
			origImg.SaveAdd(imageParameters);
		
			outputStream.Flush();
			origImg.Dispose();
		}
	}

	private static byte[] GetBitmapBytes(Bitmap bitmap, System.Drawing.Imaging.PixelFormat format)
	{
		System.Drawing.Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
		byte[] buffer;
		try
		{
			System.Drawing.Imaging.BitmapData bmpData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, format);
			buffer = new byte[bmpData.Stride * bmpData.Height];
			System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, buffer, 0, buffer.Length);
			bitmap.UnlockBits(bmpData);
		}
		catch
		{
			return null;
		}

		return buffer;
	}

	private static void SwapRedAndBlue(byte[] buf, int nWidth, int nHeight)
	{
		int stride = buf.Length / nHeight;
		for( int j = 0; j < nHeight; j++)
		{
			int wstart = stride * j;
			int wend = wstart + nWidth * 3;
			for (int i=wstart;  i < wend; i+= 3)
			{
				byte b2 = buf[i+2];
				buf[i+2] = buf[i];
				buf[i] = b2;
			}
		}
	}

	private static void RemoveStridePadding(byte[] buf, int nWidth, int nHeight)
	{
		int stride = buf.Length / nHeight, len;

		len = nWidth * 3;
		for(int j = 1; j < nHeight; j++)
		{//compact blank space between right end line and next line
			System.Buffer.BlockCopy(buf, j * stride, buf, j * len, len);					
		}
	}

	private long GetCompressionValue(TIFFCompression compression)
	{
		switch (compression)
		{
			case TIFFCompression.None:
				return (long)EncoderValue.CompressionNone;
			case TIFFCompression.LZW:
				return (long)EncoderValue.CompressionLZW;
			case TIFFCompression.CCITT3:
				return (long)EncoderValue.CompressionCCITT3;
			case TIFFCompression.CCITT4:
				return (long)EncoderValue.CompressionCCITT4;
			case TIFFCompression.RLE:
				return (long)EncoderValue.CompressionRle;
			default:
				return (long)EncoderValue.CompressionLZW;
		}
	}

	#endregion
	#region Progress

	void HandleProgress(double progress, ref bool cancel)
	{
		OnProgress (RenderStage.Rendering, progress, ref cancel);
	}

	#endregion
}
