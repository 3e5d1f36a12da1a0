/// <summary>
/// Reads identifiers out of code.
/// </summary>
internal static class Identifiers
{
    /// <summary>
    /// Whether the text is one Java identifier.
    /// </summary>
    public static bool IsIdentifier(string text)
    {
        if (text.Length == 0 || char.IsDigit(text[0]))
            return false;
        foreach (char c in text)
        {
            if (!TextUtilities.IsIdentifierChar(c))
                return false;
        }
        return true;
    }

    /// <summary>
    /// The identifier that starts at position, after any blanks.
    /// </summary>
    public static string GetIdentifierAt(string text, int position)
    {
        while (position < text.Length && char.IsWhiteSpace(text[position]))
            position++;
        int end = position;
        while (end < text.Length && TextUtilities.IsIdentifierChar(text[end]))
            end++;
        return text.Substring(position, end - position);
    }

    /// <summary>
    /// The last word of the text, or of its first position + 1 characters: the name in
    /// "final String name" or "Exception e".
    /// </summary>
    public static string LastWord(string text, int position)
    {
        int end = position < 0 ? text.Length - 1 : position;
        while (end >= 0 && !TextUtilities.IsIdentifierChar(text[end]))
            end--;
        int start = end;
        while (start >= 0 && TextUtilities.IsIdentifierChar(text[start]))
            start--;
        return text.Substring(start + 1, end - start);
    }

    /// <summary>
    /// The dotted name that ends at position (-1 for the end of the text), after blanks before
    /// it: "java.util" in "import java.util".
    /// </summary>
    public static string IdentifierEndingAt(string text, int position)
    {
        int end = position < 0 ? text.Length - 1 : position;
        while (end >= 0 && char.IsWhiteSpace(text[end]))
            end--;
        int start = end;
        while (start >= 0 && (TextUtilities.IsIdentifierChar(text[start]) || text[start] == '.'))
            start--;
        return text.Substring(start + 1, end - start).Trim('.');
    }

    /// <summary>
    /// The type name that starts at position, with dots and type arguments: "java.util.List&lt;T&gt;".
    /// </summary>
    public static string GetTypeNameAt(string text, int position)
    {
        while (position < text.Length && char.IsWhiteSpace(text[position]))
            position++;
        int end = position;
        while (end < text.Length && (TextUtilities.IsIdentifierChar(text[end]) || text[end] == '.'))
            end++;
        if (end < text.Length && text[end] == '<' && end > position)
        {
            int close = Brackets.FindClosing(text, end);
            if (close > -1)
                end = close + 1;
        }
        return text.Substring(position, end - position).TrimEnd('.');
    }

    /// <summary>
    /// Whether the name can be a type: a primitive, or a name whose last part begins with a
    /// capital.
    /// </summary>
    public static bool IsTypeName(string name)
    {
        string last = name.Substring(name.LastIndexOf('.') + 1);
        return JavaTypes.GetBasicType(last) != PrimitiveType.None || (last.Length > 0 && char.IsUpper(last[0]) && IsIdentifier(last));
    }
}
