/// <summary>
/// Xor is 0, Rc4 1 and CryptoApi 2; default(Rule) is Xor.
/// </summary>
internal enum Rule
{
	Xor,
	Rc4,
	CryptoApi
}
