/*
 * Exposes a dictionary held by reference as six boolean flags and two enum-valued names. Each flag
 * getter reads a PdfBoolean under its key and returns false when the entry is missing or of
 * another type. Each setter replaces the entry with a new PdfBoolean. The two enum properties
 * convert through PdfEnumMapper in both directions, and changes are visible through GetStore and
 * to any holder of the constructor argument.
 */
using System;

internal class OptionsWrapper
{
    private readonly PdfDictionary2 store;

    public bool IsOption1
    {
        get
        {
            // The flag is stored under /Type. A name stored there reads as false.
            var flag = store["/Type"] as PdfBoolean;
            if (flag != null)
            {
                return flag.GetValue();
            }
            return false;
        }
        set => store.Set("/Type", new PdfBoolean(value));
    }

    public bool IsOption2
    {
        get
        {
            var flag = store["/Print"] as PdfBoolean;
            if (flag != null)
            {
                return flag.GetValue();
            }
            return false;

        }
        set => store.Set("/Print", new PdfBoolean(value));
    }

    public bool IsOption3
    {
        get
        {
            var flag = store["/View"] as PdfBoolean;
            if (flag != null)
            {
                return flag.GetValue();
            }
            return false;
        }
        set => store.Set("/View", new PdfBoolean(value));
    }

    /// <summary>
    /// The getter and the setter both use /Printed.
    /// </summary>
    public bool IsOption4
    {
        get
        {
            var flag = store["/Printed"] as PdfBoolean;
            if (flag != null)
            {
                return flag.GetValue();
            }
            return false;
        }
        set => store.Set("/Printed", new PdfBoolean(value));
    }

    public bool IsOption5
    {
        get
        {
            var flag = store["/HasModificationDate"] as PdfBoolean;
            if (flag != null)
            {
                return flag.GetValue();
            }
            return false;
        }
        set => store.Set("/HasModificationDate", new PdfBoolean(value));
    }

    public bool IsOption6
    {
        get
        {
            var flag = store["/HasCreationDate"] as PdfBoolean;
            if (flag != null)
            {
                return flag.GetValue();
            }
            return false;
        }
        set => store.Set("/HasCreationDate", new PdfBoolean(value));
    }

    public LayoutKind ColorSpace
    {
        // The mapper receives null when /Subtype is absent or not a name, and it decides the
        // result in that case.
        get => PdfEnumMapper.NameToLayoutKind(store["/Subtype"] as PdfName);
        set => store.Set("/Subtype", PdfEnumMapper.LayoutKindToName(value));
    }

    public BoolFlagKind Margins
    {
        // The same pattern as ColorSpace, using /ScreenAnnotMode.
        get => PdfEnumMapper.NameToBoolFlagKind(store["/ScreenAnnotMode"] as PdfName);
        set => store.Set("/ScreenAnnotMode", PdfEnumMapper.BoolFlagKindToName(value));
    }

    internal OptionsWrapper() => store = new PdfDictionary2();

    /// <summary>
    /// Uses the given dictionary as is, with no null check.
    /// </summary>
    internal OptionsWrapper(PdfDictionary2 aMetadataDict) => store = aMetadataDict;
    internal PdfDictionary2 GetStore() => store;
}
