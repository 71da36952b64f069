// MedianFilterOptions.cs


namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Median image processing filter options.
	/// </summary>
	class MedianFilterOptions: IImageProcessingFilterOptions
	{
		public MedianFilterOptions()
		{
		}

		public MedianFilterOptions(int blockSize)
		{
			// The caller supplies the block size. The value is not checked here.
			BlockSize = blockSize;
		}

		/// <summary>
		/// Block size. Usually 3.
		/// </summary>
		public int BlockSize { get; set; } = 3;

		/// <summary>
		/// Serializes options for making a part of the profile JSON. If there is nothing, then it returns an empty array.
		/// </summary>
		public object[] SerializeForProfile()
		{
			// The default size of 3 is left out of the profile, so a reader must use 3 when the
			// array is empty.
			if (BlockSize != 3)
				return new object[] { BlockSize };
			return new object[] { };
		}

		public IImageProcessingFilterOptions Clone()
		{
			return new MedianFilterOptions(BlockSize);
		}
	}
}
