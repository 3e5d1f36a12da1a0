/// <summary>
/// Javadoc comments, once they are line comments: the leading '*' of each line goes, and the
/// block tags take the form that Python docstrings use (":param x:", ":return:", ":raises E:").
/// </summary>
internal static class DocComments
{
    /// <summary>
    /// Converts the comment line at index. A line that starts a doc comment ("//*") sets
    /// inDocComment, and the comment lines after it are converted until a line that is not a
    /// doc comment line.
    /// </summary>
    public static void Convert(string line, System.Collections.Generic.List<string> lines, int index, ref int currentIndex, ref bool inDocComment)
    {
        string indentation = TextUtilities.GetIndentation(line);
        string text = line.TrimStart().Substring(Comments.LineComment.Length);
        if (text.StartsWith("*") && !text.StartsWith("**"))
            inDocComment = true;
        else if (text.StartsWith("**"))
        {
            inDocComment = true;
            text = text.Substring(1);
        }
        else if (!inDocComment)
            return;
        text = text.TrimStart().TrimStart('*').TrimStart();
        if (text.StartsWith("@param "))
        {
            string rest = text.Substring("@param ".Length).Trim();
            string name = Identifiers.GetIdentifierAt(rest, 0);
            text = ":param " + name + ":" + rest.Substring(name.Length);
        }
        else if (text.StartsWith("@return"))
            text = ":return:" + text.Substring("@return".Length);
        else if (text.StartsWith("@throws ") || text.StartsWith("@exception "))
        {
            string rest = text.Substring(text.IndexOf(' ') + 1).Trim();
            string name = Identifiers.GetIdentifierAt(rest, 0);
            text = ":raises " + name + ":" + rest.Substring(name.Length);
        }
        text = System.Text.RegularExpressions.Regex.Replace(text, @"\{@(?:code|literal) ([^}]*)\}", "``$1``");
        text = System.Text.RegularExpressions.Regex.Replace(text, @"\{@(?:link|linkplain) ([^} ]*)[^}]*\}", "$1");
        lines[index] = indentation + Comments.LineComment + " " + text.TrimEnd();
        currentIndex = index;
    }
}
