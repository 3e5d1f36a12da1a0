using System;

/// <summary>
/// Finds matching brackets in code, passing over string and character literals.
/// </summary>
internal static class Brackets
{
    private static char ClosingOf(char open)
    {
        switch (open)
        {
            case '(': return ')';
            case '[': return ']';
            case '{': return '}';
            case '<': return '>';
            default: return '\0';
        }
    }

    private static char OpeningOf(char close)
    {
        switch (close)
        {
            case ')': return '(';
            case ']': return '[';
            case '}': return '{';
            case '>': return '<';
            default: return '\0';
        }
    }

    /// <summary>
    /// The index of the bracket that closes the one at openIndex, or -1.
    /// </summary>
    public static int FindClosing(string text, int openIndex)
    {
        if (openIndex < 0 || openIndex >= text.Length)
            return -1;
        char open = text[openIndex], close = ClosingOf(open);
        byte[] map = TextUtilities.CodeMap(text);
        int depth = 0;
        for (int i = openIndex; i < text.Length; i++)
        {
            if (map[i] != 0)
                continue;
            if (text[i] == open) depth++;
            else if (text[i] == close && --depth == 0) return i;
        }
        return -1;
    }

    /// <summary>
    /// The index of the bracket that opens the one at closeIndex, or -1.
    /// </summary>
    public static int FindOpening(string text, int closeIndex)
    {
        if (closeIndex < 0 || closeIndex >= text.Length)
            return -1;
        char close = text[closeIndex], open = OpeningOf(close);
        byte[] map = TextUtilities.CodeMap(text);
        int depth = 0;
        for (int i = closeIndex; i >= 0; i--)
        {
            if (map[i] != 0)
                continue;
            if (text[i] == close) depth++;
            else if (text[i] == open && --depth == 0) return i;
        }
        return -1;
    }

    /// <summary>
    /// The index of the '<' that opens the type arguments closed by the '>' at closeIndex.
    /// </summary>
    public static int FindOpeningAngle(string text, int closeIndex)
    {
        return closeIndex > -1 && closeIndex < text.Length && text[closeIndex] == '>' ? FindOpening(text, closeIndex) : -1;
    }

    /// <summary>
    /// The text between the bracket at openIndex and its match ("" when it has none).
    /// </summary>
    public static string TextBetween(string text, int openIndex)
    {
        return TextBetween(text, openIndex, FindClosing(text, openIndex));
    }

    public static string TextBetween(string text, int openIndex, int closeIndex)
    {
        if (openIndex < 0 || closeIndex <= openIndex)
            return "";
        return text.Substring(openIndex + 1, closeIndex - openIndex - 1);
    }

    /// <summary>
    /// The trimmed text between the bracket at openIndex and its match.
    /// </summary>
    public static string InnerText(string text, int openIndex)
    {
        return TextBetween(text, openIndex).Trim();
    }

    /// <summary>
    /// Whether the position lies inside a pair of brackets of the kind.
    /// </summary>
    public static bool IsInside(string text, int index, BracketType kind)
    {
        char open = kind == BracketType.Round ? '(' : kind == BracketType.Square ? '[' : kind == BracketType.Curly ? '{' : '<';
        for (int i = index - 1; i >= 0; i--)
        {
            // A '<' is a bracket only where it opens type arguments, not where it compares.
            if (text[i] == open && (kind != BracketType.Angle || TextUtilities.IsTypeArgumentBracket(text, i)))
            {
                int close = FindClosing(text, i);
                if (close == -1 || close > index)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The index of the last ']' of the "[]" pairs (or "[n]" groups) that start at start, or -1
    /// when no bracket stands there.
    /// </summary>
    public static int FindEndOfArrayBrackets(string text, int start)
    {
        int index = start, last = -1;
        while (index < text.Length && text[index] == '[')
        {
            int close = FindClosing(text, index);
            if (close < 0)
                break;
            last = close;
            index = close + 1;
            while (index < text.Length && text[index] == ' ')
                index++;
        }
        return last;
    }

    public static int FindClosingAngle(string text, int openIndex)
    {
        return openIndex > -1 && openIndex < text.Length && text[openIndex] == '<' ? FindClosing(text, openIndex) : -1;
    }

    public static int FindClosingSquare(string text, int openIndex)
    {
        return openIndex > -1 && openIndex < text.Length && text[openIndex] == '[' ? FindClosing(text, openIndex) : -1;
    }

    /// <summary>
    /// The close of the last of the adjacent bracket groups that start at openIndex, as the "]"
    /// ending "[i][j]".
    /// </summary>
    public static int FindClosingChain(string text, int openIndex)
    {
        int close = FindClosing(text, openIndex);
        while (close > -1 && close + 1 < text.Length && text[close + 1] == text[openIndex])
            close = FindClosing(text, close + 1);
        return close;
    }

    /// <summary>
    /// The close of the last of up to maxGroups adjacent "[...]" groups that start at openIndex;
    /// totalGroups counts them.
    /// </summary>
    public static int FindFinalBracket(string text, int openIndex, int maxGroups, out int totalGroups)
    {
        totalGroups = 0;
        int close = -1;
        for (int open = openIndex; open < text.Length && text[open] == '[' && totalGroups < maxGroups; open = close + 1)
        {
            int next = FindClosing(text, open);
            if (next < 0)
                break;
            close = next;
            totalGroups++;
        }
        return close;
    }

    /// <summary>
    /// The number of top-level bracket groups of the kind in the text: 2 for "[i][j]".
    /// </summary>
    public static int CountGroups(string text, BracketType kind)
    {
        char open = kind == BracketType.Round ? '(' : kind == BracketType.Square ? '[' : kind == BracketType.Curly ? '{' : '<';
        int count = 0;
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] != open)
                continue;
            int close = FindClosing(text, i);
            if (close < 0)
                break;
            count++;
            i = close;
        }
        return count;
    }

    /// <summary>
    /// The index of the unclosed bracket of the kind that encloses index, or -1.
    /// </summary>
    public static int FindOpening(string text, int index, BracketType kind)
    {
        char open = kind == BracketType.Round ? '(' : kind == BracketType.Square ? '[' : kind == BracketType.Curly ? '{' : '<';
        byte[] map = TextUtilities.CodeMap(text);
        int depth = 0;
        for (int i = Math.Min(index, text.Length - 1); i >= 0; i--)
        {
            if (map[i] != 0)
                continue;
            if (text[i] == ClosingOf(open)) depth++;
            else if (text[i] == open && depth-- == 0) return i;
        }
        return -1;
    }
}
