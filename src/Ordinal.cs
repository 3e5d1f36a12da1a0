/*
 * Thin static wrappers over System.String that fix comparisons to StringComparison.Ordinal. The
 * class adds character tests, white space removal and splicing of a replacement into a range; no
 * method keeps state.
 */
using System;
using System.Text;

/// <summary>
/// Ordinal (culture-blind, case-sensitive) string operations.
/// </summary>
internal static class Ordinal
{
    public static bool StartsWith(string text, string start)
    {
        return text.StartsWith(start, StringComparison.Ordinal);
    }

    public static bool StartsWith(string text, char start)
    {
        // An empty text gives false rather than an index error.
        return text.Length > 0 && text[0] == start;
    }

    public static bool EndsWith(string text, string end)
    {
        return text.EndsWith(end, StringComparison.Ordinal);
    }

    /// <summary>
    /// Whether the text, less trailing white space, ends with the character.
    /// </summary>
    public static bool EndsWith(string text, char end)
    {
        // Trailing white space is ignored, so "x; " ends with ';'; empty or all-white text gives
        // false.
        string code = text.TrimEnd();
        return code.Length > 0 && code[code.Length - 1] == end;
    }

    public static bool Contains(string text, string find)
    {
        return text.IndexOf(find, StringComparison.Ordinal) > -1;
    }

    public static bool Contains(string text, char find)
    {
        return text.IndexOf(find) > -1;
    }

    public static int IndexOf(string text, string find)
    {
        return text.IndexOf(find, StringComparison.Ordinal);
    }

    public static int IndexOf(string text, string find, int start)
    {
        return text.IndexOf(find, start, StringComparison.Ordinal);
    }

    public static int LastIndexOf(string text, string find)
    {
        return text.LastIndexOf(find, StringComparison.Ordinal);
    }

    /// <summary>
    /// The last occurrence that begins at or before start.
    /// </summary>
    public static int LastIndexOf(string text, string find, int start)
    {
        // String.LastIndexOf with a start index finds only matches that end at or before it.
        // Adding find.Length - 1 lets a match begin at start, and Math.Min keeps the index inside
        // the text. For "abcabc", "bc" and start 1 the search ends at index 2 and returns 1.
        if (start < 0)
            return -1;
        return text.LastIndexOf(find, Math.Min(text.Length - 1, start + find.Length - 1), StringComparison.Ordinal);
    }

    public static string ReplaceAt(string text, int index, int length, string replacement)
    {
        // Removes length characters at index and inserts the replacement, so ReplaceAt("a+b", 1,
        // 1, " - ") gives "a - b".
        return text.Substring(0, index) + replacement + text.Substring(index + length);
    }

    public static string RemoveWhitespace(string text)
    {
        var result = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            // char.IsWhiteSpace also drops tabs and line breaks, not just spaces.
            if (!char.IsWhiteSpace(c))
                result.Append(c);
        }
        return result.ToString();
    }

    public static bool ContainsChar(string text, char find)
    {
        return text.IndexOf(find) > -1;
    }

    public static string ReplaceRange(string text, int index, int length, string replacement)
    {
        return ReplaceAt(text, index, length, replacement);
    }

}
