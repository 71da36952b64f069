/// <summary>
/// One data validation rule of a worksheet (a BIFF DV record or an OpenXML dataValidation
/// element): what is allowed, how a wrong entry is reported, the prompt and error texts, the two
/// formulas as BIFF token bytes and the ranges the rule applies to.
/// </summary>
internal class DataValidation
{
	private EncodingKind kind;
	private ErrorStyleKind errorStyle;
	private ValueKind comparison;
	private StyleKind style;
	private Workbook workbook;
	private bool allowBlank;
	private bool suppressDropDown;
	private bool showPrompt;
	private bool showError;
	private string promptTitle;
	private string errorTitle;
	private string promptText;
	private string errorText;
	private byte[] firstFormula;
	private byte[] secondFormula;
	private CellRange2Collection ranges = new CellRange2Collection();

	public DataValidation(EncodingKind kind, ErrorStyleKind errorStyle, ValueKind comparison)
	{
		this.kind = kind;
		this.errorStyle = errorStyle;
		this.comparison = comparison;
	}

	/// <summary>What the cells may hold: any value, whole numbers, a list...</summary>
	public EncodingKind Kind
	{
		get { return kind; }
		set { kind = value; }
	}

	public ErrorStyleKind ErrorStyle
	{
		get { return errorStyle; }
		set { errorStyle = value; }
	}

	/// <summary>How the value is compared with the formulas (between, equal...).</summary>
	public ValueKind Comparison
	{
		get { return comparison; }
		set { comparison = value; }
	}

	public StyleKind Style
	{
		get { return style; }
		set { style = value; }
	}

	public Workbook Workbook
	{
		get { return workbook; }
		set { workbook = value; }
	}

	public bool AllowBlank
	{
		get { return allowBlank; }
		set { allowBlank = value; }
	}

	public bool SuppressDropDown
	{
		get { return suppressDropDown; }
		set { suppressDropDown = value; }
	}

	public bool ShowPrompt
	{
		get { return showPrompt; }
		set { showPrompt = value; }
	}

	public bool ShowError
	{
		get { return showError; }
		set { showError = value; }
	}

	public string PromptTitle
	{
		get { return promptTitle; }
		set { promptTitle = value; }
	}

	public string ErrorTitle
	{
		get { return errorTitle; }
		set { errorTitle = value; }
	}

	public string PromptText
	{
		get { return promptText; }
		set { promptText = value; }
	}

	public string ErrorText
	{
		get { return errorText; }
		set { errorText = value; }
	}

	/// <summary>First formula as BIFF token bytes (with their 2-byte length).</summary>
	public byte[] FirstFormula
	{
		get { return firstFormula; }
		set { firstFormula = value; }
	}

	public byte[] SecondFormula
	{
		get { return secondFormula; }
		set { secondFormula = value; }
	}

	public CellRange2Collection Ranges
	{
		get { return ranges; }
		set { ranges = value; }
	}

	/// <summary>Parses the text of an OpenXML formula1 element into the first formula.</summary>
	public void X_ReadFormula1(string formula)
	{
		firstFormula = ParseFormulaBytes(formula);
	}

	/// <summary>Parses the text of an OpenXML formula2 element into the second formula.</summary>
	public void X_ReadFormula2(string formula)
	{
		secondFormula = ParseFormulaBytes(formula);
	}

	// OpenXML stores the formula without its leading '=', as the parser takes it.
	private byte[] ParseFormulaBytes(string formula)
	{
		if (formula == null || formula.Length == 0)
			return null;
		return FormulaParser.SerializeTokens(FormulaParser.ParseFormula(formula, workbook));
	}
}
