using System.Collections.Generic;

/// <summary>
/// Finds where statements end, whether a name is used later, and comments out code that cannot
/// be converted.
/// </summary>
internal static class StatementReader
{
    /// <summary>
    /// Whether the statement on this line is complete on it: it ends with ';', '{' or '}', or a
    /// brace line follows.
    /// </summary>
    public static bool IsCompleteStatement(string line, List<string> lines, int index)
    {
        return IsCompleteStatement(line, lines, index, out int _);
    }

    public static bool IsCompleteStatement(string line, List<string> lines, int index, out int statementEnd)
    {
        statementEnd = index;
        string code = line.Trim();
        if (code.EndsWith(";") || code.EndsWith("{") || code.EndsWith("}") || code.EndsWith(":"))
            return true;
        int next = CodeAnalysis.NextNonBlankLine(lines, index + 1);
        if (next > -1 && lines[next].Trim().StartsWith("{"))
            return true;
        int depth = 0;
        foreach (char c in code)
        {
            if (c == '(') depth++;
            else if (c == ')') depth--;
        }
        if (depth == 0 && code.Length > 0)
            return true;
        for (int i = index + 1; i < lines.Count; i++)
        {
            string more = lines[i].Trim();
            if (more.EndsWith(";") || more.EndsWith("{"))
            {
                statementEnd = i;
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds the lines of the statement that starts at index, up to the one that ends it.
    /// </summary>
    public static void GetStatementLines(List<string> lines, int index, List<string> statementLines)
    {
        for (int i = index; i < lines.Count; i++)
        {
            statementLines.Add(lines[i]);
            string code = lines[i].Trim();
            if (code.EndsWith(";") || code.EndsWith("{") || code.EndsWith("}"))
                break;
        }
    }

    /// <summary>
    /// Comments out the statement or block that starts at index: the line itself and, for a
    /// block, every line up to the brace that closes it.
    /// </summary>
    public static void CommentOutBlock(ref string line, List<string> lines, int index)
    {
        line = Comments.CommentOut(line);
        CommentOutRestOfDeclaration(lines, index);
    }

    public static void CommentOutRestOfDeclaration(List<string> lines, int index)
    {
        int next = CodeAnalysis.NextNonBlankLine(lines, index + 1);
        int end = index;
        if (next > -1 && lines[next].Trim() == "{")
            end = JavaSyntax.FindClosingBraceLine(lines, next);
        else if (!Ordinal.EndsWith(lines[index], ';') && !Ordinal.EndsWith(lines[index], '}'))
        {
            for (end = index + 1; end < lines.Count && !Ordinal.EndsWith(lines[end], ';'); end++)
            {
            }
        }
        for (int i = index + 1; i <= end && i < lines.Count; i++)
        {
            if (lines[i].Trim().Length > 0)
                lines[i] = Comments.CommentOut(lines[i]);
        }
    }

    /// <summary>
    /// Whether the name is used, as a word outside literals, in the lines after start; usage gets
    /// the line of the first use.
    /// </summary>
    public static bool IsUsedLater(List<string> lines, string name, int start, bool stopAtBlockEnd, bool assignmentsOnly, out int usage, string exclude, bool matchCase)
    {
        int depth = 0;
        for (usage = start; usage < lines.Count; usage++)
        {
            string line = lines[usage];
            if (stopAtBlockEnd)
            {
                if (line.Trim() == "{") depth++;
                else if (line.Trim() == "}" && --depth < 0) break;
            }
            if (exclude.Length > 0 && line.Contains(exclude))
                continue;
            int index = TextUtilities.IndexOfWord(line, name, 0, true);
            if (index > -1 && (!assignmentsOnly || TextUtilities.NextNonSpaceChar(line, index + name.Length) == '='))
                return true;
        }
        usage = -1;
        return false;
    }
}
