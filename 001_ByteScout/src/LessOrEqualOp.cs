/*
 * Formula token whose result is true when CompareValues returns zero or a negative number for the
 * two operands, and false for a positive one.
 */
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class LessOrEqualOp : BinaryOperatorToken
		{
		internal LessOrEqualOp(byte[] data, ushort offset) : base(data, offset) { }

		internal LessOrEqualOp() : base(12) { tagValue = 2; }

		internal override object Evaluate(object o1, object o2, Cell ctx)
			{
			return CompareValues(o1, o2, ctx) <= 0;
			}

		public override string ToString()
			{
			return ResourceStrings.DecodeString("", 61674);
			}
		}
