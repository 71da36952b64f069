internal static class UsageTracker2
{
    // Fields
    private static readonly object countersLock = new object();
    private static readonly System.Collections.Generic.Dictionary<string, UsageCounter> counters = new System.Collections.Generic.Dictionary<string, UsageCounter>();

    // Methods
    public static void Register(string key)
    {
        lock (countersLock)
        {
            if (!counters.TryGetValue(key, out var counter))
            {
                counter = new UsageCounter();
                counters.Add(key, counter);
            }
        }
        OnRegistered(key);
    }

    private static void OnRegistered(string key)
    {
    }

    private static void OnChanged(string key)
    {
    }

    internal static long GetValue(string key)
    {
        UsageCounter counter;
        lock (countersLock)
        {
            counters.TryGetValue(key, out counter);
        }

        lock (counter.SyncRoot)
        {
            return counter.Value;
        }
    }

    internal static void AddUsage(string key, long amount)
    {
        if (amount > 0L)
        {
            UsageCounter counter;
            lock (countersLock)
            {
                counters.TryGetValue(key, out counter);
            }

            lock (counter.SyncRoot)
            {
                counter.Total += amount;
            }

            OnChanged(key);
        }
    }

    internal static long GetUsage(string key)
    {
        UsageCounter counter;
        lock (countersLock)
        {
            counters.TryGetValue(key, out counter);
        }

        lock (counter.SyncRoot)
        {
            return counter.Total;
        }
    }

    internal static void ResetUsage(string key)
    {
        UsageCounter counter;
        lock (countersLock)
        {
            counters.TryGetValue(key, out counter);
        }

        lock (counter.SyncRoot)
        {
            counter.Total = 0L;
        }

        OnChanged(key);
    }

    private static void ThrowLicenseError()
    {
        throw new System.Exception(string.Format(ResourceStrings.DecodeString("", 57888), ResourceStrings.DecodeString("", 63358)));
    }

    private static string Xor(string text, string key)
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            stringBuilder.Append((char)(text[i] ^ key[i % key.Length]));
        }
        return stringBuilder.ToString();
    }

    // Nested class
    private class UsageCounter
    {
        // Fields
        private readonly object syncRoot = new object();
        private long value;
        private long total;

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        public long Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public long Total
        {
            get { return total; }
            set { total = value; }
        }

        // Constructors
        public UsageCounter()
        {
        }
    }
}
