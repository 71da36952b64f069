using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class IdentityOp : BinaryOperatorToken
		{
		internal IdentityOp(byte[] data,ushort offset):base(data,offset){}

    internal IdentityOp():base(4){tagValue=4;}

		public override string ToString()
			{
			return ResourceStrings.DecodeString("", 61704);
			}
		}
