/*
 * Keeps per-name usage counters in memory and saves each one to a small XOR-encoded file under the
 * common application data folder. Touch must run first for a name: it registers the in-memory
 * entry and loads any saved values. Every other method looks that entry up and throws
 * NullReferenceException if it is missing. AddAmount and ResetAmount write the file back after
 * changing the amount; a global lock guards the dictionary and a per-entry lock guards each
 * entry's values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

internal static class UsageTracker3
{
    /// <summary>
    /// Returns the first number that LoadCoupleFile parsed; SaveCoupleFile writes the current month
    /// number into that position.
    /// </summary>
    internal static long GetCount(string name)
    {
        UsageEntry entry;
        lock (SyncObject)
        {
            _couplesFiles.TryGetValue(name, out entry);
        }

        lock (entry.SyncRoot)
        {
            return entry.Count;
        }
    }

    internal static void AddAmount(string name, long amount)
    {
        // Zero and negative amounts are ignored and cause no file write.
        if (amount > 0)
        {
            UsageEntry entry;
            lock (SyncObject)
            {
                _couplesFiles.TryGetValue(name, out entry);
            }

            lock (entry.SyncRoot)
            {
                entry.Amount += amount;
            }

            // Saved outside the entry lock; SaveCoupleFile reads the amount again under its own
            // locking.
            SaveCoupleFile(name);
        }
    }

    internal static long GetAmount(string name)
    {
        UsageEntry entry;
        lock (SyncObject)
        {
            _couplesFiles.TryGetValue(name, out entry);
        }

        lock (entry.SyncRoot)
        {
            return entry.Amount;
        }
    }

    internal static void ResetAmount(string name)
    {
        UsageEntry entry;
        lock (SyncObject)
        {
            _couplesFiles.TryGetValue(name, out entry);
        }

        lock (entry.SyncRoot)
        {
            // Runs and saves even when the amount is already zero.
            entry.Amount = 0;
        }

        SaveCoupleFile(name);
    }

    static void LoadCoupleFile(string name)
    {
        UsageEntry entry;
        lock (SyncObject)
        {
            _couplesFiles.TryGetValue(name, out entry);
        }

        // The folder and file name must stay identical to those in SaveCoupleFile, or saved values
        // are never read back.
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            @"\IXMLFSP\MSOFT\6S9ja1EXPgkQiPuZk0.0\");
        // Combines the uppercase MD5 hex of this assembly's name with the uppercased counter name,
        // so names that differ only in case share one file even though the dictionary keys them
        // apart.
        string fileName = string.Format(@"DATS.{0}_{1}.DLL", HashHelper2.ComputeMd5Hex(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name).ToUpper(), name.ToUpper());
        string filePath = folder + @"\" + fileName;

        if (File.Exists(filePath))
        {
            try
            {
                lock (entry.SyncRoot)
                {
                    // Decodes the text and expects exactly two pipe-separated parts; any other
                    // count leaves the entry unchanged.
                    string[] parts = XorWithKey(File.ReadAllText(filePath), @"X{h=VjR{XTQ*)").Split('|');

                    if (parts.Length == 2)
                    {
                        // In a try catch because this may fail in other languages
                        try
                        {
                            // A parse failure is swallowed; if the first part parses but the
                            // second does not, Count changes while Amount keeps its old value.
                            entry.Count = int.Parse(parts[0]);
                            // An empty second part, as in "5|", gives Amount 0.
                            entry.Amount = (parts[1].Length > 0) ? long.Parse(parts[1]) : 0;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (SecurityException)
            {
                // Only permission failures are turned into ThrowFileError's exception; other I/O
                // errors propagate unchanged.
                ThrowFileError();
            }
            catch (UnauthorizedAccessException)
            {
                ThrowFileError();
            }
        }
    }

    static void SaveCoupleFile(string name)
    {
        UsageEntry entry;
        lock (SyncObject)
        {
            _couplesFiles.TryGetValue(name, out entry);
        }

        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            @"\IXMLFSP\MSOFT\6S9ja1EXPgkQiPuZk0.0\");

        string fileName = string.Format(@"DATS.{0}_{1}.DLL", HashHelper2.ComputeMd5Hex(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name).ToUpper(), name.ToUpper());

        string filePath = folder + @"\" + fileName;

        try
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // Checked before the write, because the write itself creates the file.
            bool isNew = !File.Exists(filePath);

            // The content is the month and the amount joined by a pipe, for example month 3 and
            // amount 120 give "3|120" before encoding.
            string content = XorWithKey(string.Format("{0}|{1}", DateTime.Now.Month, GetAmount(name)), @"Ia!oh(qc@Nz&GG");
            lock (entry.SyncRoot)
            {
                File.WriteAllText(filePath, content);

                if (isNew)
                {
                    /*
						grant write rights to everyone
					*/
                    FileInfo fileInfo = new FileInfo(filePath);

                    FileSecurity security = fileInfo.GetAccessControl();

                    // Gives the well-known world SID full control, so processes running under
                    // other accounts can rewrite the same file.
                    security.AddAccessRule(new FileSystemAccessRule(
                        new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                        FileSystemRights.FullControl,
                        InheritanceFlags.None,
                        PropagationFlags.None,
                        AccessControlType.Allow));

                    fileInfo.SetAccessControl(security);
                }
            }
        }
        catch (SecurityException)
        {
            ThrowFileError();
        }
        catch (UnauthorizedAccessException)
        {
            ThrowFileError();
        }
    }

    static void ThrowFileError()
    {
        throw new Exception(string.Format("This application does not have the necessary permissions because the file {0} could not be accessed", "DATS.QGJQFYZPACEWRNHIBHEM.DLL"));
    }

    /// <summary>
    /// XORs each character with the key character at the same position modulo the key length, so
    /// the key repeats over longer text and applying the same key twice restores the input.
    /// </summary>
    static string XorWithKey(string text, string key)
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < text.Length; i++)
        {
            sb.Append((char) (text[i] ^ key[i % key.Length]));
        }

        return sb.ToString();
    }


    /// <summary>
    /// Count and Amount are plain fields; every access in this class goes through SyncRoot.
    /// </summary>
    private class UsageEntry
    {
        readonly object _syncObj = new object();
        long _limitTerm;
        long _limitConsumption;


        public object SyncRoot
        {
            get { return _syncObj; }
        }

        public long Count
        {
            get { return _limitTerm; }
            set { _limitTerm = value; }
        }

        public long Amount
        {
            get { return _limitConsumption; }
            set { _limitConsumption = value; }
        }
    }

    static readonly object SyncObject = new object();

    /// <summary>
    /// Keyed by counter name with the default case-sensitive comparer; reads and writes happen only
    /// under SyncObject.
    /// </summary>
    static readonly Dictionary<string, UsageEntry> _couplesFiles = new Dictionary<string, UsageEntry>();

    /// <summary>
    /// Adds an entry only when it is absent, but reloads the file on every call, so saved values
    /// overwrite in-memory ones whenever the file exists and parses.
    /// </summary>
    internal static void Touch(string name)
    {
        lock (SyncObject)
        {
            UsageEntry entry;
            if (!_couplesFiles.TryGetValue(name, out entry))
            {
                entry = new UsageEntry();
                _couplesFiles.Add(name, entry);
            }
        }

        LoadCoupleFile(name);

    }
}
