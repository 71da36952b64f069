/// <summary>
/// Raised by a ScaleState when the fill changes.
/// </summary>
internal delegate void FillChangedHandler(object sender);
