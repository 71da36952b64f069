/*
 * Fixed-length array wrapper used for LzwDecoder's table strings. Concatenation with + always
 * builds a new array, so neither operand changes, and == compares element by element.
 */
using System;

internal class Sequence<T0> {
	private readonly T0[] items;
	public T0 this [int index] {
		get {
			return this.items[index];
		}
		set {
			this.items[index] = value;
		}
	}
	public int Length {
		get {
			return this.items.Length;
		}
	}
	/// <summary>
	/// A negative length leaves items unset, and zero gives an empty sequence.
	/// </summary>
	public Sequence(long length) {
		if (length > -1L) {
			this.items = new T0[length];
		}
	}
	public Sequence(T0 item) {
		this.items = new T0[] { item };
	}
	public static Sequence<T0> operator +(Sequence<T0> ba1, Sequence<T0> ba2) {
		Sequence<T0> result = new Sequence<T0>(ba1.Length + ba2.Length);
		T0[] array = ba1.items;
		T0[] dest = result.items;
		int length = ba1.Length;
		Array.Copy(array, dest, length);
		Array.Copy(ba2.items, 0, result.items, ba1.Length, ba2.Length);
		return result;
	}
	public static Sequence<T0> operator +(Sequence<T0> ba1, T0 ba2) {
		Sequence<T0> result = new Sequence<T0>(ba1.Length + 1);
		T0[] array = ba1.items;
		T0[] dest = result.items;
		int length = ba1.Length;
		Array.Copy(array, dest, length);
		result.items[ba1.Length] = ba2;
		return result;
	}
	public override bool Equals(object obj) {
		return this == (Sequence<T0>)obj;
	}
	public override int GetHashCode() {
		return this.items.GetHashCode();
	}
	/// <summary>
	/// The same reference, including both null, is equal. A single null or differing lengths is
	/// unequal. Otherwise each pair is compared with object.Equals, stopping at the first mismatch.
	/// </summary>
	public static bool operator ==(Sequence<T0> ba1, Sequence<T0> ba2) {
		bool result;
		if (object.ReferenceEquals(ba1, ba2)) {
			return true;
		} else if (object.ReferenceEquals(ba1, null) || object.ReferenceEquals(ba2, null) || ba1.Length != ba2.Length) {
			return false;
		} else {
			result = true;
			for (int i = 0; i < ba1.Length; i++) {
				if (!object.Equals(ba1.items[i], ba2.items[i])) {
					result = false;
					break;
				}
			}
			return result;
		}
	}
	public static bool operator !=(Sequence<T0> ba1, Sequence<T0> ba2) {
		return !(ba1 == ba2);
	}
}
