/// <summary>
/// Takes an array of argument objects and a Cell, and returns an object.
/// </summary>
internal delegate object Hook(object[] args, Cell cell);
