/// <summary>
/// The two Data Matrix families a layout belongs to: Square is ECC 200 (square and rectangular
/// sizes, Reed-Solomon codewords), Rectangular the older ECC 000-140 (odd square sizes, bits
/// placed by table).
/// </summary>
internal enum Toggle2
{
	Square,
	Rectangular
}
