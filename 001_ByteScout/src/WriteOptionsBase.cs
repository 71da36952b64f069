/// <summary>
/// Base of SaveOptions: the option that holds for every operation on the document, not only for
/// writing it.
/// </summary>
internal abstract class WriteOptionsBase
{
	private bool throwOnError;

	/// <summary>
	/// A formula that cannot be calculated (an add-in or external library function) throws a
	/// FormulaCalculationException instead of giving #NAME?.
	/// </summary>
	public bool ThrowOnError
	{
		get { return throwOnError; }
		set { throwOnError = value; }
	}
}
