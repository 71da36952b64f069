/*
 * Tests two operands for equality as a formula token. BaseRecord values are unwrapped first, then
 * numeric, case-insensitive string, null and number-against-boolean rules are tried in that order
 * before falling back to Equals.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class EqualOp : BinaryOperatorToken
		{
		internal EqualOp(byte[] data, ushort offset) : base(data, offset) { }

		internal EqualOp() : base(11) { tagValue = 2; }

		internal override object Evaluate(object o1, object o2, Cell ctx)
			{
			if (o1 is BaseRecord) o1 = ((BaseRecord)o1).GetValue();
			if (o2 is BaseRecord) o2 = ((BaseRecord)o2).GetValue();

			object p1 = o1, p2 = o2;

			if (SpreadsheetConversions.IsNumeric(p1) && SpreadsheetConversions.IsNumeric(p2))
				return Convert.ToDouble(p2) == Convert.ToDouble(p1);

			if (p1 is string && p2 is string)
				return String.Compare((string)p1, (string)p2, true) == 0;

			if (p1 == null && p2 == null) return true;
			// Exactly one side is null here, and it counts as equal to an empty string or a
			// numeric zero, so null = 0 and null = "" are both true.
			if (p1 == null || p2 == null)
				{
				if ( (p1 is string && (string)p1 == string.Empty) ||
					 (p2 is string && (string)p2 == string.Empty) ||
					 (SpreadsheetConversions.IsNumeric(p1) && Convert.ToDouble(p1) == 0) ||
					 (SpreadsheetConversions.IsNumeric(p2) && Convert.ToDouble(p2) == 0) )
					 return true;
				 return false;
				}

			// A number facing a boolean becomes a boolean, zero to false and anything else to
			// true, so 2 = true is true.
			if (SpreadsheetConversions.IsNumeric(p1) && p2 is bool) p1 = Convert.ToDouble(p1) == 0 ? false : true;
			else
			if (p1 is bool && SpreadsheetConversions.IsNumeric(p2)) p2 = Convert.ToDouble(p2) == 0 ? false : true;

			return p1.Equals(p2);
			}

		public override string ToString()
			{
			return ResourceStrings.DecodeString("", 62772);
			}
		}
