/// <summary>
/// Raised by a ShapeCollection when its paths change.
/// </summary>
internal delegate void ShapeChangedHandler(object sender);
