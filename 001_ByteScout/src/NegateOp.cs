using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class NegateOp : BinaryOperatorToken
		{
		internal NegateOp(byte[] data,ushort offset):base(data,offset){}

    internal NegateOp():base(7){tagValue=6;}

		public override string ToString()
			{
			return ResourceStrings.DecodeString("", 61871);
			}
		}
