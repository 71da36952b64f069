using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;

internal static class SingleInstanceGuard3
{
	public static bool AcquireSingleInstance(string accessKey)
	{
		GuidAttribute attribute = (GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), true)[0];

		string semaphoreName = ResourceStrings.DecodeString(gnu._voclpvb, 60228)
			+ attribute.Value.ToUpper()
			+ ResourceStrings.DecodeString(gnu._pfubx, 61594)
			+ accessKey.GetHashCode().ToString(ResourceStrings.DecodeString(gnu._urooeeixrz, 61503)).ToUpper();

		lock (objLock)
		{
			try
			{
				m_Semaphore = Semaphore.OpenExisting(semaphoreName, SemaphoreRights.Synchronize);

				ReleaseSingleInstance();
				return true;
			}
			catch (UnauthorizedAccessException)
			{
				return true;
			}
			catch (Exception)
			{
				m_Semaphore = new Semaphore(0, 1, semaphoreName);
				return false;
			}
		}
	}

	private static readonly object objLock = new object();

	private static Semaphore m_Semaphore;

	public static void ReleaseSingleInstance()
	{
		if (m_Semaphore != null)
			m_Semaphore.Close();
		m_Semaphore = null;
	}
}
