/*
 * Formats and reports a numbered error message on the console, optionally throwing it as an
 * exception. The message text comes from LookupMessage, which maps Code to a string from
 * ResourceStrings.DecodeString. BuildMessage fills that string's placeholders from FormatArgs.
 * ReportAtThreshold decides whether to print by comparing CurrentLevel with a threshold, or, when
 * the threshold is negative, by using Retries. Code, FormatArgs, CurrentLevel and Retries are
 * shared mutable state, so callers set Code and FormatArgs before building or reporting a message.
 */
using System;
using Console = System.Console;
using CultureInfo = System.Globalization.CultureInfo;

internal class ErrorReporter {
    /// <summary>
    /// Selects the message in LookupMessage. 0 and any value outside 1 to 97 fall to the default
    /// entry.
    /// </summary>
    internal int Code;
    /// <summary>
    /// Values for the message's format placeholders. BuildMessage passes this to string.Format,
    /// which throws ArgumentNullException if it is still null, so set it before building unless the
    /// fallback path replaces it.
    /// </summary>
    internal object[] FormatArgs;
    /// <summary>
    /// Severity compared against thresholds in ReportAtThreshold. In negative-threshold mode, any
    /// value of 3 or more forces printing.
    /// </summary>
    internal int CurrentLevel;
    /// <summary>
    /// Counts calls to ReportAtThreshold with a negative threshold. Only Reset sets it back to
    /// zero.
    /// </summary>
    internal int Retries;

    public ErrorReporter() {}

    /// <summary>
    /// Reads and writes CurrentLevel directly, with no range check.
    /// </summary>
    public int Level {
        get {return CurrentLevel;}
        set {CurrentLevel = value;}
    }
    /// <summary>
    /// Read-only view of Retries. Code in the same assembly can still write the internal field.
    /// </summary>
    public int RetryCount {
        get {return Retries;}
    }

    /// <summary>
    /// Builds the message twice, once to print and once for the exception text, so both match as
    /// long as the state does not change between the calls.
    /// </summary>
    public virtual void ThrowError() {
        WriteMessage();
        throw new System.Exception(BuildMessage());
    }

    /// <summary>
    /// A threshold of zero or more prints only when CurrentLevel reaches it and never touches
    /// Retries. A negative threshold switches to print-once behaviour that counts every call.
    /// </summary>
    public virtual void ReportAtThreshold(int threshold) {
        if (threshold >= 0) {
            if (CurrentLevel >= threshold) {
                WriteMessage();
            }
            return;
        }

        // For example, with threshold -1 and CurrentLevel 1, the first call prints and Retries
        // becomes 1. Later calls stay silent until Reset, unless Level is raised to 3 or more.
        if (Retries == 0 || CurrentLevel >= 3) {
            WriteMessage();
        }

        // Increments even on calls that printed, so Retries counts attempts, not messages shown.
        Retries++;
    }
    
    public virtual void WriteMessage() {
        Console.WriteLine(BuildMessage());
    }

    /// <summary>
    /// Looks up the text for Code and formats it with the current culture.
    /// </summary>
    public virtual string BuildMessage() {
        string message = LookupMessage(Code);
        // If no text is found for Code, this overwrites FormatArgs with the code itself and uses
        // the default entry. That entry is then expected to take the code as its first
        // placeholder.
        if (message == null) {
            FormatArgs = new object[] {Code};
            message = LookupMessage(0);
        }
        // The format string must not be null here, and each placeholder index must exist in
        // FormatArgs, or string.Format throws.
        return string.Format(CultureInfo.CurrentCulture, message, FormatArgs);
    }

    /// <summary>
    /// Clears Retries and Code only. CurrentLevel and FormatArgs keep their values, so reset them
    /// separately if needed.
    /// </summary>
    public virtual void Reset() {
        Retries = 0;
        Code = 0;
    }

