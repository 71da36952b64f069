/*
 * Subtracts as a binary formula token, taking operand1 from operand2, so operand2 = 10 and
 * operand1 = 4 give 6.0.
 */
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class IdentityOp : BinaryOperatorToken
		{
		internal IdentityOp(byte[] data,ushort offset):base(data,offset){}

    internal IdentityOp():base(4){tagValue=4;}

		internal override object Evaluate(object operand1, object operand2, Cell cell)
			{
			// A non-double from ResolveNumber is returned unchanged, and operand1 is checked
			// before operand2.
			object right = ResolveNumber(operand1, cell);
			if (!(right is double)) return right;
			object left = ResolveNumber(operand2, cell);
			if (!(left is double)) return left;
			return (double)left - (double)right;
			}

		public override string ToString()
			{
			return ResourceStrings.DecodeString("", 61704);
			}
		}
