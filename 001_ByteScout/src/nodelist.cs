/*
 * Keeps the ordered child list of one tree node and, on each structural change, rewires the
 * sibling links and parent link of the affected nodes so they match list order. Insert, RemoveAt,
 * ReplaceAt, AppendNode and PrependNode read the neighbours before changing the list, then patch
 * the links on each side that has a neighbour. Add and the int indexer setter change only the
 * list. Lookup helpers search by reference or by lower-cased name, and the enumerator methods
 * flatten the children or descendants of the members in list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

class NodeList : IList<TreeNode>
{
    /// <summary>
    /// Node whose children these are; the linking methods set it as ParentNode on each node they
    /// add.
    /// </summary>
    private readonly TreeNode _owner;
    /// <summary>
    /// Backing store whose order is the order the sibling links follow.
    /// </summary>
    private readonly List<TreeNode> _others;

    public NodeList(TreeNode owner)
    {
        _owner = owner;
        _others = new List<TreeNode>();
    }

    /// <summary>
    /// Returns a member's position by reference identity and throws, naming the node's path, when
    /// it is absent, whereas IndexOfNode returns -1.
    /// </summary>
    public int this[TreeNode node] {
        get { var index = IndexOfNode(node);
            if (index == -1) {
                throw new ArgumentOutOfRangeException("node", "Can't find " + node.GetPath(false).FullName + ".");
            }
              return index;
        }
        
    }

    public TreeNode this[string nodeName]
    {
        get {
            // Lowercases the requested name before it is compared with each member.
            nodeName = nodeName.ToLower();
            foreach (var t in _others)
            {
                if (t.Equals(nodeName)) { return t; }
        }
        return null;
    }
    }

    public int Count
    {
        get { return _others.Count; }
    }

    public bool IsReadOnly
    {
        get { return false; }
    }

    public TreeNode this[int index]
    {
        get { return _others[index]; }
        set { _others[index] = value; }
    }

    /// <summary>
    /// Appends without setting sibling or parent links; AppendNode is the variant that links the
    /// node.
    /// </summary>
    public void Add(TreeNode node)
    {
        _others.Add(node);
    }

    public void Clear()
    {
        foreach (var node in _others)
        {
            node.ParentElement = null;
            node.PreviousElement = null;
            node.NextElement = null;
        }

        _others.Clear();
    }

    public bool Contains(TreeNode item)
    {
        return _others.Contains(item);
    }

    public void CopyTo(TreeNode[] array, int arrayIndex)
    {
        _others.CopyTo(array, arrayIndex);
    }

    IEnumerator<TreeNode> IEnumerable<TreeNode>.GetEnumerator()
    {
        return _others.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _others.GetEnumerator();
    }

    public int IndexOf(TreeNode item)
    {
        return _others.IndexOf(item);
    }

    /// <summary>
    /// Neighbours are read before the insert so both can be relinked. Example: with [A,B],
    /// Insert(1,N) takes prev=A and next=B, leaves [A,N,B], then sets A.Next=N, B.Prev=N, and
    /// N.Prev=A, N.Next=B.
    /// </summary>
    public void Insert(int index, TreeNode node)
    {
        TreeNode next = null;
        if (index < _others.Count)
        {
            next = _others[index];
        }

        TreeNode prev = null;
        if (index > 0)
        {
            prev = _others[index - 1];
        }

        _others.Insert(index, node);
        if (prev != null)
        {
            // Refuses to make a node its own sibling, which would put a loop in the chain.
            if (node == prev)
                throw new InvalidProgramException();
            prev.NextSibling = node;
        }

        if (next != null)
        {
            next.PreviousSibling = node;
        }

        node.PreviousSibling = prev;

        if (next == node)
            throw new InvalidProgramException();
        node.NextSibling = next;
        node.ParentNode = _owner;
    }

    public bool Remove(TreeNode item)
    {
        var index = _others.IndexOf(item);
        if (index == -1)
        {
            return false;
        }
        RemoveAt(index);
        return true;
    }

    /// <summary>
    /// Example: with [A,B,C], RemoveAt(1) takes prev=A and next=C, sets A.Next=C and C.Prev=A, then
    /// clears all three links on B.
    /// </summary>
    public void RemoveAt(int index)
    {
        TreeNode prev = null, next = null;
        // Reading the element first means an out-of-range index throws before any link changes.
        var current = _others[index];
        if (index > 0)
        {
            prev = _others[index - 1];
        }

        if (index < _others.Count - 1)
        {
            next = _others[index + 1];
        }

        _others.RemoveAt(index);
        if (prev != null)
        {
            if (next == prev)
                throw new InvalidProgramException();
            prev.NextSibling = next;
        }

        if (next != null)
        {
            next.PreviousSibling = prev;
        }

        current.PreviousSibling = null;
        current.NextSibling = null;
        current.ParentNode = null;
    }

    /// <summary>
    /// Depth-first, pre-order search that returns the first node whose lower-cased name contains
    /// the term. The term itself is used as given, so it must be lowercase to match names that have
    /// capitals.
    /// </summary>
    public static TreeNode FindByNameContaining(NodeList nodes, string name)
    {
        foreach (var node in nodes)
        {
            if (node.Name.ToLower().Contains(name)) return node;
            if (!node.HasChildNodes) continue;
            var childSearch = FindByNameContaining(node.ChildNodes, name);
            if (childSearch != null) {  return childSearch; }
        }

        return null;
    }

    public void AppendNode(TreeNode node)
    {
        TreeNode prev = null;
        // Takes the current last element as the new node's previous sibling; on an empty list prev
        // stays null.
        for (var i = _others.Count; i > 0; i--)
        {
            var x = _others[_others.Count - 1];
            if (x != null)
            {
                prev = x;
                break;
            }
        }

        _others.Add(node);
        node.PreviousSibling = prev;
        node.NextSibling = null;
        node.ParentNode = _owner;

        if (prev != null)
        {
            if (prev == node)
                throw new InvalidProgramException();
            prev.NextSibling = node;
        }
    }

    public TreeNode FindByName(string name)
    {
        return FindByNameContaining(this, name);
    }

    public int IndexOfNode(TreeNode a)
    {
        var i = 0;
        while (i < _others.Count)
        {
            var b = a;
            var c = _others[i];
            if (b == c)
            {
                return i;
            }
            i++;
        }
        return -1;
    }

    public void PrependNode(TreeNode node)
    {
        TreeNode prev = null;
        // Takes the first element, if any, as the new node's next sibling.
        foreach (var x in _others)
        {
            prev = x;
            break;
        }

        _others.Insert(0, node);
        if (prev != null)
        {
            if (prev == node)
                throw new InvalidProgramException();
            prev.PreviousSibling = node;
        }

        node.PreviousSibling = null;
        node.NextSibling = prev;
        node.ParentNode = _owner;
    }

    /// <summary>
    /// Returns true once RemoveAt finishes; a bad index raises RemoveAt's exception instead of
    /// returning false.
    /// </summary>
    public bool TryRemoveAt(int index)
    {
        RemoveAt(index);
        return true;
    }

    /// <summary>
    /// Puts node at index between the same neighbours, then detaches the replaced node. Example:
    /// with [A,B,C], ReplaceAt(1,N) sets A.Next=N and C.Prev=N, links N between A and C, and clears
    /// every link on B.
    /// </summary>
    public void ReplaceAt(int index, TreeNode node)
    {
        TreeNode prev = null, next = null;
        var repacked = _others[index];
        if (index > 0)
        {
            prev = _others[index - 1];
        }

        if (index < _others.Count - 1)
        {
            next = _others[index + 1];
        }

        _others[index] = node;
        if (prev != null)
        {
            if (node == prev)
                throw new InvalidProgramException();
            prev.NextSibling = node;
        }

        if (next != null)
        {
            next.PreviousSibling = node;
        }

        node.PreviousSibling = prev;
        if (next == node)
            throw new InvalidProgramException();
        node.NextSibling = next;
        node.ParentNode = _owner;
        repacked.PreviousSibling = null;
        repacked.NextSibling = null;
        repacked.ParentNode = null;
    }

    /// <summary>
    /// Lazily yields whatever GetDescendants returns for each member, one member after another.
    /// </summary>
    public IEnumerable<TreeNode> Descendants() {
        foreach (var element in _others)
        {
            foreach (var child in element.GetDescendants())
                yield return child;
        }
    }

    public IEnumerable<TreeNode> DescendantsNamed(string name)
    {
        foreach (var element in _others)
        {
            foreach (var child in element.GetDescendants(name))
                yield return child;
        }
    }

    /// <summary>
    /// Yields only the direct children of each member, one level down.
    /// </summary>
    public IEnumerable<TreeNode> Children()
    {
        foreach (var element in _others)
        {
            foreach (var child in element.ChildNodes)
                yield return child;
        }
    }

    public IEnumerable<TreeNode> ChildrenNamed(string name)
    {
        foreach (var element in _others)
        {
            foreach (var child in element.GetChildren(name))
                yield return child;
        }
    }

    public IEnumerable<TreeNode> ChildNodes()
    {
        foreach (var element in _others)
        {
            foreach (var child in element.ChildNodes)
                yield return child;
        }
    }
}
