/// <summary>
/// Holds the passwords and the permission settings used to encrypt a PDF document.
/// </summary>
internal class PdfEncryptionOptions {
  private string ownerPassword = "";
  private string userPassword = "";
  private CipherType revision;

  private bool canPrint = true;
  private FieldFlag printModeSetting;
  private bool canModify = true;
  private bool canAnnotate = true;
  private bool canExtractContent = true;
  private bool canFillForms = true;
  private bool canAssemble = true;
  private bool canPrintHighQuality = true;

  /// <summary>
  /// Gets or sets the owner password.
  /// </summary>
  public string OwnerPassword {
    get { return ownerPassword; }
    // A null password is stored as an empty string, so the getter never returns null.
    set { ownerPassword = value ?? ""; }
  }

  /// <summary>
  /// Gets or sets the user password.
  /// </summary>
  public string UserPassword {
    get { return userPassword; }
    set { userPassword = value ?? ""; }
  }

  /// <summary>
  /// Gets or sets a value indicating the encryption to use for document security.
  /// </summary>
  public CipherType Revision {
    get { return revision; }
    set { revision = value; }
  }

  /// <summary>
  /// Gets or sets whether users can print the document.
  /// </summary>
  public bool CanPrint {
    get { return canPrint; }
    set { canPrint = value; }
  }

  /// <summary>
  /// Gets or sets the print mode setting.
  /// </summary>
  public FieldFlag PrintModeSetting {
    get { return printModeSetting; }
    set { printModeSetting = value; }
  }

  /// <summary>
  /// Gets or sets whether users can modify the document.
  /// </summary>
  public bool CanModify {
    get { return canModify; }
    set { canModify = value; }
  }

  /// <summary>
  /// Gets or sets whether users can add notes to the document.
  /// </summary>
  public bool CanAnnotate {
    get { return canAnnotate; }
    set { canAnnotate = value; }
  }

  /// <summary>
  /// Gets or sets whether users can extract content from the document.
  /// </summary>
  public bool CanExtractContent {
    get { return canExtractContent; }
    set { canExtractContent = value; }
  }

  /// <summary>
  /// Gets or sets whether users can fill form fields in the document.
  /// </summary>
  public bool CanFillForms {
    get { return canFillForms; }
    set { canFillForms = value; }
  }

  /// <summary>
  /// Gets or sets whether users can assemble the document.
  /// </summary>
  public bool CanAssemble {
    get { return canAssemble; }
    set { canAssemble = value; }
  }

  /// <summary>
  /// Gets or sets whether users can print the document in high quality.
  /// </summary>
  public bool CanPrintHighQuality {
    get { return canPrintHighQuality; }
    set { canPrintHighQuality = value; }
  }


  internal PdfEncryptionOptions() {
  }


  /// <summary>
  /// Reads a permission word in the layout that GetPermissionFlags produces, testing bit n as
  /// (permissions &gt;&gt; n) % 2. That word is usually negative, so a set bit yields -1 rather
  /// than 1, which is why each test compares against zero.
  /// </summary>
  internal void ApplyPermissions(int permissions) {
    this.canPrint = (permissions >> 2) % 2 != 0;
    this.canModify = (permissions >> 3) % 2 != 0;
    this.canFillForms = (permissions >> 4) % 2 != 0;
    this.canExtractContent = (permissions >> 5) % 2 != 0;

    // Under RC4Bits40, bits 8 to 11 are ignored and the matching settings are treated as granted.
    // This mirrors the 0xF00 that GetPermissionFlags always sets for that revision.
    if (this.revision == CipherType.RC4Bits40) {
      this.canAnnotate = true;
      this.canAssemble = true;
      this.canPrintHighQuality = true;
      this.printModeSetting = FieldFlag.L128Bits;
      return;
    }

    this.canAnnotate = (permissions >> 8) % 2 != 0;
    this.canAssemble = (permissions >> 9) % 2 != 0;
    this.canPrintHighQuality = (permissions >> 10) % 2 != 0;

    this.printModeSetting = (permissions >> 11) % 2 != 0 ? FieldFlag.L128Bits : FieldFlag.L40Bits;
  }

  /// <summary>
  /// 0xFFFFF0C0 sets bits 6, 7 and 12 to 31, so the result is always negative. With everything
  /// allowed, a revision other than RC4Bits40 and L128Bits: 0xFFFFF0C0 | 0x3C | 0xF00 = 0xFFFFFFFC,
  /// returned as -4.
  /// </summary>
  internal int GetPermissionFlags() {
    uint value = 0xFFFFF0C0;
    if (this.canPrint) value |= 4;
    if (this.canModify) value |= 8;
    if (this.canFillForms) value |= 16;
    if (this.canExtractContent) value |= 32;

    if (this.revision == CipherType.RC4Bits40) {
      value |= 0xF00;
      return (int)value;
    }

    if (this.canAnnotate) value |= 0x100;
    if (this.canAssemble) value |= 0x200;
    if (this.canPrintHighQuality) value |= 0x400;

    // The print-mode bit is set only when printing is allowed. A round trip through
    // ApplyPermissions therefore turns L128Bits into L40Bits whenever CanPrint is false.
    if (this.canPrint && this.printModeSetting == FieldFlag.L128Bits) value |= 0x800;

    return (int)value;
  }
}
