/// <summary>
/// The data formats of an ECC 000-140 Data Matrix symbol, in the order of their format
/// numbers: the CRC of the data starts with (number + 1) * 256. QRCode packs digits in base 11,
/// DataMatrix upper case letters in base 27, UPCEAN letters, digits and punctuation in base 41,
/// OTHER letters and digits in base 37, MicroQRCode 7-bit ASCII and PDF417 8-bit bytes.
/// </summary>
internal enum Tag
{
	QRCode,
	DataMatrix,
	UPCEAN,
	OTHER,
	MicroQRCode,
	PDF417
}