    /// <summary>
    /// Each case returns the result of one DecodeString call. Subclasses can override this to
    /// supply other text for the same codes.
    /// </summary>
    protected virtual string LookupMessage(int code) {
        switch (code) {
        default: return ResourceStrings.DecodeString("", 63584);
        case 1: return ResourceStrings.DecodeString("", 63728);
        case 2: return ResourceStrings.DecodeString("", 61265);
        case 3: return ResourceStrings.DecodeString("", 63599);
        case 4: return ResourceStrings.DecodeString("", 58611);
        case 5: return ResourceStrings.DecodeString("", 58617);
        case 6: return ResourceStrings.DecodeString("", 62257);
        case 7: return ResourceStrings.DecodeString("", 61554);
        case 8: return ResourceStrings.DecodeString("", 60316);
        case 9: return ResourceStrings.DecodeString("", 60353);
        case 10: return ResourceStrings.DecodeString("", 60376);
        case 11: return ResourceStrings.DecodeString("", 60294);
        case 12: return ResourceStrings.DecodeString("", 60127);
        case 13: return ResourceStrings.DecodeString("", 58757);
        case 14: return ResourceStrings.DecodeString("", 61443);
        case 15: return ResourceStrings.DecodeString("", 60472);
        case 16: return ResourceStrings.DecodeString("", 58187);
        case 17: return ResourceStrings.DecodeString("", 61620);
        case 18: return ResourceStrings.DecodeString("", 58413);
        case 19: return ResourceStrings.DecodeString("", 61420);
        case 20: return ResourceStrings.DecodeString("", 63477);
        case 21: return ResourceStrings.DecodeString("", 62902);
        case 22: return ResourceStrings.DecodeString("", 58729);
        case 23: return ResourceStrings.DecodeString("", 58067);
        case 24: return ResourceStrings.DecodeString("", 57755);
        case 25: return ResourceStrings.DecodeString("", 57853);
        case 26: return ResourceStrings.DecodeString("", 60951);
        case 27: return ResourceStrings.DecodeString("", 58312);
        case 28: return ResourceStrings.DecodeString("", 62491);
        case 29: return ResourceStrings.DecodeString("", 62642);
        case 30: return ResourceStrings.DecodeString("", 60225);
        case 31: return ResourceStrings.DecodeString("", 58223);
        case 32: return ResourceStrings.DecodeString("", 60841);
        case 33: return ResourceStrings.DecodeString("", 63729);
        case 34: return ResourceStrings.DecodeString("", 58694);
        case 35: return ResourceStrings.DecodeString("", 62051);
        case 36: return ResourceStrings.DecodeString("", 61821);
        case 37: return ResourceStrings.DecodeString("", 60608);
        case 38: return ResourceStrings.DecodeString("", 60226);
        case 39: return ResourceStrings.DecodeString("", 61761);
        case 40: return ResourceStrings.DecodeString("", 60215);
        case 41: return ResourceStrings.DecodeString("", 63608);
        case 42: return ResourceStrings.DecodeString("", 63578);
        case 43: return ResourceStrings.DecodeString("", 60349);
        case 44: return ResourceStrings.DecodeString("", 62659);
        case 45: return ResourceStrings.DecodeString("", 58374);
        case 46: return ResourceStrings.DecodeString("", 61557);
        case 47: return ResourceStrings.DecodeString("", 63336);
        case 48: return ResourceStrings.DecodeString("", 63679);
        case 49: return ResourceStrings.DecodeString("", 60223);
        case 50: return ResourceStrings.DecodeString("", 57980);
        case 51: return ResourceStrings.DecodeString("", 60110);
        case 52: return ResourceStrings.DecodeString("", 61095);
        case 53: return ResourceStrings.DecodeString("", 60536);
        case 54: return ResourceStrings.DecodeString("", 58424);
        case 55: return ResourceStrings.DecodeString("", 58382);
        case 56: return ResourceStrings.DecodeString("", 57772);
        case 57: return ResourceStrings.DecodeString("", 62522);
        case 58: return ResourceStrings.DecodeString("", 59155);
        case 59: return ResourceStrings.DecodeString("", 61275);
        case 60: return ResourceStrings.DecodeString("", 60738);
        case 61: return ResourceStrings.DecodeString("", 61275);
        case 62: return ResourceStrings.DecodeString("", 63184);
        case 63: return ResourceStrings.DecodeString("", 60349);
        case 64: return ResourceStrings.DecodeString("", 62568);
        case 65: return ResourceStrings.DecodeString("", 63189);
        case 66: return ResourceStrings.DecodeString("", 58989);
        case 67: return ResourceStrings.DecodeString("", 62693);
        case 68: return ResourceStrings.DecodeString("", 61660);
        case 69: return ResourceStrings.DecodeString("", 61400);
        case 70: return ResourceStrings.DecodeString("", 61186);
        case 71: return ResourceStrings.DecodeString("", 63479);
        case 72: return ResourceStrings.DecodeString("", 58428);
        case 73: return ResourceStrings.DecodeString("", 58148);
        case 74: return ResourceStrings.DecodeString("", 63730);
        case 75: return ResourceStrings.DecodeString("", 60044);
        case 76: return ResourceStrings.DecodeString("", 58748);
        case 77: return ResourceStrings.DecodeString("", 59741);
        case 78: return ResourceStrings.DecodeString("", 61669);
        case 79: return ResourceStrings.DecodeString("", 58380);
        case 80: return ResourceStrings.DecodeString("", 58291);
        case 81: return ResourceStrings.DecodeString("", 62630);
        case 82: return ResourceStrings.DecodeString("", 60952);
        case 83: return ResourceStrings.DecodeString("", 59580);
        case 84: return ResourceStrings.DecodeString("", 59481);
        case 85: return ResourceStrings.DecodeString("", 57644);
        case 86: return ResourceStrings.DecodeString("", 61244);
        case 87: return ResourceStrings.DecodeString("", 58317);
        case 88: return ResourceStrings.DecodeString("", 61585);
        case 89: return ResourceStrings.DecodeString("", 63217);
        case 90: return ResourceStrings.DecodeString("", 63601);
        case 91: return ResourceStrings.DecodeString("", 57527);
        case 92: return ResourceStrings.DecodeString("", 59996);
        case 93: return ResourceStrings.DecodeString("", 57855);
        case 94: return ResourceStrings.DecodeString("", 61939);
        case 95: return ResourceStrings.DecodeString("", 62812);
        case 96: return ResourceStrings.DecodeString("", 61119);
        case 97: return ResourceStrings.DecodeString("", 59476);
        }
    }
}
