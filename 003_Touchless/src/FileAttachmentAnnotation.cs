using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using Bytescout.PDF;

/// <summary>
/// Represents a file attachment annotation.
/// </summary>
internal class FileAttachmentAnnotation : Annotation
{
	#region Public members

	/// <summary>
	/// Gets the annotation type.
	/// </summary>
	/// <value>The type.</value>
	public override AnnotationType Type
	{
		get { return AnnotationType.FileAttachment; }
	}

	/// <summary>
	/// Gets or sets the X origin of the annotation rectangle in user space units.
	/// </summary>
	/// <value>The X origin.</value>
	public float Left
	{
        get { return base.Left; }
		set { base.Left = value; }
	}

	/// <summary>
	/// Gets or sets the Y origin of the annotation rectangle in user space units.
	/// </summary>
	/// <value>The Y origin.</value>
	public float Top
	{
        get { return Bottom; }
		set { Bottom = value; }
	}

	/// <summary>
	/// Gets or sets the width of the annotation rectangle in user space units.
	/// </summary>
	/// <value>The width of the annotation rectangle.</value>
	public float Width
	{
        get { return base.Width; }
		set 
		{
            base.Width = value;

            UpdateAppearance();
        }
	}

	/// <summary>
	/// Gets or sets the height of the annotation rectangle in user space units.
	/// </summary>
	/// <value>The height.</value>
	public float Height
	{
        get { return base.Height; }
		set 
		{
            base.Height = value;

            UpdateAppearance();
		}
	}

    /// <summary>
    /// Gets or sets the icon type.
    /// </summary>
    /// <value>The icon.</value>
    public PdfColor Color
    {
        get { return PdfEnumMapper.NameToTagKind(Properties["Name"] as PdfName); }
        set
        {
            Properties.Set("Name", PdfEnumMapper.TagKindToName(value));
            
            UpdateAppearance();
        }
    }

    /// <summary>
    /// Gets the name of the attachment file.
    /// </summary>
    /// <value>The name of the attachment file.</value>
    public string FileName
    {
        get
        {
            RecordBase embeddedFile = EmbeddedFile;

            // No attachment yields an empty name, not null.
            if (embeddedFile == null)
                return "";

            return embeddedFile.Name;
        }
    }

    #endregion

    #region Internal members

    /// <summary>
    /// File attachment embedded PDF stream.
    /// </summary>
    internal RecordBase EmbeddedFile
    {
        get
        {
            // The FS dictionary is wrapped once and cached. A missing or non-dictionary FS returns
            // null and caches nothing.
            if (_embeddedFile == null)
            {
                PdfDictionary2 fileDictionary = Properties["FS"] as PdfDictionary2;

                if (fileDictionary == null)
                    return null;

                _embeddedFile = new RecordBase(fileDictionary);
            }

            return _embeddedFile;
        }
    }

    public FileAttachmentAnnotation(string fileName, float x, float y, float width, float height)
        : base(x, y, width, height, null) { AttachEmbeddedFile(new FileRecord(fileName)); color = new RgbColor(0, 0, 255); }

    public FileAttachmentAnnotation(string fileName, RectangleF rect)
        : this(fileName, rect.Left, rect.Top, rect.Width, rect.Height) { }

    public FileAttachmentAnnotation(Stream stream, string fileName, float x, float y, float width, float height)
        : base(x, y, width, height, null) { AttachEmbeddedFile(new FileRecord(stream, fileName)); color = new RgbColor(0, 0, 255); }

    public FileAttachmentAnnotation(Stream stream, string fileName, RectangleF rect)
        : this(stream, fileName, rect.Left, rect.Top, rect.Width, rect.Height) { }
    
    /// <summary>
    /// Used for loaded annotations; the attachment is read lazily from FS.
    /// </summary>
    internal FileAttachmentAnnotation(PdfDictionary2 dictionary, PdfDocument3 document)
        : base(dictionary, document) { }

    /// <summary>
    /// Saves the attachment to specified file.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    public void SaveToFile(string fileName)
    {
        // FileMode.Create overwrites an existing file. The file is closed even if saving throws.
        using (FileStream outputStream = new FileStream(fileName, FileMode.Create))
        {
            SaveAttachmentInternal(outputStream);
        }
    }

    /// <summary>
    /// Saves the attachment to specified output stream.
    /// </summary>
    /// <param name="outputStream">The output stream.</param>
    public void SaveToStream(Stream outputStream)
    {
        // Writes from the stream's current position and leaves it open.
        SaveAttachmentInternal(outputStream);
    }
    
    internal override AnnotationBase CreateCopy(PdfDocument3 document, Page page)
    {
        // An annotation not yet on any page is moved rather than copied: it takes the target
        // document and page and is returned as is.
        if (Page == null)
        {
            SetDocument(document);

            AttachPage(page, true);

            return this;
        }

        // Otherwise the copy gets a new dictionary. The two looked-up entries are set from Clone()
        // rather than the source objects, and each is skipped when absent.
        PdfDictionary2 ownDictionary = AnnotationSerializer.ExportProperties(Properties);

        MarkupHelper.CopyMarkupProperties(Properties, ownDictionary);

        PdfObject firstValue = Properties[StringTable.GetString(279607)];

        if (firstValue != null)
            ownDictionary.Set(StringTable.GetString(279607), firstValue.Clone());

        PdfObject secondValue = Properties[StringTable.GetString(279564)];

        if (secondValue != null)
            ownDictionary.Set(StringTable.GetString(279564), secondValue.Clone());

        FileAttachmentAnnotation annotationClone = new FileAttachmentAnnotation(ownDictionary, document);

        // The clone is attached to the source page with false first, then to the target page with
        // true, matching the single true attach above.
        annotationClone.AttachPage(Page, false);

        annotationClone.AttachPage(page, true);

        return annotationClone;
    }

    internal override void SetDocument(PdfDocument3 document)
    {
        Document = document;
    }

    /// <summary>
    /// Dropping AP discards any stored appearance. Width, Height and Color call this after changing
    /// their value; Left and Top do not.
    /// </summary>
    internal override void UpdateAppearance()
    {
        Properties.Remove("AP");
    }

    #endregion

    #region Private members

    RecordBase _embeddedFile;

    void SaveAttachmentInternal(Stream outputStream)
    {
        // Try to get compressed file stream raw data
        try
        {
            // Throws if there is no FS entry, because EmbeddedFile is then null, or if F is not a
            // PdfStream2. Nothing is caught here, so callers see the exception.
            PdfStream2 streamFile = (PdfStream2)EmbeddedFile.Properties["F"];

            streamFile.Decode();

            MemoryStream rawOutput = streamFile.GetData();
            
            rawOutput.Position = 0;

            rawOutput.WriteTo(outputStream);
        }
        catch { throw; }
    }

    void AttachEmbeddedFile(RecordBase embeddedFile)
    {
        Properties.Set("Subtype", new PdfName("FileAttachment"));
        // The constructors set the cache directly, so EmbeddedFile returns this record instead of
        // wrapping FS again.
        _embeddedFile = embeddedFile;
        Properties.Set("FS", _embeddedFile.GetValues());
    }

    #endregion
}
