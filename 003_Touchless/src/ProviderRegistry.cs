/// <summary>
/// Hands out shared LookupBase objects through thirteen static properties. Each getter returns one
/// of ten static readonly fields created during type initialization, so callers never get a fresh
/// object and any state a lookup keeps is shared by every caller. Four of the properties share one
/// CharCodeMap.
/// </summary>
internal static class ProviderRegistry
{
    /// <summary>
    /// FirstProvider through FourthProvider all return the same charCodeMap object, so reference
    /// equality between any two of them holds.
    /// </summary>
    internal static LookupBase FirstProvider
    {
        get
        {
            return charCodeMap;
        }
    }

    internal static LookupBase SecondProvider
    {
        get
        {
            return charCodeMap;
        }
    }

    internal static LookupBase ThirdProvider
    {
        get
        {
            return charCodeMap;
        }
    }

    internal static LookupBase FourthProvider
    {
        get
        {
            return charCodeMap;
        }
    }

    internal static LookupBase FifthProvider
    {
        get
        {
            return charLookup;
        }
    }

    internal static LookupBase SixthProvider
    {
        get
        {
            return characterTable;
        }
    }

    /// <summary>
    /// The properties do not follow the field declaration order: SeventhProvider reads lookupTable
    /// and EighthProvider reads glyphWidthTable, although glyphWidthTable is declared first.
    /// </summary>
    internal static LookupBase SeventhProvider
    {
        get
        {
            return lookupTable;
        }
    }

    internal static LookupBase EighthProvider
    {
        get
        {
            return glyphWidthTable;
        }
    }

    internal static LookupBase NinthProvider
    {
        get
        {
            return charFlagLookup;
        }
    }

    internal static LookupBase TenthProvider
    {
        get
        {
            return charTypeTable;
        }
    }

    internal static LookupBase EleventhProvider
    {
        get
        {
            return charCodeLookup;
        }
    }

    internal static LookupBase TwelfthProvider
    {
        get
        {
            return charClassifier;
        }
    }

    internal static LookupBase ThirteenthProvider
    {
        get
        {
            return charLookup2;
        }
    }

    /// <summary>
    /// These initializers run in textual order during type initialization, before any getter can
    /// read them.
    /// </summary>
    private static readonly LookupBase charCodeMap = new CharCodeMap();

    private static readonly LookupBase charLookup = new CharLookup();

    private static readonly LookupBase characterTable = new CharacterTable();

    private static readonly LookupBase glyphWidthTable = new GlyphWidthTable();

    private static readonly LookupBase lookupTable = new LookupTable();

    private static readonly LookupBase charTypeTable = new CharTypeTable();

    private static readonly LookupBase charCodeLookup = new CharCodeLookup();

    private static readonly LookupBase charLookup2 = new CharLookup2();

    private static readonly LookupBase charClassifier = new CharClassifier();

    private static readonly LookupBase charFlagLookup = new CharFlagLookup();
}
