/// <summary>
/// What a detector or codec looks for and reports on its annotations: marker shapes and rings,
/// contour pieces, polarity, and the barcode symbologies (Aztec, PDF417, QR Code).
/// </summary>
internal enum ShapeKind
{
	Rectangle,
	Rect,
	Line,
	Curve,
	Bend,
	Chain,
	Tee,
	Zigzag,
	Straight,
	Smooth,
	Thick,
	Merged,
	Positive,
	Negative,
	Frame,
	StandardRing,
	ExtendedRing,
	Aztec,
	Pdf417,
	QrCode,
	angle_search
}
