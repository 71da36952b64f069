namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// A card holder's weight: in pounds (element DAW), in kilograms, or only as a range
	/// (element DCE). A card may carry both a value and a range.
	/// </summary>
	public class Weight
	{
		public short? Pounds { get; private set; }

		public short? Kilograms { get; private set; }

		/// <summary>
		/// True when the value was given in kilograms.
		/// </summary>
		public bool Metric { get; private set; }

		public WeightRange? WeightRange { get; set; }

		public static Weight FromImperial(short pounds)
		{
			Weight weight = new Weight();
			weight.SetImperial(pounds);
			return weight;
		}

		public static Weight FromMetric(short kilograms)
		{
			Weight weight = new Weight();
			weight.SetMetric(kilograms);
			return weight;
		}

		public static Weight FromRange(WeightRange range)
		{
			Weight weight = new Weight();
			weight.WeightRange = range;
			return weight;
		}

		public void SetImperial(short pounds)
		{
			Pounds = pounds;
			Kilograms = null;
			Metric = false;
		}

		public void SetMetric(short kilograms)
		{
			Kilograms = kilograms;
			Pounds = null;
			Metric = true;
		}
	}
}
