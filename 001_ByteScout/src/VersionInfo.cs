/*
 * Holds the values that VersionResource.Parse reads and VersionResource.Serialize writes, one
 * field per property id. The same fields are exposed under their own names and through the
 * ComExposedBase interface. Each explicit ComExposedBase member passes straight through to one
 * public property, so both views share one field and a change made through either shows in both.
 * Serialize leaves out zero numbers and null strings, so after a round trip those read back as
 * their defaults.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// AutoDual makes COM generate a dual class interface listing the public members, so COM clients
/// can bind to them early.
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
class VersionInfo : ComExposedBase
{
    /// <summary>
    /// Parse stores the code page as a signed 16-bit value, so 65001 reads back as -535; Serialize
    /// casts it to ushort again, which restores 65001.
    /// </summary>
    private Int16 codePage;
    public Int16 CodePage { get { return codePage; } set { codePage = value; } }
    private string companyName;
    public string CompanyName { get { return companyName; } set { companyName = value; } }
    private string fileDescription;
    public string FileDescription { get { return fileDescription; } set { fileDescription = value; } }
    private Int32 fileMajorPart;
    public Int32 FileMajorPart { get { return fileMajorPart; } set { fileMajorPart = value; } }
    private Int32 fileMinorPart;
    public Int32 FileMinorPart { get { return fileMinorPart; } set { fileMinorPart = value; } }
    private Int32 fileBuildPart;
    public Int32 FileBuildPart { get { return fileBuildPart; } set { fileBuildPart = value; } }
    private Int32 fileRevisionPart;
    public Int32 FileRevisionPart { get { return fileRevisionPart; } set { fileRevisionPart = value; } }
    private Int32 productMajorPart;
    public Int32 ProductMajorPart { get { return productMajorPart; } set { productMajorPart = value; } }
    private Int32 productMinorPart;
    public Int32 ProductMinorPart { get { return productMinorPart; } set { productMinorPart = value; } }
    private Int32 productBuildPart;
    public Int32 ProductBuildPart { get { return productBuildPart; } set { productBuildPart = value; } }
    private bool isDebug;
    public bool IsDebug { get { return isDebug; } set { isDebug = value; } }
    /// <summary>
    /// Stored under id 12 as a vector of label and count pairs; null leaves the property out.
    /// </summary>
    private TaggedEntry[] resourceItems;
    public TaggedEntry[] ResourceItems { get { return resourceItems; } set { resourceItems = value; } }
    /// <summary>
    /// Stored under id 13 as code-page strings; null leaves the property out.
    /// </summary>
    private string[] stringValues;
    public string[] StringValues { get { return stringValues; } set { stringValues = value; } }
    private string legalCopyright;
    public string LegalCopyright { get { return legalCopyright; } set { legalCopyright = value; } }
    private string legalTrademarks;
    public string LegalTrademarks { get { return legalTrademarks; } set { legalTrademarks = value; } }
    private bool isSpecialBuild;
    public bool IsSpecialBuild { get { return isSpecialBuild; } set { isSpecialBuild = value; } }
    private Int32 productRevisionPart;
    public Int32 ProductRevisionPart { get { return productRevisionPart; } set { productRevisionPart = value; } }
    private bool isPrivateBuild;
    public bool IsPrivateBuild { get { return isPrivateBuild; } set { isPrivateBuild = value; } }
    private bool isInfoInferred;
    public bool IsInfoInferred { get { return isInfoInferred; } set { isInfoInferred = value; } }
    private Int32 fileType;
    public Int32 FileType { get { return fileType; } set { fileType = value; } }
    private string internalName;
    public string InternalName { get { return internalName; } set { internalName = value; } }
    private string productName;
    public string ProductName { get { return productName; } set { productName = value; } }
    private string productVersion;
    public string ProductVersion { get { return productVersion; } set { productVersion = value; } }
    private string privateBuildText;
    public string PrivateBuildText { get { return privateBuildText; } set { privateBuildText = value; } }

    // ComExposedBase (the document summary properties) over the fields read and written under
    // the same property ids by VersionResource.
    int ComExposedBase.ByteCount { get { return FileMajorPart; } set { FileMajorPart = value; } }
    string ComExposedBase.Category { get { return CompanyName; } set { CompanyName = value; } }
    /// <summary>
    /// Backed by ProductRevisionPart, id 17.
    /// </summary>
    int ComExposedBase.CharacterCount { get { return ProductRevisionPart; } set { ProductRevisionPart = value; } }
    string ComExposedBase.Company { get { return LegalTrademarks; } set { LegalTrademarks = value; } }
    string ComExposedBase.Manager { get { return LegalCopyright; } set { LegalCopyright = value; } }
    string ComExposedBase.ContentType { get { return InternalName; } set { InternalName = value; } }
    /// <summary>
    /// Backed by StringValues, id 13.
    /// </summary>
    string[] ComExposedBase.DocumentParts { get { return StringValues; } set { StringValues = value; } }
    string ComExposedBase.ContentStatus { get { return ProductName; } set { ProductName = value; } }
    /// <summary>
    /// Backed by ResourceItems, id 12.
    /// </summary>
    TaggedEntry[] ComExposedBase.HeadingPairs { get { return ResourceItems; } set { ResourceItems = value; } }
    int ComExposedBase.HiddenCount { get { return ProductMinorPart; } set { ProductMinorPart = value; } }
    /// <summary>
    /// Backed by IsInfoInferred, id 22, which Serialize always writes from the field.
    /// </summary>
    bool ComExposedBase.HyperlinksChanged { get { return IsInfoInferred; } set { IsInfoInferred = value; } }
    string ComExposedBase.HyperlinkBase { get { return PrivateBuildText; } set { PrivateBuildText = value; } }
    int ComExposedBase.LineCount { get { return FileMinorPart; } set { FileMinorPart = value; } }
    /// <summary>
    /// Backed by IsSpecialBuild, id 16, which is written from the field even when false.
    /// </summary>
    bool ComExposedBase.LinksDirty { get { return IsSpecialBuild; } set { IsSpecialBuild = value; } }
    string ComExposedBase.Language { get { return ProductVersion; } set { ProductVersion = value; } }
    int ComExposedBase.MultimediaClipCount { get { return ProductBuildPart; } set { ProductBuildPart = value; } }
    int ComExposedBase.NoteCount { get { return ProductMajorPart; } set { ProductMajorPart = value; } }
    int ComExposedBase.ParagraphCount { get { return FileBuildPart; } set { FileBuildPart = value; } }
    string ComExposedBase.PresentationFormat { get { return FileDescription; } set { FileDescription = value; } }
    /// <summary>
    /// Backed by IsDebug, id 11. Serialize writes false there whatever the field holds, so a true
    /// value does not survive a round trip.
    /// </summary>
    bool ComExposedBase.ScaleCrop { get { return IsDebug; } set { IsDebug = value; } }
    /// <summary>
    /// Backed by IsPrivateBuild, id 19, which Serialize also always writes as false.
    /// </summary>
    bool ComExposedBase.SharedDocument { get { return IsPrivateBuild; } set { IsPrivateBuild = value; } }
    int ComExposedBase.SlideCount { get { return FileRevisionPart; } set { FileRevisionPart = value; } }
    /// <summary>
    /// Backed by FileType, id 23. Serialize always writes 3 there, so Parse returns 3 after a round
    /// trip.
    /// </summary>
    int ComExposedBase.DocumentVersion { get { return FileType; } set { FileType = value; } }
}
