/// <summary>
/// Called with a position and a total, and returns a bool to its caller.
/// </summary>
internal delegate bool ProgressCallback2(int position, int total);
