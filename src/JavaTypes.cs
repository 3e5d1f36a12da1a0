/// <summary>
/// Facts about Java types that the declarations need.
/// </summary>
internal static class JavaTypes
{
    public static bool IsIntegerType(string typeName)
    {
        switch (typeName)
        {
            case "int": case "Integer": case "long": case "Long": case "short": case "Short": case "byte": case "Byte":
            case "java.lang.Integer": case "java.lang.Long": case "java.lang.Short": case "java.lang.Byte": case "BigInteger":
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Reads the type of "new Type&lt;Args&gt;(...)" or "new Type[n]".
    /// </summary>
    public static bool TryParseNewExpression(string expression, out string typeName, out string typeArguments, out string arraySuffix, bool allowArrayInitializer, bool allowAnonymousClass)
    {
        typeName = typeArguments = arraySuffix = "";
        string text = expression.Trim();
        if (!TextUtilities.StartsWithAt(text, 0, "new", false, false, true))
            return false;
        text = text.Substring(3).Trim();
        int paren = TextUtilities.IndexOfCode(text, '(', 0);
        int bracket = TextUtilities.IndexOfCode(text, '[', 0);
        int end = paren < 0 ? bracket : bracket < 0 ? paren : System.Math.Min(paren, bracket);
        if (end < 0)
            return false;
        CodeAnalysis.SplitNameAndArguments(text.Substring(0, end), out typeName, out typeArguments);
        if (end == bracket)
        {
            int after = Brackets.FindEndOfArrayBrackets(text, bracket);
            foreach (char c in text.Substring(bracket, after - bracket))
            {
                if (c == '[')
                    arraySuffix += "[]";
            }
        }
        return typeName.Length > 0;
    }
}
