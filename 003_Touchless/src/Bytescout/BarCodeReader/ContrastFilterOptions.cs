// ContrastFilterOptions.cs


namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Contrast image processing filter options.
	/// </summary>
	class ContrastFilterOptions: IImageProcessingFilterOptions
	{
		/// <summary>
		/// There is no default contrast, so the value must always be supplied.
		/// </summary>
		public ContrastFilterOptions(int contrast)
		{
			Contrast = contrast;
		}

		/// <summary>
		/// Contrast level.
		/// </summary>
		public int Contrast { get; set; }

		/// <summary>
		/// Serializes options for making a part of the profile JSON.
		/// </summary>
		public object[] SerializeForProfile()
		{
			// Contrast has no default to drop, so it is always written, even when it is 0.
			return new object[] { Contrast };
		}

		public IImageProcessingFilterOptions Clone()
		{
			return new ContrastFilterOptions(Contrast);
		}
	}
}
