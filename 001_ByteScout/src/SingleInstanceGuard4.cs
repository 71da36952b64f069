internal static class SingleInstanceGuard4
{
    // Fields
    private static System.Threading.Semaphore semaphore;
    private static readonly object semaphoreLock = new object();

    // Methods
    public static bool TryClaimInstance(string key)
    {
        object[] customAttributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), true);
        System.Runtime.InteropServices.GuidAttribute guidAttribute = (System.Runtime.InteropServices.GuidAttribute)customAttributes[0];

        string text = ResourceStrings.DecodeString("", 58950) + guidAttribute.Value.ToUpper() + ResourceStrings.DecodeString("", 63390) + key.GetHashCode().ToString(ResourceStrings.DecodeString("", 63228)).ToUpper();

        lock (semaphoreLock)
        {
            try
            {
                semaphore = System.Threading.Semaphore.OpenExisting(text, System.Security.AccessControl.SemaphoreRights.Synchronize);
                Release();
                return true;
            }
            catch (System.UnauthorizedAccessException)
            {
                return true;
            }
            catch (System.Exception)
            {
                semaphore = new System.Threading.Semaphore(0, 1, text);
                return false;
            }
        }
    }

    public static void Release()
    {
        if (semaphore != null)
        {
            semaphore.Close();
        }
        semaphore = null;
    }
}
