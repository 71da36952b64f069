/// <summary>
/// Print setting of PdfEncryptionOptions, read from permission bit 12: L40Bits when the bit is
/// clear, L128Bits when it is set (and always for 128-bit RC4).
/// </summary>
internal enum FieldFlag
{
	L40Bits,
	L128Bits
}
