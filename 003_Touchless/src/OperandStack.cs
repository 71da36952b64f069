using System;
using System.Collections.Generic;

class OperandStack
{
    private List<Operand> mCommands = new List<Operand>();

    private int mMaxCommands = 100;

    public OperandStack()
       :base()
    {
    }

    /// Maximaler Anzahl an Commands, die dieses Programm halten darf.
    /** Falls ein Command wärend der Ausführung die maximale Anzahl an Commands
        überschreiten würde, wird die Ausführung mit einer CapacityExceededException beendet.*/
    public int Capacity
    {
        set { this.mMaxCommands = value; }
        get { return this.mMaxCommands; }
    }

    /// Anzahl der Commands, die im Programm noch auszuführen sind
    public int Length
    {
        get { return this.mCommands.Count; }
    }

    /// Fügt dem Programm ein Command am Anfang an
    public void Push(Operand command)
    {
        // The item is inserted before the capacity check. The exception is raised only when the
        // new length exceeds Capacity, so a stack of exactly Capacity items is allowed.
        this.mCommands.Insert(0, command);

        if (this.Length > this.Capacity)
        {
            throw new CapacityExceededException();
        }
    }

    /// Nimmt die Anzahl n vom Anfang und dupliziert die folgenden n Commands einmal
    public void DuplicateTop()
    {
        string REPEAT_COMMAND_NAME = "Repeat";
        if (this.mCommands.Count < 1)
        {
            throw new InsufficientItemsException(REPEAT_COMMAND_NAME);
        }

        Operand nonRepeatCommand = this.Pop();

        if (!(nonRepeatCommand is NumberOperand))
        {
            throw new EvaluationException(REPEAT_COMMAND_NAME);
        }
        // The operand is known to be a NumberOperand here, so the cast result is not
        // null.
        NumberOperand constNonRepeatCommand = nonRepeatCommand as NumberOperand; //"as" funktioniert nur mit Objekten ohne Primitive Types!

        if (!constNonRepeatCommand.IsInteger || constNonRepeatCommand.Number < 0)
        {
            throw new EvaluationException(REPEAT_COMMAND_NAME);
        }
        int intNonRepeatValue = (int)constNonRepeatCommand.Number;//Laut MSDN: Convert a double to an int. The fractional part is discarded when the conversion is performed.
        // A count that truncates to 0, such as 0.7, only consumes the count operand.
        if (intNonRepeatValue == 0)
        {
            return;
        }

        if (this.mCommands.Count < intNonRepeatValue)//Falls die Menge der zu duplizierenden Commands größer als das Command-Array ist
        {
            throw new InsufficientItemsException(REPEAT_COMMAND_NAME);
        }

        // Capacity is checked before any insert here, so a failing repeat leaves the stack without
        // its count operand but otherwise unchanged.
        if (this.Length + intNonRepeatValue > this.Capacity)
        {
            throw new CapacityExceededException();
        }

        //doubicate
        Operand[] cmdsCopyForRepeat = new Operand[intNonRepeatValue];

        // The loop stops at intNonRepeatValue, which the capacity check keeps at or below
        // mMaxCommands.
        for (int i = 0; i < this.mMaxCommands; i++)
        {
            if (i < intNonRepeatValue)
            {
                cmdsCopyForRepeat[i] = this.mCommands[i];//Kopiere Zeige des Commands in den neuen Speicher
            }
            else 
            {
                break;
            }
        }
        // Inserting the array at 0 keeps the copied block in its order above the original. With
        // [a,b,c] and n=2, the result is [a,b,a,b,c].
        this.mCommands.InsertRange(0, cmdsCopyForRepeat);
    }

    /// Dupliziert den letzten Command
    public void Duplicate()
    {
        if (this.mCommands.Count < 1)
        {
            throw new InsufficientItemsException("Duplicate");
        }

        // Clone before the capacity check, in the same way as Push.
        this.mCommands.Insert(0, this.mCommands[0].Clone());

        if (this.Length > this.Capacity)
        {
            throw new CapacityExceededException();
        }
    }

