/// <summary>
/// Java line comments during the conversion; the final pass turns the token into '#'.
/// </summary>
internal static class Comments
{
    public const string LineComment = "//";

    /// <summary>
    /// The index of the line comment in code, or -1.
    /// </summary>
    public static int IndexOfLineComment(string line)
    {
        return TextUtilities.IndexOfCode(line, LineComment, 0, false, true);
    }

    /// <summary>
    /// Takes a trailing comment off the line: comment gets the text after the token, and the
    /// line keeps the code before it.
    /// </summary>
    public static void SplitTrailingComment(ref string line, out string comment)
    {
        comment = "";
        int index = TextUtilities.IndexOfCode(line, LineComment, 0, false, true);
        if (index < 0 || line.Substring(0, index).Trim().Length == 0)
            return;
        comment = line.Substring(index + LineComment.Length);
        line = line.Substring(0, index).TrimEnd();
    }

    /// <summary>
    /// The line as a comment, at its own indentation.
    /// </summary>
    public static string CommentOut(string line)
    {
        return TextUtilities.GetIndentation(line) + LineComment + line.TrimStart();
    }
}
