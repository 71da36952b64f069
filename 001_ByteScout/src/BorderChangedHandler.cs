/// <summary>
/// Raised by a StrokeState when the border changes.
/// </summary>
internal delegate void BorderChangedHandler(object sender);
