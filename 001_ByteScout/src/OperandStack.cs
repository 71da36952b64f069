/*
 * Holds operands for a stack-based evaluator in a list whose index 0 is the top, so pushes and
 * pops work at the front of the list. Push and Duplicate check Capacity after inserting, while
 * DuplicateTop checks before inserting. DuplicateTop, CopyAt and Roll each pop their numeric
 * arguments first, so those arguments are consumed even when a later check throws.
 */
using System;
using System.Collections.Generic;

internal class OperandStack
{
    /// <summary>
    /// Index 0 is the top of the stack, and every method reads and writes from the front.
    /// </summary>
    List<Operand> items = new List<Operand>();

    /// <summary>
    /// Default limit, changeable through Capacity; going past it raises CapacityExceededException.
    /// </summary>
    int capacity = 100;

    public OperandStack()
    {
    }

    public int Capacity { get { return capacity; } set { capacity = value; } }

    public int Count { get { return items.Count; } }

    /// <summary>
    /// The operand is inserted before the check, so on overflow it remains on the stack when the
    /// exception is thrown.
    /// </summary>
    public void Push(Operand operand) { items.Insert(0, operand); if (Count > Capacity) throw new CapacityExceededException(); }

    public void DuplicateTop()
    {
        string name = ResourceStrings.DecodeString("", 63408);

        if (items.Count != 0)
        {
            // The count is popped before it is validated, so it is lost even if a later check
            // throws.
            Operand top = Pop();
            if (top.Kind != ResizeAxis.Number) throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 63714), name));
            NumberOperand number = top as NumberOperand;
            if (number.IsInteger && number.Number >= 0)
            {
                int count = (int)number.Number;

                // A count of zero adds nothing, and the count operand has already been removed.
                if (count == 0) return;

                // With count 2 and stack a, b, c (top first), the top two are copied to the front
                // in the same order, giving a, b, a, b, c.
                if (items.Count >= count)
                {

                    if (Count + count > Capacity) throw new CapacityExceededException();

                    Operand[] copies = new Operand[count];
                    items.CopyTo(0, copies, 0, count);
                    items.InsertRange(0, copies);
                }
                else
                    throw new StackEmptyException(string.Format(ResourceStrings.DecodeString("", 60510), name));
            }
            else
                throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 63714), name));
        }
        else
            throw new StackEmptyException(string.Format(ResourceStrings.DecodeString("", 60510), name));
    }

    public void Duplicate()
    {
        if (items.Count >= 1)
        {
            // A Clone of the top is inserted rather than the same entry.
            items.Insert(0, items[0].Clone());
            if (Count > Capacity) throw new CapacityExceededException();
        }
        else
            throw new StackEmptyException(ResourceStrings.DecodeString("", 63363));
    }

    public void Swap()
    {
        if (items.Count >= 2)
        {
            // Reversing the first two entries exchanges the top with the entry below it.
            items.Reverse(0, 2);
        }
        else
            throw new StackEmptyException(ResourceStrings.DecodeString("", 58634));
    }

    public void CopyAt()
    {
        string name = ResourceStrings.DecodeString("", 62244);

        if (items.Count != 0)
        {
            Operand top = Pop();
            if (top.Kind != ResizeAxis.Number) throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 58090), name));
            NumberOperand number = top as NumberOperand;
            if (number.IsInteger && number.Number >= 0)
            {
                int index = (int)number.Number;

                // The index counts from the top after the index itself was popped, so 0 copies the
                // new top. With a, b, c and index 2, the result is c, a, b, c.
                if (items.Count >= index + 1)
                {
                    items.Insert(0, items[index].Clone());
                }
                else
                    throw new StackEmptyException(string.Format(ResourceStrings.DecodeString("", 58960), name));
            }
            else
                throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 58090), name));
        }
        else
            throw new StackEmptyException(string.Format(ResourceStrings.DecodeString("", 58960), name));
    }

    public Operand Pop() { if (items.Count == 0) throw new StackEmptyException(ResourceStrings.DecodeString("", 59560)); Operand operand = items[0]; items.RemoveAt(0); return operand; }

    public void Roll()
    {
        string name = ResourceStrings.DecodeString("", 57528);
        if (items.Count >= 2)
        {
            // The top operand is the shift amount, and the one below it is the number of entries
            // to rotate.
            Operand c1 = Pop();
            Operand c2 = Pop();
            if (c1.Kind != ResizeAxis.Number || c2.Kind != ResizeAxis.Number)
                throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 63411), name));

            NumberOperand a1 = c2 as NumberOperand;
            NumberOperand a2 = c1 as NumberOperand;

            if (!a1.IsInteger || !a2.IsInteger)
                throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 63411), name));

            // noop
            if (a2.Number == 0) return;
            // A zero shift or a zero count leaves the stack unchanged, although both arguments
            // have already been popped.
            if (a1.Number == 0) return;

            if (a1.Number < 0)
                throw new DomainException(string.Format(ResourceStrings.DecodeString("", 59867), name));

            if (items.Count < a1.Number)
                throw new StackEmptyException(string.Format(ResourceStrings.DecodeString("", 58972), name));

            int v1 = (int)a1.Number;

            // Each pass moves one entry. A positive shift moves the top down to position count-1,
            // and a negative shift lifts that position to the top. With a, b, c, count 3 and shift
            // 1 the result is b, c, a; with shift -1 it is c, a, b.
            for (int j = 0; j < Math.Abs((int)a2.Number); j++)
            {
                Operand c;
                if (a2.Number > 0)
                {
                    c = items[0];
                    items.RemoveAt(0);
                    items.Insert(v1 - 1, c);
                }
                else
                {
                    c = items[v1 - 1];
                    items.RemoveAt(v1 - 1);
                    items.Insert(0, c);
                }
            }
        }
        else
            throw new StackEmptyException(string.Format(ResourceStrings.DecodeString("", 58972), name));
    }
}
