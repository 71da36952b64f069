/*
 * Holds a border's line style, weight and color, keeping the color and a palette index in step.
 * Setting LineColor derives the index through PaletteColors.ToIndexCode, and setting ColorIndex
 * derives the color through PaletteColors.OffsetColor, so whichever was set last decides both.
 * WidthPoints converts the weight to and from a width in points. Equality and hashing compare
 * color, style and weight, but not the index.
 */
using System;

internal class BorderFormat
{
	private const short AutomaticColorIndex = -4105;

	private const short UnsupportedLineStyleCode = -4119;

	private System.Drawing.Color _LineColor = System.Drawing.SystemColors.WindowText;

	/// <summary>
	/// The default index pairs with the WindowText default color, so a new instance is consistent
	/// before any setter runs.
	/// </summary>
	private short _LineIndex = AutomaticColorIndex;
	private Bytescout.Spreadsheet.Constants.BorderLineStyle _Style = Bytescout.Spreadsheet.Constants.BorderLineStyle.Continuous;

	private BorderWeight _Weight = BorderWeight.Hairline;

	public BorderFormat(Bytescout.Spreadsheet.Constants.BorderLineStyle style)
	{
		_Style = style;
	}

	internal BorderFormat()
	{
	}
	internal BorderFormat(Bytescout.Spreadsheet.Constants.BorderLineStyle style, BorderWeight xlsLineWeight, System.Drawing.Color color)
	{
		this._LineColor = System.Drawing.SystemColors.WindowText;
		this._LineIndex = AutomaticColorIndex;
		this._Style = Bytescout.Spreadsheet.Constants.BorderLineStyle.Continuous;
		this._Weight = BorderWeight.Hairline;

		this._Style = style;
		this._Weight = xlsLineWeight;
		// Goes through the property rather than the field so that _LineIndex is derived from the
		// given color.
		LineColor = color;
	}


	public System.Drawing.Color LineColor
	{
		get
		{
			return _LineColor;
		}
		set
		{
			_LineColor = value;
			this._LineIndex = PaletteColors.ToIndexCode(value);
		}
	}

	public short ColorIndex
	{
		get
		{
			return _LineIndex;
		}
		set
		{
			// The automatic index is paired with WindowText instead of a palette lookup.
			if (value == AutomaticColorIndex)
			{
				this._LineIndex = value;
				this._LineColor = System.Drawing.SystemColors.WindowText;
				return;
			}
			// Index 58 is stored as 57, so reading ColorIndex back after setting 58 returns 57.
			if (value == 58)
			{
				_LineIndex = 57;
				_LineColor = PaletteColors.OffsetColor(57);
				return;
			}
			// Check Index Range                    
			if (value > 60)
			{
				// Only values above 60 throw here, so 60 itself is accepted and passed to
				// OffsetColor.
				throw new Bytescout.Spreadsheet.SpreadsheetChartException(string.Format(StringTable.Text18, value, ResourceStrings.DecodeString("", 58594)));
			}

			this._LineIndex = value;
			_LineColor = PaletteColors.OffsetColor(value);
		}
	}

	public Bytescout.Spreadsheet.Constants.BorderLineStyle LineStyle
	{
		get
		{
			return _Style;
		}
		set
		{
			// Reject line styles that a border cannot use
			if ((short)value == UnsupportedLineStyleCode || value == Bytescout.Spreadsheet.Constants.BorderLineStyle.SlantDashDot)
			{
				// The stored style is left unchanged when this throws.
				throw new Bytescout.Spreadsheet.SpreadsheetChartException(string.Format(StringTable.Text18, value, ResourceStrings.DecodeString("", 60407)));
			}

			_Style = value;
		}
	}

	public BorderWeight Weight
	{
		get
		{
			return _Weight;
		}
		set
		{
			_Weight = value;
		}
	}

	internal float WidthPoints
	{
		get
		{
			// Values are in EMUs, at 12700 per point: the default 3175 gives Hairline 0.25 pt, and
			// Thin, Medium and Thick give 1, 2 and 3 pt.
			int val = 3175;
			BorderWeight tmpWeight = _Weight;
			switch (tmpWeight)
			{
				case BorderWeight.Medium:
					val = 25400;
					break;
				case BorderWeight.Thin:
					val = 12700;
					break;
				case BorderWeight.Thick:
					val = 38100;
					break;
				default:
					break;
			}
			float result = val / 12700f;
			return result;
		}
		set
		{
			// The cast truncates the width, and the result is bucketed: below 6350 (0.5 pt) is
			// Hairline, below 19050 is Thin, below 31750 is Medium, and anything else is Thick.
			// For example, 1.5 pt becomes 19050, which gives Medium.
			int val = (int)(value * 12700.0f);
			if (val < 6350)
				_Weight = BorderWeight.Hairline;
			else if (val >= 19050)
			{
				if (val >= 31750)
					_Weight = BorderWeight.Thick;
				else
					_Weight = BorderWeight.Medium;
			}
			else
				_Weight = BorderWeight.Thin;
		}
	}

	public override int GetHashCode()
	{
		// Uses the same three fields as ==, so instances that compare equal also hash equal.
		return LineColor.GetHashCode() ^ LineStyle.GetHashCode() ^ Weight.GetHashCode();
	}

	public static bool operator ==(BorderFormat left, BorderFormat right)
	{
		// Casting to object makes these null checks reference comparisons, so they do not recurse
		// into this operator.
		if (left == (object)null)
			return right == (object)null;
		if (right == (object)null)
			return left == (object)null;

		if (object.ReferenceEquals(left, right))
			return true;

		if (left._LineColor != right._LineColor)
			return false;

		if (left._Style != right._Style)
			return false;

		if (left._Weight != right._Weight)
			return false;

		return true;
	}

	public static bool operator !=(BorderFormat left, BorderFormat right)
	{
		return !(left == right);
	}
	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		BorderFormat other = obj as BorderFormat;
		if (other == null)
			return false;

		// Delegates to ==, so two borders that differ only in palette index still compare equal.
		return this == other;
	}

}
