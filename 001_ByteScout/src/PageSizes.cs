using System.Collections.Generic;
using System.Drawing;

class PageSizes
{
    public static RectangleF GetPaperSize(PageSize pageSize, ScaleMode scaleMode)
    {
        RectangleF rect = default(RectangleF);
        switch (pageSize)
        {
            case PageSize.A0:
            {
                rect.Size = new SizeF(2383.94f, 3370.39f);
                break;
            }
            case PageSize.A1:
            {
                rect.Size = new SizeF(1683.78f, 2383.94f);
                break;
            }
            case PageSize.A2:
            {
                rect.Size = new SizeF(1190.55f, 1683.78f);
                break;
            }
            case PageSize.A3:
            {
                rect.Size = new SizeF(841.89f, 1190.55f);
                break;
            }
            case PageSize.A4:
            {
                rect.Size = new SizeF(595.28f, 841.89f);
                break;
            }
            case PageSize.A5:
            {
                rect.Size = new SizeF(419.53f, 595.28f);
                break;
            }
            case PageSize.A6:
            {
                rect.Size = new SizeF(297.64f, 419.53f);
                break;
            }
            case PageSize.B4:
            {
                rect.Size = new SizeF(708.66f, 1000.63f);
                break;
            }
            case PageSize.B4Jis:
            {
                rect.Size = new SizeF(728.5f, 1031.81f);
                break;
            }
            case PageSize.B5:
            {
                rect.Size = new SizeF(498.9f, 708.66f);
                break;
            }
            case PageSize.B5Jis:
            {
                rect.Size = new SizeF(515.91f, 728.5f);
                break;
            }
            case PageSize.EnvelopeC6:
            {
                rect.Size = new SizeF(323.15f, 459.21f);
                break;
            }
            case PageSize.EnvelopeDL:
            {
                rect.Size = new SizeF(311.81f, 623.62f);
                break;
            }
            case PageSize.Executive:
            {
                rect.Size = new SizeF(522f, 756f);
                break;
            }
            case PageSize.Folio:
            {
                rect.Size = new SizeF(612f, 936f);
                break;
            }
            case PageSize.Legal:
            {
                rect.Size = new SizeF(612f, 1008f);
                break;
            }
            case PageSize.Letter:
            {
                rect.Size = new SizeF(612f, 792f);
                break;
            }
            case PageSize.EnvelopeMonarch:
            {
                rect.Size = new SizeF(279f, 540f);
                break;
            }
            case PageSize.Statement:
            {
                rect.Size = new SizeF(396f, 612f);
                break;
            }
        }
        if (scaleMode == ScaleMode.Landscape)
        {
            rect.Size = new SizeF(rect.Height, rect.Width);
        }
        return rect;
    }
}

