using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;

using Bytescout.BarCodeReader;

/// <summary>
/// Collection of the image processing filters, the <see cref="ImageProcessing"/> calls all filters in this collection in the given order.
/// </summary>
internal class FilterChain
{
	/// <summary>
	/// Items
	/// </summary>
	private readonly List<FilterStep2> filters;

	/// <summary>
	/// Get an element of the collection at the specified index.
	/// </summary>
	/// <param name="index">index of the element.</param>
	/// <returns>Returns the element of the collection at the specified index.</returns>
	internal FilterStep2 this[int index] => this.filters[index];

	/// <summary>
	/// Creates instance of the <see cref="FilterChain"/>.
	/// </summary>
	public FilterChain() => filters = new List<FilterStep2>();

	/// <summary>Creates instance of the <see cref="FilterChain"/> over the given list.</summary>
	/// <param name="listToConvert"></param>
	internal FilterChain(List<FilterStep2> listToConvert) => this.filters = listToConvert;

	/// <summary>
	/// Creates instance of the <see cref="FilterChain"/> with all filters from the given <see cref="FilterChain"/>.
	/// </summary>
	/// <param name="filterCollection">Source collection.</param>
	public FilterChain(FilterChain filterCollection)
		: this() => filters.AddRange(filterCollection.GetFilters());

	/// <summary>
	/// Returns list.
	/// </summary>
	/// <returns></returns>
	internal List<FilterStep2> GetFilters() => this.filters;

	/// <summary>
	/// Number of the elements in the collection.
	/// </summary>
	public int Count => filters.Count;

	/// <summary>
	/// Returns an enumerator over the filters.
	/// </summary>
	/// <returns></returns>
	public IEnumerator GetEnumerator() => filters.GetEnumerator();

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.Median"/> filter.
	/// </summary>
	public void AddMedian()
	{
		this.RemoveType(ImageProcessingFilterType.Median);
		this.filters.Add(new FilterStep2(ImageProcessingFilterType.Median, new MedianFilterOptions()));
	}

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.Blur"/> filter.
	/// </summary>
	public void AddBlur()
	{
		this.RemoveType(ImageProcessingFilterType.Blur);
		this.filters.Add(new FilterStep2(ImageProcessingFilterType.Blur, new BlurFilterOptions()));
	}

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.Contrast"/> filter.
	/// </summary>
	/// <param name="contrast"></param>
	public void AddContrast(int contrast)
	{
		this.RemoveType(ImageProcessingFilterType.Contrast);
		this.filters.Add(new FilterStep2(ImageProcessingFilterType.Contrast, new ContrastFilterOptions(contrast)));
	}

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.Scale"/> filter.
	/// </summary>
	public void AddScale()
	{
		this.RemoveType(ImageProcessingFilterType.Scale);
		this.filters.Add(new FilterStep2(ImageProcessingFilterType.Scale, new ScaleFilterOptions()));
	}
	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.Scale"/> filter.
	/// </summary>
	public void AddScale(double scaleFactor)
	{
		if (Math.Abs(scaleFactor) < double.Epsilon)
			throw new ArgumentException("Factor must not be equals to 0");

		this.RemoveType(ImageProcessingFilterType.Scale);
		this.filters.Add(
			new FilterStep2(ImageProcessingFilterType.Scale, new ScaleFilterOptions(scaleFactor, InterpolationMode.HighQualityBicubic)));
	}

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.Scale"/> filter.
	/// </summary>
	public void AddScale(double scaleFactor, InterpolationMode interpolationMode)
	{
		this.RemoveType(ImageProcessingFilterType.Scale);
		this.filters.Add(new FilterStep2(ImageProcessingFilterType.Scale, new ScaleFilterOptions(scaleFactor, interpolationMode)));
	}

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.Scale"/> filter.
	/// </summary>
	public void AddScale(int autoSizeLimit)
	{
		this.RemoveType(ImageProcessingFilterType.Scale);
		this.filters.Add(new FilterStep2(ImageProcessingFilterType.Scale, new ScaleFilterOptions(autoSizeLimit)));
	}

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.Scale"/> filter.
	/// </summary>
	public void AddScale(int autoSizeLimit, InterpolationMode interpolationMode)
	{
		this.RemoveType(ImageProcessingFilterType.Scale);
		this.filters.Add(new FilterStep2(ImageProcessingFilterType.Scale, new ScaleFilterOptions(autoSizeLimit, interpolationMode)));
	}

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.Scale"/> filter.
	/// </summary>
	public void AddScale(int autoSizeLimit, bool enlargeSmallImages)
	{
		this.RemoveType(ImageProcessingFilterType.Scale);
		this.filters.Add(new FilterStep2(ImageProcessingFilterType.Scale, new ScaleFilterOptions(autoSizeLimit, enlargeSmallImages)));
	}

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.Scale"/> filter.
	/// </summary>
	public void AddScale(int autoSizeLimit, bool enlargeSmallImages, InterpolationMode interpolationMode)
	{
		this.RemoveType(ImageProcessingFilterType.Scale);
		this.filters.Add(new FilterStep2(ImageProcessingFilterType.Scale, new ScaleFilterOptions(autoSizeLimit, enlargeSmallImages, interpolationMode)));
	}

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.CropDark"/> filter.
	/// </summary>
	public void AddCropDark()
	{
		this.RemoveType(ImageProcessingFilterType.CropDark);
		this.filters.Add(new FilterStep2(ImageProcessingFilterType.CropDark, null));
	}

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.CropLight"/> filter.
	/// </summary>
	public void AddCropLight()
	{
		this.RemoveType(ImageProcessingFilterType.CropLight);
		this.filters.Add(new FilterStep2(ImageProcessingFilterType.CropLight, null));
	}

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.Gamma"/> filter.
	/// </summary>
	public void AddGamma()
	{
		this.RemoveType(ImageProcessingFilterType.Gamma);
		this.filters.Add(new FilterStep2(ImageProcessingFilterType.Gamma, new GammaFilterOptions()));
	}

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.Gamma"/> filter.
	/// </summary>
	public void AddGamma(double gamma)
	{
		this.RemoveType(ImageProcessingFilterType.Gamma);
		filters.Add(new FilterStep2(ImageProcessingFilterType.Gamma, new GammaFilterOptions(gamma)));
	}

