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
    /// Python.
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
                TryGetReplacement(line.Substring(i, end - i), out string name);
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

    public static bool IsReservedName(string name)
    {
        return IsReserved(name);
    }
}
