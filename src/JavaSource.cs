using System;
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
        var splitter = new LineSplitter();
        foreach (string line in BlockCommentsToLineComments(source.Replace("\t", PyFormatting.Indent)))
            splitter.SplitLine(line, lines);
        splitter.Finish(lines);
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
    /// Splits source lines at statement ends and block braces. A statement whose brackets,
    /// initializer braces or lambda body are still open at the end of a line continues on the
    /// next one and is joined into one line; braces of array initializers and lambda bodies stay
    /// in the statement, and "} while (...);" stays whole.
    /// </summary>
    private sealed class LineSplitter
    {
        private readonly StringBuilder _current = new StringBuilder();
        private string _indentation = "";
        private int _parens, _inlineBraces;

        public void SplitLine(string line, List<string> lines)
        {
            string code = line.Trim();
            bool continuing = _current.Length > 0;
            if (!continuing)
                _indentation = TextUtilities.GetIndentation(line);
            if (code.Length == 0 || code.StartsWith(Comments.LineCommentToken))
            {
                if (!continuing)
                    lines.Add(line);
                return;
            }
            if (continuing)
                _current.Append(' ');
            byte[] map = TextUtilities.CodeMap(code);
            for (int i = 0; i < code.Length; i++)
            {
                char c = code[i];
                if (map[i] == 2)
                {
                    // A trailing line comment stays with the statement before it.
                    string comment = code.Substring(i);
                    if (_current.ToString().Trim().Length > 0)
                    {
                        if (_parens == 0 && _inlineBraces == 0)
                            _current.Append(' ').Append(comment);
                    }
                    else if (lines.Count > 0 && lines[lines.Count - 1].Trim() != "{" && lines[lines.Count - 1].Trim() != "}")
                        lines[lines.Count - 1] += " " + comment;
                    else
                        lines.Add(_indentation + comment);
                    break;
                }
                if (map[i] == 1)
                {
                    _current.Append(c);
                    continue;
                }
                if (c == '(' || c == '[') _parens++;
                else if (c == ')' || c == ']') _parens--;
                if (c == '{' && _parens == 0)
                {
                    if (_inlineBraces > 0 || IsInlineBrace(_current.ToString()))
                    {
                        _inlineBraces++;
                        _current.Append(c);
                        continue;
                    }
                    Flush(lines);
                    lines.Add(_indentation + "{");
                    continue;
                }
                if (c == '}' && _parens == 0)
                {
                    if (_inlineBraces > 0)
                    {
                        _inlineBraces--;
                        _current.Append(c);
                        continue;
                    }
                    Flush(lines);
                    string after = code.Substring(i + 1).TrimStart();
                    if (TextUtilities.StartsWithAt(after, 0, "while", false, false, true))
                    {
                        _current.Append('}');
                        continue;
                    }
                    if (after.StartsWith(";") || after.StartsWith(")") || after.StartsWith(","))
                    {
                        _current.Append('}');
                        continue;
                    }
                    lines.Add(_indentation + "}");
                    continue;
                }
                _current.Append(c);
                if (c == ';' && _parens == 0 && _inlineBraces == 0)
                    Flush(lines);
                else if (_parens == 0 && _inlineBraces == 0 && EndsControlHeader(_current.ToString(), c, code.Substring(i + 1)))
                    Flush(lines);
            }
            if (_parens <= 0 && _inlineBraces <= 0 && !EndsOpen(_current.ToString()))
                Flush(lines);
        }

        /// <summary>
        /// A line that ends in an operator, '=', ',' or "->" continues on the next one.
        /// </summary>
        private static bool EndsOpen(string text)
        {
            string code = text.TrimEnd();
            if (code.Length == 0)
                return false;
            char last = code[code.Length - 1];
            return "=+-*/%&|^,.?:<".IndexOf(last) > -1 && !code.EndsWith("++") && !code.EndsWith("--")
                && !(last == ':' && (TextUtilities.StartsWithAt(code, 0, "case", false, false, true) || code == "default:" || Identifiers.IsIdentifier(code.TrimEnd(':'))));
        }

        /// <summary>
        /// A brace opens an array initializer or a lambda body when "=", "]", ",", "(", "return"
        /// or "->" stands before it.
        /// </summary>
        private static bool IsInlineBrace(string before)
        {
            string code = before.TrimEnd();
            return code.EndsWith("=") || code.EndsWith("]") || code.EndsWith(",") || code.EndsWith("(") || code.EndsWith("->")
                || code.EndsWith("return") || code.EndsWith("{");
        }

        /// <summary>
        /// A control header ("if (c)", "for (...)", "while (c)", "else", "do") followed on the same
        /// line by its one-statement body ends its own line; the body goes on the next.
        /// </summary>
        private static bool EndsControlHeader(string current, char last, string after)
        {
            string rest = after.TrimStart();
            if (rest.Length == 0 || rest.StartsWith("{") || rest.StartsWith(";") || rest.StartsWith(Comments.LineCommentToken))
                return false;
            string code = current.Trim();
            if (last == ')')
            {
                foreach (string keyword in new[] { "if", "for", "while", "else if", "catch", "switch", "synchronized" })
                {
                    if (code.StartsWith(keyword) && TextUtilities.StartsWithAt(code, 0, keyword, false, false, true))
                    {
                        int open = code.IndexOf('(');
                        return open > -1 && Brackets.FindClosing(code, open) == code.Length - 1;
                    }
                }
                return false;
            }
            return (code == "else" || code == "do" || code == "try" || code == "finally") && char.IsWhiteSpace(after.Length > 0 ? after[0] : 'x') && !TextUtilities.StartsWithAt(rest, 0, "if", false, false, true);
        }

        public void Finish(List<string> lines)
        {
            Flush(lines);
        }

        private void Flush(List<string> lines)
        {
            string text = _current.ToString().Trim();
            if (text.Length > 0)
                lines.Add(_indentation + text);
            _current.Clear();
            _parens = Math.Max(0, _parens);
        }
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
