using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class ExtendedPrefix : SizedRecord
		{
		internal ExtendedPrefix() : base(0xF1) { tagValue = 1; }

		internal ExtendedPrefix(byte value) : base(value) { Data = new byte[] { value }; }
		}
