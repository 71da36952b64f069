/*
 * A typed last-in, first-out stack of bytes that boxes each value into a Stack and unboxes it on
 * Peek and Pop.
 */
using System.Collections;

internal class ByteStack
{
	private Stack stack = new Stack();

	public int Count
	{
		get
		{
			return stack.Count;
		}
	}

	public void Push(byte value)
	{
		stack.Push(value);
	}

	public byte Peek()
	{
		return (byte)stack.Peek();
	}

	public byte Pop()
	{
		return (byte)stack.Pop();
	}
}
