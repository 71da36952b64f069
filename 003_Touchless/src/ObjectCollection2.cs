/*
 * Wraps a List of CloneableBase items as an ICollection, passing each member straight to the list,
 * adding an index accessor and never reporting itself read-only.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections;

internal class ObjectCollection2 : ICollection<CloneableBase>, IEnumerable<CloneableBase>, IEnumerable {
	/// <summary>
	/// An out-of-range index throws from the underlying List.
	/// </summary>
	public CloneableBase this [int index] {
		get {
			return this.items[index];
		}
	}
	public int Count {
		get {
			return this.items.Count;
		}
	}
	public bool IsReadOnly {
		get {
			return false;
		}
	}
	public void Add(CloneableBase item) {
		this.items.Add(item);
	}
	public void Clear() {
		this.items.Clear();
	}
	/// <summary>
	/// Contains and Remove match by each item's Equals, and Remove drops only the first match.
	/// </summary>
	public bool Contains(CloneableBase item) {
		return this.items.Contains(item);
	}
	public void CopyTo(CloneableBase[] array, int arrayIndex) {
		this.items.CopyTo(array, arrayIndex);
	}
	public bool Remove(CloneableBase item) {
		return this.items.Remove(item);
	}
	[ComVisible(false)]
	public IEnumerator<CloneableBase> GetEnumerator() {
		return this.items.GetEnumerator();
	}
	IEnumerator IEnumerable.GetEnumerator() {
		return this.GetEnumerator();
	}
	private readonly List<CloneableBase> items = new List<CloneableBase>();
}
