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
    /// Splits "Map&lt;K, V&gt;[]" into "Map", "&lt;K, V&gt;" and "[]".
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
    /// Splits "List&lt;String&gt;" into "List" and "&lt;String&gt;".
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
        typeArguments = text.Substring(open).Trim();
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

    /// <summary>
    /// "Map" of "Map&lt;K, V&gt;".
    /// </summary>
    public static string RemoveTypeArguments(string typeName)
    {
        int open = typeName.IndexOf('<');
        return open < 0 ? typeName.Trim() : typeName.Substring(0, open).Trim();
    }

    /// <summary>
    /// Reads "&lt;T&gt; List&lt;T&gt; name(...)" (modifiers removed): the method's type
    /// parameters, its return type and the return type's arguments.
    /// </summary>
    public static void ParseReturnType(string declaration, out string typeParameters, out string returnType, out string returnTypeArguments)
    {
        string text = declaration.Trim();
        typeParameters = "";
        if (text.StartsWith("<"))
        {
            int close = Brackets.FindClosing(text, 0);
            if (close > 0)
            {
                typeParameters = text.Substring(0, close + 1);
                text = text.Substring(close + 1).Trim();
            }
        }
        string typeName, arraySuffix, rest;
        SplitDeclaration(text, out typeName, out returnTypeArguments, out arraySuffix, out rest);
        returnType = typeName + arraySuffix;
    }

    /// <summary>
    /// Reads a cast "(Type) operand" whose '(' is at index. A cast to a number type becomes a
    /// conversion call ("int(x)"); any other cast is dropped, as Python needs none. castEnd is
    /// the end of the operand in the rewritten line.
    /// </summary>
    public static bool TryParseCast(ref string line, int index, out int castEnd, out string castType, out string castOperand)
    {
        castEnd = -1;
        castType = castOperand = "";
        int close = Brackets.FindClosing(line, index);
        if (close < 0)
            return false;
        string type = line.Substring(index + 1, close - index - 1).Trim();
        string name, arguments, suffix;
        if (!JavaTypes.TryParseTypeName(type, out name, out suffix, out arguments, false, false) || !(char.IsUpper(name[name.LastIndexOf('.') + 1]) || JavaTypes.GetBasicType(name) != PrimitiveType.None))
            return false;
        string operand = Expressions.GetExpressionAfter(line, close, OperatorPrecedence.UnaryOps);
        char first = operand.Length == 0 ? '\0' : operand[0];
        if (operand.Length == 0 || !(TextUtilities.IsIdentifierChar(first) || first == '(' || first == '"' || first == '\''))
            return false;
        castType = type;
        castOperand = Expressions.OperandAfter(line, close, OperatorPrecedence.UnaryOps);
        int operandStart = line.IndexOf(castOperand, close + 1, System.StringComparison.Ordinal);
        string converted;
        switch (JavaTypes.UnboxedType(name))
        {
            case "int": case "long": case "short": case "byte": converted = "int(" + castOperand + ")"; break;
            case "double": case "float": converted = "float(" + castOperand + ")"; break;
            case "char": converted = "chr(" + castOperand + ")"; break;
            default: converted = castOperand; break;
        }
        line = line.Substring(0, index) + converted + line.Substring(operandStart + castOperand.Length);
        castEnd = index + converted.Length;
        return true;
    }

    /// <summary>
    /// Takes carriage returns and trailing blanks off the lines.
    /// </summary>
    public static void PrepareLines(List<string> lines)
    {
        for (int i = 0; i < lines.Count; i++)
            lines[i] = lines[i].TrimEnd('\r', ' ', '\t');
    }

    /// <summary>
    /// An "else:" whose block is one if-chain becomes "elif": the "else:" line is consumed (true),
    /// the "if" line after it becomes "elif" at its place, and the chain moves out one level.
    /// </summary>
    public static bool MergeElseIf(string line, List<string> lines, ref int index, string comment)
    {
        if (line.Trim() != "else:" || comment.Length > 0)
            return false;
        string indentation = TextUtilities.GetIndentation(line);
        int next = NextNonBlankLine(lines, index + 1);
        if (next < 0 || !lines[next].TrimStart().StartsWith("if ") || !lines[next].TrimEnd().EndsWith(":"))
            return false;
        string inner = TextUtilities.GetIndentation(lines[next]);
        if (inner.Length <= indentation.Length || !inner.StartsWith(indentation))
            return false;
        int end = next + 1;
        while (end < lines.Count && (lines[end].Trim().Length == 0 || TextUtilities.GetIndentation(lines[end]).Length > indentation.Length))
        {
            string code = lines[end].Trim();
            if (code.Length > 0 && TextUtilities.GetIndentation(lines[end]) == inner && !code.StartsWith("elif ") && code != "else:" && !code.StartsWith("#"))
                return false;
            end++;
        }
        int unit = inner.Length - indentation.Length;
        for (int n = next; n < end; n++)
        {
            if (lines[n].Trim().Length > 0 && lines[n].Length >= unit)
                lines[n] = lines[n].Substring(unit);
        }
        lines[next] = indentation + "el" + lines[next].TrimStart();
        return true;
    }

    /// <summary>
    /// "x.length()" and the array field "x.length" left after the typed conversions become
    /// "len(x)", unless the code declares length() for x.
    /// </summary>
    public static void ConvertLengthCalls(ref string line)
    {
        int index = -1;
        while ((index = TextUtilities.IndexOfCode(line, ".length", index + 1, true, true)) > -1)
        {
            int end = index + ".length".Length;
            if (end < line.Length && TextUtilities.IsIdentifierChar(line[end]))
                continue;
            bool isCall = TextUtilities.StartsWithAt(line, end, "()", false, true, true);
            string target = Expressions.IdentifierBefore(line, index + 1);
            if (target.Length == 0 || (!isCall && TextUtilities.NextNonSpaceChar(line, end) == '(') || (isCall && TargetData.Instance.FindMethod(target + ".length()", true) != null))
                continue;
            int start = index - target.Length;
            string replacement = "len(" + target + ")";
            line = line.Substring(0, start) + replacement + line.Substring(end + (isCall ? 2 : 0));
            index = start + replacement.Length - 1;
        }
    }
}
