/*
 * Writes timestamped text lines to one log file shared by the whole process, with every write done
 * under a single lock. Nothing is written until LogStartupInfo has run once. That call turns
 * logging on, fixes the file path (the given one or a built-in default), creates the folder, and
 * records operating-system, assembly and process-bitness details. After that, Log appends one line
 * per call, while WriteLog replaces the whole file with one line. Every file error is swallowed,
 * so logging never throws to its callers.
 */
using System;
using System.IO;
using System.Reflection;

namespace Touchless.Vision.Camera
{
	internal static class Logger
	{
		public static void LogStartupInfo(string path = null)
		{
			// A second call returns at once, so the path chosen by the first call stays in effect
			// for the life of the process.
			if (Logger.isEnabled)
			{
				return;
			}
			Logger.isEnabled = true;
			lock (Logger.syncRoot)
			{
				Logger.logPath = (path ?? StringTable.bdnr(277708));
				// If the folder cannot be created, that failure is ignored, and later writes to
				// this path just fail inside their own catch blocks.
				try
				{
					string directoryName = Path.GetDirectoryName(Logger.logPath);
					if (directoryName != null)
					{
						Directory.CreateDirectory(directoryName);
					}
				}
				catch
				{
				}
			}
			Logger.Log(StringTable.bdnr(277718), new object[0]);
			Logger.Log(StringTable.bdnr(277547) + OsVersion.VersionText, new object[0]);
			Logger.Log(string.Format(StringTable.bdnr(277557), OsVersion.IsServerProduct), new object[0]);
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			object[] customAttributes = executingAssembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), true);
			if (customAttributes.Length > 0)
			{
				Logger.Log(StringTable.bdnr(277505) + ((AssemblyDescriptionAttribute)customAttributes[0]).Description, new object[0]);
			}
			Logger.Log(string.Format(StringTable.bdnr(277531), executingAssembly.GetName()), new object[0]);
			object[] customAttributes2 = executingAssembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true);
			if (customAttributes2.Length > 0)
			{
				Logger.Log(StringTable.bdnr(277609) + ((AssemblyInformationalVersionAttribute)customAttributes2[0]).InformationalVersion, new object[0]);
			}
			// IntPtr.Size is 4 in a 32-bit process, so this chooses between the two bitness
			// labels.
			Logger.Log(StringTable.bdnr(277616) + ((IntPtr.Size == 4) ? StringTable.bdnr(277598) : StringTable.bdnr(277575)), new object[0]);
		}

		internal static void Log(string format, params object[] args)
		{
			// Calls made before LogStartupInfo are dropped without any effect.
			if (!Logger.isEnabled)
			{
				return;
			}
			lock (Logger.syncRoot)
			{
				string text = DateTime.Now.ToLongTimeString() + StringTable.bdnr(277589) + string.Format(format, args) + StringTable.bdnr(277584);
				try
				{
					File.AppendAllText(Logger.logPath, text);
				}
				catch
				{
				}
			}
		}

		internal static void WriteLog(string format, params object[] args)
		{
			if (!Logger.isEnabled)
			{
				return;
			}
			lock (Logger.syncRoot)
			{
				string text = DateTime.Now.ToLongTimeString() + StringTable.bdnr(277587) + string.Format(format, args) + StringTable.bdnr(277934);
				try
				{
					// Unlike Log, this overwrites the file and discards every line logged before
					// it.
					File.WriteAllText(Logger.logPath, text);
				}
				catch
				{
				}
			}
		}

		private static bool isEnabled = false;

		private static object syncRoot = new object();

		private static string logPath = null;
	}
}