	/// <summary>
	/// Adds the <see cref="ImageProcessingFilterType.Negate"/> filter.
	/// </summary>
	public void AddNegate()
	{
		this.RemoveType(ImageProcessingFilterType.Negate);
		this.filters.Add(new FilterStep2(ImageProcessingFilterType.Negate, null));
	}

	/// <summary>
	/// Removes all filters from the collection.
	/// </summary>
	public void Clear() => this.filters.Clear();

	/// <summary>
	/// Does collection contains type of the given <paramref name="filterTypes"/>.
	/// </summary>
	/// <param name="filterTypes"></param>
	/// <returns></returns>
	internal bool Contains(ImageProcessingFilterType filterTypes)
	{
		return this.filters.Exists(f => f.FilterType == filterTypes);
	}

	/// <summary>
	/// Removes all filters (<paramref name="filterTypes"/>) from the collection.
	/// </summary>
	/// <param name="filterTypes">Type of the filters to remove</param>
	internal void RemoveType(ImageProcessingFilterType filterTypes)
	{
		this.filters.RemoveAll(f => f.FilterType == filterTypes);
	}

	/// <summary>
	/// Removes filter with given <paramref name="index"/>.
	/// </summary>
	/// <param name="index">Index of the filter to remove</param>
	internal void RemoveAt(int index) => this.filters.RemoveAt(index);

	/// <summary>
	/// Add given collection.        
	/// </summary>
	/// <param name="filters">Collection of the filter to add.</param>
	internal void AddRange(List<FilterStep2> filters) =>
		this.filters.AddRange(filters);

	/// <summary>
	/// Add given collection.        
	/// </summary>
	/// <param name="filters">Collection of the filter to add.</param>
	internal void AddRange(FilterChain filters) =>
		this.filters.AddRange(filters.GetFilters());

	internal IImageProcessingFilterOptions GetOptions(ImageProcessingFilterType type)
	{
		foreach (var option in filters)
			if (option.FilterType == type)
				return option.Options;
		return null;
	}

	internal T GetOptions2<T>(ImageProcessingFilterType type) where T : IImageProcessingFilterOptions
	{
		foreach (var option in filters)
			if (option.FilterType == type)
				return (T)option.Options;
		return default(T);
	}

	internal void WriteProfile(ref Newtonsoft.Json.Linq.JObject node, bool noPrefix = false)
	{
		for (int i = 0; i < filters.Count; ++i)
		{
			string filterName;
			switch (filters[i].FilterType)
			{
				case ImageProcessingFilterType.Median:
					filterName = "_Median";
					break;
				case ImageProcessingFilterType.Blur:
					filterName = "_Blur";
					break;
				case ImageProcessingFilterType.Contrast:
					filterName = "_Contrast";
					break;
				case ImageProcessingFilterType.Scale:
					filterName = "_Scale";
					break;
				case ImageProcessingFilterType.CropDark:
					filterName = "_CropDark";
					break;
				case ImageProcessingFilterType.CropLight:
					filterName = "_CropLight";
					break;
				case ImageProcessingFilterType.Gamma:
					filterName = "_Gamma";
					break;
				case ImageProcessingFilterType.Negate:
					filterName = "_Negate";
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			var prefix = noPrefix ? "" : ResourceStrings.DecodeString("", 60012);

			var jsonData = filters[i].Options?.SerializeForProfile();

			node.Add(prefix + filterName, jsonData != null ? new Newtonsoft.Json.Linq.JArray(jsonData) : new Newtonsoft.Json.Linq.JArray());
		}
	}
}
