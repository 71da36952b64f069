/*
 * A SizedRecord built either with the fixed value 0xF0 and tag 0, or from one byte that also
 * becomes its Data.
 */
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class ShortPrefix : SizedRecord
		{
		internal ShortPrefix() : base(0xF0) { tagValue = 0; }

		internal ShortPrefix(byte value) : base(value) { Data = new byte[] { value }; }

		}
