/*
 * Keeps per-key pending and committed counters shared across threads, and uses a named
 * machine-wide semaphore to detect another running instance. Keys are added by RegisterKey and
 * never removed; the other CounterRegistry methods look an entry up under the registry lock, then
 * read or change it under that entry's own lock, so work on different keys does not block.
 * SingleInstanceGuard2 holds the semaphore it creates in a static field until Release closes it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;

internal static class CounterRegistry
{
    private static readonly object registryLock = new object();
    private static readonly Dictionary<string, CounterEntry> entries = new Dictionary<string, CounterEntry>();

    /// <summary>
    /// SyncRoot guards both counters, so callers take it around every read or write.
    /// </summary>
    private class CounterEntry
    {
        private readonly object syncRoot = new object();

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        private long committed;
        private long pending;

        public long Committed
        {
            get { return committed; }
            set { committed = value; }
        }

        public long Pending
        {
            get { return pending; }
            set { pending = value; }
        }
    }

    /// <summary>
    /// Registering a key twice keeps the existing entry and its counts; the hook still runs each
    /// time, after the registry lock is released.
    /// </summary>
    public static void RegisterKey(string specific_connector_name)
    {
        lock (registryLock)
        {
            CounterEntry entry;

            if (!entries.TryGetValue(specific_connector_name, out entry))
            {
                entry = new CounterEntry();
                entries.Add(specific_connector_name, entry);
            }
        }

        OnRegistered(specific_connector_name);
    }

    private static void OnRegistered(string pc)
    {
    }

    private static void OnPendingChanged(string pc)
    {
    }

    internal static long GetCommitted(string pc)
    {
        CounterEntry entry;


        lock (registryLock)
        {
            entries.TryGetValue(pc, out entry);
        }

        // The key must have been registered first, since an absent key leaves entry null here.
        lock (entry.SyncRoot)
        {
            return entry.Committed;
        }
    }

    internal static void AddPending(string specific_connector_name, long dirty_flags)
    {
        // Zero or negative amounts change nothing and raise no notification; AddPending(k, 5)
        // twice leaves Pending at 10.
        if (dirty_flags > 0)
        {
            CounterEntry entry;

            lock (registryLock)
            {
                entries.TryGetValue(specific_connector_name, out entry);
            }

            lock (entry.SyncRoot)
            {
                entry.Pending += dirty_flags;
            }

            OnPendingChanged(specific_connector_name);
        }
    }

    internal static long GetPending(string specific_connector_name)
    {
        CounterEntry entry;

        lock (registryLock)
        {
            entries.TryGetValue(specific_connector_name, out entry);
        }

        lock (entry.SyncRoot)
        {
            return entry.Pending;
        }
    }

    internal static void ResetPending(string specific_connector_name)
    {
        CounterEntry entry;

        lock (registryLock)
        {
            entries.TryGetValue(specific_connector_name, out entry);
        }

        lock (entry.SyncRoot)
        {
            // Only Pending is cleared; Committed keeps its value.
            entry.Pending = 0;
        }

        OnPendingChanged(specific_connector_name);
    }
}

internal static class SingleInstanceGuard2
{
    private static readonly object instanceLock = new object();

    private static Semaphore semaphore;

    public static bool TryAcquireInstance(string suffix)
    {

        // The first GuidAttribute on the executing assembly, upper-cased, ties the name to this
        // program; the suffix's hash code separates different guards.
        var attribute = (GuidAttribute) Attribute.GetCustomAttributes(Assembly.GetExecutingAssembly(),
                typeof(GuidAttribute))[0]
            ;
        
        string semaphore_name = string.Format($"Global\\{attribute.Value.ToUpper()}.{suffix.GetHashCode().ToString().ToUpper()}"
            );

        lock (instanceLock)
        {
            try
            {
                // Opening succeeds when the name already exists; the handle is closed at once and
                // true reports another instance.
                semaphore = Semaphore.OpenExisting(semaphore_name, SemaphoreRights.Synchronize);

                Release();

                return true;
            }
            catch (UnauthorizedAccessException)
            {
                // The semaphore exists but cannot be opened here, which still counts as another
                // instance.
                return true;
            }
            catch (Exception)
            {
                // Any other failure, such as the name not existing, makes this process the owner:
                // it creates the semaphore with count 0 and maximum 1 and keeps it until Release.
                semaphore = new Semaphore(0, 1, semaphore_name);

                return false;
            }
        }
    }

    public static void Release()
    {
        semaphore?.Close();
        semaphore = null;
    }
}
