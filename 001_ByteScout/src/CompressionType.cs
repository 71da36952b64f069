/// <summary>
/// The direction in which a table cell spreads over its neighbours (None, Forward, Backward);
/// Flate is the layout's default constant.
/// </summary>
internal enum CompressionType
{
	None,
	Forward,
	Backward,
	Flate
}
