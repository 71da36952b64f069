/// <summary>
/// Receives a progress value as a double and returns nothing.
/// </summary>
internal delegate void ProgressNotifier(double progress);
