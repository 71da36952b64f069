/*
 * Manages a root dictionary of containers keyed by ContextKey. Each container stores objects under
 * generated keys made from a prefix plus a number. Alongside it, the class keeps a list of
 * ImageAsset built from widget streams under /Fields. LoadResources builds that list from the root
 * at construction, and SetValue extends it when a new widget stream is stored. Clone copies the
 * root through DictionaryCopier and applies no defaults.
 */
using System;

internal class ExportProfile : ICloneable
{
    /// <summary>
    /// Set by every constructor. The Resources getter only rebuilds it if it is null.
    /// </summary>
    private ItemList<ImageAsset> resources;
    private readonly PdfDictionary2 root;
    /// <summary>
    /// Only affects the key prefix for ContextKey.Apply: /SVP when true, /SVM when false.
    /// </summary>
    private bool useLegacyNames;
    public bool UseLegacyNames
    {
        set => useLegacyNames = value;
    }

    public PdfDictionary2 Root => root;

    public ItemList<ImageAsset> Resources
    {
        get
        {
            if (resources == null)
            {
                LoadResources();
            }
            return resources;
        }
    }

    public ExportProfile() : this(true) { }

    /// <summary>
    /// The root is new and empty, so LoadResources always finds no /Fields here and leaves the list
    /// empty.
    /// </summary>
    public ExportProfile(bool aApplyDefaultAcroForm)
    {
        root = new PdfDictionary2();
        if (aApplyDefaultAcroForm)
        {
            ApplyDefaults();
        }
        LoadResources();
    }

    public ExportProfile(PdfDictionary2 aApAcroform) : this(aApAcroform, true) { }

    /// <summary>
    /// ApplyDefaults runs after LoadResources and replaces any /DR already in the given dictionary.
    /// It touches only /DR, so it does not change the loaded resources.
    /// </summary>
    public ExportProfile(PdfDictionary2 aApAcroform, bool aApplyDefaultFieldDictionaries)
    {
        if (aApAcroform == null)
        {
            throw new CacheException();
        }
        root = aApAcroform;
        LoadResources();
        if (aApplyDefaultFieldDictionaries)
        {
            ApplyDefaults();
        }
    }

    public string SetValue(ContextKey aFieldDictType, PdfObject aFieldDict)
    {
        var text = GetContainerKey(aFieldDictType);
        EnsureDictionary(text);
        var dictionary = root[text] as PdfDictionary2;
        // If the container already holds aFieldDict, its existing key is returned and nothing is
        // added. Repeated calls with the same object therefore do not create duplicates or extra
        // resources.
        if (dictionary.TryGetKey(aFieldDict, out var text2))
        {
            return text2;
        }
        // For example, ContextKey.Data with /VF0 and /VF1 already used gets /VF2.
        text2 = GetFreeKey(dictionary, aFieldDictType);
        dictionary.Set(text2, aFieldDict);
        // Only newly stored objects reach this point, so each widget stream is added to resources
        // once per new key.
        if (aFieldDictType == ContextKey.Fields)
        {
            var stream = aFieldDict as PdfStream2;
            if (stream != null)
            {
                var subtype = stream.Dictionary["/Subtype"] as PdfName;
                if (subtype != null)
                {
                    if (subtype.GetValue() == "/Widget")
                    {
                        // Unlike in LoadResources, an exception from ImageAsset here reaches the
                        // caller, and the entry has already been set in the container.
                        resources.Add(new ImageAsset(stream));
                    }
                }
            }
        }
        return text2;
    }

    /// <summary>
    /// Read-only lookup. It returns null when the container is absent instead of creating it.
    /// </summary>
    public PdfObject GetValue(string aFieldKey, ContextKey aType)
    {
        var text = GetContainerKey(aType);
        var dictionary = root[text] as PdfDictionary2;
        if (dictionary != null)
        {
            return dictionary[aFieldKey];
        }
        return null;
    }
    private void EnsureDictionary(string aAcroformKey)
    {
        if (root[aAcroformKey] == null)
        {
            var value = new PdfDictionary2();
            root.Set(aAcroformKey, value);
        }
    }

    private string GetContainerKey(ContextKey aType)
    {
        switch (aType)
        {
            case ContextKey.AChar:
                return "/AC";
            case ContextKey.APosition:
                return "/AP";
            case ContextKey.Apply:
                return "/SV";
            case ContextKey.BStyle:
                return "/BS";
            case ContextKey.Colors:
                return "/MK";
            case ContextKey.Data:
                return "/V";
            case ContextKey.Fields:
                return "/Fields";
            default:
                // Any unlisted type maps to the root key "".
                return "";
        }
    }

    private string GetKeyPrefix(ContextKey aType)
    {
        switch (aType)
        {
            case ContextKey.AChar:
                return "/ACF";
            case ContextKey.APosition:
                return "/APF";
            case ContextKey.Apply:
                if (useLegacyNames)
                {
                    return "/SVP";
                }
                return "/SVM";
            case ContextKey.BStyle:
                return "/BSF";
            case ContextKey.Colors:
                return "/MKF";
            case ContextKey.Data:
                return "/VF";
            case ContextKey.Fields:
                return "/FieldsF";
            default:
                return "";
        }
    }

    /// <summary>
    /// Scans suffixes 0 to 9999 and returns the first unused key. If all are taken it returns "",
    /// and SetValue then stores under that key.
    /// </summary>
    private string GetFreeKey(PdfDictionary2 aDict, ContextKey aType)
    {
        var text = GetKeyPrefix(aType);
        for (int i = 0; i < 10000; i++)
        {
            if (aDict[text + i.ToString()] == null)
            {
                return text + i.ToString();
            }
        }
        return "";
    }

    /// <summary>
    /// Sets /DR to an array of five names, replacing any earlier value.
    /// </summary>
    private void ApplyDefaults()
    {
        var array = new PdfArray();
        array.Add(new PdfName("/Walnut"));
        array.Add(new PdfName("/Silver"));
        array.Add(new PdfName("/Mint"));
        array.Add(new PdfName("/Slate"));
        array.Add(new PdfName("/Graphite"));
        root.Set("/DR", array);
    }

    /// <summary>
    /// CopyDictionary keeps only dictionary-valued entries under its seven keys plus an array
    /// /Filter. The clone therefore has no /Fields, /DR or other containers, and its resource list
    /// starts empty.
    /// </summary>
    public object Clone() => new ExportProfile(DictionaryCopier.CopyDictionary(root), false);

    /// <summary>
    /// Always replaces the list first. With no /Fields dictionary the list stays empty. Entries
    /// that are not streams, have no /Widget subtype, or make ImageAsset throw are skipped. The
    /// order follows GetKeys.
    /// </summary>
    private void LoadResources()
    {
        resources = new ItemList<ImageAsset>();
        var aApFieldDict = root["/Fields"] as PdfDictionary2;
        if (aApFieldDict == null)
        {
            return;
        }
        string[] array = aApFieldDict.GetKeys();
        string[] array2 = array;
        for (int i = 0; i < array2.Length; i++)
        {
            var aApFormFieldDict = aApFieldDict[array2[i]] as PdfStream2;
            if (aApFormFieldDict == null)
            {
                continue;
            }
            var subtype = aApFormFieldDict.Dictionary["/Subtype"] as PdfName;
            if (subtype == null || !(subtype.GetValue() == "/Widget"))
            {
                continue;
            }
            try
            {
                resources.Add(new ImageAsset(aApFormFieldDict));
            }
            catch (Exception)
            {
                continue;
            }
        }
    }
}
