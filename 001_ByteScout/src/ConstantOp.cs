using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class ConstantOp : BinaryOperatorToken
		{
		internal ConstantOp(byte[] data,ushort offset):base(data,offset){}

    internal ConstantOp():base(3){tagValue=4;}

		public override string ToString()
			{
			return ResourceStrings.DecodeString("", 59887);
			}
		}
