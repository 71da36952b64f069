/// <summary>
/// Holds three shared, read-only curve domains, each built once at type initialization from three
/// hexadecimal strings fetched through StringLookup and parsed as BouncyCastle big integers.
/// </summary>
internal class CurveDomains
{
	/// <summary>
	/// A string that fails to parse as hexadecimal throws during type initialization, leaving every
	/// field here unusable.
	/// </summary>
	public static readonly CurveDomain FirstCurveDomain = new CurveDomain(new Org.BouncyCastle.Math.BigInteger(StringLookup.GetString("", 58806), 16), new Org.BouncyCastle.Math.BigInteger(StringLookup.GetString("", 61806), 16), new Org.BouncyCastle.Math.BigInteger(StringLookup.GetString("", 58745), 16), true);

	/// <summary>
	/// Built like the first domain, with the same trailing flag.
	/// </summary>
	public static readonly CurveDomain SecondCurveDomain = new CurveDomain(new Org.BouncyCastle.Math.BigInteger(StringLookup.GetString("", 61999), 16), new Org.BouncyCastle.Math.BigInteger(StringLookup.GetString("", 62630), 16), new Org.BouncyCastle.Math.BigInteger(StringLookup.GetString("", 60864), 16), true);

	/// <summary>
	/// Built like the others, with its own lookup numbers.
	/// </summary>
	public static readonly CurveDomain ThirdCurveDomain = new CurveDomain(new Org.BouncyCastle.Math.BigInteger(StringLookup.GetString("", 61062), 16), new Org.BouncyCastle.Math.BigInteger(StringLookup.GetString("", 61005), 16), new Org.BouncyCastle.Math.BigInteger(StringLookup.GetString("", 59462), 16), true);
}
