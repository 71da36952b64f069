/// <summary>
/// Raised by a PointPath when its points change.
/// </summary>
internal delegate void PathChangedHandler(object sender);
