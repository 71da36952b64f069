namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// The holder's data read from the PDF417 barcode of a driver licence or identification card.
	/// </summary>
	public class IdentificationCard
	{
		/// <summary>
		/// The holder's weight; null when the data gives none.
		/// </summary>
		public Weight Weight { get; set; }
	}
}
