/*
 * Maps an array of input values to an array of output values. Each input is clamped to its
 * configured range and pushed onto an OperandStack as a number. An optional parsed script then
 * runs against that stack, and the resulting stack is read back and clamped to the output ranges.
 * Ranges come either from text such as "[0 1 -5 5]" or from flat arrays of min/max pairs. Their
 * counts fix how many inputs Apply accepts and how many values the script must leave. Set the
 * ranges and the script before calling Apply; Reset clears all three.
 */
using System;
using System.Collections.Generic;

class RangeFilter
{
    /// <summary>
    /// Each pair holds (min, max) for the value at the same index, with Key as the lower bound.
    /// </summary>
    List<KeyValuePair<Double, Double>> inputRanges = new List<KeyValuePair<Double, Double>>();
    List<KeyValuePair<Double, Double>> outputRanges = new List<KeyValuePair<Double, Double>>();
    Script script;

    public void SetOutputRangesFromText(String text)
    {
        try
        {
            outputRanges = ParseRangesFromText(text);
        }

        catch
        {
            // Any failure, including null text or a bad token, is reported as this one
            // ParseException without the inner exception.
            throw new ParseException("output_wires is incorrectly formatted");
        }
    }

    public void SetOutputRangesFromArray(Double[] values)
    {
        try
        {
            outputRanges = ParseRangesFromArray(values);
        }

        catch
        {
            throw new ParseException("output_circular_wires is incorrectly formatted");
        }
    }

    public void SetInputRangesFromText(String text)
    {
        try
        {
            inputRanges = ParseRangesFromText(text);
        }

        catch
        {
            throw new ParseException("input_wires is incorrectly formatted");
        }
    }

    public void SetInputRangesFromArray(Double[] values)
    {
        try
        {
            inputRanges = ParseRangesFromArray(values);
        }

        catch
        {
            throw new ParseException("input_circular_wires is incorrectly formatted");
        }
    }

    public void SetTreeFromText(String text)
    {
        List<String> tokens = TokenParser.Tokenize(text);
        // Errors from Parse propagate as SyntaxException, not wrapped like the range setters.
        script = TokenParser.Parse(tokens);
    }

    public void Reset()
    {
        script = null;

        inputRanges = new List<KeyValuePair<Double, Double>>();
        outputRanges = new List<KeyValuePair<Double, Double>>();
    }

    public Double[] Apply(Double[] input)
    {
        // A null input counts as length zero, so it passes only when no input ranges are set;
        // Clamp then turns it into an empty array.
        if ((input == null ? 0 : input.Length) != inputRanges.Count)
        {
            throw new ParseException("null of incorrect size input");
        }

        Double[] clamped = Clamp(input, inputRanges);
        OperandStack stack = new OperandStack();
        // Inputs are pushed in order, so the last input ends up on top of the stack.
        for (int i = 0; i < clamped.Length; ++i)
        {
            stack.Push(new NumberOperand(clamped[i], false));
        }

        if (script != null)
        {
            ScriptRunner.CollectLeaves(stack, script);
        }

        // The script must leave exactly one item per output range; with no script, the input count
        // must already equal the output count.
        if (stack.Length != outputRanges.Count)
        {
            throw new ParseException("cannot produce output of correct size");
        }

        Double[] output = new Double[outputRanges.Count];
        // Popping from the top fills the output from the last index backwards, so output[0] is the
        // bottom item; e.g. a stack 1, 2 with 2 on top gives [1, 2].
        for (int i = outputRanges.Count - 1; i >= 0; --i)
        {
            Operand item = stack.Pop();
            if (item.Type != ItemType.Number)
            {
                throw new ParseException("unexpected boolean data");
            }

            output[i] = (item as NumberOperand).Number;
        }

        return Clamp(output, outputRanges);
    }

    private List<KeyValuePair<Double, Double>> ParseRangesFromArray(Double[] values)
    {
        List<KeyValuePair<Double, Double>> ranges = new List<KeyValuePair<Double, Double>>();

        // An odd count cannot form pairs; {0, 1, -5, 5} gives (0, 1) and (-5, 5). Unlike the text
        // form, min greater than max is not rejected here.
        if (values.Length % 2 != 0)
        {
            throw new ParseException("");
        }

        for (int i = 0; i < values.Length / 2; ++i)
        {
            ranges.Add(new KeyValuePair<Double, Double>(values[i * 2], values[i * 2 + 1]));
        }

        return ranges;
    }

    private List<KeyValuePair<Double, Double>> ParseRangesFromText(String text)
    {
        // Only bracket characters at the ends are removed, so "[0 1 2 3]" becomes "0 1 2 3" before
        // it is split on whitespace.
        text = text.Trim(new Char[] { '[', ']' });

        List<KeyValuePair<Double, Double>> ranges = new List<KeyValuePair<Double, Double>>();

        List<String> tokens = TokenParser.Tokenize(text);

        if (tokens.Count % 2 != 0)
        {
            throw new Exception();
        }

        for (int i = 0; i < tokens.Count / 2; ++i)
        {
            Double min;
            if (Double.TryParse(tokens[i * 2], out min) == false)
            {
                throw new Exception();
            }

            Double max;
            if (Double.TryParse(tokens[i * 2 + 1], out max) == false)
            {
                throw new Exception();
            }

            // An inverted pair is rejected, but min equal to max is allowed and pins that value.
            if (min > max)
            {
                throw new Exception();
            }

            ranges.Add(new KeyValuePair<Double, Double>(min, max));
        }

        return ranges;
    }

    /// <summary>
    /// Value i is limited to ranges[i]: with range (0, 10), 12 becomes 10 and -3 becomes 0. ranges
    /// must have at least as many entries as values, which Apply's size checks ensure.
    /// </summary>
    private Double[] Clamp(Double[] values, List<KeyValuePair<Double, Double>> ranges)
    {
        if (values == null)
        {
            return new Double[0];
        }

        Double[] result = new Double[values.Length];

        for (int i = 0; i < values.Length; ++i)
        {
            if (values[i] < ranges[i].Key)
            {
                result[i] = ranges[i].Key;
            }

            else if (values[i] > ranges[i].Value)
            {
                result[i] = ranges[i].Value;
            }

            else
            {
                result[i] = values[i];
            }
        }

        return result;
    }
}
