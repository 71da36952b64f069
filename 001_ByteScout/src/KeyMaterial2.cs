/// <summary>
/// Bundles a key provider and an integer kind with a primary byte array and an optional extra byte
/// array, passing them on as CipherParameters; the getters hand back the stored arrays themselves,
/// so callers share them.
/// </summary>
internal class KeyMaterial2 : CipherParameters
{
    private readonly byte[] extraBytes;
    private readonly byte[] primaryBytes;
    private readonly KeyProvider provider;
    private readonly int kind;
    /// <summary>
    /// Leaves the extra bytes null, so GetExtraBytes returns null for instances built here.
    /// </summary>
    public KeyMaterial2(KeyProvider provider, int kind, byte[] primaryBytes) : this(provider, kind, primaryBytes, (byte[])null)
    {
    }
    public KeyMaterial2(KeyProvider provider, int kind, byte[] primaryBytes, byte[] extraBytes)
    {
        this.provider = provider;
        this.primaryBytes = primaryBytes;
        this.kind = kind;
        this.extraBytes = extraBytes;
    }
    public virtual KeyProvider Provider
    {
        get
        {
            return this.provider;
        }
    }
    public virtual int Kind
    {
        get
        {
            return this.kind;
        }
    }
    public virtual byte[] GetExtraBytes()
    {
        return this.extraBytes;
    }
    public virtual byte[] GetPrimaryBytes()
    {
        return this.primaryBytes;
    }
}
