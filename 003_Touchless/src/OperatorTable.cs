/*
 * Maps operator names to handlers that pop operands from an OperandStack, check their types,
 * compute a number or boolean and push the result back. Together they form a small stack-based
 * evaluator covering arithmetic, trigonometry in degrees, comparisons, bitwise and logical
 * operators, conditionals and stack manipulation. The static constructor fills a name-keyed
 * dictionary once, using names fetched from StringTable, and publishes the keys as OperatorNames;
 * Execute then dispatches by name. Binary operators pop the top operand as the right-hand value
 * and the one beneath it as the left, so pushing 7 then 2 and running Sub yields 5. Type errors
 * raise EvaluationException and domain errors raise MathException, in both cases after the
 * operands have already been removed from the stack.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Holds only static state, built once by the static constructor before first use, so every caller
/// shares the same handler table.
/// </summary>
internal static class OperatorTable
{
    /// <summary>
    /// Name-to-handler table that Execute looks names up in; it is filled only in the static
    /// constructor and not changed afterwards by the code shown.
    /// </summary>
    private static Dictionary<string, OperationHandler> handlers;

    /// <summary>
    /// Snapshot of the handler names, so callers can check or list the supported operators before
    /// calling Execute. It is null until the static constructor finishes.
    /// </summary>
    public static List<string> OperatorNames;

    /// <summary>
    /// Registers one handler per operator. Dictionary.Add throws on a duplicate key, so two
    /// StringTable lookups that returned the same name would make the type initializer fail.
    /// </summary>
    static OperatorTable()
    {
        handlers = new Dictionary<string, OperationHandler>();
        OperatorNames = null;

        // Each key comes from StringTable at startup, so the operator spelling lives in
        // StringTable and not in this file.
        handlers.Add(StringTable.bdnr(207204), Abs);
        handlers.Add(StringTable.bdnr(207200), Add);
        handlers.Add(StringTable.bdnr(207228), Atan);
        handlers.Add(StringTable.bdnr(207225), Ceiling);
        handlers.Add(StringTable.bdnr(207217), Cos);
        handlers.Add(StringTable.bdnr(207181), Cvi);
        handlers.Add(StringTable.bdnr(207177), Cvr);
        handlers.Add(StringTable.bdnr(207173), Div);
        handlers.Add(StringTable.bdnr(207169), Exp);
        handlers.Add(StringTable.bdnr(207197), Floor);
        handlers.Add(StringTable.bdnr(207195), Idiv);
        handlers.Add(StringTable.bdnr(207184), Ln);
        handlers.Add(StringTable.bdnr(207187), Log);
        handlers.Add(StringTable.bdnr(208559), Mod);
        handlers.Add(StringTable.bdnr(208555), Mul);
        handlers.Add(StringTable.bdnr(208551), Neg);
        handlers.Add(StringTable.bdnr(208547), Round);
        handlers.Add(StringTable.bdnr(208569), Sin);
        handlers.Add(StringTable.bdnr(208565), Sqrt);
        handlers.Add(StringTable.bdnr(208562), Sub);
        handlers.Add(StringTable.bdnr(208526), Truncate);
        handlers.Add(StringTable.bdnr(208519), And);
        handlers.Add(StringTable.bdnr(208515), Bitshift);
        handlers.Add(StringTable.bdnr(208532), Eq);
        handlers.Add(StringTable.bdnr(208535), False);
        handlers.Add(StringTable.bdnr(208621), Ge);
        handlers.Add(StringTable.bdnr(208616), Gt);
        handlers.Add(StringTable.bdnr(208619), Le);
        handlers.Add(StringTable.bdnr(208614), Lt);
        handlers.Add(StringTable.bdnr(208609), Ne);
        handlers.Add(StringTable.bdnr(208636), Not);
        handlers.Add(StringTable.bdnr(208632), Or);
        handlers.Add(StringTable.bdnr(208635), True);
        handlers.Add(StringTable.bdnr(208624), Xor);
        handlers.Add(StringTable.bdnr(208588), If);
        handlers.Add(StringTable.bdnr(208591), IfElse);
        handlers.Add(StringTable.bdnr(208582), DuplicateTop);
        handlers.Add(StringTable.bdnr(208579), Duplicate);
        handlers.Add(StringTable.bdnr(208607), Swap);
        handlers.Add(StringTable.bdnr(208596), Pick);
        handlers.Add(StringTable.bdnr(208594), Pop);
        handlers.Add(StringTable.bdnr(208430), Roll);

        // Built only after every Add has run, so the list holds exactly the registered keys. Later
        // changes to handlers would not appear in it, because it is a separate list.
        OperatorNames = new List<string>(handlers.Keys);
    }

    /// <summary>
    /// Runs the handler registered under name against the given stack. An unregistered name makes
    /// the dictionary indexer throw KeyNotFoundException before any operand is popped.
    /// </summary>
    public static void Execute(OperandStack stack, string name)
    {
        handlers[name](stack);
    }

    /// <summary>
    /// Adds the two top numbers. The result is flagged integer only when both inputs are, so 2 + 3
    /// stays integer while 2 + 3.5 gives 5.5 flagged non-integer.
    /// </summary>
    private static void Add(OperandStack stack)
    {
        string name = StringTable.bdnr(208427);
        // The top of the stack is the right operand, so it is popped first; the left operand lies
        // beneath it.
        Operand second = stack.Pop();
        Operand first = stack.Pop();

        // The type check runs after both pops, so on failure the two operands are already gone
        // from the stack.
        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208423), name));

        NumberOperand left = first as NumberOperand;
        NumberOperand right = second as NumberOperand;
        // The sum is created as non-integer and promoted only when both inputs are integers.
        NumberOperand result = new NumberOperand(left.Number + right.Number, false);
        if (left.IsInteger && right.IsInteger)
            result.IsInteger = true;

        stack.Push(result);
    }

    /// <summary>
    /// Subtracts the top number from the one beneath it. Pushing 7 then 2 pops second = 2 and first
    /// = 7, giving 5, flagged integer because both inputs are.
    /// </summary>
    private static void Sub(OperandStack stack)
    {
        string name = StringTable.bdnr(208409);
        Operand second = stack.Pop();
        Operand first = stack.Pop();

        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208405), name));

        NumberOperand left = first as NumberOperand;
        NumberOperand right = second as NumberOperand;
        NumberOperand result = new NumberOperand(left.Number - right.Number, false);
        if (left.IsInteger && right.IsInteger)
            result.IsInteger = true;

        stack.Push(result);
    }

    /// <summary>
    /// Multiplies the two top numbers, keeping the integer flag only when both factors carry it.
    /// </summary>
    private static void Mul(OperandStack stack)
    {
        string name = StringTable.bdnr(208463);
        Operand second = stack.Pop();
        Operand first = stack.Pop();

        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208459), name));

        NumberOperand left = first as NumberOperand;
        NumberOperand right = second as NumberOperand;
        NumberOperand result = new NumberOperand(left.Number * right.Number, false);
        if (left.IsInteger && right.IsInteger)
            result.IsInteger = true;

        stack.Push(result);
    }

    /// <summary>
    /// Divides the lower operand by the top one using floating-point division. The result is never
    /// flagged integer, so 6 / 3 gives 2 flagged non-integer.
    /// </summary>
    private static void Div(OperandStack stack)
    {
        string name = StringTable.bdnr(208829);
        Operand second = stack.Pop();
        Operand first = stack.Pop();

        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208825), name));

        NumberOperand left = first as NumberOperand;
        NumberOperand right = second as NumberOperand;
        // Only an exact zero divisor is rejected; any non-zero value, however small, goes through
        // to the division.
        if (right.Number == 0d)
            throw new MathException(string.Format(StringTable.bdnr(208787), name));

        NumberOperand result = new NumberOperand(left.Number / right.Number, false);
        stack.Push(result);
    }

    /// <summary>
    /// Integer division of the lower operand by the top one, with both values cast to int before
    /// dividing.
    /// </summary>
    private static void Idiv(OperandStack stack)
    {
        string name = StringTable.bdnr(208842);
        Operand second = stack.Pop();
        Operand first = stack.Pop();

        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208839), name));

        NumberOperand left = first as NumberOperand;
        NumberOperand right = second as NumberOperand;
        if (!right.IsInteger && !right.IsInteger)
            throw new EvaluationException(string.Format(StringTable.bdnr(208839), name));

        if (right.Number == 0d)
            throw new MathException(string.Format(StringTable.bdnr(208703), name));

        // The C# int division truncates toward zero, so 7 and -2 give -3, and -7 and 2 give -3.
        // The result is always flagged integer.
        NumberOperand result = new NumberOperand((int)left.Number / (int)right.Number, true);
        stack.Push(result);
    }

    /// <summary>
    /// Integer remainder of the lower operand divided by the top one, computed on int-cast values.
    /// </summary>
    private static void Mod(OperandStack stack)
    {
        string name = StringTable.bdnr(208662);
        Operand second = stack.Pop();
        Operand first = stack.Pop();

        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208658), name));

        NumberOperand left = first as NumberOperand;
        NumberOperand right = second as NumberOperand;
        if (!right.IsInteger && !right.IsInteger)
            throw new EvaluationException(string.Format(StringTable.bdnr(208658), name));

        if (right.Number == 0d)
            throw new MathException(string.Format(StringTable.bdnr(208714), name));

        // The C# % operator takes the sign of the dividend, so -7 mod 3 gives -1 and 7 mod -3
        // gives 1.
        NumberOperand result = new NumberOperand((int)left.Number % (int)right.Number, true);
        stack.Push(result);
    }

    /// <summary>
    /// Negates a number and keeps its integer flag, except in the one case below.
    /// </summary>
    private static void Neg(OperandStack stack)
    {
        string name = StringTable.bdnr(208033);
        Operand operand = stack.Pop();

        if (operand.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208061), name));

        NumberOperand value = operand as NumberOperand;
        NumberOperand result = new NumberOperand(-value.Number, value.IsInteger);
        // Negating -2147483648, the smallest int, gives 2147483648, which is outside int range.
        // The flag is cleared so later int casts are not applied to that value as an integer.
        if (value.Number == -2147483648d)
            result.IsInteger = false;

        stack.Push(result);
    }

    /// <summary>
    /// Absolute value that keeps the input's integer flag; the smallest-int case is handled as in
    /// Neg, because its magnitude does not fit in an int.
    /// </summary>
    private static void Abs(OperandStack stack)
    {
        string name = StringTable.bdnr(208023);
        Operand operand = stack.Pop();

        if (operand.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208019), name));

        NumberOperand value = operand as NumberOperand;
        NumberOperand result = new NumberOperand(Math.Abs(value.Number), value.IsInteger);
        if (value.Number == -2147483648d)
            result.IsInteger = false;

        stack.Push(result);
    }

    /// <summary>
    /// Rounds up toward positive infinity, so 2.1 gives 3 and -2.1 gives -2. The input's integer
    /// flag is carried over unchanged, so a non-integer input still yields a result flagged
    /// non-integer.
    /// </summary>
    private static void Ceiling(OperandStack stack)
    {
        string name = StringTable.bdnr(208069);
        Operand operand = stack.Pop();

        if (operand.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208093), name));

        NumberOperand value = operand as NumberOperand;
        NumberOperand result = new NumberOperand(Math.Ceiling(value.Number), value.IsInteger);
        stack.Push(result);
    }

    /// <summary>
    /// Rounds down toward negative infinity, so 2.9 gives 2 and -2.1 gives -3. As with Ceiling, the
    /// integer flag is copied from the input.
    /// </summary>
    private static void Floor(OperandStack stack)
    {
        string name = StringTable.bdnr(207927);
        Operand operand = stack.Pop();

        if (operand.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(207885), name));

        NumberOperand value = operand as NumberOperand;
        NumberOperand result = new NumberOperand(Math.Floor(value.Number), value.IsInteger);
        stack.Push(result);
    }

    /// <summary>
    /// Rounds to the nearest whole number.
    /// </summary>
    private static void Round(OperandStack stack)
    {
        string name = StringTable.bdnr(207975);
        Operand operand = stack.Pop();

        if (operand.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(207997), name));

        NumberOperand value = operand as NumberOperand;
        // AwayFromZero sends halves outward, so 2.5 gives 3 and -2.5 gives -3, instead of the
        // banker's rounding that Math.Round uses by default, which would give 2.
        NumberOperand result = new NumberOperand(Math.Round(value.Number, MidpointRounding.AwayFromZero), value.IsInteger);
        stack.Push(result);
    }

    /// <summary>
    /// Drops the fractional part toward zero, so 2.9 gives 2 and -2.9 gives -2, and keeps the
    /// input's integer flag.
    /// </summary>
    private static void Truncate(OperandStack stack)
    {
        string name = StringTable.bdnr(207959);
        Operand operand = stack.Pop();

        if (operand.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208296), name));

        NumberOperand value = operand as NumberOperand;
        NumberOperand result = new NumberOperand(Math.Truncate(value.Number), value.IsInteger);
        stack.Push(result);
    }

    /// <summary>
    /// Square root of the top number. Negative inputs are rejected, and the result is always
    /// flagged non-integer, even for perfect squares such as 9.
    /// </summary>
    private static void Sqrt(OperandStack stack)
    {
        string name = StringTable.bdnr(208258);
        Operand operand = stack.Pop();

        if (operand.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208287), name));

        NumberOperand value = operand as NumberOperand;
        if (value.Number < 0d)
            throw new MathException(string.Format(StringTable.bdnr(208368), name));

        NumberOperand result = new NumberOperand(Math.Sqrt(value.Number), false);
        stack.Push(result);
    }

    /// <summary>
    /// Sine of an angle given in degrees, converted to radians first, so 30 gives about 0.5.
    /// </summary>
    private static void Sin(OperandStack stack)
    {
        string name = StringTable.bdnr(208188);
        Operand operand = stack.Pop();

        if (operand.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208184), name));

        NumberOperand result = new NumberOperand(Math.Sin(ToRadians((operand as NumberOperand).Number)), false);
        stack.Push(result);
    }

    /// <summary>
    /// Cosine of an angle given in degrees, converted to radians first, so 60 gives about 0.5.
    /// </summary>
    private static void Cos(OperandStack stack)
    {
        string name = StringTable.bdnr(208145);
        Operand operand = stack.Pop();

        if (operand.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208237), name));

        NumberOperand result = new NumberOperand(Math.Cos(ToRadians((operand as NumberOperand).Number)), false);
        stack.Push(result);
    }

    /// <summary>
    /// Arc tangent of the lower operand (numerator) over the top operand (denominator), returned in
    /// degrees within the range 0 to 360.
    /// </summary>
    private static void Atan(OperandStack stack)
    {
        string name = StringTable.bdnr(208198);
        Operand second = stack.Pop();
        Operand first = stack.Pop();

        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(208195), name));

        NumberOperand numerator = first as NumberOperand;
        NumberOperand denominator = second as NumberOperand;
        // Atan2 has no defined direction when both arguments are zero, so that case is rejected.
        if (numerator.Number == 0d && denominator.Number == 0d)
            throw new MathException(string.Format(StringTable.bdnr(209589), name));

        // Atan2 uses the signs of both arguments to choose the quadrant, and returns radians from
        // -pi to pi.
        double radians = Math.Atan2(numerator.Number, denominator.Number);
        // Converts to degrees; the remainder keeps the sign, so negative angles still need the
        // adjustment below.
        double angle = ToDegrees(radians) % 360d;
        // Maps negative angles into the positive range. For example, numerator -1 and denominator
        // 0 give -90 degrees, which becomes 270.
        if (angle < 0d)
            angle += 360d;

        NumberOperand result = new NumberOperand(angle, false);
        stack.Push(result);
    }

    /// <summary>
    /// Raises the lower operand to the power of the top one with Math.Pow. The result is always
    /// flagged non-integer, so 2 and 3 give 8 flagged non-integer.
    /// </summary>
    private static void Exp(OperandStack stack)
    {
        string name = StringTable.bdnr(209655);
        Operand second = stack.Pop();
        Operand first = stack.Pop();

        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(209651), name));

        NumberOperand baseValue = first as NumberOperand;
        NumberOperand exponent = second as NumberOperand;
        // A negative base is allowed only with a whole exponent: for -8 and 0.5 the fractional
        // part is 0.5, so the call throws, while for -2 and 3 it is 0, giving -8.
        if (baseValue.Number < 0d && exponent.Number - (int)exponent.Number != 0d)
            throw new MathException(string.Format(StringTable.bdnr(209445), name));

        NumberOperand result = new NumberOperand(Math.Pow(baseValue.Number, exponent.Number), false);
        stack.Push(result);
    }

    /// <summary>
    /// Natural logarithm of the top number, computed as a logarithm with base e. Zero or negative
    /// inputs are not checked here and go straight to Math.Log.
    /// </summary>
    private static void Ln(OperandStack stack)
    {
        string name = StringTable.bdnr(209529);
        Operand operand = stack.Pop();

        if (operand.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(209524), name));

        NumberOperand result = new NumberOperand(Math.Log((operand as NumberOperand).Number, Math.E), false);
        stack.Push(result);
    }

    /// <summary>
    /// Base-10 logarithm of the top number, so 1000 gives 3. The result is always flagged
    /// non-integer.
    /// </summary>
    private static void Log(OperandStack stack)
    {
        string name = StringTable.bdnr(209837);
        Operand operand = stack.Pop();

        if (operand.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(209833), name));

        NumberOperand result = new NumberOperand(Math.Log10((operand as NumberOperand).Number), false);
        stack.Push(result);
    }

    /// <summary>
    /// Converts to an integer by truncating toward zero and setting the integer flag, so 3.7 gives
    /// 3 and -3.7 gives -3.
    /// </summary>
    private static void Cvi(OperandStack stack)
    {
        string name = StringTable.bdnr(209794);
        Operand operand = stack.Pop();

        if (operand.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(209822), name));

        NumberOperand result = new NumberOperand(Math.Truncate((operand as NumberOperand).Number), true);
        stack.Push(result);
    }

    /// <summary>
    /// Keeps the value as it is and only clears the integer flag, so later operations treat the
    /// value as real.
    /// </summary>
    private static void Cvr(OperandStack stack)
    {
        string name = StringTable.bdnr(209911);
        Operand operand = stack.Pop();

        if (operand.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(209907), name));

        NumberOperand result = new NumberOperand((operand as NumberOperand).Number, false);
        stack.Push(result);
    }

    /// <summary>
    /// Compares two numbers by value, or two booleans by flag. Any mix of types, including a number
    /// with a boolean, yields false instead of throwing.
    /// </summary>
    private static void Eq(OperandStack stack)
    {
        Operand second = stack.Pop();
        Operand first = stack.Pop();
        BoolOperand result = null;

        if (first.Type == ItemType.Number && second.Type == ItemType.Number)
        {
            NumberOperand left = first as NumberOperand;
            NumberOperand right = second as NumberOperand;
            // Compares only the numeric values, so 2 flagged integer equals 2.0 flagged
            // non-integer.
            result = new BoolOperand(left.Number == right.Number);
        }
        else if (first.Type == ItemType.Boolean && second.Type == ItemType.Boolean)
        {
            BoolOperand left = first as BoolOperand;
            BoolOperand right = second as BoolOperand;
            result = new BoolOperand(left.Flag == right.Flag);
        }
        else
        {
            // Operands of different or unsupported types are treated as unequal.
            result = new BoolOperand(false);
        }

        stack.Push(result);
    }

    /// <summary>
    /// Exact negation of Eq: mismatched types yield true, and same-typed operands yield the inverse
    /// of their equality.
    /// </summary>
    private static void Ne(OperandStack stack)
    {
        Operand second = stack.Pop();
        Operand first = stack.Pop();
        BoolOperand result = null;

        if (first.Type == ItemType.Number && second.Type == ItemType.Number)
        {
            NumberOperand left = first as NumberOperand;
            NumberOperand right = second as NumberOperand;
            result = new BoolOperand(!(left.Number == right.Number));
        }
        else if (first.Type == ItemType.Boolean && second.Type == ItemType.Boolean)
        {
            BoolOperand left = first as BoolOperand;
            BoolOperand right = second as BoolOperand;
            result = new BoolOperand(!(left.Flag == right.Flag));
        }
        else
        {
            result = new BoolOperand(true);
        }

        stack.Push(result);
    }

    /// <summary>
    /// The ordering comparisons Gt, Ge, Lt and Le accept only numbers and compare the lower operand
    /// against the top one, so pushing 5 then 3 and running Gt yields true.
    /// </summary>
    private static void Gt(OperandStack stack)
    {
        string name = StringTable.bdnr(209700);
        Operand second = stack.Pop();
        Operand first = stack.Pop();

        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(209703), name));

        NumberOperand left = first as NumberOperand;
        NumberOperand right = second as NumberOperand;
        BoolOperand result = new BoolOperand(left.Number > right.Number);
        stack.Push(result);
    }

    private static void Ge(OperandStack stack)
    {
        string name = StringTable.bdnr(209689);
        Operand second = stack.Pop();
        Operand first = stack.Pop();

        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(209684), name));

        NumberOperand left = first as NumberOperand;
        NumberOperand right = second as NumberOperand;
        BoolOperand result = new BoolOperand(left.Number >= right.Number);
        stack.Push(result);
    }

    private static void Lt(OperandStack stack)
    {
        string name = StringTable.bdnr(209742);
        Operand second = stack.Pop();
        Operand first = stack.Pop();

        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(209737), name));

        NumberOperand left = first as NumberOperand;
        NumberOperand right = second as NumberOperand;
        BoolOperand result = new BoolOperand(left.Number < right.Number);
        stack.Push(result);
    }

    private static void Le(OperandStack stack)
    {
        string name = StringTable.bdnr(209059);
        Operand second = stack.Pop();
        Operand first = stack.Pop();

        if (first.Type != ItemType.Number || second.Type != ItemType.Number)
            throw new EvaluationException(string.Format(StringTable.bdnr(209086), name));

        NumberOperand left = first as NumberOperand;
        NumberOperand right = second as NumberOperand;
        BoolOperand result = new BoolOperand(left.Number <= right.Number);
        stack.Push(result);
    }

    /// <summary>
    /// Bitwise AND when both operands are integer-flagged numbers, logical AND when both are
    /// booleans; any other combination throws.
    /// </summary>
    private static void And(OperandStack stack)
    {
        string name = StringTable.bdnr(209040);
        Operand second = stack.Pop();
        Operand first = stack.Pop();
        Operand result = null;

        // A number flagged non-integer fails this test and falls through to the throw, even when
        // its value is whole, such as 4.0.
        if (first.Type == ItemType.Number && second.Type == ItemType.Number
            && (first as NumberOperand).IsInteger && (second as NumberOperand).IsInteger)
        {
            NumberOperand left = first as NumberOperand;
            NumberOperand right = second as NumberOperand;
            // For example, 12 and 10 give 8, because 1100 AND 1010 is 1000.
            result = new NumberOperand((int)left.Number & (int)right.Number, true);
        }
        else if (first.Type == ItemType.Boolean && second.Type == ItemType.Boolean)
        {
            BoolOperand left = first as BoolOperand;
            BoolOperand right = second as BoolOperand;
            // The non-short-circuit operator is fine here because both operands are already
            // evaluated values.
            result = new BoolOperand(left.Flag & right.Flag);
        }
        else
        {
            throw new EvaluationException(string.Format(StringTable.bdnr(209132), name));
        }

        stack.Push(result);
    }

    /// <summary>
    /// Bitwise OR for two integer-flagged numbers, such as 12 and 10 giving 14, or logical OR for
    /// two booleans; any other combination throws.
    /// </summary>
    private static void Or(OperandStack stack)
    {
        string name = StringTable.bdnr(209094);
        Operand second = stack.Pop();
        Operand first = stack.Pop();
        Operand result = null;

        if (first.Type == ItemType.Number && second.Type == ItemType.Number
            && (first as NumberOperand).IsInteger && (second as NumberOperand).IsInteger)
        {
            NumberOperand left = first as NumberOperand;
            NumberOperand right = second as NumberOperand;
            result = new NumberOperand((int)left.Number | (int)right.Number, true);
        }
        else if (first.Type == ItemType.Boolean && second.Type == ItemType.Boolean)
        {
            BoolOperand left = first as BoolOperand;
            BoolOperand right = second as BoolOperand;
            result = new BoolOperand(left.Flag | right.Flag);
        }
        else
        {
            throw new EvaluationException(string.Format(StringTable.bdnr(209089), name));
        }

        stack.Push(result);
    }

    /// <summary>
    /// Exclusive OR for two integer-flagged numbers, such as 12 and 10 giving 6, or for two
    /// booleans; any other combination throws.
    /// </summary>
    private static void Xor(OperandStack stack)
    {
        string name = StringTable.bdnr(208955);
        Operand second = stack.Pop();
        Operand first = stack.Pop();
        Operand result = null;

        if (first.Type == ItemType.Number && second.Type == ItemType.Number
            && (first as NumberOperand).IsInteger && (second as NumberOperand).IsInteger)
        {
            NumberOperand left = first as NumberOperand;
            NumberOperand right = second as NumberOperand;
            result = new NumberOperand((int)left.Number ^ (int)right.Number, true);
        }
        else if (first.Type == ItemType.Boolean && second.Type == ItemType.Boolean)
        {
            BoolOperand left = first as BoolOperand;
            BoolOperand right = second as BoolOperand;
            result = new BoolOperand(left.Flag ^ right.Flag);
        }
        else
        {
            throw new EvaluationException(string.Format(StringTable.bdnr(208951), name));
        }

        stack.Push(result);
    }

    /// <summary>
    /// Bitwise complement for an integer-flagged number, or logical negation for a boolean; any
    /// other operand throws.
    /// </summary>
    private static void Not(OperandStack stack)
    {
        string name = StringTable.bdnr(209001);
        Operand operand = stack.Pop();
        Operand result = null;

        if (operand.Type == ItemType.Number && (operand as NumberOperand).IsInteger)
        {
            // The two's-complement bitwise complement of n is -n - 1, so 5 gives -6 and 0 gives
            // -1.
            result = new NumberOperand(~(int)(operand as NumberOperand).Number, true);
        }
        else if (operand.Type == ItemType.Boolean)
        {
            result = new BoolOperand(!(operand as BoolOperand).Flag);
        }
        else
        {
            throw new EvaluationException(string.Format(StringTable.bdnr(208997), name));
        }

        stack.Push(result);
    }

    /// <summary>
    /// Shifts the lower operand by the count on top. Both must be integer-flagged numbers, and the
    /// value must be positive.
    /// </summary>
    private static void Bitshift(OperandStack stack)
    {
        string name = StringTable.bdnr(208991);
        Operand shiftOperand = stack.Pop();
        Operand valueOperand = stack.Pop();

        if (valueOperand.Type != ItemType.Number || !(valueOperand as NumberOperand).IsInteger
            || shiftOperand.Type != ItemType.Number || !(shiftOperand as NumberOperand).IsInteger)
            throw new EvaluationException(string.Format(StringTable.bdnr(208976), name));

        NumberOperand value = valueOperand as NumberOperand;
        NumberOperand shift = shiftOperand as NumberOperand;
        // Zero and negative values are rejected, so only positive values are ever shifted.
        if (value.Number <= 0d)
            throw new MathException(string.Format(StringTable.bdnr(209290), name));

        // Starts from the unshifted value, so a shift count of zero pushes the value unchanged.
        NumberOperand result = new NumberOperand(value.Number, true);
        // A positive count shifts left, so 1 shifted by 3 gives 8.
        if (shift.Number > 0d)
            result.Number = (int)value.Number << (int)shift.Number;
        // A negative count shifts right by its magnitude, so 16 shifted by -2 gives 4.
        if (shift.Number < 0d)
            result.Number = (int)value.Number >> -(int)shift.Number;

        stack.Push(result);
    }

    /// <summary>
    /// True and False pop nothing and push a boolean constant.
    /// </summary>
    private static void True(OperandStack stack)
    {
        stack.Push(new BoolOperand(true));
    }

    private static void False(OperandStack stack)
    {
        stack.Push(new BoolOperand(false));
    }

    /// <summary>
    /// Runs the procedure only when the condition is true. The procedure is on top of the stack and
    /// the condition beneath it.
    /// </summary>
    private static void If(OperandStack stack)
    {
        string name = StringTable.bdnr(209382);
        Operand procedureOperand = stack.Pop();
        Operand conditionOperand = stack.Pop();

        // The operand types are checked only after both pops, so a type mismatch leaves neither
        // operand on the stack.
        if (conditionOperand.Type != ItemType.Boolean || procedureOperand.Type != ItemType.Script)
            throw new EvaluationException(string.Format(StringTable.bdnr(209377), name));

        BoolOperand condition = conditionOperand as BoolOperand;
        Script procedure = procedureOperand as Script;
        // When the condition is false, both operands are consumed and nothing is pushed.
        if (condition.Flag)
            ScriptRunner.CollectLeaves(stack, procedure);
    }

    /// <summary>
    /// Chooses between two procedures. From top to bottom the stack must hold the else procedure,
    /// the then procedure and a boolean condition.
    /// </summary>
    private static void IfElse(OperandStack stack)
    {
        string name = StringTable.bdnr(209371);
        Operand elseOperand = stack.Pop();
        Operand thenOperand = stack.Pop();
        Operand conditionOperand = stack.Pop();

        if (conditionOperand.Type != ItemType.Boolean || thenOperand.Type != ItemType.Script || elseOperand.Type != ItemType.Script)
            throw new EvaluationException(string.Format(StringTable.bdnr(209362), name));

        BoolOperand condition = conditionOperand as BoolOperand;
        Script thenProcedure = thenOperand as Script;
        Script elseProcedure = elseOperand as Script;
        // Exactly one branch is handed to ScriptRunner.CollectLeaves, and the early return keeps
        // the else branch from also running.
        if (condition.Flag)
        {
            ScriptRunner.CollectLeaves(stack, thenProcedure);
            return;
        }

        ScriptRunner.CollectLeaves(stack, elseProcedure);
    }

    /// <summary>
    /// Discards the top operand without looking at its type.
    /// </summary>
    private static void Pop(OperandStack stack)
    {
        stack.Pop();
    }

    /// <summary>
    /// Swap, Duplicate, DuplicateTop, Pick and Roll pass the whole stack to the OperandStack method
    /// of the same name, which decides which operands to read or move.
    /// </summary>
    private static void Swap(OperandStack stack)
    {
        stack.Swap();
    }

    private static void Duplicate(OperandStack stack)
    {
        stack.Duplicate();
    }

    private static void DuplicateTop(OperandStack stack)
    {
        stack.DuplicateTop();
    }

    private static void Pick(OperandStack stack)
    {
        stack.Pick();
    }

    private static void Roll(OperandStack stack)
    {
        stack.Roll();
    }

    /// <summary>
    /// Converts radians to degrees; Atan uses it to report its result in degrees.
    /// </summary>
    private static double ToDegrees(double radians)
    {
        return radians * (180.0 / Math.PI);
    }

    /// <summary>
    /// Converts degrees to radians before the calls to Math.Sin and Math.Cos, which expect radians.
    /// </summary>
    private static double ToRadians(double degrees)
    {
        return degrees * (Math.PI / 180.0);
    }

    /// <summary>
    /// Shape of every registered handler: it works directly on the shared stack, popping its inputs
    /// and pushing any result, and returns nothing.
    /// </summary>
    private delegate void OperationHandler(OperandStack stack);
}
