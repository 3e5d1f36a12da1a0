using System.Collections.Generic;

/// <summary>
/// Reads type texts and statements of the source lines.
/// </summary>
internal static class CodeAnalysis
{
    /// <summary>
    /// The index of the first line at or after index that is not blank, or -1.
    /// </summary>
    public static int NextNonBlankLine(IList<string> lines, int index)
    {
        for (int i = System.Math.Max(0, index); i < lines.Count; i++)
        {
            if (lines[i].Trim().Length > 0 && lines[i] != "ignore")
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Splits "Map&lt;K, V&gt;[]" into "Map", "K, V" and "[]".
    /// </summary>
    public static void SplitType(string typeText, out string typeName, out string typeArguments, out string arraySuffix)
    {
        string text = typeText.Trim();
        arraySuffix = "";
        while (text.EndsWith("[]"))
        {
            arraySuffix += "[]";
            text = text.Substring(0, text.Length - 2).TrimEnd();
        }
        if (text.EndsWith("..."))
        {
            arraySuffix += "[]";
            text = text.Substring(0, text.Length - 3).TrimEnd();
        }
        SplitNameAndArguments(text, out typeName, out typeArguments);
    }

    /// <summary>
    /// Splits "List&lt;String&gt;" into "List" and "String".
    /// </summary>
    public static void SplitNameAndArguments(string text, out string name, out string typeArguments)
    {
        text = text.Trim();
        int open = text.IndexOf('<');
        if (open < 0)
        {
            name = text;
            typeArguments = "";
            return;
        }
        name = text.Substring(0, open).Trim();
        typeArguments = Brackets.TextBetween(text, open).Trim();
    }

    /// <summary>
    /// The package-qualified form of a type name declared in the package being converted.
    /// </summary>
    public static string QualifyName(string name)
    {
        string package = ConversionContext.Current.PackageName;
        return package.Length == 0 || name.Contains(".") ? name : package + "." + name;
    }

    /// <summary>
    /// A statement that declares local variables: "int i = 0;", "final List&lt;T&gt; a, b;".
    /// </summary>
    public static bool IsLocalDeclaration(string line)
    {
        string rest = JavaSyntax.RemoveModifiers(line, out List<string> modifiers);
        if (TextUtilities.StartsWithAt(rest, 0, "var", false, false, true))
            return rest.IndexOf('=') > -1;
        return JavaSyntax.IsDeclaration(rest);
    }

    /// <summary>
    /// Splits a declaration without modifiers, "Map&lt;K, V&gt;[] a = x", into its type name,
    /// type arguments, array suffix and the rest after the type.
    /// </summary>
    public static void SplitDeclaration(string declaration, out string typeName, out string typeArguments, out string arraySuffix, out string rest)
    {
        string text = declaration.Trim();
        int end = 0;
        while (end < text.Length && (TextUtilities.IsIdentifierChar(text[end]) || text[end] == '.'))
            end++;
        while (end < text.Length && text[end] == ' ' && end + 1 < text.Length && text[end + 1] == '<')
            end++;
        if (end < text.Length && text[end] == '<')
        {
            int close = Brackets.FindClosing(text, end);
            end = close < 0 ? text.Length : close + 1;
        }
        int suffixEnd = end;
        while (suffixEnd < text.Length && (text[suffixEnd] == '[' || text[suffixEnd] == ']' || text[suffixEnd] == ' ' || text[suffixEnd] == '.'))
        {
            if (text[suffixEnd] == ' ' && suffixEnd + 1 < text.Length && text[suffixEnd + 1] != '[' && text[suffixEnd + 1] != '.')
                break;
            suffixEnd++;
        }
        SplitType(text.Substring(0, suffixEnd), out typeName, out typeArguments, out arraySuffix);
        rest = text.Substring(suffixEnd).Trim();
    }
}
