/// <summary>
/// Called with a sheet, a name and arguments; handled is passed by ref so the handler can report
/// whether it dealt with the call.
/// </summary>
internal delegate object ScriptHandler(Worksheet sheet, string name, object[] args, ref bool handled);
