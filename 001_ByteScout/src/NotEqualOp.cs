/*
 * Formula token whose result is true whenever CompareValues returns anything other than zero for
 * the two operands, and false only for zero.
 */
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class NotEqualOp : BinaryOperatorToken
		{
		internal NotEqualOp(byte[] data, ushort offset) : base(data, offset) { }

		internal NotEqualOp() : base(14) { tagValue = 2; }

		internal override object Evaluate(object o1, object o2, Cell ctx)
			{
			return CompareValues(o1, o2, ctx) != 0;
			}

		public override string ToString()
			{
			return ResourceStrings.DecodeString("", 63066);
			}
		}