class PageDictionaryCopier
{
    internal static PdfDictionary2 CopyPage(PdfDictionary2 source)
    {
        PdfDictionary2 result = new PdfDictionary2();
        result.Set(ResourceStrings.DecodeString("", 59889), new PdfName(ResourceStrings.DecodeString("", 58398)));
        string[] keys = new string[] { ResourceStrings.DecodeString("", 61473), ResourceStrings.DecodeString("", 60240), ResourceStrings.DecodeString("", 62245), ResourceStrings.DecodeString("", 58130), ResourceStrings.DecodeString("", 58734), ResourceStrings.DecodeString("", 58193), ResourceStrings.DecodeString("", 58331), ResourceStrings.DecodeString("", 60785) };
        for (int keyIndex = 0; keyIndex < keys.Length; keyIndex++)
        {
            PdfObject value = source[keys[keyIndex]];
            if (value != null)
            {
                result.Set(keys[keyIndex], value.Clone());
            }
        }
        PdfDictionary2 resources = source[ResourceStrings.DecodeString("", 59291)] as PdfDictionary2;
        if (resources != null)
        {
            result.Set(ResourceStrings.DecodeString("", 59291), ResourceDictionaryCopier.CopyResources(resources));
        }
        string[] arrayKeys = new string[] { ResourceStrings.DecodeString("", 59770), ResourceStrings.DecodeString("", 60371), ResourceStrings.DecodeString("", 60008), ResourceStrings.DecodeString("", 63562), ResourceStrings.DecodeString("", 61425) };
        for (int arrayKeyIndex = 0; arrayKeyIndex < arrayKeys.Length; arrayKeyIndex++)
        {
            PdfArray sourceArray = source[arrayKeys[arrayKeyIndex]] as PdfArray;
            if (sourceArray != null)
            {
                PdfArray copiedArray = new PdfArray();
                for (int itemIndex = 0; itemIndex < sourceArray.Count; itemIndex++)
                {
                    PdfNumber number = sourceArray[itemIndex] as PdfNumber;
                    copiedArray.Add(number.Clone());
                }
                result.Set(arrayKeys[arrayKeyIndex], copiedArray);
            }
        }
        PdfDictionary2 styles = source[ResourceStrings.DecodeString("", 60464)] as PdfDictionary2;
        if (styles != null)
        {
            result.Set(ResourceStrings.DecodeString("", 60464), StyleDictionaryConverter.ConvertStyleDictionary(styles));
        }
        PdfObject contents = source[ResourceStrings.DecodeString("", 59299)];
        if (contents != null)
        {
            PdfObject copiedContents = null;
            if (contents is PdfStream)
            {
                copiedContents = contents.Clone();
            }
            else if (contents is PdfArray)
            {
                copiedContents = new PdfArray();
                for (int streamIndex = 0; streamIndex < (contents as PdfArray).Count; streamIndex++)
                {
                    PdfStream stream = (contents as PdfArray)[streamIndex] as PdfStream;
                    if (stream != null)
                    {
                        (copiedContents as PdfArray).Add(stream.Clone());
                    }
                }
            }
            result.Set(ResourceStrings.DecodeString("", 59299), copiedContents);
        }
        PdfDictionary2 store = source[ResourceStrings.DecodeString("", 61460)] as PdfDictionary2;
        if (store != null)
        {
            result.Set(ResourceStrings.DecodeString("", 61460), StoreCopier.CloneStore(store));
        }
        PdfStream pageStream = source[ResourceStrings.DecodeString("", 59247)] as PdfStream;
        if (pageStream != null)
        {
            result.Set(ResourceStrings.DecodeString("", 59247), pageStream);
        }
        PdfDictionary2 fonts = source[ResourceStrings.DecodeString("", 59100)] as PdfDictionary2;
        if (fonts != null)
        {
            result.Set(ResourceStrings.DecodeString("", 59100), FontDictionaryCopier.CopyFonts(fonts));
        }
        return result;
    }
}

class ItemList2<T0>
{
    private readonly List<T0> items;
    public T0 this[int index]
    {
        get
        {
            return items[index];
        }
    }
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
    internal ItemList2()
    {
        items = new List<T0>();
    }
    internal void Add(T0 item)
    {
        items.Add(item);
    }
}

class ResourceDictionaryCopier
{
    internal static PdfDictionary2 CopyResources(PdfDictionary2 source)
    {
        PdfDictionary2 result = new PdfDictionary2();
        string[] keys = new string[] { ResourceStrings.DecodeString("", 59089), ResourceStrings.DecodeString("", 60326), ResourceStrings.DecodeString("", 59303), ResourceStrings.DecodeString("", 61400), ResourceStrings.DecodeString("", 63234), ResourceStrings.DecodeString("", 60157), ResourceStrings.DecodeString("", 59057) };
        for (int keyIndex = 0; keyIndex < keys.Length; keyIndex++)
        {
            PdfDictionary2 entry = source[keys[keyIndex]] as PdfDictionary2;
            if (entry != null)
            {
                result.Set(keys[keyIndex], entry.Clone());
            }
        }
        PdfArray procSet = source[ResourceStrings.DecodeString("", 58287)] as PdfArray;
        if (procSet != null)
        {
            result.Set(ResourceStrings.DecodeString("", 58287), procSet.Clone());
        }
        return result;
    }
}

