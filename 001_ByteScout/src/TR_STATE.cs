/// <summary>
/// Takes a Cell sender and ExceptionEventArgs, shaped like an event handler.
/// </summary>
internal delegate void ResultCallback(Cell sender, ExceptionEventArgs e);
