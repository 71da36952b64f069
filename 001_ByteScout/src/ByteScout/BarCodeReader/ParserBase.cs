namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Reads the value of one AAMVA data element into the card being read.
	/// </summary>
	internal abstract class ParserBase
	{
		protected ParserBase(IdentificationCard containingMember, AAMVAVersion fileAAMVAVersion, Country vehicleCountry)
		{
			ContainingMember = containingMember;
			FileAAMVAVersion = fileAAMVAVersion;
			VehicleCountry = vehicleCountry;
		}

		/// <summary>
		/// The card whose fields the parsed value is stored in.
		/// </summary>
		protected IdentificationCard ContainingMember { get; private set; }

		/// <summary>
		/// The version of the standard the data was written to.
		/// </summary>
		protected AAMVAVersion FileAAMVAVersion { get; private set; }

		protected Country VehicleCountry { get; private set; }

		public abstract void Parse(string value);
	}
}
