/// <summary>
/// Finds the operands around a position in a line of code.
/// </summary>
internal static class Expressions
{
    /// <summary>
    /// The expression that ends just before the '.' at position - 1: "a.b[i]" in "a.b[i].size()".
    /// </summary>
    public static string IdentifierBefore(string code, int position)
    {
        int end = position - 2;
        int start = PrimaryStart(code, end);
        return start > end ? "" : code.Substring(start, end - start + 1);
    }

    /// <summary>
    /// The start of the primary expression (a dotted name with calls and indexers, or a bracketed
    /// group) that ends at end.
    /// </summary>
    private static int PrimaryStart(string code, int end)
    {
        int i = end;
        while (i >= 0)
        {
            char c = code[i];
            if (c == ')' || c == ']')
            {
                int open = Brackets.FindOpening(code, i);
                if (open < 0)
                    break;
                i = open - 1;
            }
            else if (TextUtilities.IsIdentifierChar(c) || c == '.')
                i--;
            else if (c == '"' || c == '\'')
            {
                int open = code.LastIndexOf(c, i - 1);
                if (open < 0)
                    break;
                i = open - 1;
            }
            else
                break;
        }
        return i + 1;
    }

    /// <summary>
    /// The operand before the operator at index, at the given precedence: a primary expression,
    /// with a unary minus or cast in front of it.
    /// </summary>
    public static string OperandBefore(string code, int index, OperatorPrecedence precedence)
    {
        int end = index - 1;
        while (end >= 0 && code[end] == ' ')
            end--;
        if (end < 0)
            return "";
        int start = PrimaryStart(code, end);
        return code.Substring(start, end - start + 1);
    }

    /// <summary>
    /// The operand after the operator at index.
    /// </summary>
    public static string OperandAfter(string code, int index, OperatorPrecedence precedence)
    {
        int start = index + 1;
        while (start < code.Length && code[start] == ' ')
            start++;
        int i = start;
        if (i < code.Length && (code[i] == '-' || code[i] == '+'))
            i++;
        while (i < code.Length)
        {
            char c = code[i];
            if (c == '(' || c == '[')
            {
                int close = Brackets.FindClosing(code, i);
                if (close < 0)
                    break;
                i = close + 1;
            }
            else if (c == '"' || c == '\'')
            {
                int close = TextUtilities.FindClosingQuote(code, i);
                if (close < 0)
                    break;
                i = close + 1;
            }
            else if (TextUtilities.IsIdentifierChar(c) || c == '.')
                i++;
            else
                break;
        }
        return code.Substring(start, i - start);
    }

    /// <summary>
    /// The expression without parentheses that enclose all of it.
    /// </summary>
    public static string StripParentheses(string expression)
    {
        string text = expression.Trim();
        while (text.StartsWith("(") && Brackets.FindClosing(text, 0) == text.Length - 1)
            text = text.Substring(1, text.Length - 2).Trim();
        return text;
    }

    /// <summary>
    /// An operand that holds an operator outside brackets needs parentheses when it becomes
    /// part of a larger expression.
    /// </summary>
    public static bool NeedsParentheses(string operand)
    {
        byte[] map = TextUtilities.CodeMap(operand);
        int depth = 0;
        for (int i = 0; i < operand.Length; i++)
        {
            if (map[i] != 0) continue;
            char c = operand[i];
            if (c == '(' || c == '[') depth++;
            else if (c == ')' || c == ']') depth--;
            else if (depth == 0 && i > 0 && "+-*/%<>=&|^?: ".IndexOf(c) > -1)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Whether the statement declares a variable, as "String s = ...".
    /// </summary>
    public static bool IsDeclaration(string code)
    {
        return CodeAnalysis.IsLocalDeclaration(code.Trim());
    }
}

/// <summary>
/// Markers that one rewrite leaves for a later one in the same line.
/// </summary>
internal static class Placeholders
{
    /// <summary>
    /// Stands before a date or calendar creation until its member calls are converted.
    /// </summary>
    public const string DateTimeMarker = "DorbevoDateTime";
}
