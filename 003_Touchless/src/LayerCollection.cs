/*
 * Keeps a List of Layer wrappers in step with a PdfArray: Add, InsertAt, RemoveAt and Clear apply
 * each change to both stores at the same position. Loading builds wrappers through
 * Layer.FromDictionary, so a dictionary that is already wrapped keeps its Layer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal class LayerCollection : IEnumerable<Layer>
{
	private readonly PdfArray array;
	private readonly List<Layer> layers = new List<Layer>();

	public int Count
	{
		get
		{
			return layers.Count;
		}
	}

	public Layer this[int index]
	{
		get { return layers[index]; }
	}

	internal LayerCollection(PdfArray layerArray)
	{
		array = layerArray;
		for (int i = 0; i < array.Count; i++)
		{
			PdfDictionary2 layerDictionary;
			// Items that are not dictionaries are skipped, so when the array holds such items,
			// list positions and array positions differ for later index-based calls.
			if ((layerDictionary = array[i] as PdfDictionary2) != null)
				layers.Add(Layer.FromDictionary(layerDictionary));
		}
	}

	public void Add(Layer layer)
	{
		if (layer == null)
			throw new NullReferenceException();
		layers.Add(layer);
		array.Add(layer.GetDictionary());
	}

	public void InsertAt(int index, Layer layer)
	{
		if (layer == null)
			throw new ArgumentNullException(StringTable.bdnr(279111));
		// index may equal Count, which appends the layer at the end.
		if (index < 0 || index > Count)
			throw new IndexOutOfRangeException();
		layers.Insert(index, layer);
		array.Insert(index, layer.GetDictionary());
	}

	public void RemoveAt(int index)
	{
		// Rejects negative indexes and indexes at or beyond Count before either store is changed.
		int num = index;
		int num2 = 0;
		if (num < num2)
			throw new IndexOutOfRangeException();
		if (index >= Count)
			throw new IndexOutOfRangeException();
		layers.RemoveAt(index);
		array.RemoveAt(index);
	}

	public void Clear()
	{
		layers.Clear();
		array.Clear();
	}

	[ComVisible(false)]
	public IEnumerator<Layer> GetEnumerator()
	{
		return layers.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
