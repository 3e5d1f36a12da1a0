using System.Collections.Generic;

/// <summary>
/// Recognises the headers of Java's control statements and gives them braces.
/// </summary>
internal static class ControlStatements
{
    public static bool IsIf(string line)
    {
        return TextUtilities.StartsWithAt(line, 0, "if", true, false, true);
    }

    public static bool IsElseIf(string line)
    {
        string code = line.Trim();
        return TextUtilities.StartsWithAt(code, 0, "else", false, false, true) && TextUtilities.StartsWithAt(code, 4, "if", true, false, true);
    }

    public static bool IsFor(string line)
    {
        return TextUtilities.StartsWithAt(line, 0, "for", true, false, true);
    }

    /// <summary>
    /// "while (c)" opens a loop; "} while (c);" ends a do-while.
    /// </summary>
    public static bool IsWhile(string line, out bool isWhileLoop, out bool isDoWhileEnd)
    {
        string code = line.Trim();
        isDoWhileEnd = code.StartsWith("}") && TextUtilities.StartsWithAt(code, 1, "while", true, false, true);
        isWhileLoop = !isDoWhileEnd && TextUtilities.StartsWithAt(code, 0, "while", false, false, true);
        return isWhileLoop || isDoWhileEnd;
    }

    /// <summary>
    /// The three parts of a counted for header.
    /// </summary>
    public static void SplitForHeader(string line, out string initializer, out string condition, out string updater)
    {
        string[] parts = TextUtilities.SplitOutsideBrackets(Brackets.TextBetween(line, line.IndexOf('(')), ';', true);
        initializer = parts.Length > 0 ? parts[0] : "";
        condition = parts.Length > 1 ? parts[1] : "";
        updater = parts.Length > 2 ? parts[2] : "";
    }

    /// <summary>
    /// A control header whose body is a single statement gets braces around that statement, so
    /// the passes see the same block shape as with a braced body.
    /// </summary>
    public static void EnsureBraces(List<string> lines, int index)
    {
        int next = CodeAnalysis.NextNonBlankLine(lines, index + 1);
        if (next < 0 || lines[next].Trim().StartsWith("{"))
            return;
        string indentation = TextUtilities.GetIndentation(lines[index]);
        int end = next;
        if (IsIf(lines[next]) || IsFor(lines[next]) || IsWhile(lines[next], out bool _, out bool _))
        {
            EnsureBraces(lines, next);
            end = JavaSyntax.FindClosingBraceLine(lines, CodeAnalysis.NextNonBlankLine(lines, next + 1));
            if (end < 0)
                return;
        }
        else
        {
            while (end < lines.Count - 1 && !Ordinal.EndsWith(lines[end], ';'))
                end++;
        }
        lines.Insert(end + 1, indentation + "}");
        lines.Insert(next, indentation + "{");
    }

    /// <summary>
    /// A class-level line that assigns through this ("this.x = 1;"), as in an initializer block.
    /// </summary>
    public static void CheckClassLevelAssignment(ref string line, out bool assignsToThis)
    {
        string code = line.Trim();
        assignsToThis = TextUtilities.StartsWithAt(code, 0, JavaKeywords.THIS_KEYWORD + ".", false, true, true) && Expressions.GetAssignmentAfter(code, code.IndexOf('.') + 1 + Identifiers.GetIdentifierAt(code, code.IndexOf('.') + 1).Length, out bool _).Length > 0;
    }
}