class FontDictionaryCopier
{
    internal static PdfDictionary2 CopyFonts(PdfDictionary2 source)
    {
        PdfDictionary2 result = new PdfDictionary2();
        string[] keys = new string[] { ResourceStrings.DecodeString("", 61468), ResourceStrings.DecodeString("", 58100), ResourceStrings.DecodeString("", 58801), ResourceStrings.DecodeString("", 61527), ResourceStrings.DecodeString("", 58465), ResourceStrings.DecodeString("", 58764), ResourceStrings.DecodeString("", 61424), ResourceStrings.DecodeString("", 57546) };
        for (int keyIndex = 0; keyIndex < keys.Length; keyIndex++)
        {
            PdfObject value = source[keys[keyIndex]];
            if (value != null)
            {
                result.Set(keys[keyIndex], value.Clone());
            }
        }
        return result;
    }
}

class PrintOptions
{
    private readonly PdfDictionary2 settings;
    public bool IsOptionOne
    {
        get
        {
            PdfBoolean flag = settings[ResourceStrings.DecodeString("", 61434)] as PdfBoolean;
            if (flag != null)
            {
                return flag.GetValue();
            }
            return false;
        }
        set
        {
            settings.Set(ResourceStrings.DecodeString("", 63660), new PdfBoolean(value));
        }
    }
    public bool IsOptionTwo
    {
        get
        {
            PdfBoolean flag = settings[ResourceStrings.DecodeString("", 61278)] as PdfBoolean;
            if (flag != null)
            {
                return flag.GetValue();
            }
            return false;
        }
        set
        {
            settings.Set(ResourceStrings.DecodeString("", 62289), new PdfBoolean(value));
        }
    }
    public bool IsOptionThree
    {
        get
        {
            PdfBoolean flag = settings[ResourceStrings.DecodeString("", 59558)] as PdfBoolean;
            if (flag != null)
            {
                return flag.GetValue();
            }
            return false;
        }
        set
        {
            settings.Set(ResourceStrings.DecodeString("", 58922), new PdfBoolean(value));
        }
    }
    public bool IsOptionFour
    {
        get
        {
            PdfBoolean flag = settings[ResourceStrings.DecodeString("", 63257)] as PdfBoolean;
            if (flag != null)
            {
                return flag.GetValue();
            }
            return false;
        }
        set
        {
            settings.Set(ResourceStrings.DecodeString("", 57617), new PdfBoolean(value));
        }
    }
    public bool IsOptionFive
    {
        get
        {
            PdfBoolean flag = settings[ResourceStrings.DecodeString("", 60600)] as PdfBoolean;
            if (flag != null)
            {
                return flag.GetValue();
            }
            return false;
        }
        set
        {
            settings.Set(ResourceStrings.DecodeString("", 62048), new PdfBoolean(value));
        }
    }
    public bool IsOptionSix
    {
        get
        {
            PdfBoolean flag = settings[ResourceStrings.DecodeString("", 61452)] as PdfBoolean;
            if (flag != null)
            {
                return flag.GetValue();
            }
            return false;
        }
        set
        {
            settings.Set(ResourceStrings.DecodeString("", 61415), new PdfBoolean(value));
        }
    }
    public Mode StyleValue
    {
        get
        {
            return AnnotationConverters.NameToMode(settings[ResourceStrings.DecodeString("", 61117)] as PdfName);
        }
        set
        {
            settings.Set(ResourceStrings.DecodeString("", 58126), AnnotationConverters.ModeToName(value));
        }
    }
    public Enabled ModeValue
    {
        get
        {
            return AnnotationConverters.NameToEnabled(settings[ResourceStrings.DecodeString("", 59378)] as PdfName);
        }
        set
        {
            settings.Set(ResourceStrings.DecodeString("", 59243), AnnotationConverters.EnabledToName(value));
        }
    }
    internal PrintOptions()
    {
        settings = new PdfDictionary2();
    }
    internal PrintOptions(PdfDictionary2 settings)
    {
        this.settings = settings;
    }
    internal PdfDictionary2 GetSettings()
    {
        return settings;
    }
}
