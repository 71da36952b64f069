using System.Collections.Generic;
using System.Text;

internal static class CounterStore
{
	private static readonly object objLock = new object();
	private static readonly Dictionary<string, CounterEntry> usageData = new Dictionary<string, CounterEntry>();

	private class CounterEntry
	{
		private long _baseValue;
		private long _currentValue;
		private readonly object _syncRoot = new object();

		public object SyncRoot
		{
			get
			{
				return this._syncRoot;
			}
		}

		public long BaseValue
		{
			get
			{
				return _baseValue;
			}

			set
			{
				_baseValue = value;
			}
		}

		public long CurrentValue
		{
			get
			{
				return _currentValue;
			}

			set
			{
				_currentValue = value;
			}
		}
	}

	public static void RegisterCounter(string accessKey)
	{
		lock (objLock)
		{
			CounterEntry data;
			if (!usageData.TryGetValue(accessKey, out data))
			{
				data = new CounterEntry();
				usageData.Add(accessKey, data);
			}
		}

		onCounterRegistered(accessKey);
	}

	private static void onCounterRegistered(string accessKey)
	{
	}

	private static void onCounterChanged(string accessKey)
	{
	}

	internal static long GetCounterBaseValue(string accessKey)
	{
		CounterEntry data = null;
		lock (objLock)
		{
			usageData.TryGetValue(accessKey, out data);
		}

		lock (data.SyncRoot)
		{
			return data.BaseValue;
		}
	}

	internal static void AddCounterValue(string accessKey, long value)
	{
		if (value <= 0)
			return;

		CounterEntry data = null;
		lock (objLock)
		{
			usageData.TryGetValue(accessKey, out data);
		}

		lock (data.SyncRoot)
		{
			data.CurrentValue += value;
		}

		onCounterChanged(accessKey);
	}

	internal static long GetCounterCurrentValue(string accessKey)
	{
		CounterEntry data = null;
		lock (objLock)
		{
			usageData.TryGetValue(accessKey, out data);
		}

		lock (data.SyncRoot)
		{
			return data.CurrentValue;
		}
	}

	internal static void ResetCounter(string accessKey)
	{
		CounterEntry data = null;
		lock (objLock)
		{
			usageData.TryGetValue(accessKey, out data);
		}

		lock (data.SyncRoot)
		{
			data.CurrentValue = 0;
		}

		onCounterChanged(accessKey);
	}

	private static string caesarCipher(string txt, string key)
	{
		StringBuilder result = new StringBuilder();

		for (int i = 0; i < txt.Length; ++i)
		{
			result.Append((char)(txt[i] ^ key[i % key.Length]));
		}

		return result.ToString();
	}
}
