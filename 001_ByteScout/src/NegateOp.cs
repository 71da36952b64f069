/*
 * Raises operand2 to the power of operand1 as a binary formula token, so operand2 = 2 and operand1
 * = 3 give 8.0.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class NegateOp : BinaryOperatorToken
		{
		internal NegateOp(byte[] data,ushort offset):base(data,offset){}

    internal NegateOp():base(7){tagValue=6;}

		internal override object Evaluate(object operand1, object operand2, Cell cell)
			{
			object right = ResolveNumber(operand1, cell);
			if (!(right is double)) return right;
			object left = ResolveNumber(operand2, cell);
			if (!(left is double)) return left;
			double result = Math.Pow((double)left, (double)right);
			// Results that are NaN or infinite, such as -8 to the power 0.5, become
			// FormulaError.Number.
			if (double.IsNaN(result) || double.IsInfinity(result)) return FormulaError.Number;
			return result;
			}

		public override string ToString()
			{
			return ResourceStrings.DecodeString("", 61871);
			}
		}
