/// <summary>
/// Java literals that Python writes differently: text blocks, the "\s" escape, and characters
/// used as numbers.
/// </summary>
internal static class Literals
{
    private const string TextBlockQuote = "\"\"\"";

    /// <summary>
    /// A text block that opens on the line ("""), with its lines up to the closing """, becomes one
    /// Python triple-quoted string on the line; the lines it took are marked "ignore".
    /// </summary>
    public static void JoinTextBlock(ref string line, System.Collections.Generic.List<string> lines, int index)
    {
        int open = line.IndexOf(TextBlockQuote);
        if (open < 0 || line.IndexOf(TextBlockQuote, open + 3) > -1 || line.Substring(open + 3).Trim().Length > 0)
            return;
        var text = new System.Text.StringBuilder();
        int indentation = -1;
        for (int n = index + 1; n < lines.Count; n++)
        {
            string content = lines[n];
            int close = content.IndexOf(TextBlockQuote);
            string part = close < 0 ? content : content.Substring(0, close);
            if (part.Trim().Length > 0)
            {
                int partIndentation = part.Length - part.TrimStart().Length;
                indentation = indentation < 0 ? partIndentation : System.Math.Min(indentation, partIndentation);
            }
            if (close > -1)
            {
                text.Append(part.Trim().Length == 0 ? "" : part);
                string rest = content.Substring(close + 3);
                lines[n] = "ignore";
                string body = text.ToString();
                if (indentation > 0)
                    body = System.Text.RegularExpressions.Regex.Replace(body, "(^|\\\\n)[ \\t]{0," + indentation + "}", "$1");
                line = line.Substring(0, open) + TextBlockQuote + body + TextBlockQuote + rest;
                return;
            }
            text.Append(part + "\\n");
            lines[n] = "ignore";
        }
    }

    /// <summary>
    /// Java's "\s" escape is a space; Python has no such escape.
    /// </summary>
    public static void ConvertEscapes(ref string line)
    {
        if (line.IndexOf("\\s") < 0)
            return;
        byte[] map = TextUtilities.CodeMap(line);
        var result = new System.Text.StringBuilder(line.Length);
        for (int i = 0; i < line.Length; i++)
        {
            if (map[i] != 0 && line[i] == '\\' && i + 1 < line.Length)
            {
                result.Append(line[i + 1] == 's' ? " " : line.Substring(i, 2));
                i++;
            }
            else
                result.Append(line[i]);
        }
        line = result.ToString();
    }

    /// <summary>
    /// A character literal that is an operand of arithmetic with a number is a number in Java:
    /// "'a' + 1" becomes "ord('a') + 1".
    /// </summary>
    public static void ConvertCharArithmetic(ref string line)
    {
        byte[] map = TextUtilities.CodeMap(line);
        for (int i = line.Length - 1; i >= 0; i--)
        {
            if (line[i] != '\'' || map[i] == 0 || (i > 0 && map[i - 1] != 0 && line[i - 1] != '\''))
                continue;
            int close = TextUtilities.FindClosingQuote(line, i);
            if (close < 0 || close - i > 7)
                continue;
            char before = TextUtilities.PreviousNonSpaceChar(line, i - 1);
            char after = TextUtilities.NextNonSpaceChar(line, close + 1);
            string previousOperand = before == '+' || before == '-' ? Expressions.OperandBefore(line, line.LastIndexOf(before, i), OperatorPrecedence.AdditiveOrHigher) : "";
            string nextOperand = after == '+' || after == '-' ? Expressions.OperandAfter(line, line.IndexOf(after, close), OperatorPrecedence.AdditiveOrHigher) : "";
            bool numeric = (previousOperand.Length > 0 && char.IsDigit(previousOperand[0])) || (nextOperand.Length > 0 && char.IsDigit(nextOperand[0]));
            if (numeric)
                line = line.Substring(0, i) + "ord(" + line.Substring(i, close + 1 - i) + ")" + line.Substring(close + 1);
        }
    }
}
