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
            int after = System.Math.Max(bracket, Brackets.FindEndOfArrayBrackets(text, bracket) + 1);
            foreach (char c in text.Substring(bracket, after - bracket))
            {
                if (c == '[')
                    arraySuffix += "[]";
            }
        }
        return typeName.Length > 0;
    }

    /// <summary>
    /// Primitive types, their wrappers and String are values: equal values are equal objects.
    /// </summary>
    public static bool IsValueType(string typeName)
    {
        return UnboxedType(typeName).Length > 0 || typeName == "String" || typeName == "java.lang.String";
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

    private static string WithoutPackage(string typeName, string package)
    {
        return typeName.StartsWith(package + ".") ? typeName.Substring(package.Length + 1) : typeName;
    }

    /// <summary>
    /// The basic type that a primitive, wrapper, String, Date or Object type stands for; None for
    /// any other type.
    /// </summary>
    public static PrimitiveType GetBasicType(string typeName)
    {
        switch (UnboxedType(typeName))
        {
            case "int": return PrimitiveType.Int;
            case "long": return PrimitiveType.Long;
            case "short": return PrimitiveType.Short;
            case "byte": return PrimitiveType.Byte;
            case "double": return PrimitiveType.Double;
            case "float": return PrimitiveType.Float;
            case "boolean": return PrimitiveType.Boolean;
            case "char": return PrimitiveType.Char;
        }
        switch (WithoutPackage(WithoutPackage(WithoutPackage(typeName, "java.lang"), "java.util"), "java.math"))
        {
            case "String": return PrimitiveType.String;
            case "Object": return PrimitiveType.Object;
            case "Date": return PrimitiveType.Date;
            case "BigDecimal": return PrimitiveType.Decimal;
            case "BigInteger": return PrimitiveType.Long;
            default: return PrimitiveType.None;
        }
    }

    public static bool IsNumeric(PrimitiveType type)
    {
        switch (type)
        {
            case PrimitiveType.Int: case PrimitiveType.Long: case PrimitiveType.Short: case PrimitiveType.Byte: case PrimitiveType.SByte:
            case PrimitiveType.Double: case PrimitiveType.Float: case PrimitiveType.Decimal:
            case PrimitiveType.UnsignedInt: case PrimitiveType.UnsignedLong: case PrimitiveType.UnsignedShort:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// The basic types that hold a value: the numbers, char and boolean.
    /// </summary>
    public static bool IsPrimitive(PrimitiveType type)
    {
        return IsNumeric(type) || type == PrimitiveType.Char || type == PrimitiveType.Boolean;
    }

    /// <summary>
    /// Whether the value is arithmetic on numbers alone, as "65" or "'a' + 1" is not.
    /// </summary>
    public static bool IsNumericExpression(string value)
    {
        string text = value.Trim();
        bool hasDigit = false;
        foreach (char c in text)
        {
            if (char.IsDigit(c))
                hasDigit = true;
            else if ("+-*/%() xXabcdefABCDEFlL_.".IndexOf(c) < 0)
                return false;
        }
        return hasDigit && char.IsDigit(text.TrimStart('(', '-', '+')[0]);
    }

    /// <summary>
    /// A wrapper type of a primitive: Integer, Character ...
    /// </summary>
    public static bool IsBoxedType(string typeName)
    {
        return UnboxedType(typeName).Length > 0 && UnboxedType(typeName) != WithoutPackage(typeName, "java.lang");
    }

    /// <summary>
    /// The list and queue types of the Java collections.
    /// </summary>
    public static bool IsCollectionType(string typeName)
    {
        switch (WithoutPackage(typeName, "java.util"))
        {
            case "List": case "ArrayList": case "LinkedList": case "Vector": case "Stack": case "Queue": case "Deque": case "ArrayDeque": case "PriorityQueue":
                return true;
            default:
                return false;
        }
    }

    public static bool IsSetType(string typeName)
    {
        switch (WithoutPackage(typeName, "java.util"))
        {
            case "Set": case "HashSet": case "TreeSet": case "LinkedHashSet": case "SortedSet":
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Reads a type as written, "Map&lt;K, V&gt;[]": its name, array suffix and type arguments.
    /// False when the text is not a type name.
    /// </summary>
    public static bool TryParseTypeName(string text, out string typeName, out string arraySuffix, out string typeArguments, bool allowWildcards, bool allowVarArgs)
    {
        CodeAnalysis.SplitType(text.Trim(), out typeName, out typeArguments, out arraySuffix);
        if (typeName.Length == 0 || !char.IsLetter(typeName[0]) && typeName[0] != '_')
            return false;
        foreach (char c in typeName)
        {
            if (!TextUtilities.IsIdentifierChar(c) && c != '.')
                return false;
        }
        return true;
    }

    /// <summary>
    /// Whether two type names name the same type: equal, or one the qualified form of the other.
    /// </summary>
    public static bool IsSameType(string first, string second)
    {
        return first == second || first.EndsWith("." + second) || second.EndsWith("." + first);
    }

    /// <summary>
    /// The type that encloses a nested type: "Outer" of "Outer.Inner"; "" for a top-level type.
    /// </summary>
    public static string GetParentTypeName(string typeName, int level)
    {
        string name = typeName;
        for (int n = 0; n <= level; n++)
        {
            int dot = name.LastIndexOf('.');
            if (dot < 0)
                return "";
            name = name.Substring(0, dot);
        }
        return name;
    }

    /// <summary>
    /// The user's type replacement for the type, as the Type and Member Replacements dialog
    /// recorded it.
    /// </summary>
    public static bool TryMapType(string type, string generic, out string mappedType, out string mappedGeneric)
    {
        System.Collections.Generic.Dictionary<string, string> types;
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Dorbevo.MemberReplacement>> members;
        Dorbevo.TypeAndMemberReplacements.Load(out types, out members);
        string replacement;
        mappedType = type;
        mappedGeneric = generic;
        if (!types.TryGetValue(type, out replacement) || replacement.Trim().Length == 0)
            return false;
        string suffix;
        CodeAnalysis.SplitType(replacement.Trim(), out mappedType, out mappedGeneric, out suffix);
        if (mappedGeneric.Length == 0)
            mappedGeneric = generic;
        return true;
    }

    /// <summary>
    /// Removes a diamond "&lt;&gt;" left after a creation's type name.
    /// </summary>
    public static void RemoveDiamond(ref string value, bool skipLiterals)
    {
        value = TextUtilities.ReplaceCode(value, "<>", "", false, false, true);
    }

    /// <summary>
    /// The map types of the Java collections, with or without type arguments.
    /// </summary>
    public static bool IsMapType(string typeName)
    {
        switch (WithoutPackage(CodeAnalysis.RemoveTypeArguments(typeName), "java.util"))
        {
            case "Map": case "HashMap": case "TreeMap": case "LinkedHashMap": case "SortedMap": case "Hashtable": case "ConcurrentHashMap": case "java.util.concurrent.ConcurrentHashMap":
                return true;
            default:
                return false;
        }
    }
}
