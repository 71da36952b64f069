/*
 * Writes timestamped diagnostic lines to a single text file, and does nothing until Initialize
 * switches it on. Initialize fixes the log path, which is the argument or a built-in default when
 * the argument is null, and creates the file's folder. It then writes a header with the Windows
 * version details, the assembly description, name and informational version, and the process
 * bitness. WriteLogLine appends one line, while WriteLogFile replaces the whole file with one
 * line. All three methods take the shared syncRoot lock around file access, and the two writers
 * swallow any I/O error from the write.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;

// ReSharper disable once CheckNamespace

internal static class DiagnosticLog
{
	/// <summary>
	/// Only the first call has any effect. The flag is set before the path, so later calls return
	/// at once and the first path stays, even if a different path is passed.
	/// </summary>
	public static void Initialize(string path = null)
	{
		if (DiagnosticLog.enabled)
		{
			return;
		}
		DiagnosticLog.enabled = true;
		object obj;
		Monitor.Enter(obj = DiagnosticLog.syncRoot);
		try
		{
			DiagnosticLog.logPath = (path ?? ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B58\uF70E\uD1E6\u249F\xE8C7\u8124\uE65C\uB50A\uDF17\uB7DC\uD7C5\u33F9\uC2CE\uD6F7\uC5E3\uDDC5\uB8DE\uFB3A\uE81E\uB9B8\uD644\uB50A\uE017", 62814));
			try
			{
				// A bare file name gives an empty directory name, and CreateDirectory throws on
				// that. The empty catch absorbs the error, so the file is written relative to the
				// current directory. A null directory name, as for a root path, skips creation.
				string directoryName = Path.GetDirectoryName(DiagnosticLog.logPath);
				if (directoryName != null)
				{
					Directory.CreateDirectory(directoryName);
				}
			}
			catch
			{
			}
		}
		finally
		{
			Monitor.Exit(obj);
		}
		// The header lines are written after the lock is released, and each WriteLogLine call
		// takes the lock on its own.
		DiagnosticLog.WriteLogLine(ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2", 61791), new object[0]);
		DiagnosticLog.WriteLogLine(ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B58\uD016\u5EA7\u86EA\uD476\u15E5\u205C\u9679\u04BA\u82E2\uA0A9\u477C\u68DB\u4806\u91DA\u7492\u0CAE\u5803\u5791\u5DB5\u583E\u09BE\u8EEF\uC20E\uE660\u5C99\u2B14\u818C\uA8F5\u7EE4\u5332\u3816\u9296\u1586\u577C\uE79E\u26AC\u858E", 59900) + WindowsInfo.VersionString, new object[0]);
		DiagnosticLog.WriteLogLine(string.Format(ResourceStrings.DecodeString("\uF294\u96B2\u9DF5\u2C3E\u96E2\u6EF8\u144E\u85B9", 58542), WindowsInfo.IsModernWindows), new object[0]);
		Assembly executingAssembly = Assembly.GetExecutingAssembly();
		// The description and the informational version are logged only when their attribute is
		// present, but the assembly name is always logged.
		object[] customAttributes = executingAssembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), true);
		if (customAttributes.Length != 0)
		{
			DiagnosticLog.WriteLogLine(ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B58\uF70E\uD1E6\u245C\u8457\u4AC3\u6BB5\uE41A\uF3F2\u007F\u5D80\uE452\uA678\u9145\u57A7\u531D\uCB23\xE9BB\uC7B9\uF0E7\uE62D\uFFA7\u444A\uCF80\u5908\u553D\u8709\u5F64\u9C3F\uFFF4\u47AD\u55C9\u8CFE", 61622) + ((AssemblyDescriptionAttribute)customAttributes[0]).Description, new object[0]);
		}
		DiagnosticLog.WriteLogLine(string.Format(ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B89\uD2F8\u7892\xE349\u23C4\u0CD7\u648B\uD34F\uEBFE\u81AC\uB3A2\u1C5F\uC0AA\u56FA\uB2AD\u0318\uA1D2\uCA0B\u733D\uC384\uD837\u8FE3\uD4A3\u1E44\u7BB3\uC7E2\uEEFC\u550F\u352D\u2F1F\uC1BF\u8BC5\uBDBC\u7F3C", 61998), executingAssembly.GetName()), new object[0]);
		object[] customAttributes2 = executingAssembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true);
		if (customAttributes2.Length != 0)
		{
			DiagnosticLog.WriteLogLine(ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B58\uD358\u64E4\uD22B\uED13\u2E1C\u77E8\u9E04\uF8C5\u13F1\u3731\u4A4B\u296E\u76DD\u5491\u3A31\u74B1\uEE29\uC6D9\u8607\uB34F\u67B1\u91C4\u9E1B\uFCE3\u87FA\u7512\u930D\u60D9\u5F09\u2CAB\u3CC9\u3135\u8454\uA733\u4DC4\u27EB\uAEAF\u60E0\u0B6C", 62940) + ((AssemblyInformationalVersionAttribute)customAttributes2[0]).InformationalVersion, new object[0]);
		}
		// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, and that value picks between
		// the two suffixes.
		DiagnosticLog.WriteLogLine(ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B58\uF8CD\xE759\xF129\u85B8\u6A5D\u950C\uAD2A\uDFBD\u7FD2\uB812\u820D\u4B8E\u763B\uF093\u90EF\u6180\uD492\uFFB4\u9E15\u8811\uA1FA\u3E10\u4114\u8FC8\u6A1A\uF842\uF809\uEE6A\u2AAF\u55A1\u4BFB\uF9E0\uBBC1\u4915\uFC37\u2F17", 63566) + ((IntPtr.Size == 4) ? ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B89\uD2F8\u7892\xE349\u23C4\u0CD8\u648B\uD34F\uEBFE\u81AC\uB3A2\u1C5F\uC0AA\u56FA\uB2AD\u031E\uA1D2\uCA0B\u733D\uC384\uD837\u8FE3\uD4A3\u1E44\u7BB3\uC7E2\uEEFC\u550F\u352D\u2FB2\u7321\u1D8D\uDEC0", 63297) : ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B89\uD2F8\u7892\xE349\u23C4\u0CCF\u648B\uD34F\uEBFE\u81AC\uB3A2\u1C5F\uC0AA\u56FA\uB2AD\u0317\xA1D2\uCA0B\u733D\uC384\uD837\u8FE3\uD4A3\u1E44\u7BB3\uC7E2\uEEFC\u550F\u352D\u2FB2\u7368\u1D87\uDE92", 58601)), new object[0]);
	}

	/// <summary>
	/// Returns at once before Initialize. Otherwise it builds the whole line, starting with the
	/// local long time string, before taking the lock, so only the append itself is serialized.
	/// </summary>
	internal static void WriteLogLine(string format, params object[] args)
	{
		if (!DiagnosticLog.enabled)
		{
			return;
		}
		DateTime now = DateTime.Now;
		string value = now.ToLongTimeString() + ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B58\uFAFD\u8FD3\u6B3C\uD91F\u4B19", 61462) + string.Format(format, args) + ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B58\u8761\xE87B\xD66E\uA6F3\u041C", 62092);
		object obj;
		Monitor.Enter(obj = DiagnosticLog.syncRoot);
		try
		{
			File.AppendAllText(DiagnosticLog.logPath, value);
		}
		catch
		{
		}
		finally
		{
			Monitor.Exit(obj);
		}
	}

	/// <summary>
	/// Uses the same line format as WriteLogLine, but File.WriteAllText replaces the file.
	/// Everything logged earlier, including the header, is lost and only this line remains.
	/// </summary>
	internal static void WriteLogFile(string format, params object[] args)
	{
		if (!DiagnosticLog.enabled)
		{
			return;
		}
		DateTime now = DateTime.Now;
		string value = now.ToLongTimeString() + ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B58\xF527\xA573\xE95F\uA6AA\u9BDA", 61253) + string.Format(format, args) + ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B58\uA13E\x898A\uD3C9\uD701\u0428", 60711);
		object obj;
		Monitor.Enter(obj = DiagnosticLog.syncRoot);
		try
		{
			File.WriteAllText(DiagnosticLog.logPath, value);
		}
		catch
		{
		}
		finally
		{
			Monitor.Exit(obj);
		}
	}

	/// <summary>
	/// Set to true by Initialize; no method clears it.
	/// </summary>
	private static bool enabled = false;

	/// <summary>
	/// Serializes file access across Initialize, WriteLogLine and WriteLogFile.
	/// </summary>
	private static object syncRoot = new object();

	private static string logPath = null;
}
