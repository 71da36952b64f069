/*
 * Evaluates a stack-based operator language on an OperandStack. The static constructor maps each
 * decoded operator name to a handler, and Execute looks up a name and runs that handler on the
 * caller's stack. Arithmetic, comparison and logical handlers pop their operands, check each
 * operand's Kind and push a new NumberOperand or BooleanOperand; the operand popped first was on
 * top, so it becomes the right-hand operand. Apart from Equal and NotEqual, an operand Kind a
 * handler does not accept throws EvaluationException, and inputs outside an operation's range
 * throw DomainException. Numbers are doubles with an IsInteger flag, which each handler either
 * carries over or resets.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Static and shared by all callers; the handler table is filled once in the static constructor and
/// is only read afterwards, so Execute needs no setup call.
/// </summary>
internal static class OperatorRegistry
{
	/// <summary>
	/// Keyed by decoded operator name; every key must be distinct, because Dictionary.Add throws on
	/// a duplicate, which would make the static constructor and so the whole type fail to
	/// initialize.
	/// </summary>
	private static Dictionary<string, OperatorHandler> handlers;

	/// <summary>
	/// A list copy of the handler names taken at the end of the static constructor; it is not
	/// linked to the dictionary, so changing this public list does not change which names Execute
	/// accepts.
	/// </summary>
	public static System.Collections.Generic.List<string> OperatorNames;

	/// <summary>
	/// Shape shared by all handlers: each works only through the stack it is given and delivers
	/// results by pushing them, not by returning them.
	/// </summary>
	private delegate void OperatorHandler(OperandStack stack);

	/// <summary>
	/// Runs once before the class is first used; OperatorNames is built only after the last Add, so
	/// it holds the full set of registered names.
	/// </summary>
	static OperatorRegistry()
	{
		handlers = new Dictionary<string, OperatorHandler>();
		OperatorNames = null;
		// Each name is decoded from a resource string when it is registered; Execute must receive
		// exactly the same decoded text to reach the handler.
		handlers.Add(ResourceStrings.DecodeString("", 61823), Abs);
		handlers.Add(ResourceStrings.DecodeString("", 59227), Add);
		handlers.Add(ResourceStrings.DecodeString("", 58065), Atan);
		handlers.Add(ResourceStrings.DecodeString("", 60414), Ceiling);
		handlers.Add(ResourceStrings.DecodeString("", 62471), Cos);
		handlers.Add(ResourceStrings.DecodeString("", 59834), ConvertToInteger);
		handlers.Add(ResourceStrings.DecodeString("", 58075), ConvertToReal);
		handlers.Add(ResourceStrings.DecodeString("", 58453), Divide);
		handlers.Add(ResourceStrings.DecodeString("", 63691), Exp);
		handlers.Add(ResourceStrings.DecodeString("", 60672), Floor);
		handlers.Add(ResourceStrings.DecodeString("", 62186), IntegerDivide);
		handlers.Add(ResourceStrings.DecodeString("", 58208), NaturalLog);
		handlers.Add(ResourceStrings.DecodeString("", 57625), Log10);
		handlers.Add(ResourceStrings.DecodeString("", 62043), Modulo);
		handlers.Add(ResourceStrings.DecodeString("", 62018), Multiply);
		handlers.Add(ResourceStrings.DecodeString("", 62345), Negate);
		handlers.Add(ResourceStrings.DecodeString("", 60344), Round);
		handlers.Add(ResourceStrings.DecodeString("", 60238), Sin);
		handlers.Add(ResourceStrings.DecodeString("", 57563), Sqrt);
		handlers.Add(ResourceStrings.DecodeString("", 60649), Subtract);
		handlers.Add(ResourceStrings.DecodeString("", 61057), Truncate);
		handlers.Add(ResourceStrings.DecodeString("", 61151), And);
		handlers.Add(ResourceStrings.DecodeString("", 60455), BitShift);
		handlers.Add(ResourceStrings.DecodeString("", 58827), Equal);
		handlers.Add(ResourceStrings.DecodeString("", 58021), PushFalse);
		handlers.Add(ResourceStrings.DecodeString("", 57715), GreaterOrEqual);
		handlers.Add(ResourceStrings.DecodeString("", 63307), Greater);
		handlers.Add(ResourceStrings.DecodeString("", 62984), LessOrEqual);
		handlers.Add(ResourceStrings.DecodeString("", 57981), Less);
		handlers.Add(ResourceStrings.DecodeString("", 59814), NotEqual);
		handlers.Add(ResourceStrings.DecodeString("", 60072), Not);
		handlers.Add(ResourceStrings.DecodeString("", 61447), Or);
		handlers.Add(ResourceStrings.DecodeString("", 63488), PushTrue);
		handlers.Add(ResourceStrings.DecodeString("", 61861), Xor);
		handlers.Add(ResourceStrings.DecodeString("", 62752), If);
		handlers.Add(ResourceStrings.DecodeString("", 61388), IfElse);
		handlers.Add(ResourceStrings.DecodeString("", 57536), Copy);
		handlers.Add(ResourceStrings.DecodeString("", 60172), Dup);
		handlers.Add(ResourceStrings.DecodeString("", 58670), Exchange);
		handlers.Add(ResourceStrings.DecodeString("", 60911), Index);
		handlers.Add(ResourceStrings.DecodeString("", 58349), Pop);
		handlers.Add(ResourceStrings.DecodeString("", 61218), Roll);
		OperatorNames = new System.Collections.Generic.List<string>(handlers.Keys);
	}

	/// <summary>
	/// Dispatches by exact, case-sensitive match under the default string comparer; an unregistered
	/// name makes the indexer throw KeyNotFoundException. Exceptions from a handler reach the
	/// caller, and operands the handler already popped are not put back.
	/// </summary>
	public static void Execute(OperandStack stack, string name)
	{
		handlers[name](stack);
	}

	/// <summary>
	/// Pops the right operand first, then the left. The sum is flagged integer only when both
	/// inputs are: 2 and 3 give integer 5, while 2 and 3.0 give real 5.
	/// </summary>
	private static void Add(OperandStack stack)
	{
		// The decoded name is used only as the argument of the error message format.
		string name = ResourceStrings.DecodeString("", 60559);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		// Both operands are popped before this check, so a failed check leaves the stack two items
		// shorter.
		if (first.Kind != ResizeAxis.Number || second.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 58553), name));
		}

		NumberOperand left = first as NumberOperand;
		NumberOperand right = second as NumberOperand;
		// Created as real; the flag is raised below only when both operands are integers.
		NumberOperand result = new NumberOperand(left.Number + right.Number, false);
		if (left.IsInteger)
		{
			if (right.IsInteger)
			{
				result.IsInteger = true;
			}
		}

		stack.Push(result);
	}

	/// <summary>
	/// Computes left minus right, where right was on top: pushing 5 and then 3 yields 2, with the
	/// same integer-flag rule as Add.
	/// </summary>
	private static void Subtract(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 59542);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		if (first.Kind != ResizeAxis.Number || second.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 58842), name));
		}

		NumberOperand left = first as NumberOperand;
		NumberOperand right = second as NumberOperand;
		NumberOperand result = new NumberOperand(left.Number - right.Number, false);
		if (left.IsInteger)
		{
			if (right.IsInteger)
			{
				result.IsInteger = true;
			}
		}

		stack.Push(result);
	}

	/// <summary>
	/// Uses the same integer-flag rule as Add: 4 times 2 gives integer 8, and 4 times 0.5 gives
	/// real 2.
	/// </summary>
	private static void Multiply(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 63460);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		if (first.Kind != ResizeAxis.Number || second.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 61511), name));
		}

		NumberOperand left = first as NumberOperand;
		NumberOperand right = second as NumberOperand;
		NumberOperand result = new NumberOperand(left.Number * right.Number, false);
		if (left.IsInteger)
		{
			if (right.IsInteger)
			{
				result.IsInteger = true;
			}
		}

		stack.Push(result);
	}

	/// <summary>
	/// The quotient is always real, even for integer operands: 6 and 3 give real 2.
	/// </summary>
	private static void Divide(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 58114);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		if (first.Kind != ResizeAxis.Number || second.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 60987), name));
		}

		NumberOperand left = first as NumberOperand;
		NumberOperand right = second as NumberOperand;
		// A zero divisor is rejected with DomainException instead of letting the double division
		// produce infinity or NaN.
		if (right.Number == 0.0)
		{
			throw new DomainException(string.Format(ResourceStrings.DecodeString("", 63270), name));
		}

		NumberOperand result = new NumberOperand(left.Number / right.Number, false);
		stack.Push(result);
	}

	/// <summary>
	/// Both values are cast to int, which truncates toward zero, and the quotient is truncated as
	/// well: 7 and -2 give integer -3.
	/// </summary>
	private static void IntegerDivide(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 58710);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		if (first.Kind != ResizeAxis.Number || second.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 62287), name));
		}

		NumberOperand left = first as NumberOperand;
		NumberOperand right = second as NumberOperand;
		if (!right.IsInteger && !right.IsInteger)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 62287), name));
		}

		// Zero is rejected here, before the int division below.
		if (right.Number == 0.0)
		{
			throw new DomainException(string.Format(ResourceStrings.DecodeString("", 58472), name));
		}

		NumberOperand result = new NumberOperand((int) left.Number / (int) right.Number, true);
		stack.Push(result);
	}

	/// <summary>
	/// The remainder of the truncated ints takes the sign of the left operand, as in C#: -7 and 2
	/// give -1, and 7 and -2 give 1. The result is flagged integer.
	/// </summary>
	private static void Modulo(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 57608);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		if (first.Kind != ResizeAxis.Number || second.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 57780), name));
		}

		NumberOperand left = first as NumberOperand;
		NumberOperand right = second as NumberOperand;
		if (!right.IsInteger && !right.IsInteger)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 57780), name));
		}

		if (right.Number == 0.0)
		{
			throw new DomainException(string.Format(ResourceStrings.DecodeString("", 63528), name));
		}

		NumberOperand result = new NumberOperand((int) left.Number % (int) right.Number, true);
		stack.Push(result);
	}

	/// <summary>
	/// Keeps the operand's integer flag except for -2147483648 (int.MinValue), whose negation
	/// 2147483648 does not fit in an int, so that result is marked real.
	/// </summary>
	private static void Negate(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 62793);
		Operand value = stack.Pop();
		if (value.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 62521), name));
		}

		NumberOperand number = value as NumberOperand;
		NumberOperand result = new NumberOperand(-number.Number, number.IsInteger);
		if (number.Number == -2147483648.0)
		{
			result.IsInteger = false;
		}

		stack.Push(result);
	}

	/// <summary>
	/// Math.Abs of -2147483648 is 2147483648, which is past int.MaxValue, so that one input yields
	/// a real; any other value keeps its flag, so -7 gives integer 7.
	/// </summary>
	private static void Abs(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 62255);
		Operand value = stack.Pop();
		if (value.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 63204), name));
		}

		NumberOperand number = value as NumberOperand;
		NumberOperand result = new NumberOperand(Math.Abs(number.Number), number.IsInteger);
		if (number.Number == -2147483648.0)
		{
			result.IsInteger = false;
		}

		stack.Push(result);
	}

	/// <summary>
	/// Rounds toward positive infinity and copies the input's integer flag: real 2.3 gives real 3,
	/// and -2.3 gives real -2.
	/// </summary>
	private static void Ceiling(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 58646);
		Operand value = stack.Pop();
		if (value.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 63628), name));
		}

		NumberOperand number = value as NumberOperand;
		NumberOperand result = new NumberOperand(Math.Ceiling(number.Number), number.IsInteger);
		stack.Push(result);
	}

	/// <summary>
	/// Rounds toward negative infinity with the flag copied from the input: -2.3 gives -3, and 2.7
	/// gives 2.
	/// </summary>
	private static void Floor(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 63277);
		Operand value = stack.Pop();
		if (value.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 59522), name));
		}

		NumberOperand number = value as NumberOperand;
		NumberOperand result = new NumberOperand(Math.Floor(number.Number), number.IsInteger);
		stack.Push(result);
	}

	/// <summary>
	/// Midpoints round away from zero, not to even: 2.5 gives 3 and -2.5 gives -3, where the
	/// default Math.Round would give 2 and -2. The integer flag is copied from the input.
	/// </summary>
	private static void Round(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 63623);
		Operand value = stack.Pop();
		if (value.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 58268), name));
		}

		NumberOperand number = value as NumberOperand;
		NumberOperand result = new NumberOperand(Math.Round(number.Number, MidpointRounding.AwayFromZero), number.IsInteger);
		stack.Push(result);
	}

	/// <summary>
	/// Drops the fraction toward zero, so -3.7 gives -3, but keeps the input's flag, so a real
	/// input stays real; ConvertToInteger, by contrast, marks its result integer.
	/// </summary>
	private static void Truncate(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 57585);
		Operand value = stack.Pop();
		if (value.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 61389), name));
		}

		NumberOperand number = value as NumberOperand;
		NumberOperand result = new NumberOperand(Math.Truncate(number.Number), number.IsInteger);
		stack.Push(result);
	}

	/// <summary>
	/// A negative input throws DomainException; the root is always real, so 4 yields real 2.
	/// </summary>
	private static void Sqrt(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 61289);
		Operand value = stack.Pop();
		if (value.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 58830), name));
		}

		NumberOperand number = value as NumberOperand;
		if (number.Number < 0.0)
		{
			throw new DomainException(string.Format(ResourceStrings.DecodeString("", 61913), name));
		}

		NumberOperand result = new NumberOperand(Math.Sqrt(number.Number), false);
		stack.Push(result);
	}

	/// <summary>
	/// The operand is taken in degrees and converted by ToRadians, so 90 gives 1 and 30 gives about
	/// 0.5 within floating-point error; the result is always real.
	/// </summary>
	private static void Sin(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 63708);
		Operand value = stack.Pop();
		if (value.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 62348), name));
		}

		NumberOperand result = new NumberOperand(Math.Sin(ToRadians((value as NumberOperand).Number)), false);
		stack.Push(result);
	}

	/// <summary>
	/// Also takes degrees: 0 gives 1, and 60 gives about 0.5.
	/// </summary>
	private static void Cos(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 61429);
		Operand value = stack.Pop();
		if (value.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 61175), name));
		}

		NumberOperand result = new NumberOperand(Math.Cos(ToRadians((value as NumberOperand).Number)), false);
		stack.Push(result);
	}

	/// <summary>
	/// Pops the denominator first and then the numerator, so the numerator is the deeper operand.
	/// Atan2 keeps the quadrant, and the result in degrees is folded into [0, 360): numerator -1
	/// and denominator 1 give -45, % 360 leaves -45, and adding 360 gives 315.
	/// </summary>
	private static void Atan(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 63024);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		if (first.Kind != ResizeAxis.Number || second.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 59515), name));
		}

		NumberOperand numerator = first as NumberOperand;
		NumberOperand denominator = second as NumberOperand;
		// Only both zero is rejected, since the angle is then undefined; a zero denominator with a
		// nonzero numerator is accepted, so 1 and 0 give 90.
		if (numerator.Number == 0.0 && denominator.Number == 0.0)
		{
			throw new DomainException(string.Format(ResourceStrings.DecodeString("", 57796), name));
		}

		double radians = Math.Atan2(numerator.Number, denominator.Number);
		// % on doubles keeps the sign of the dividend, which is why a negative angle still needs
		// the correction below.
		double degrees = ToDegrees(radians) % 360.0;
		if (degrees < 0.0)
		{
			degrees += 360.0;
		}

		NumberOperand result = new NumberOperand(degrees, false);
		stack.Push(result);
	}

	/// <summary>
	/// Raises the deeper operand to the power of the top one; the result is always real, so 2 and 3
	/// give real 8.
	/// </summary>
	private static void Exp(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 60891);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		if (first.Kind != ResizeAxis.Number || second.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 59962), name));
		}

		NumberOperand baseValue = first as NumberOperand;
		NumberOperand exponent = second as NumberOperand;
		// A negative base with a non-whole exponent has no real result. The exponent's fraction is
		// found by subtracting its int truncation, so -8 with 0.5 is rejected while -8 with 2
		// gives 64.
		if (baseValue.Number < 0.0 && exponent.Number - (int) exponent.Number != 0.0)
		{
			throw new DomainException(string.Format(ResourceStrings.DecodeString("", 59115), name));
		}

		NumberOperand result = new NumberOperand(Math.Pow(baseValue.Number, exponent.Number), false);
		stack.Push(result);
	}

	private static void NaturalLog(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 58119);
		Operand value = stack.Pop();
		if (value.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 60263), name));
		}

		// Math.Log is given base e explicitly; the result is always real, so e itself gives about
		// 1.
		NumberOperand result = new NumberOperand(Math.Log((value as NumberOperand).Number, 2.718281828459045), false);
		stack.Push(result);
	}

	private static void Log10(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 62192);
		Operand value = stack.Pop();
		if (value.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 60965), name));
		}

		// Always real, so integer 100 gives real 2.
		NumberOperand result = new NumberOperand(Math.Log10((value as NumberOperand).Number), false);
		stack.Push(result);
	}

	/// <summary>
	/// Truncates toward zero and always marks the result integer: 3.7 gives integer 3, and -3.7
	/// gives integer -3. The value stays a double.
	/// </summary>
	private static void ConvertToInteger(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 62582);
		Operand value = stack.Pop();
		if (value.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 62950), name));
		}

		NumberOperand result = new NumberOperand(Math.Truncate((value as NumberOperand).Number), true);
		stack.Push(result);
	}

	/// <summary>
	/// Keeps the value and clears the integer flag, so integer 5 becomes real 5.
	/// </summary>
	private static void ConvertToReal(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 57405);
		Operand value = stack.Pop();
		if (value.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 63723), name));
		}

		NumberOperand result = new NumberOperand((value as NumberOperand).Number, false);
		stack.Push(result);
	}

	/// <summary>
	/// Never throws on a Kind mismatch: a pair that is not two numbers or two booleans compares as
	/// false. Numbers are compared by value alone, so integer 1 equals real 1.
	/// </summary>
	private static void Equal(OperandStack stack)
	{
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		BooleanOperand result;
		if (first.Kind == ResizeAxis.Number && second.Kind == ResizeAxis.Number)
		{
			NumberOperand left = first as NumberOperand;
			NumberOperand right = second as NumberOperand;
			result = new BooleanOperand(left.Number == right.Number);
		}
		else if (first.Kind == ResizeAxis.Boolean && second.Kind == ResizeAxis.Boolean)
		{
			BooleanOperand left = first as BooleanOperand;
			BooleanOperand right = second as BooleanOperand;
			result = new BooleanOperand(left.Value == right.Value);
		}
		else
		{
			result = new BooleanOperand(false);
		}

		stack.Push(result);
	}

	/// <summary>
	/// The exact inverse of Equal, including the fallback, so mismatched kinds yield true.
	/// </summary>
	private static void NotEqual(OperandStack stack)
	{
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		BooleanOperand result;
		if (first.Kind == ResizeAxis.Number && second.Kind == ResizeAxis.Number)
		{
			NumberOperand left = first as NumberOperand;
			NumberOperand right = second as NumberOperand;
			result = new BooleanOperand(left.Number != right.Number);
		}
		else if (first.Kind == ResizeAxis.Boolean && second.Kind == ResizeAxis.Boolean)
		{
			BooleanOperand left = first as BooleanOperand;
			BooleanOperand right = second as BooleanOperand;
			result = new BooleanOperand(left.Value != right.Value);
		}
		else
		{
			result = new BooleanOperand(true);
		}

		stack.Push(result);
	}

	/// <summary>
	/// Only numbers are ordered, and booleans or other kinds throw. The deeper operand is on the
	/// left, so pushing 3 and then 2 yields true.
	/// </summary>
	private static void Greater(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 61983);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		if (first.Kind != ResizeAxis.Number || second.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 62203), name));
		}

		NumberOperand left = first as NumberOperand;
		NumberOperand right = second as NumberOperand;
		BooleanOperand result = new BooleanOperand(left.Number > right.Number);
		stack.Push(result);
	}

	/// <summary>
	/// Same operand order as Greater: 2 and then 2 yields true.
	/// </summary>
	private static void GreaterOrEqual(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 63594);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		if (first.Kind != ResizeAxis.Number || second.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 58760), name));
		}

		NumberOperand left = first as NumberOperand;
		NumberOperand right = second as NumberOperand;
		BooleanOperand result = new BooleanOperand(left.Number >= right.Number);
		stack.Push(result);
	}

	/// <summary>
	/// Pushing 3 and then 2 yields false.
	/// </summary>
	private static void Less(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 59579);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		if (first.Kind != ResizeAxis.Number || second.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 59558), name));
		}

		NumberOperand left = first as NumberOperand;
		NumberOperand right = second as NumberOperand;
		BooleanOperand result = new BooleanOperand(left.Number < right.Number);
		stack.Push(result);
	}

	/// <summary>
	/// Pushing 2 and then 3 yields true, as does 2 and then 2.
	/// </summary>
	private static void LessOrEqual(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 60602);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		if (first.Kind != ResizeAxis.Number || second.Kind != ResizeAxis.Number)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 60883), name));
		}

		NumberOperand left = first as NumberOperand;
		NumberOperand right = second as NumberOperand;
		BooleanOperand result = new BooleanOperand(left.Number <= right.Number);
		stack.Push(result);
	}

	/// <summary>
	/// Works bitwise on two integer-flagged numbers or logically on two booleans; a real number or
	/// a mixed pair throws. 12 and 10 give integer 8.
	/// </summary>
	private static void And(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 60661);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		Operand result;
		// The IsInteger tests come after the Kind tests in the same && chain, so the as casts run
		// only on operands already known to be numbers.
		if (first.Kind == ResizeAxis.Number && second.Kind == ResizeAxis.Number && (first as NumberOperand).IsInteger && (second as NumberOperand).IsInteger)
		{
			NumberOperand left = first as NumberOperand;
			NumberOperand right = second as NumberOperand;
			// Both values are cast to int, so the bitwise result is a 32-bit two's-complement
			// value.
			result = new NumberOperand((int) left.Number & (int) right.Number, true);
		}
		else if (first.Kind == ResizeAxis.Boolean && second.Kind == ResizeAxis.Boolean)
		{
			BooleanOperand left = first as BooleanOperand;
			BooleanOperand right = second as BooleanOperand;
			result = new BooleanOperand(left.Value & right.Value);
		}
		else
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 63398), name));
		}

		stack.Push(result);
	}

	/// <summary>
	/// Uses the same dispatch as And: 12 and 10 give integer 14, and false with true gives true.
	/// </summary>
	private static void Or(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 60077);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		Operand result;
		if (first.Kind == ResizeAxis.Number && second.Kind == ResizeAxis.Number && (first as NumberOperand).IsInteger && (second as NumberOperand).IsInteger)
		{
			NumberOperand left = first as NumberOperand;
			NumberOperand right = second as NumberOperand;
			result = new NumberOperand((int) left.Number | (int) right.Number, true);
		}
		else if (first.Kind == ResizeAxis.Boolean && second.Kind == ResizeAxis.Boolean)
		{
			BooleanOperand left = first as BooleanOperand;
			BooleanOperand right = second as BooleanOperand;
			result = new BooleanOperand(left.Value | right.Value);
		}
		else
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 59405), name));
		}

		stack.Push(result);
	}

	/// <summary>
	/// 12 and 10 give integer 6; true and true give false.
	/// </summary>
	private static void Xor(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 62552);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		Operand result;
		if (first.Kind == ResizeAxis.Number && second.Kind == ResizeAxis.Number && (first as NumberOperand).IsInteger && (second as NumberOperand).IsInteger)
		{
			NumberOperand left = first as NumberOperand;
			NumberOperand right = second as NumberOperand;
			result = new NumberOperand((int) left.Number ^ (int) right.Number, true);
		}
		else if (first.Kind == ResizeAxis.Boolean && second.Kind == ResizeAxis.Boolean)
		{
			BooleanOperand left = first as BooleanOperand;
			BooleanOperand right = second as BooleanOperand;
			result = new BooleanOperand(left.Value ^ right.Value);
		}
		else
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 58739), name));
		}

		stack.Push(result);
	}

	/// <summary>
	/// An integer input gives its bitwise complement rather than a logical negation, so ~5 is -6; a
	/// boolean is inverted, and a real number throws.
	/// </summary>
	private static void Not(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 61459);
		Operand value = stack.Pop();
		Operand result;
		if (value.Kind == ResizeAxis.Number && (value as NumberOperand).IsInteger)
		{
			result = new NumberOperand(~(int) (value as NumberOperand).Number, true);
		}
		else if (value.Kind == ResizeAxis.Boolean)
		{
			result = new BooleanOperand(!(value as BooleanOperand).Value);
		}
		else
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 63261), name));
		}

		stack.Push(result);
	}

	/// <summary>
	/// Both operands must be integer-flagged. A positive shift moves left, a negative one moves
	/// right by its size, and zero leaves the value unchanged: 1 shifted by 3 gives 8, and 16
	/// shifted by -2 gives 4. C# masks an int shift count to its low five bits, so a count of 33
	/// acts like 1.
	/// </summary>
	private static void BitShift(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 61426);
		Operand second = stack.Pop();
		Operand first = stack.Pop();
		if (first.Kind != ResizeAxis.Number || !(first as NumberOperand).IsInteger || second.Kind != ResizeAxis.Number || !(second as NumberOperand).IsInteger)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 60141), name));
		}

		NumberOperand value = first as NumberOperand;
		NumberOperand shift = second as NumberOperand;
		// Zero and negative values throw DomainException, so only positive values reach the
		// shifts.
		if (value.Number <= 0.0)
		{
			throw new DomainException(string.Format(ResourceStrings.DecodeString("", 62095), name));
		}

		// Starts as a copy of the value, so a zero shift needs no branch of its own.
		NumberOperand result = new NumberOperand(value.Number, true);
		if (shift.Number > 0.0)
		{
			result.Number = (int) value.Number << (int) shift.Number;
		}
		else if (shift.Number < 0.0)
		{
			result.Number = (int) value.Number >> -(int) shift.Number;
		}

		stack.Push(result);
	}

	/// <summary>
	/// Pops nothing and pushes a boolean constant; PushFalse below is its counterpart.
	/// </summary>
	private static void PushTrue(OperandStack stack)
	{
		stack.Push(new BooleanOperand(true));
	}

	private static void PushFalse(OperandStack stack)
	{
		stack.Push(new BooleanOperand(false));
	}

	/// <summary>
	/// Expects the condition below the procedure. Both are popped and checked before anything runs,
	/// and when the condition is false nothing is pushed, so the two operands are simply consumed.
	/// </summary>
	private static void If(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 57944);
		Operand procedure = stack.Pop();
		Operand condition = stack.Pop();
		if (condition.Kind != ResizeAxis.Boolean || procedure.Kind != ResizeAxis.Procedure)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 57744), name));
		}

		if ((condition as BooleanOperand).Value)
		{
			// The procedure operand is cast to VariableReference and passed to VariableOps.Flatten
			// with the same stack.
			VariableOps.Flatten(stack, procedure as VariableReference);
		}
	}

	/// <summary>
	/// Expects, from deepest to top, the condition, the then-procedure and the else-procedure; only
	/// one of the two procedures is passed to VariableOps.Flatten.
	/// </summary>
	private static void IfElse(OperandStack stack)
	{
		string name = ResourceStrings.DecodeString("", 59615);
		Operand elseProcedure = stack.Pop();
		Operand thenProcedure = stack.Pop();
		Operand condition = stack.Pop();
		if (condition.Kind != ResizeAxis.Boolean || thenProcedure.Kind != ResizeAxis.Procedure || elseProcedure.Kind != ResizeAxis.Procedure)
		{
			throw new EvaluationException(string.Format(ResourceStrings.DecodeString("", 63042), name));
		}

		if ((condition as BooleanOperand).Value)
		{
			VariableOps.Flatten(stack, thenProcedure as VariableReference);
			// The return keeps the else branch from also running.
			return;
		}

		VariableOps.Flatten(stack, elseProcedure as VariableReference);
	}

	/// <summary>
	/// This handler and the four after it only forward to the matching OperandStack method, so
	/// their operand handling and errors come from that class; here the popped value is discarded.
	/// </summary>
	private static void Pop(OperandStack stack)
	{
		stack.Pop();
	}

	private static void Exchange(OperandStack stack)
	{
		stack.Swap();
	}

	private static void Dup(OperandStack stack)
	{
		stack.Duplicate();
	}

	private static void Copy(OperandStack stack)
	{
		stack.DuplicateTop();
	}

	private static void Index(OperandStack stack)
	{
		stack.CopyAt();
	}

	private static void Roll(OperandStack stack)
	{
		stack.Roll();
	}

	/// <summary>
	/// Multiplies by 180/π; used by Atan to turn the Atan2 result into degrees.
	/// </summary>
	private static double ToDegrees(double radians)
	{
		return radians * 57.29577951308232;
	}

	/// <summary>
	/// Multiplies by π/180; used by Sin and Cos so that their inputs are in degrees.
	/// </summary>
	private static double ToRadians(double degrees)
	{
		return degrees * 0.017453292519943295;
	}
}