    /// Tauscht die ersten zwei Commands gegenseitig aus
    public void Swap()
    {
        if (this.mCommands.Count < 2)
        {
            throw new InsufficientItemsException("Swap");
        }

        // Reversing the range of two swaps the top and the second item.
        this.mCommands.Reverse(0, 2);//Reversed all Commands in range [0..2)
    }

    /// Nimmt den Offset vom Anfang und kopiert den Command am Offset an den Anfang
    public void Pick()
    {
        string commandName = "Move";
        if (this.mCommands.Count < 1)
        {
            throw new InsufficientItemsException(commandName);
        }

        Operand nonMoveCommand = this.Pop();

        if (!(nonMoveCommand is NumberOperand))
        {
            throw new EvaluationException(commandName);
        }
        NumberOperand constNonMoveCommand = nonMoveCommand as NumberOperand; //"as" funktioniert nur mit Objekten ohne Primitive Types!

        if (!constNonMoveCommand.IsInteger || constNonMoveCommand.Number < 0)
        {
            throw new EvaluationException(commandName);
        }
        int intNonMoveValue = (int)constNonMoveCommand.Number;//Laut MSDN: Convert a double to an int. The fractional part is discarded when the conversion is performed.

        // Depth 0 copies the current top, so depth d needs d+1 remaining items.
        if (this.mCommands.Count < intNonMoveValue + 1)
        {
            throw new InsufficientItemsException(commandName);
        }

        // The copy is a clone, so the new top and its source are distinct operands.
        this.mCommands.Insert(0, this.mCommands[intNonMoveValue].Clone());
    }

    /// Zieht den ersten Command aus dem Programm
    public Operand Pop()
    {
        if (this.mCommands.Count == 0)
        {
            throw new InsufficientItemsException("Pull");
        }
        
        Operand tmp = this.mCommands[0];
        // Index 0 is the top of the stack, and every operation pushes and pops there.
        this.mCommands.RemoveAt(0);
        return tmp;
    }

    /// Rotiert die obersten n Commands um die gegebene Anzahl an Schritten
    public void Roll()
    {
        string COMMAND_NAME = "Add";
        if (this.mCommands.Count < 2)
        {
            throw new InsufficientItemsException(COMMAND_NAME);
        }

        // The step count is on top and the depth of the rotated block lies below it.
        Operand valueCommand = this.Pop();
        Operand nonValueCommand = this.Pop();

        if (!(nonValueCommand is NumberOperand) || !(valueCommand is NumberOperand))
        {
            throw new EvaluationException(COMMAND_NAME);
        }
        NumberOperand constNonValueCommand = nonValueCommand as NumberOperand;//"as" funktioniert nur mit Objekten ohne Primitive Types!
        NumberOperand constValueCommand = valueCommand as NumberOperand; //"as" funktioniert nur mit Objekten ohne Primitive Types!

        if (!(constNonValueCommand.IsInteger) || !(constValueCommand.IsInteger))
        {
            throw new EvaluationException(COMMAND_NAME);
        }

        double nonValue = constNonValueCommand.Number;
        double value = constValueCommand.Number;

        // Both operands are already popped, so a zero count or a zero step returns with the stack
        // two items shorter.
        if (value == 0 || nonValue == 0)
        {
            return;
        }

        if (nonValue < 0)
        {
            throw new MathException(COMMAND_NAME);
        }
        // The depth is compared before truncation, so a fractional depth such as 2.5 needs 3
        // items.
        if (this.mCommands.Count < nonValue)
        {
            throw new InsufficientItemsException(COMMAND_NAME);
        }
        
        // Index 0 is the top, so the block covers indices 0 to offset-1 and offset-1 is its
        // deepest item.
        int offset = (int)nonValue;

        // Each step moves one item, so the steps count as |value| after truncation. With the top
        // [a,b,c] and offset 3, a positive step gives [b,c,a] and a negative step gives [c,a,b].
        for (int i = 0; i < Math.Abs((int)value); i++)
        {
            if (value > 0)
            {
                Operand firstElem = this.mCommands[0];
                this.mCommands.RemoveAt(0);
                this.mCommands.Insert(offset - 1, firstElem);
            }
            else { 
                Operand offsetCommand = this.mCommands[offset - 1];
                this.mCommands.RemoveAt(offset - 1);
                this.mCommands.Insert(0, offsetCommand);
            }
        }
    }
}
