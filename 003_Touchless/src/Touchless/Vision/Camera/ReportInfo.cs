/*
 * Plain holder of nine text and numeric report properties. Its setters are internal, so only code
 * in this assembly can fill the values, while any caller can read them.
 */
using System;

namespace Touchless.Vision.Camera
{
	internal class ReportInfo
	{
		public string Title
		{
			get
			{
				return this.title;
			}
			internal set
			{
				this.title = value;
			}
		}

		public string Author
		{
			get
			{
				return this.author;
			}
			internal set
			{
				this.author = value;
			}
		}

		public string Subject
		{
			get
			{
				return this.subject;
			}
			internal set
			{
				this.subject = value;
			}
		}

		public string Keywords
		{
			get
			{
				return this.keywords;
			}
			internal set
			{
				this.keywords = value;
			}
		}

		public long Size
		{
			get
			{
				return this.size;
			}
			internal set
			{
				this.size = value;
			}
		}

		public long Offset
		{
			get
			{
				return this.offset;
			}
			internal set
			{
				this.offset = value;
			}
		}

		public string Created
		{
			get
			{
				return this.created;
			}
			internal set
			{
				this.created = value;
			}
		}

		public string Modified
		{
			get
			{
				return this.modified;
			}
			internal set
			{
				this.modified = value;
			}
		}

		public string Version
		{
			get
			{
				return this.version;
			}
			internal set
			{
				this.version = value;
			}
		}

		/// <summary>
		/// Passes all nine values to one format string in declaration order, so placeholder 0 is
		/// Title and placeholder 8 is Version; string.Format renders null strings as empty text.
		/// </summary>
		public override string ToString()
		{
			return string.Format(StringTable.bdnr(278380), new object[]
			{
				this.Title,
				this.Author,
				this.Subject,
				this.Keywords,
				this.Size,
				this.Offset,
				this.Created,
				this.Modified,
				this.Version
			});
		}

		private string title;

		private string author;

		private string subject;

		private string keywords;

		private long size;

		private long offset;

		private string created;

		private string modified;

		private string version;
	}
}
