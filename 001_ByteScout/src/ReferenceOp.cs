using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class ReferenceOp : BinaryOperatorToken
		{
		internal ReferenceOp(byte[] data,ushort offset):base(data,offset){}

    internal ReferenceOp():base(5){tagValue=5;}

		public override string ToString()
			{
			return ResourceStrings.DecodeString("", 58210);
			}
		}
