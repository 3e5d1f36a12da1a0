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
            if (text[i] == open)
            {
                int close = FindClosing(text, i);
                if (close == -1 || close > index)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The index just after the "[]" pairs (or "[n]" groups) that start at start.
    /// </summary>
    public static int FindEndOfArrayBrackets(string text, int start)
    {
        int index = text.IndexOf('[', start);
        while (index > -1 && index < text.Length && text[index] == '[')
        {
            int close = FindClosing(text, index);
            if (close < 0)
                break;
            index = close + 1;
            while (index < text.Length && text[index] == ' ')
                index++;
        }
        return index;
    }

    /// <summary>
    /// The text between the bracket at openIndex and its match; the name that the library
    /// conversion uses.
    /// </summary>
    public static string GetContents(string text, int openIndex)
    {
        return TextBetween(text, openIndex);
    }

    public static string GetContents(string text, int openIndex, int closeIndex)
    {
        return TextBetween(text, openIndex, closeIndex);
    }

    /// <summary>
    /// The trimmed argument list of the call whose '(' is at openIndex.
    /// </summary>
    public static string GetArguments(string text, int openIndex)
    {
        return InnerText(text, openIndex);
    }
}
