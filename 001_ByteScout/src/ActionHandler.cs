/// <summary>
/// Raised by a font when its size changes.
/// </summary>
internal delegate void ActionHandler(object sender);
