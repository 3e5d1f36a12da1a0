using System;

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

    /// <summary>
    /// Primitive types and their wrappers hold values, not references.
    /// </summary>
    public static bool IsValueType(string typeName)
    {
        return UnboxedType(typeName).Length > 0;
    }

    /// <summary>
    /// The primitive type of a wrapper type ("Integer" gives "int"); a primitive type gives
    /// itself, any other type "".
    /// </summary>
    public static string UnboxedType(string typeName)
    {
        switch (typeName.StartsWith("java.lang.") ? typeName.Substring("java.lang.".Length) : typeName)
        {
            case "Integer": case "int": return "int";
            case "Long": case "long": return "long";
            case "Short": case "short": return "short";
            case "Byte": case "byte": return "byte";
            case "Double": case "double": return "double";
            case "Float": case "float": return "float";
            case "Boolean": case "boolean": return "boolean";
            case "Character": case "char": return "char";
            default: return "";
        }
    }

    /// <summary>
    /// Reads the Java format specifier "%[index$][flags][width][.precision]conversion" that
    /// starts at index; endIndex gets the index of its conversion character.
    /// </summary>
    public static void ParseFormatSpecifier(ref string text, int index, int placeholderIndex, out int endIndex, out bool isLeftJustified, out int explicitArgIndex, out string minimumWidth, out string precision, out bool zeroPad, out char typeSpecifier)
    {
        isLeftJustified = zeroPad = false;
        explicitArgIndex = placeholderIndex;
        minimumWidth = precision = "";
        typeSpecifier = '\0';
        int i = index + 1;
        int digitsEnd = i;
        while (digitsEnd < text.Length && char.IsDigit(text[digitsEnd]))
            digitsEnd++;
        if (digitsEnd > i && digitsEnd < text.Length && text[digitsEnd] == '$')
        {
            explicitArgIndex = int.Parse(text.Substring(i, digitsEnd - i));
            i = digitsEnd + 1;
        }
        while (i < text.Length && "-#+ 0,(".IndexOf(text[i]) > -1)
        {
            if (text[i] == '-') isLeftJustified = true;
            else if (text[i] == '0') zeroPad = true;
            i++;
        }
        int widthStart = i;
        while (i < text.Length && char.IsDigit(text[i]))
            i++;
        minimumWidth = text.Substring(widthStart, i - widthStart);
        if (i < text.Length && text[i] == '.')
        {
            int precisionStart = ++i;
            while (i < text.Length && char.IsDigit(text[i]))
                i++;
            precision = text.Substring(precisionStart, i - precisionStart);
        }
        endIndex = Math.Min(i, text.Length - 1);
        if (i < text.Length && char.IsLetter(text[i]))
            typeSpecifier = text[i];
        else
            endIndex = i - 1;
    }
}
