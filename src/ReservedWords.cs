using System.Linq;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Python's reserved words that are free names in Java: a Java name that is one of them gets a
/// trailing underscore in the converted code.
/// </summary>
internal static class ReservedWords
{
    /// <summary>
    /// The Java keyword that creates an object.
    /// </summary>
    public const string New = "new";

    private static readonly HashSet<string> _pythonOnly = new HashSet<string>
    {
        "and", "as", "async", "await", "def", "del", "elif", "except", "from", "global", "in", "is",
        "lambda", "nonlocal", "not", "or", "pass", "raise", "with", "yield", "None", "True", "False"
    };

    public static bool IsReserved(string name)
    {
        return _pythonOnly.Contains(name);
    }

    public static bool TryGetReplacement(string name, out string replacement)
    {
        replacement = IsReserved(name) ? name + "_" : name;
        return replacement != name;
    }

    /// <summary>
    /// Renames every identifier of the line, outside literals and comments, that is reserved in
    /// Python, except the keywords that the conversion itself has written.
    /// </summary>
    public static void ReplaceReservedWords(ref string line)
    {
        byte[] map = TextUtilities.CodeMap(line);
        var result = new StringBuilder(line.Length);
        for (int i = 0; i < line.Length; i++)
        {
            if (map[i] == 0 && TextUtilities.IsIdentifierChar(line[i]) && (i == 0 || !TextUtilities.IsIdentifierChar(line[i - 1])))
            {
                int end = i;
                while (end < line.Length && TextUtilities.IsIdentifierChar(line[end]))
                    end++;
                string word = line.Substring(i, end - i);
                string name = word;
                if (!IsConverterKeyword(line, i, word))
                    TryGetReplacement(word, out name);
                result.Append(name);
                i = end - 1;
            }
            else
                result.Append(line[i]);
        }
        line = result.ToString();
    }

    private static readonly HashSet<string> _builtIns = new HashSet<string>
    {
        "abs", "all", "any", "bool", "chr", "dict", "float", "hash", "id", "input", "int", "len", "list", "map", "max", "min",
        "object", "open", "ord", "print", "range", "repr", "round", "set", "sorted", "str", "sum", "super", "tuple", "type", "zip"
    };

    /// <summary>
    /// A name that Python's builtins define.
    /// </summary>
    public static bool IsBuiltInName(string name)
    {
        return _builtIns.Contains(name);
    }

    /// <summary>
    /// Whether the reserved word at index is a keyword that the conversion wrote, in its place in
    /// a Python statement: "def", "elif", "except", "pass", "with", "from" and "import" at the
    /// start of the line, "in" of a for, "as" of an except or with, "not", "and", "or" and "is".
    /// </summary>
    private static bool IsConverterKeyword(string line, int index, string word)
    {
        string code = line.TrimStart();
        int start = line.Length - code.Length;
        switch (word)
        {
            case "pass":
                // The statement "pass", not a Java variable named so: "pass = 0".
                return index == start && (code.TrimEnd() == "pass" || code.Substring(4).TrimStart().StartsWith(Comments.LineComment));
            case "def": case "elif": case "except": case "with": case "from": case "import": case "global": case "nonlocal": case "raise": case "del": case "lambda":
                return index == start || (word == "import" && code.StartsWith("from ")) || (word == "def" && code.StartsWith("async "));
            case "in":
                // Between two operands, "x in items", it is the membership test that the
                // conversion wrote; a Java name "in" stands where an operand does.
                char before = TextUtilities.PreviousNonSpaceChar(line, index - 1);
                char after = TextUtilities.NextNonSpaceChar(line, index + 2);
                return index > 0 && line[index - 1] == ' ' && index + 2 < line.Length && line[index + 2] == ' '
                    && !TextUtilities.MatchesBefore(line, index - 1, "for", true, false, true)
                    && (TextUtilities.IsIdentifierChar(before) || before == ')' || before == ']' || before == '"' || before == '\'')
                    && (TextUtilities.IsIdentifierChar(after) || after == '(' || after == '[' || after == '"' || after == '\'' || after == '{');
            case "as":
                return code.StartsWith("except") || code.StartsWith("with ") || code.StartsWith("import ") || code.StartsWith("from ");
            case "not": case "and": case "or": case "is": case "None": case "True": case "False":
                return true;
            default:
                return false;
        }
    }
}
