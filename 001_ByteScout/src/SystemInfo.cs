/// <summary>
/// Holds nine system values that are readable by anyone but settable only inside the assembly; the
/// constructor assigns nothing, so the strings stay null and the two byte counts stay zero until
/// set. ToString writes all nine values on separate lines in fixed order: Caption, Version,
/// Edition, Vendor, TotalBytes, FreeBytes, Platform, Architecture, Locale. A null string becomes an
/// empty line, the byte counts appear as raw integers with no unit, and the line breaks are those
/// embedded in the verbatim format string, so they match the source file's line endings.
/// </summary>
internal class SystemInfo
{
	public SystemInfo()
	{

	}

	#region Fields

    string _caption;
    string _version;
    string _edition;
    string _vendor;
    long _totalBytes;
    long _freeBytes;
    string _platform;
    string _architecture;
    string _locale;

    #endregion

    #region Properties

    public string Caption
    {
        get { return _caption; }
        internal set { _caption = value; }
    }

    public string Version
    {
        get { return _version; }
        internal set { _version = value; }
    }

    public string Edition
    {
        get { return _edition; }
        internal set { _edition = value; }
    }

    public string Vendor
    {
        get { return _vendor; }
        internal set { _vendor = value; }
    }

    public long TotalBytes
    {
        get { return _totalBytes; }
        internal set { _totalBytes = value; }
    }

    public long FreeBytes
    {
        get { return _freeBytes; }
        internal set { _freeBytes = value; }
    }

    public string Platform
    {
        get { return _platform; }
        internal set { _platform = value; }
    }

    public string Architecture
    {
        get { return _architecture; }
        internal set { _architecture = value; }
    }

    public string Locale
    {
        get { return _locale; }
        internal set { _locale = value; }
    }

    #endregion

    /// <summary>
    /// Format the info to a friendly string
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return string.Format(@"{0}
{1}
{2}
{3}
{4}
{5}
{6}
{7}
{8}", 
                           Caption,
                           Version,
                           Edition,
                           Vendor,
                           TotalBytes,
                           FreeBytes,
                           Platform,
                           Architecture,
                           Locale                      
                           );
            
    }
}
