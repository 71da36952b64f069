using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Bytescout.TableDetectorPT
{
	/// <summary>
	/// A centered interval tree over a fixed set of intervals: Query finds the intervals that hold a
	/// point or overlap another interval, ends included. Each node keeps the intervals that hold its
	/// center, sorted by start and by end; the others go to the left or right subtree.
	/// </summary>
	[Serializable]
	internal class IntervalTree<T, TKey> : ISerializable where TKey : IComparable<TKey>
	{
		private readonly IIntervalSelector<T, TKey> selector;

		private readonly List<T> intervals;

		private Node root;

		public IntervalTree(IEnumerable<T> intervals, IIntervalSelector<T, TKey> selector)
			: this(selector)
		{
			this.intervals.AddRange(intervals);
			this.root = this.Build(this.intervals);
		}

		protected IntervalTree(IIntervalSelector<T, TKey> selector)
		{
			if (selector == null)
			{
				throw new ArgumentNullException("selector");
			}
			this.selector = selector;
			this.intervals = new List<T>();
		}

		protected IntervalTree(SerializationInfo info, StreamingContext context)
		{
			this.selector = (IIntervalSelector<T, TKey>)info.GetValue("selector", typeof(IIntervalSelector<T, TKey>));
			this.intervals = (List<T>)info.GetValue("intervals", typeof(List<T>));
			this.root = this.Build(this.intervals);
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("selector", this.selector);
			info.AddValue("intervals", this.intervals);
		}

		/// <summary>
		/// The intervals whose start is at most the point and whose end is at least the point.
		/// </summary>
		public List<T> Query(TKey point)
		{
			return this.Query(point, point);
		}

		/// <summary>
		/// The intervals that overlap the given one (touching ends count as overlapping).
		/// </summary>
		public List<T> Query(T interval)
		{
			return this.Query(this.selector.GetStart(interval), this.selector.GetEnd(interval));
		}

		private List<T> Query(TKey start, TKey end)
		{
			List<T> result = new List<T>();
			Node node = this.root;
			Stack<Node> pending = new Stack<Node>();
			if (node != null)
			{
				pending.Push(node);
			}
			while (pending.Count > 0)
			{
				node = pending.Pop();
				if (end.CompareTo(node.Center) < 0)
				{
					// The query lies left of the center: a node interval overlaps it when it starts
					// no later than the query's end.
					foreach (T item in node.ByStart)
					{
						if (this.selector.GetStart(item).CompareTo(end) > 0)
						{
							break;
						}
						result.Add(item);
					}
					if (node.Left != null)
					{
						pending.Push(node.Left);
					}
				}
				else if (start.CompareTo(node.Center) > 0)
				{
					// The query lies right of the center: a node interval overlaps it when it ends
					// no earlier than the query's start.
					foreach (T item in node.ByEnd)
					{
						if (this.selector.GetEnd(item).CompareTo(start) < 0)
						{
							break;
						}
						result.Add(item);
					}
					if (node.Right != null)
					{
						pending.Push(node.Right);
					}
				}
				else
				{
					// The query holds the center, and so overlaps every interval of the node.
					result.AddRange(node.ByStart);
					if (node.Left != null)
					{
						pending.Push(node.Left);
					}
					if (node.Right != null)
					{
						pending.Push(node.Right);
					}
				}
			}
			return result;
		}

		private Node Build(List<T> items)
		{
			if (items.Count == 0)
			{
				return null;
			}
			List<TKey> ends = new List<TKey>(items.Count * 2);
			foreach (T item in items)
			{
				ends.Add(this.selector.GetStart(item));
				ends.Add(this.selector.GetEnd(item));
			}
			ends.Sort((a, b) => a.CompareTo(b));
			Node node = new Node(ends[ends.Count / 2]);
			List<T> left = new List<T>();
			List<T> right = new List<T>();
			foreach (T item in items)
			{
				if (this.selector.GetEnd(item).CompareTo(node.Center) < 0)
				{
					left.Add(item);
				}
				else if (this.selector.GetStart(item).CompareTo(node.Center) > 0)
				{
					right.Add(item);
				}
				else
				{
					node.ByStart.Add(item);
					node.ByEnd.Add(item);
				}
			}
			node.ByStart.Sort((a, b) => this.selector.GetStart(a).CompareTo(this.selector.GetStart(b)));
			node.ByEnd.Sort((a, b) => this.selector.GetEnd(b).CompareTo(this.selector.GetEnd(a)));
			node.Left = this.Build(left);
			node.Right = this.Build(right);
			return node;
		}

		[Serializable]
		private class Node
		{
			public readonly TKey Center;

			public readonly List<T> ByStart = new List<T>();

			public readonly List<T> ByEnd = new List<T>();

			public Node Left;

			public Node Right;

			public Node(TKey center)
			{
				this.Center = center;
			}
		}
	}
}
