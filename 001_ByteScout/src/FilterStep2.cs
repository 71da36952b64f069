/*
 * Pairs a filter type with its options object; FilterChain passes null options for CropDark,
 * CropLight and Negate.
 */
using Bytescout.BarCodeReader;

internal class FilterStep2
{
	private ImageProcessingFilterType filterType;

	private IImageProcessingFilterOptions options;

	public ImageProcessingFilterType FilterType
	{
		get
		{
			return this.filterType;
		}
		set
		{
			this.filterType = value;
		}
	}

	public IImageProcessingFilterOptions Options
	{
		get
		{
			return this.options;
		}
		set
		{
			this.options = value;
		}
	}

	public FilterStep2(ImageProcessingFilterType filterType, IImageProcessingFilterOptions options)
	{
		this.FilterType = filterType;
		// Options are stored by reference, not cloned.
		this.Options = options;
	}
}
