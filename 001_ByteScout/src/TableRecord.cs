/*
 * Reads a table of ushort pairs from record data: a four-byte count, then four bytes per entry,
 * whose two values lie at offsets 4 + 4 * index and 6 + 4 * index.
 */
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class TableRecord : Token3
		{
		internal TableRecord(byte[] data,ushort offset):base(data,offset)
			{
			// Only the low 30 bits are kept, and the ushort cast keeps 16 of them; 3 entries give
			// Size 4 + 12 = 16.
			recordCount = (ushort)(ReadUInt32(0) & 0x3FFFFFFF);
			Size = (ushort)(4 + recordCount * 4);
			}

		public ushort RecordCount{get{return recordCount;}}

		public ushort GetFirstValue(ushort index){return (ushort)ReadUInt16((ushort)(4 + index * 4));}

		public ushort GetSecondValue(ushort index){return (ushort)ReadUInt16((ushort)(6+ index * 4));}

		private ushort recordCount;
		}
