using System;
using System.Globalization;

/// <summary>
/// Contains helper methods that are used to convert values to invariant form.
/// </summary>
static class InvariantFormat
{
	/// <summary>
	/// Helper method that converts value to invariant form.
	/// </summary>
	/// <param name="value">Value to convert.</param>
	/// <returns>String to represent value in invariant form.</returns>
	public static string FormatBool(bool value)
	{
		return value ? ResourceStrings.DecodeString("In\U000072F0", 59392) : ResourceStrings.DecodeString("mM\U0000721C", 59984);
	}

	/// <summary>
	/// Helper method that converts value to invariant form.
	/// </summary>
	/// <param name="value">Value to convert.</param>
	/// <returns>String to represent value in invariant form.</returns>
	public static string FormatDecimal(decimal value)
	{
		return value.ToString(ResourceStrings.DecodeString("䂊\U00006282", 61017), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
	}

	/// <summary>
	/// Helper method that converts value to invariant form.
	/// </summary>
	/// <param name="value">Value to convert.</param>
	/// <returns>String to represent value in invariant form.</returns>
	public static string FormatDouble(double value)
	{
		return value.ToString(ResourceStrings.DecodeString("᪾嚱", 59061), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
	}

	/// <summary>
	/// Helper method that converts value to invariant form.
	/// </summary>
	/// <param name="value">Value to convert.</param>
	/// <returns>String to represent value in invariant form.</returns>
	public static string FormatSingle(float value)
	{
		return value.ToString(ResourceStrings.DecodeString("\u19DB\u6C0C", 58697), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
	}

	/// <summary>
	/// Helper method that converts value to invariant form.
	/// </summary>
	/// <param name="value">Value to convert.</param>
	/// <returns>String to represent value in invariant form.</returns>
	public static string FormatInt16(short value)
	{
		return value.ToString(ResourceStrings.DecodeString("讗\U00008179", 59238), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
	}

	/// <summary>
	/// Helper method that converts value to invariant form.
	/// </summary>
	/// <param name="value">Value to convert.</param>
	/// <returns>String to represent value in invariant form.</returns>
	public static string FormatInt32(int value)
	{
		return value.ToString(ResourceStrings.DecodeString("r}", 60135), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
	}

	/// <summary>
	/// Helper method that converts value to invariant form.
	/// </summary>
	/// <param name="value">Value to convert.</param>
	/// <returns>String to represent value in invariant form.</returns>
	public static string FormatInt64(long value)
	{
		return value.ToString(ResourceStrings.DecodeString("LIҶ", 63339), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
	}

	/// <summary>
	/// Helper method that converts value to invariant form.
	/// </summary>
	/// <param name="value">Value to convert.</param>
	/// <returns>String to represent value in invariant form.</returns>
	public static string FormatUInt16(ushort value)
	{
		return value.ToString(ResourceStrings.DecodeString("*/綎", 58727), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
	}

	/// <summary>
	/// Helper method that converts value to invariant form.
	/// </summary>
	/// <param name="value">Value to convert.</param>
	/// <returns>String to represent value in invariant form.</returns>
	public static string FormatUInt32(uint value)
	{
		return value.ToString(ResourceStrings.DecodeString("+40ୢ,..2", 58745), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
	}

	/// <summary>
	/// Helper method that converts value to invariant form.
	/// </summary>
	/// <param name="value">Value to convert.</param>
	/// <returns>String to represent value in invariant form.</returns>
	public static string FormatUInt64(ulong value)
	{
		return value.ToString(ResourceStrings.DecodeString("33ŝ4:4:00>?2@2B5B3B", 60163), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
	}

}
