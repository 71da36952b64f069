/*
 * Wraps a PDF annotation dictionary. Ten boolean properties map to bits of a stored flag number,
 * and the position and size properties read and rewrite a four-number rectangle array through
 * GetRectValue and SetRect. With no page attached, the rectangle values are used as they stand.
 * After AttachPage, Left is offset by the page bounds' Left. Bottom is then measured from the
 * bounds' Bottom edge down to the annotation's upper edge.
 */
using System;
using System.Drawing;

abstract class AnnotationBase
	{
		private PdfDictionary2 _dictionary;

		private Page _page;

		private PdfDocument3 _document;

		public abstract Bytescout.PDF.AnnotationType Type
		{
			get;
		}

		internal abstract AnnotationBase CreateCopy(PdfDocument3 document, Page page);

		internal abstract void UpdateAppearance();

		internal abstract void SetDocument(PdfDocument3 document);

		/// <summary>
		/// Each flag property passes a 1-based bit number, so bit 1 is the lowest bit of Flags;
		/// setting one flag leaves the other bits unchanged.
		/// </summary>
		public bool Invisible
		{
			get
			{
				return this.GetFlag(1);
			}
			set
			{
				this.SetFlag(1, value);
			}
		}

		public bool Hidden
		{
			get
			{
				return this.GetFlag(2);
			}
			set
			{
				this.SetFlag(2, value);
			}
		}

		public bool Print
		{
			get
			{
				return this.GetFlag(3);
			}
			set
			{
				this.SetFlag(3, value);
			}
		}

		public bool NoZoom
		{
			get
			{
				return this.GetFlag(4);
			}
			set
			{
				this.SetFlag(4, value);
			}
		}

		public bool NoRotate
		{
			get
			{
				return this.GetFlag(5);
			}
			set
			{
				this.SetFlag(5, value);
			}
		}

		public bool NoView
		{
			get
			{
				return this.GetFlag(6);
			}
			set
			{
				this.SetFlag(6, value);
			}
		}

		public virtual bool ReadOnly
		{
			get
			{
				return this.GetFlag(7);
			}
			set
			{
				this.SetFlag(7, value);
			}
		}

		public bool Locked
		{
			get
			{
				return this.GetFlag(8);
			}
			set
			{
				this.SetFlag(8, value);
			}
		}

		public bool ToggleNoView
		{
			get
			{
				return this.GetFlag(9);
			}
			set
			{
				this.SetFlag(9, value);
			}
		}

		public bool LockedContents
		{
			get
			{
				return this.GetFlag(10);
			}
			set
			{
				this.SetFlag(10, value);
			}
		}

		internal float Left
		{
			get
			{
				bool flag = this._page == null;
				float result;
				// Example: with a page whose bounds Left is 20, a stored left of 70 reads as 50;
				// with no page, the stored 70 is returned.
				if (flag)
				{
					result = this.GetRectValue(0);
				}
				else
				{
					result = this.GetRectValue(0) - this._page.Bounds.Left;
				}
				return result;
			}
			set
			{
				bool flag = this._page == null;
				// Width is read before SetRect replaces the array, so moving the left edge shifts
				// the right edge by the same amount.
				if (flag)
				{
					this.SetRect(value, this.GetRectValue(1), value + this.Width, this.GetRectValue(3));
				}
				else
				{
					RectangleF bounds = this._page.Bounds;
					this.SetRect(bounds.Left + value, this.GetRectValue(1), this.Width + bounds.Left + value, this.GetRectValue(3));
				}
			}
		}

		internal float Bottom
		{
			get
			{
				bool flag = this._page == null;
				float result;
				if (flag)
				{
					result = this.GetRectValue(1);
				}
				else
				{
					// Example: bounds Bottom 800 and a stored rectangle from 100 to 150 give 800 -
					// 100 - 50 = 650.
					RectangleF bounds = this._page.Bounds;
					result = bounds.Bottom - this.GetRectValue(1) - this.Height;
				}
				return result;
			}
			set
			{
				bool flag = this._page == null;
				if (flag)
				{
					this.SetRect(this.GetRectValue(0), value, this.GetRectValue(2), value + this.Height);
				}
				else
				{
					// This is the getter's inverse: a value of 650 with bounds Bottom 800 and
					// Height 50 stores a bottom of 100 and a top of 150, so the height is kept.
					RectangleF bounds = this._page.Bounds;
					this.SetRect(this.GetRectValue(0), bounds.Bottom - value - this.Height, this.GetRectValue(2), bounds.Bottom - value);
				}
			}
		}

		internal float Width
		{
			get
			{
				// A right value below the left reads as width 0, whereas Height returns the
				// absolute difference for a reversed rectangle.
				float num = this.GetRectValue(2) - this.GetRectValue(0);
				float result;
				bool flag = num > 0f;
				if (flag)
				{
					result = num;
				}
				else
				{
					result = 0f;
				}
				return result;
			}
			set
			{
				bool flag = value < 0f;
				if (flag)
				{
					throw new ArgumentException();
				}
				this.SetRect(this.GetRectValue(0), this.GetRectValue(1), this.GetRectValue(0) + value, this.GetRectValue(3));
			}
		}

		internal float Height
		{
			get
			{
				float num = this.GetRectValue(3) - this.GetRectValue(1);
				float result;
				bool flag = num > 0f;
				if (flag)
				{
					result = num;
				}
				else
				{
					result = -num;
				}
				return result;
			}
			set
			{
				bool flag = value < 0f;
				if (flag)
				{
					throw new ArgumentException();
				}
				// The top value stays fixed and the bottom moves: with bottom 10, top 50 and a new
				// height of 30, the bottom becomes 10 + 40 - 30 = 20.
				this.SetRect(this.GetRectValue(0), this.GetRectValue(1) + this.Height - value, this.GetRectValue(2), this.GetRectValue(3));
			}
		}

		/// <summary>
		/// An absent or non-numeric entry reads as 0, so every flag reads false until one is set;
		/// each write stores the whole value as a new number.
		/// </summary>
		internal uint Flags
		{
			get
			{
				PdfNumber number = this._dictionary[StringTable.GetString(278861)] as PdfNumber;
				uint result;
				bool flag = number == null;
				if (flag)
				{
					result = 0u;
				}
				else
				{
					result = (uint)number.GetValue();
				}
				return result;
			}
			set
			{
				this._dictionary.Set(StringTable.GetString(278863), new PdfNumber((double)value));
			}
		}

		internal PdfDictionary2 Properties
		{
			get
			{
				return this._dictionary;
			}
			set
			{
				this._dictionary = value;
			}
		}

		internal Page Page
		{
			get
			{
				return this._page;
			}
		}

		internal PdfDocument3 Document
		{
			get
			{
				return this._document;
			}
			set
			{
				this._document = value;
			}
		}

		/// <summary>
		/// The dictionary must exist before Print is set, because SetFlag reads and writes Flags
		/// through it.
		/// </summary>
		internal AnnotationBase(PdfDocument3 document)
		{
			this._dictionary = new PdfDictionary2();
			this._dictionary.Set(StringTable.GetString(278857), new PdfName(StringTable.GetString(278854)));
			this.Print = true;
			this.Document = document;
		}

		/// <summary>
		/// Negative sizes are rejected before anything is stored; x and y become the left and
		/// bottom values of the rectangle.
		/// </summary>
		internal AnnotationBase(float x, float y, float width, float height, PdfDocument3 document)
		{
			bool flag = width < 0f;
			if (flag)
			{
				throw new ArgumentOutOfRangeException(StringTable.GetString(278876));
			}
			bool flag2 = height < 0f;
			if (flag2)
			{
				throw new ArgumentOutOfRangeException(StringTable.GetString(278874));
			}
			this._dictionary = new PdfDictionary2();
			this._dictionary.Set(StringTable.GetString(278865), new PdfName(StringTable.GetString(280238)));
			this.SetRect(x, y, x + width, y + height);
			this.Print = true;
			this.Document = document;
		}

		/// <summary>
		/// Uses the given dictionary as it is, without writing any rectangle or flags.
		/// </summary>
		internal AnnotationBase(PdfDictionary2 dictionary, PdfDocument3 document)
		{
			this._dictionary = dictionary;
			this.Document = document;
		}

		/// <summary>
		/// Left, Bottom and Height are evaluated against the page held until now (raw values if
		/// there is none) before _page is replaced. Assigning the page first would make these
		/// getters convert against the new bounds. Example: a stored rectangle [10, 30, 60, 50]
		/// with bounds Left 0 and Bottom 800 becomes [10, 750, 60, 770], which Bottom reads back as
		/// 800 - 750 - 20 = 30.
		/// </summary>
		internal void AttachPage(Page page, bool relocate)
		{
			bool flag = relocate;
			if (flag)
			{
				RectangleF bounds = page.Bounds;
				this.SetRect(this.Left + bounds.Left, bounds.Bottom - this.Bottom - this.Height, this.Left + bounds.Left + this.Width, bounds.Bottom - this.Bottom);
			}
			this._page = page;
		}

		/// <summary>
		/// Indexes 0 to 3 follow SetRect's order of left, bottom, right, top; a missing array or a
		/// non-number element yields 0.
		/// </summary>
		private float GetRectValue(byte index)
		{
			PdfArray array = this._dictionary[StringTable.GetString(280228)] as PdfArray;
			float result;
			bool flag = array == null;
			if (flag)
			{
				result = 0f;
			}
			else
			{
				PdfNumber number = array[(int)index] as PdfNumber;
				bool flag2 = number == null;
				if (flag2)
				{
					result = 0f;
				}
				else
				{
					result = (float)number.GetValue();
				}
			}
			return result;
		}

		/// <summary>
		/// Always stores a new four-number array instead of editing the old one.
		/// </summary>
		private void SetRect(float left, float bottom, float right, float top)
		{
			PdfArray array = new PdfArray();
			array.Add(new PdfNumber((double)left));
			array.Add(new PdfNumber((double)bottom));
			array.Add(new PdfNumber((double)right));
			array.Add(new PdfNumber((double)top));
			this._dictionary.Set(StringTable.GetString(280225), array);
		}

		private bool GetFlag(byte bit)
		{
			// Shifts the wanted bit down to the lowest place and tests it: for bit 3 and Flags 4,
			// 4 >> 2 = 1, so the result is true.
			return (this.Flags >> (int)(bit - 1)) % 2u != 0u;
		}

		private void SetFlag(byte bit, bool value)
		{
			bool flag = value;
			if (flag)
			{
				this.Flags |= 1u << (int)(bit - 1);
			}
			else
			{
				// XOR with all ones leaves every bit except the target set, so clearing bit 3 on
				// Flags 6 gives 6 & ~4 = 2.
				this.Flags &= (4294967295u ^ 1u << (int)(bit - 1));
			}
		}
	}
