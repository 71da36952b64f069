/*
 * Detects another running instance through a machine-wide named semaphore built from the
 * assembly's GUID and a hash of the given name. The first caller to find no semaphore creates it
 * and keeps it in a static field until Release; later callers find it and get true.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;

internal static class SingleInstanceGuard5
{
    static Semaphore _availableConnections;

    public static bool IsAlreadyRunning(string name)
    {
        // Throws if the assembly has no GuidAttribute, because element zero of an empty array is
        // read.
        GuidAttribute guidAttribute = (GuidAttribute)System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), true)[0];

        // The Global prefix places the semaphore in the machine-wide namespace, visible across
        // sessions.
        string semaphoreName = string.Format(@"Global\{0}_{1}",
                                            guidAttribute.Value.ToUpper(),
                                            name.GetHashCode().ToString("X").ToUpper());

        // Serializes callers within this process so the static field is not replaced during a
        // check.
        lock (SyncObject)
        {
            try
            {
                _availableConnections = Semaphore.OpenExisting(semaphoreName, SemaphoreRights.Synchronize);

                // Closes the handle that was just opened; the result is still true.
                Release();
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                // A semaphore that exists but cannot be opened with Synchronize rights also counts
                // as another running instance.
                return true;
            }
            catch (Exception)
            {
                // Any other failure makes this caller the owner; the semaphore is created with
                // initial count 0 and maximum 1.
                _availableConnections = new Semaphore(0, 1, semaphoreName);
                return false;
            }
        }
    }

    public static void Release()
    {
        _availableConnections?.Close();
        _availableConnections = null;
    }

    static readonly object SyncObject = new object();
}
