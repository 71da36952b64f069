/// <summary>
/// Raised by BorderStyleSettings after one of its values was stored.
/// </summary>
internal delegate void ChangedHandler(object sender);
