/*
 * Process-wide opt-in text log. Nothing is written until StartLogging sets the log path and turns
 * logging on. After that, AppendLog adds timestamped lines and WriteLog replaces the whole file
 * with a single line. File access is serialized on one lock, and every I/O failure is swallowed,
 * so logging never throws into the caller.
 */
using System;
using System.IO;
using System.Reflection;

internal static class Log2
{
  private static bool isEnabled = false;
  private static object syncRoot = new object();
  private static string logFile = null;

  /// <summary>
  /// Later calls return at once, so the first path chosen stays in effect; a null path falls back
  /// to a decoded default. The header records the assembly description, the assembly name, the
  /// informational version, and a bitness label chosen by IntPtr.Size, where 4 means a 32-bit
  /// process.
  /// </summary>
  public static void StartLogging(string logPath = null)
  {
    if (isEnabled)
    {
      return;
    }

    isEnabled = true;

    lock (syncRoot)
    {
      logFile = logPath ?? ResourceStrings.DecodeString("", 61530);
      try
      {
        string directory = Path.GetDirectoryName(logFile);
        if (directory != null)
        {
          Directory.CreateDirectory(directory);
        }
      }
      catch
      {
      }
    }

    AppendLog(ResourceStrings.DecodeString("", 59639));

    Assembly assembly = Assembly.GetExecutingAssembly();
    object[] descriptions = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), true);
    if (descriptions.Length != 0)
    {
      AppendLog(ResourceStrings.DecodeString("", 61810) + ((AssemblyDescriptionAttribute)descriptions[0]).Description);
    }

    AppendLog(string.Format(ResourceStrings.DecodeString("", 62843), assembly.GetName()));

    object[] versions = assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true);
    if (versions.Length != 0)
    {
      AppendLog(ResourceStrings.DecodeString("", 63617) + ((AssemblyInformationalVersionAttribute)versions[0]).InformationalVersion);
    }

    AppendLog(ResourceStrings.DecodeString("", 63573) + (IntPtr.Size == 4 ? ResourceStrings.DecodeString("", 62580) : ResourceStrings.DecodeString("", 58116)));
  }

  /// <summary>
  /// The message always goes through string.Format, even with no args, so literal braces in it must
  /// be doubled.
  /// </summary>
  internal static void AppendLog(string format, params object[] args)
  {
    if (!isEnabled)
    {
      return;
    }

    DateTime now = DateTime.Now;
    string line = now.ToLongTimeString() + ResourceStrings.DecodeString("", 58271) + string.Format(format, args) + ResourceStrings.DecodeString("", 62005);

    lock (syncRoot)
    {
      try
      {
        File.AppendAllText(logFile, line);
      }
      catch
      {
      }
    }
  }

  /// <summary>
  /// Same line format as AppendLog, but it overwrites the file, discarding earlier entries.
  /// </summary>
  internal static void WriteLog(string format, params object[] args)
  {
    if (!isEnabled)
    {
      return;
    }

    DateTime now = DateTime.Now;
    string line = now.ToLongTimeString() + ResourceStrings.DecodeString("", 61459) + string.Format(format, args) + ResourceStrings.DecodeString("", 59587);

    lock (syncRoot)
    {
      try
      {
        File.WriteAllText(logFile, line);
      }
      catch
      {
      }
    }
  }
}
