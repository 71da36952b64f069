/// <summary>
/// Holds the passwords, encryption level and permission flags of an encryption setting, and
/// converts the flags to and from one packed integer. SetPermissions unpacks such an integer into
/// the flags and GetPermissions packs them back. Both methods choose their branch from
/// EncryptionType, so EncryptionType must be assigned before SetPermissions is called. Under
/// Rc4_40Bit the four higher permissions are not kept per flag: they read back as allowed and are
/// always written as set.
/// </summary>
internal class EncryptionOptions
{
	private string ownerPassword = "";

	private string userPassword = "";

	private EncryptionLevel encryptionType;

	private bool canPrint = true;

	private PrintQuality printQuality;

	private bool canModify = true;

	private bool canFillForms = true;

	private bool canAnnotate = true;

	private bool canCopy = true;

	private bool canExtractAccessibility = true;

	private bool canAssemble = true;

	public string OwnerPassword
	{
		get
		{
			return this.ownerPassword;
		}
		set
		{
			// A null password is stored as an empty string, and the field starts empty, so the
			// getter never returns null.
			this.ownerPassword = ((value != null) ? value : "");
		}
	}

	public string UserPassword
	{
		get
		{
			return this.userPassword;
		}
		set
		{
			this.userPassword = ((value != null) ? value : "");
		}
	}

	public EncryptionLevel EncryptionType
	{
		get
		{
			return this.encryptionType;
		}
		set
		{
			this.encryptionType = value;
		}
	}

	public bool CanPrint
	{
		get
		{
			return this.canPrint;
		}
		set
		{
			this.canPrint = value;
		}
	}

	public PrintQuality PrintQuality
	{
		get
		{
			return this.printQuality;
		}
		set
		{
			this.printQuality = value;
		}
	}

	public bool CanModify
	{
		get
		{
			return this.canModify;
		}
		set
		{
			this.canModify = value;
		}
	}

	public bool CanFillForms
	{
		get
		{
			return this.canFillForms;
		}
		set
		{
			this.canFillForms = value;
		}
	}

	public bool CanAnnotate
	{
		get
		{
			return this.canAnnotate;
		}
		set
		{
			this.canAnnotate = value;
		}
	}

	public bool CanCopy
	{
		get
		{
			return this.canCopy;
		}
		set
		{
			this.canCopy = value;
		}
	}

	public bool CanExtractAccessibility
	{
		get
		{
			return this.canExtractAccessibility;
		}
		set
		{
			this.canExtractAccessibility = value;
		}
	}

	public bool CanAssemble
	{
		get
		{
			return this.canAssemble;
		}
		set
		{
			this.canAssemble = value;
		}
	}

	internal EncryptionOptions()
	{
	}

	internal void SetPermissions(int permissions)
	{
		// Each flag is one bit: value 4 is print, 8 modify, 16 copy and 32 annotate. The test is
		// != 0 rather than == 1 because a negative integer shifts arithmetically, and % 2 then
		// yields -1 for a set bit.
		this.canPrint = ((permissions >> 2) % 2 != 0);
		this.canModify = ((permissions >> 3) % 2 != 0);
		this.canCopy = ((permissions >> 4) % 2 != 0);
		this.canAnnotate = ((permissions >> 5) % 2 != 0);
		// Under 40-bit only the four low flags come from the integer. Forms, accessibility and
		// assembly are forced to allowed, and quality is forced to High.
		if (this.encryptionType == EncryptionLevel.Rc4_40Bit)
		{
			this.canFillForms = true;
			this.canExtractAccessibility = true;
			this.canAssemble = true;
			this.printQuality = PrintQuality.High;
		}
		else
		{
			this.canFillForms = ((permissions >> 8) % 2 != 0);
			this.canExtractAccessibility = ((permissions >> 9) % 2 != 0);
			this.canAssemble = ((permissions >> 10) % 2 != 0);
			// Bit 2048 decides quality on its own, so a value with the print bit clear can still
			// read back as High.
			this.printQuality = (((permissions >> 11) % 2 != 0) ? PrintQuality.High : PrintQuality.Low);
		}
	}

	internal int GetPermissions()
	{
		// Every bit is set except values 1 through 32 and 256 through 2048. For example, print
		// alone with Low quality and no 40-bit gives 0xFFFFF0C4, which the int cast turns into
		// -3900.
		uint num = 0xFFFFF0C0u;
		if (this.canPrint)
		{
			num |= 4u;
		}
		if (this.canModify)
		{
			num |= 8u;
		}
		if (this.canCopy)
		{
			num |= 16u;
		}
		if (this.canAnnotate)
		{
			num |= 32u;
		}
		if (this.encryptionType == EncryptionLevel.Rc4_40Bit)
		{
			// 3840 is 256+512+1024+2048, so forms, accessibility, assembly and high-quality print
			// are all set whatever the flags hold.
			num |= 3840u;
		}
		else
		{
			if (this.canFillForms)
			{
				num |= 256u;
			}
			if (this.canExtractAccessibility)
			{
				num |= 512u;
			}
			if (this.canAssemble)
			{
				num |= 1024u;
			}
		}
		// The quality bit is written only while print is allowed, so CanPrint false with High
		// reads back through SetPermissions as Low.
		if (this.canPrint && this.printQuality == PrintQuality.High)
		{
			num |= 2048u;
		}
		return (int)num;
	}
}
