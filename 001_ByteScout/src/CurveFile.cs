/*
 * Builds a color-space resource from a binary file or stream and writes the page-content operators
 * that select it. Load reads a four-byte tag at offset 16 and turns it into a component count.
 * From that count it fills the N, Range and Decode entries of a PdfStream's dictionary, then
 * copies every input byte into that stream's data. Each write method wraps the stream in a
 * two-element array, registers it through FileOptions.Resolve to get a resource name, and emits a
 * stroke or fill color-space operator naming it. The Diff variants compare against another
 * CurveKind and emit only when needed.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Internal. Do not use!
/// 
/// 
/// </summary>
internal class CurveFile : CurveKind
{
    /// <summary>
    /// Number of color components. Load sets it to 3, 4 or 1, and it sizes decodeValues and sets
    /// the N entry; it stays 0 for a model that Load's switch has no case for.
    /// </summary>
    private int count;
    /// <summary>
    /// Name returned by the most recent Resolve call. Load resets it to an empty string, and the
    /// Diff methods compare this field between two instances.
    /// </summary>
    private string resourceName;
    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    private MemoryStream dataStream;
    /// <summary>
    /// PdfStream whose data is dataStream, so the bytes Load writes to dataStream become its
    /// content. The same object is added to every array passed to Resolve.
    /// </summary>
    private PdfStream streamObject;
    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    private string[] rangeNames;
    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    private float[] decodeValues;

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override int Count
    {
        get
        {
            return this.count;
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override string Name
    {
        get
        {
            return "Color Space";
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public CurveFile(String filePath)
    {
        // The file is opened read-only and closed after Load; Load has already copied every byte,
        // so the instance does not depend on the file afterwards.
        FileStream file = new FileStream(filePath, System.IO.FileMode.Open, FileAccess.Read);
        Load(file);
        file.Close();
    }

    /// <summary>
    /// The stream must be readable and seekable, because Load sets Position twice. It is not closed
    /// here, so the caller keeps ownership.
    /// </summary>
    public CurveFile(Stream stream)
    {
        Load(stream);
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override object Clone()
    {
        // MemberwiseClone copies reference fields, so the clone shares dataStream, streamObject,
        // rangeNames and decodeValues with the original.
        return this.MemberwiseClone();
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal override void WriteNormal(MemoryStream memoryStream, FileOptions cls)
    {
        // A new array holding the Name value and the stream is built on each call. Resolve maps it
        // to a resource name, which is stored so that later Diff calls can compare names.
        PdfArray array = new PdfArray();
        array.Add(new PdfName(this.Name));
        PdfArray element = array;
        element.Add(this.streamObject);
        resourceName = cls.Resolve(ResourceKind.ColorSpace, element);
        new SetStrokeColorSpace(this.resourceName).DecodeFromStream(memoryStream);
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal override void WriteAlternate(MemoryStream memoryStream, FileOptions cls)
    {
        PdfArray array = new PdfArray();
        array.Add(new PdfName(this.Name));
        PdfArray element = array;
        element.Add(this.streamObject);
        resourceName = cls.Resolve(ResourceKind.ColorSpace, element);
        new SetFillColorSpace(this.resourceName).DecodeFromStream(memoryStream);
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal override bool WriteNormalDiff(CurveKind obj, MemoryStream memoryStream, FileOptions cls)
    {
        PdfArray array = new PdfArray();
        array.Add(new PdfName(this.Name));
        PdfArray element = array;
        element.Add(this.streamObject);
        resourceName = cls.Resolve(ResourceKind.ColorSpace, element);
        // If obj is not a CurveFile, obj writes its own full stroke operator and true is returned.
        // If both are CurveFiles with different names, a stroke operator with obj's name is
        // written and false is returned. Equal names write nothing.
        CurveFile curveFile = obj as CurveFile;
        if (curveFile == null)
        {
            obj.WriteNormal(memoryStream, cls);
            return true;
        }
        else if (!this.resourceName.Equals(curveFile.resourceName))
        {
            // Uses curveFile.resourceName, the name obj got from its own last Resolve, not the
            // name just resolved for this instance.
            new SetStrokeColorSpace(curveFile.resourceName).DecodeFromStream(memoryStream);
        }
        return false;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal override bool WriteAlternateDiff(CurveKind obj, MemoryStream memoryStream, FileOptions cls)
    {
        PdfArray array = new PdfArray();
        array.Add(new PdfName(this.Name));
        PdfArray element = array;
        element.Add(this.streamObject);
        resourceName = cls.Resolve(ResourceKind.ColorSpace, element);
        CurveFile curveFile = obj as CurveFile;
        if (curveFile == null)
        {
            obj.WriteAlternate(memoryStream, cls);
            return true;
        }
        else if (!this.resourceName.Equals(curveFile.resourceName))
        {
            // The fill path mirrors WriteNormalDiff: the operator carries obj's last resolved
            // name, and the method returns false.
            new SetFillColorSpace(curveFile.resourceName).DecodeFromStream(memoryStream);
        }
        return false;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    private string GetColorModelName(MethodKind colorModel)
    {
        // Maps a color model to a PDF device or Lab color-space name; any unlisted value gives an
        // empty string.
        switch (colorModel)
        {
        case MethodKind.Lab:
            return "Lab";
        case MethodKind.Cmyk:
            return "DeviceCMYK";
        case MethodKind.Rgb:
            return "DeviceRGB";
        case MethodKind.Gray:
            return "DeviceGray";
        default:
            return "";
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    private string GetColorSpaceName(ColorSpaceFamily colorSpace)
    {
        // Maps a family to a PDF color-space name with fixed pairs, for example Gray to Separation
        // and RGBCMYK to ICCBased; any unlisted value gives an empty string.
        switch (colorSpace)
        {
        case ColorSpaceFamily.Color:
            return "Indexed";
        case ColorSpaceFamily.Gray:
            return "Separation";
        case ColorSpaceFamily.RGBCMYK:
            return "ICCBased";
        case ColorSpaceFamily.Pattern:
            return "Pattern";
        default:
            return "";
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    private MethodKind ParseColorModel(string csColorModel)
    {
        // Tags are exactly four characters, so "RGB " and "Lab " carry a trailing space, and
        // matching is case-sensitive. Any other tag throws MissingPropertyException, which
        // propagates out of Load and the constructors.
        switch (csColorModel)
        {
            case "RGB ":
                return MethodKind.Rgb;
            case "GRAY":
                return MethodKind.Gray;
            case "CMYK":
                return MethodKind.Cmyk;
            case "Lab ":
                return MethodKind.Lab;
            default:
                throw new MissingPropertyException();
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    private ColorSpaceFamily ParseColorSpace(string csColorSpace)
    {
        // The inverse of GetColorSpaceName; an unknown name throws MissingPropertyException.
        switch (csColorSpace)
        {
            case "ICCBased":
                return ColorSpaceFamily.RGBCMYK;
            case "Indexed":
                return ColorSpaceFamily.Color;
            case "Pattern":
                return ColorSpaceFamily.Pattern;
            case "Separation":
                return ColorSpaceFamily.Gray;
            default:
                throw new MissingPropertyException();
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    private void Load(Stream stream)
    {
        // Each Load creates a fresh data stream and stream object, replacing any earlier ones;
        // rangeNames holds a single entry.
        this.dataStream = new MemoryStream();
        this.streamObject = new PdfStream(new PdfDictionary2(), this.dataStream);
        this.rangeNames = new string[1];

        byte[] tmp = new byte[4];
        // The tag is bytes 16 to 19 of the input, read as ASCII.
        stream.Position = 16L;
        stream.Read(tmp, 0, 4);
        String CS_COLOR_SPACE = AsciiHelper.ToAsciiString(tmp);
        this.count = 0;
        // Only Rgb, Cmyk and Gray have cases here. For a "Lab " tag, count stays 0, so
        // decodeValues is empty and N and Decode describe zero components.
        switch (this.ParseColorModel(CS_COLOR_SPACE))
        {
        case MethodKind.Rgb:
            this.rangeNames[0] = "Black";
            this.count = 3;
            break;
        case MethodKind.Cmyk:
            this.rangeNames[0] = "CMYK";
            this.count = 4;
            break;
        case MethodKind.Gray:
            this.rangeNames[0] = "Default";
            this.count = 1;
            break;
        }
        // Two slots per component, each pair set to 0 then 1. For a "CMYK" tag, count is 4,
        // decodeValues is [0,1,0,1,0,1,0,1] and Decode gets those eight numbers.
        this.decodeValues = new float[this.count * 2];
        for (int i = 0; i < this.count; i++)
        {
            this.decodeValues[i * 2] = 0f;
            this.decodeValues[i * 2 + 1] = 1f;
        }

        this.streamObject.Dictionary.Set("N", new PdfNumber(this.count));
        PdfArray range = new PdfArray();
        // Range receives the single name from rangeNames, not number pairs.
        range.Add(new PdfName(this.rangeNames[0]));
        this.streamObject.Dictionary.Set("Range", range);
        range = new PdfArray();
        for (int j = 0; j < this.count; j++)
        {
            range.Add(new PdfNumber(decodeValues[j * 2]));
            range.Add(new PdfNumber(decodeValues[j * 2 + 1]));
        }
        this.streamObject.Dictionary.Set("Decode", range);

        // The whole input is copied from position 0, including the header bytes read above. The
        // buffer is sized from stream.Length.
        tmp = new byte[stream.Length];
        stream.Position = 0;
        stream.Read(tmp, 0, (int)stream.Length);
        this.dataStream.Write(tmp, 0, tmp.Length);
        // The name stays empty until a write method resolves the stream.
        this.resourceName = "";
    }
}
