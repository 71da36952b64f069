using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class ArrayOp : BinaryOperatorToken
		{
		internal ArrayOp(byte[] data,ushort offset):base(data,offset){}

    internal ArrayOp():base(6){tagValue=5;}

		public override string ToString()
			{
			return ResourceStrings.DecodeString("", 60458);
			}
		}
