/// <summary>
/// A static, opt-in file logger: nothing is written until Initialize turns logging on, chooses a
/// path (the one given or a built-in default), creates its folder and writes a header of platform
/// and assembly details. Log appends one timestamped line and LogOverwrite replaces the whole file
/// with one; both return at once while logging is off. All file writes share one lock, and I/O
/// errors from them are swallowed so a failing disk does not reach callers.
/// </summary>
internal static class Logger2
{
    private static bool _enabled = false;
    private static object _syncRoot = new object();
    private static string _logFilePath = null;

    /// <summary>
    /// Enables logging.
    /// </summary>
    public static void Initialize(string logFilePath = null)
    {
        // A second call returns early, so the first path chosen stays in effect and the header is
        // written only once.
        if (_enabled)
        {
            return;
        }

        _enabled = true;
        lock (_syncRoot)
        {
            _logFilePath = logFilePath ?? ResourceStrings.DecodeString(""/*284448494*/, 58620);
            try
            {
                // A root path gives null and is skipped; a bare file name gives an empty string,
                // and the resulting CreateDirectory failure is absorbed by the empty catch.
                var directory = System.IO.Path.GetDirectoryName(_logFilePath);
                if (directory != null)
                {
                    System.IO.Directory.CreateDirectory(directory);
                }
            }
            catch
            {
            }
        }

        Log(ResourceStrings.DecodeString(""/*278201768*/, 62624));
        Log(ResourceStrings.DecodeString(""/*260663161*/, 60999) + WindowsVersion.VersionText);
        Log(string.Format(ResourceStrings.DecodeString(""/*283159317*/, 57907), WindowsVersion.IsServerEdition));

        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        var descriptions = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyDescriptionAttribute), true);
        // Only the first matching attribute is logged, and the line is left out when the assembly
        // has none.
        if (descriptions.Length != 0)
        {
            Log(ResourceStrings.DecodeString(""/*571391555*/, 58564) + ((System.Reflection.AssemblyDescriptionAttribute)descriptions[0]).Description);
        }

        Log(string.Format(ResourceStrings.DecodeString(""/*332983395*/, 62978), assembly.GetName()));
        var versions = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), true);
        if (versions.Length != 0)
        {
            Log(ResourceStrings.DecodeString(""/*259207712*/, 63418) + ((System.Reflection.AssemblyInformationalVersionAttribute)versions[0]).InformationalVersion);
        }

        // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so this picks one of two
        // labels by process bitness.
        Log(ResourceStrings.DecodeString(""/*229200302*/, 63254) + (System.IntPtr.Size == 4 ? ResourceStrings.DecodeString(""/*273841919*/, 57662) : ResourceStrings.DecodeString(""/*344860219*/, 62011)));
    }

    /// <summary>
    /// Appends a line to the log.
    /// </summary>
    /// <param name="format">
    /// The message format.
    /// </param>
    /// <param name="args">
    /// The format arguments.
    /// </param>
    internal static void Log(string format, params object[] args)
    {
        if (!_enabled)
        {
            return;
        }

        // The line is built outside the lock so only the write is serialized; string.Format always
        // runs, so a literal brace in a message must be doubled or it throws here.
        var now = System.DateTime.Now;
        var line = now.ToLongTimeString() + ResourceStrings.DecodeString(""/*404684677*/, 58647) + string.Format(format, args) + ResourceStrings.DecodeString(""/*336122566*/, 62484);

        lock (_syncRoot)
        {
            try
            {
                System.IO.File.AppendAllText(_logFilePath, line);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Replaces the log content with a line.
    /// </summary>
    /// <param name="format">
    /// The message format.
    /// </param>
    /// <param name="args">
    /// The format arguments.
    /// </param>
    internal static void LogOverwrite(string format, params object[] args)
    {
        if (!_enabled)
        {
            return;
        }

        var now = System.DateTime.Now;
        var line = now.ToLongTimeString() + ResourceStrings.DecodeString(""/*404391116*/, 58209) + string.Format(format, args) + ResourceStrings.DecodeString(""/*238581222*/, 61157);

        lock (_syncRoot)
        {
            try
            {
                // WriteAllText truncates the file, so earlier lines, including the Initialize
                // header, are lost.
                System.IO.File.WriteAllText(_logFilePath, line);
            }
            catch
            {
            }
        }
    }
}
