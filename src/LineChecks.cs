/// <summary>
/// Checks on single lines: a statement whose brackets do not match is noted as invalid, and the
/// final pass writes no run of blank lines.
/// </summary>
internal static class LineChecks
{
    /// <summary>
    /// A complete statement (or header) whose parentheses or brackets do not pair up has invalid
    /// syntax; the note goes before it.
    /// </summary>
    public static void CheckSyntax(string line, System.Collections.Generic.List<string> lines, int index)
    {
        string code = line.Trim();
        if (code.Length == 0 || TextUtilities.StartsWithAt(code, 0, Comments.LineComment, false, true, true))
            return;
        byte[] map = TextUtilities.CodeMap(code);
        int round = 0, square = 0;
        for (int i = 0; i < code.Length; i++)
        {
            if (map[i] != 0)
                continue;
            switch (code[i])
            {
                case '(': round++; break;
                case ')': round--; break;
                case '[': square++; break;
                case ']': square--; break;
            }
            if (round < 0 || square < 0)
                break;
        }
        if (round != 0 || square != 0)
            ConversionErrors.AddError(ConversionNoteType.InvalidSyntax);
    }

    /// <summary>
    /// True for a blank line that follows another blank line, or that would start the output.
    /// </summary>
    public static bool SkipRepeatedBlankLine(string line, System.Text.StringBuilder output)
    {
        if (line.Trim().Length > 0)
            return false;
        string text = output.ToString();
        return text.Trim().Length == 0 || text.EndsWith(System.Environment.NewLine) || text.EndsWith("\n") || text.Substring(text.LastIndexOf('\n') + 1).Trim().Length == 0;
    }
}
