// BlurFilterOptions.cs


namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Blur image processing filter options.
	/// </summary>
	class BlurFilterOptions: IImageProcessingFilterOptions
	{
		public BlurFilterOptions()
		{
		}

		public BlurFilterOptions(int blockSize)
		{
			// The value is stored as given, with no range check.
			BlockSize = blockSize;
		}

		/// <summary>
		/// Block size.
		/// </summary>
		public int BlockSize { get; set; } = 2;

		/// <summary>
		/// Serializes options for making a part of the profile JSON. If there is nothing, then it returns an empty array.
		/// </summary>
		public object[] SerializeForProfile()
		{
			// The default of 2 gives an empty array. Any other size, for example 5, gives { 5 }.
			if (BlockSize != 2)
				return new object[] { BlockSize };
			return new object[] { };
		}

		public IImageProcessingFilterOptions Clone()
		{
			return new BlurFilterOptions(BlockSize);
		}
	}
}
