/*
 * Evaluates a parsed expression as a function from input numbers to output numbers. Domain and
 * range are lists of (min, max) pairs set from text or from flat arrays, and SetExpression parses
 * the program. Evaluate clips each input to its domain pair, pushes the inputs onto a fresh stack
 * and runs the program through VariableOps.Flatten. It then pops one number per range pair and
 * clips each one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal class PostScriptInterpreter
{
	private VariableReference program;

	private List<KeyValuePair<double, double>> domain = new List<KeyValuePair<double, double>>();

	private List<KeyValuePair<double, double>> range = new List<KeyValuePair<double, double>>();

	/// <summary>
	/// The list is replaced only after parsing succeeds, so a failure keeps the old range; any
	/// error, including null text, becomes an ExpressionException.
	/// </summary>
	public void SetRangeFromText(string text)
	{
		try
		{
			range = PairsFromText(text);
		}
		catch
		{
			throw new ExpressionException(ResourceStrings.DecodeString("", 63176));
		}
	}

	public void SetRangeFromValues(double[] values)
	{
		try
		{
			range = PairsFromValues(values);
		}
		catch
		{
			throw new ExpressionException(ResourceStrings.DecodeString("", 57573));
		}
	}

	public void SetDomainFromText(string text)
	{
		try
		{
			domain = PairsFromText(text);
		}
		catch
		{
			throw new ExpressionException(ResourceStrings.DecodeString("", 60193));
		}
	}

	public void SetDomainFromValues(double[] values)
	{
		try
		{
			domain = PairsFromValues(values);
		}
		catch
		{
			throw new ExpressionException(ResourceStrings.DecodeString("", 57859));
		}
	}

	public void SetExpression(string expression)
	{
		List<string> tokens = ExpressionParser.Tokenize(expression);
		program = ExpressionParser.Parse(tokens);
	}

	public void Reset()
	{
		program = null;
		domain = new List<KeyValuePair<double, double>>();
		range = new List<KeyValuePair<double, double>>();
	}

	/// <summary>
	/// The input count must equal the number of domain pairs, and a null input counts as zero. With
	/// no program the clipped inputs pass straight through, so their count must also match the
	/// range.
	/// </summary>
	public double[] Evaluate(double[] input)
	{
		int inputCount = (input == null) ? 0 : input.Length;
		if (inputCount != domain.Count)
		{
			throw new ExpressionException(ResourceStrings.DecodeString("", 62300));
		}
		double[] array = Clip(input, domain);
		OperandStack stack = new OperandStack();
		for (int i = 0; i < array.Length; i++)
		{
			stack.Push(new NumberOperand(array[i], false));
		}
		if (program != null)
		{
			VariableOps.Flatten(stack, program);
		}
		if (stack.Count != range.Count)
		{
			throw new ExpressionException(ResourceStrings.DecodeString("", 58606));
		}
		double[] array2 = new double[range.Count];
		// Pops from the top into the last slot, so the first value the program left becomes output
		// 0.
		for (int j = range.Count - 1; j >= 0; j--)
		{
			Operand operand = stack.Pop();
			if (operand.Kind != ResizeAxis.Number)
			{
				throw new ExpressionException(ResourceStrings.DecodeString("", 58170));
			}
			array2[j] = (operand as NumberOperand).Number;
		}
		return Clip(array2, range);
	}

	/// <summary>
	/// Pairs are taken as given in (min, max) order; an odd length throws.
	/// </summary>
	private List<KeyValuePair<double, double>> PairsFromValues(double[] values)
	{
		List<KeyValuePair<double, double>> list = new List<KeyValuePair<double, double>>();
		if (values.Length % 2 != 0)
		{
			throw new ExpressionException(ResourceStrings.DecodeString("", 62538));
		}
		for (int i = 0; i < values.Length / 2; i++)
		{
			list.Add(new KeyValuePair<double, double>(values[i * 2], values[i * 2 + 1]));
		}
		return list;
	}

	/// <summary>
	/// Brackets are trimmed only at the ends. Each pair must parse in the invariant culture, and
	/// min must not be above max. Failures throw a bare Exception, which the Set methods wrap.
	/// </summary>
	private List<KeyValuePair<double, double>> PairsFromText(string text)
	{
		text = text.Trim(new char[2]
		{
			'[',
			']'
		});
		List<KeyValuePair<double, double>> list = new List<KeyValuePair<double, double>>();
		List<string> tokens = ExpressionParser.Tokenize(text);
		if (tokens.Count % 2 != 0)
		{
			throw new Exception();
		}
		for (int i = 0; i < tokens.Count / 2; i++)
		{
			double result;
			if (!double.TryParse(tokens[i * 2], NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				throw new Exception();
			}
			double result2;
			if (!double.TryParse(tokens[i * 2 + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out result2))
			{
				throw new Exception();
			}
			if (result > result2)
			{
				throw new Exception();
			}
			list.Add(new KeyValuePair<double, double>(result, result2));
		}
		return list;
	}

	/// <summary>
	/// limits is indexed in step with values, so it needs at least values.Length entries, and
	/// Evaluate checks the counts first. Example: pair (0, 1) with value 1.5 gives 1.
	/// </summary>
	private double[] Clip(double[] values, List<KeyValuePair<double, double>> limits)
	{
		double[] array;
		if (values != null)
		{
			array = new double[values.Length];
		}
		else
		{
			array = new double[0];
		}
		for (int i = 0; i < array.Length; i++)
		{
			if (values[i] < limits[i].Key)
			{
				array[i] = limits[i].Key;
			}
			else if (values[i] > limits[i].Value)
			{
				array[i] = limits[i].Value;
			}
			else
			{
				array[i] = values[i];
			}
		}
		return array;
	}
}
