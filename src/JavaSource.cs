using System.Collections.Generic;
using System.Text;

/// <summary>
/// Brings Java source into the shape that the line passes expect: one statement or header per
/// line, block braces on lines of their own, block comments as line comments, and string
/// literals and comments intact.
/// </summary>
internal static class JavaSource
{
    public static string Parse(string source, out int parseResult, bool keepComments, bool fullConversion, string filePath, bool isNested)
    {
        parseResult = 0;
        var lines = new List<string>();
        foreach (string line in BlockCommentsToLineComments(source.Replace("\t", PyFormatting.Indent)))
            SplitLine(line, lines);
        return string.Join("\r\n", lines);
    }

    /// <summary>
    /// Turns each line of a block comment into a line comment at its indentation; a block
    /// comment inside a line of code moves to the end of that line.
    /// </summary>
    private static IEnumerable<string> BlockCommentsToLineComments(string source)
    {
        var result = new List<string>();
        bool inComment = false;
        string indentation = "";
        foreach (string raw in TextUtilities.ConvertToLinesArray(source))
        {
            string line = raw.TrimEnd();
            if (inComment)
            {
                int end = line.IndexOf("*/");
                string text = (end < 0 ? line : line.Substring(0, end)).Trim().TrimStart('*').Trim();
                if (text.Length > 0)
                    result.Add(indentation + Comments.LineCommentToken + " " + text);
                if (end < 0)
                    continue;
                inComment = false;
                line = indentation + line.Substring(end + 2).Trim();
                if (line.Trim().Length == 0)
                    continue;
            }
            byte[] map = TextUtilities.CodeMap(line);
            int start = -1;
            for (int i = 0; i + 1 < line.Length; i++)
            {
                if (map[i] == 2 && line[i] == '/' && line[i + 1] == '*' && (i == 0 || map[i - 1] != 2))
                {
                    start = i;
                    break;
                }
            }
            if (start < 0)
            {
                result.Add(line);
                continue;
            }
            string code = line.Substring(0, start).TrimEnd();
            int close = line.IndexOf("*/", start + 2);
            indentation = TextUtilities.GetIndentation(line);
            if (close < 0)
            {
                if (code.Trim().Length > 0)
                    result.Add(code);
                string text = line.Substring(start + 2).Trim().TrimStart('*').Trim();
                if (text.Length > 0)
                    result.Add(indentation + Comments.LineCommentToken + " " + text);
                inComment = true;
                continue;
            }
            string comment = line.Substring(start + 2, close - start - 2).Trim().Trim('*').Trim();
            string after = line.Substring(close + 2);
            string rest = (code + " " + after.Trim()).TrimEnd();
            if (rest.Trim().Length == 0)
                result.Add(indentation + Comments.LineCommentToken + " " + comment);
            else
                result.AddRange(BlockCommentsToLineComments(rest + (comment.Length > 0 ? " " + Comments.LineCommentToken + " " + comment : "")));
        }
        return result;
    }

    /// <summary>
    /// Splits one source line at its statement ends and block braces. Braces of array
    /// initializers and lambda bodies stay in the line, and "} while (...);" stays whole.
    /// </summary>
    private static void SplitLine(string line, List<string> lines)
    {
        string indentation = TextUtilities.GetIndentation(line);
        string code = line.Trim();
        if (code.Length == 0 || code.StartsWith(Comments.LineCommentToken))
        {
            lines.Add(line);
            return;
        }
        byte[] map = TextUtilities.CodeMap(code);
        var current = new StringBuilder();
        int parens = 0, inlineBraces = 0;
        for (int i = 0; i < code.Length; i++)
        {
            char c = code[i];
            if (map[i] == 2)
            {
                // A trailing line comment stays with the statement before it.
                string comment = code.Substring(i);
                if (current.ToString().Trim().Length > 0)
                    current.Append(' ').Append(comment);
                else if (lines.Count > 0 && lines[lines.Count - 1].Trim() != "{" && lines[lines.Count - 1].Trim() != "}")
                    lines[lines.Count - 1] += " " + comment;
                else
                    current.Append(comment);
                break;
            }
            if (map[i] == 1)
            {
                current.Append(c);
                continue;
            }
            if (c == '(') parens++;
            else if (c == ')') parens--;
            if (c == '{' && parens == 0)
            {
                if (inlineBraces > 0 || IsInlineBrace(current.ToString()))
                {
                    inlineBraces++;
                    current.Append(c);
                    continue;
                }
                Flush(current, indentation, lines);
                lines.Add(indentation + "{");
                continue;
            }
            if (c == '}' && parens == 0)
            {
                if (inlineBraces > 0)
                {
                    inlineBraces--;
                    current.Append(c);
                    continue;
                }
                Flush(current, indentation, lines);
                string after = code.Substring(i + 1).TrimStart();
                if (TextUtilities.StartsWithAt(after, 0, "while", false, false, true))
                {
                    current.Append("} ");
                    continue;
                }
                if (after.StartsWith(";") || after.StartsWith(")") || after.StartsWith(","))
                {
                    current.Append('}');
                    continue;
                }
                lines.Add(indentation + "}");
                continue;
            }
            current.Append(c);
            if (c == ';' && parens == 0 && inlineBraces == 0)
                Flush(current, indentation, lines);
        }
        Flush(current, indentation, lines);
    }

    /// <summary>
    /// A brace opens an array initializer or a lambda body when "=", "]", ",", "(", "return" or
    /// "->" stands before it.
    /// </summary>
    private static bool IsInlineBrace(string before)
    {
        string code = before.TrimEnd();
        return code.EndsWith("=") || code.EndsWith("]") || code.EndsWith(",") || code.EndsWith("(") || code.EndsWith("->")
            || code.EndsWith("return") || code.EndsWith("{");
    }

    private static void Flush(StringBuilder current, string indentation, List<string> lines)
    {
        string text = current.ToString().Trim();
        if (text.Length > 0)
            lines.Add(indentation + text);
        current.Clear();
    }
}

/// <summary>
/// The rewrite of Java constructs that the passes have no line form for before they run.
/// </summary>
internal static class JavaCode
{
    /// <summary>
    /// A static initializer block ("static" then "{") becomes the method
    /// "static void _static_initializer()", which the main pass calls after the class.
    /// </summary>
    public static string PreJavaConversionStatic(string code)
    {
        var lines = new List<string>(TextUtilities.ConvertToLinesArray(code));
        for (int i = 0; i < lines.Count; i++)
        {
            if (lines[i].Trim() == "static")
            {
                int next = CodeAnalysis.NextNonBlankLine(lines, i + 1);
                if (next > -1 && lines[next].Trim() == "{")
                    lines[i] = TextUtilities.GetIndentation(lines[i]) + "static void _static_initializer()";
            }
        }
        return string.Join("\r\n", lines);
    }
}

/// <summary>
/// Looks at the whole source before the passes run.
/// </summary>
internal static class CodeCompare
{
    /// <summary>
    /// Whether the source declares a type at its top level; a snippet without one is a list of
    /// statements and converts as the body of a method.
    /// </summary>
    public static bool HasTypeDeclarations(string code)
    {
        int depth = 0;
        foreach (string line in TextUtilities.ConvertToLinesArray(code))
        {
            string text = line.Trim();
            if (text == "{") depth++;
            else if (text == "}") depth--;
            else if (depth == 0 && text.Length > 0 && !text.StartsWith(Comments.LineCommentToken) && !text.StartsWith("@")
                && JavaSyntax.IsTypeDeclaration(JavaSyntax.ClassifyLine(text, true, "")))
                return true;
        }
        return false;
    }
}
