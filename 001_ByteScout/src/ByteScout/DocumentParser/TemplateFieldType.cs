using System.Windows;
using System.Runtime.CompilerServices;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace ByteScout.DocumentParser
{
	#region Enums

	public enum ClassifierRuleLogic
	{
		AND=0,
		OR
	};

	public enum OCRMode
	{
		Disabled = 0,
		Auto = 1,
	    Forced = 2,
	    RepairFonts = 3
	};

	public enum OutputFormat
	{
		JSON = 0,
		YAML = 1,
		XML = 2,
		CSV = 3,
	}

	/// <summary>
	/// The @ prefix is needed because static is a C# keyword. default(TemplateFieldType) is
	/// unknown.
	/// </summary>
	public enum TemplateFieldType
	{
		unknown = 0,
		regex = 1,
		macros = 2,
		rectangle = 3,
		/// <summary>
		/// Used in case when we know exactly which area in a template should be assigned to this field
		/// </summary>
		@static = 4,
		structure = 5,
		direction = 6
	};

	public enum TemplateObjectType
	{
		field = 0,
		table = 1,
	}
	#endregion
	
}

namespace ByteScout.DocumentParser.V3
{
	#region Enums

	/// <summary>
	/// The numbers match the public TemplateFieldType, so a cast between the two keeps its meaning
	/// only while both lists stay alike.
	/// </summary>
	internal enum TemplateFieldType
	{
		unknown = 0,
		regex = 1,
		macros = 2,
		rectangle = 3,
		/// <summary>
		/// Used in case when we know exactly which area in a template should be assigned to this field
		/// </summary>
		@static = 4,
		structure = 5,
		direction = 6
	}
	#endregion
	
}
