using System.Collections.Generic;

/// <summary>
/// One switch being converted: its expression, and whether its case labels have begun. Without
/// match/case a switch becomes an if/elif/else chain on the expression.
/// </summary>
internal sealed class SwitchStatement
{
    public SwitchStatement(string line, List<string> lines, int index)
    {
        Expression = Brackets.InnerText(line, line.IndexOf('('));
        Indentation = TextUtilities.GetIndentation(line);
        int braceLine = CodeAnalysis.NextNonBlankLine(lines, index + 1);
        int endLine = JavaSyntax.FindClosingBraceLine(lines, braceLine);
        CanConvertToMatch = endLine > -1;
        for (int i = braceLine + 1; i < endLine && CanConvertToMatch; i++)
        {
            // A case that falls through into the next one has no match/case form.
            string code = lines[i].Trim();
            if ((TextUtilities.StartsWithAt(code, 0, "case", false, false, true) || code.StartsWith("default")) && i > braceLine + 1)
            {
                int previous = i - 1;
                while (previous > braceLine && lines[previous].Trim().Length == 0)
                    previous--;
                string before = lines[previous].Trim();
                if (!(before.StartsWith("break") || before.StartsWith("return") || before.StartsWith("throw") || before.StartsWith("continue") || before == "}" || before.EndsWith(":")))
                    CanConvertToMatch = false;
            }
        }
    }

    public string Expression { get; }
    public string Indentation { get; }

    /// <summary>
    /// Every case ends in break, return, throw or continue, so the switch can become match/case.
    /// </summary>
    public bool CanConvertToMatch { get; }

    /// <summary>
    /// Set once the first case label has become "if"; later labels become "elif".
    /// </summary>
    public bool FirstCaseWritten { get; set; }

    /// <summary>
    /// Labels of cases without a body of their own, waiting for the next label.
    /// </summary>
    public List<string> PendingLabels { get; } = new List<string>();
}
