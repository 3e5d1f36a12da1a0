using System.Collections.Generic;

/// <summary>
/// Reads the constructs that can span lines: the constant list of an enum, and the string
/// literals that a line may carry as "@@n@@" markers while it is being rewritten.
/// </summary>
internal static class MultiLineParser
{
    private static readonly List<string> _literals = new List<string>();

    /// <summary>
    /// Puts the literals back in place of their markers; literal gets the last one restored and
    /// the flags tell whether it was a string or a character.
    /// </summary>
    public static void RestoreLiterals(ref string line, out string literal, out bool isString, out bool isCharacter)
    {
        literal = "";
        isString = isCharacter = false;
        int start;
        while ((start = line.IndexOf("@@")) > -1)
        {
            int end = line.IndexOf("@@", start + 2);
            int number;
            if (end < 0 || !int.TryParse(line.Substring(start + 2, end - start - 2), out number) || number >= _literals.Count)
                return;
            literal = _literals[number];
            isString = literal.StartsWith("\"");
            isCharacter = literal.StartsWith("'");
            line = line.Substring(0, start) + literal + line.Substring(end + 2);
        }
    }

    /// <summary>
    /// Splits the constants on an enum line ("A, B(2), C;") at the commas outside brackets.
    /// includesBrace is set when a constant has a body ("A { ... }"), which is converted as
    /// code; kind is the kind of the line when it is a declaration rather than constants.
    /// </summary>
    public static void ConsumeEnumConstants(ref string line, List<string> lines, int index, out string[] constants, out bool includesBrace, out SectionType kind, bool constantsEnded)
    {
        string code = line.Trim();
        kind = constantsEnded ? JavaSyntax.ClassifyLine(code, true, "") : TextUtilities.StartsWithAt(code, 0, "record", false, false, true) ? SectionType.RecordHeader : SectionType.Other;
        includesBrace = TextUtilities.IndexOfCode(code, "{", 0, false, true) > -1;
        constants = includesBrace || (constantsEnded && kind != SectionType.Other) ? new string[0] : TextUtilities.SplitOutsideBrackets(code, ',', false);
        if (code.EndsWith(";") && constants.Length > 0 && !constants[constants.Length - 1].EndsWith(";"))
            constants[constants.Length - 1] += ";";
    }
}
