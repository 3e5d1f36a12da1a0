using System.Collections.Generic;

/// <summary>
/// What the type hints of the converted code need to know: the type parameters that classes
/// and their bases declare, which become TypeVars.
/// </summary>
internal static class TypeHints
{
    private static readonly List<string> _typeVariables = new List<string>();

    public static IEnumerable<string> TypeVariables => _typeVariables;

    public static void Reset()
    {
        _typeVariables.Clear();
    }

    /// <summary>
    /// Records the type parameters ("T, U") that a class or its base declares.
    /// </summary>
    public static void RecordTypeParameters(string typeName, string typeParameters)
    {
        foreach (string parameter in TextUtilities.SplitOutsideBrackets(GenericHelper.WithoutBrackets(typeParameters), ',', false))
        {
            string name = Identifiers.GetIdentifierAt(parameter, 0);
            if (name.Length > 0 && name.Length <= 2 && char.IsUpper(name[0]) && !_typeVariables.Contains(name))
                _typeVariables.Add(name);
        }
    }

    /// <summary>
    /// Records the type parameters of implemented interfaces, as "Comparable&lt;T&gt;".
    /// </summary>
    public static void RecordInterfaces(List<string> interfaces)
    {
        foreach (string name in interfaces)
        {
            CodeAnalysis.SplitNameAndArguments(name, out string interfaceName, out string typeArguments);
            RecordTypeParameters(interfaceName, typeArguments);
        }
    }

    /// <summary>
    /// The Python type hint of a Java type: int, float, bool, str, list[...], dict[...], set[...],
    /// a type parameter, or the quoted name of a class. A reference type can be None, so it is
    /// Optional[...], at the outer level only when that option is on.
    /// </summary>
    public static string GetTypeHint(string typeName, string typeArguments, string arraySuffix, JavaToPythonPasses.ConversionState state, bool isNested)
    {
        string hint;
        bool isReference = true;
        string[] arguments = TextUtilities.SplitOutsideBrackets(GenericHelper.WithoutBrackets(typeArguments), ',', false);
        if (arraySuffix.Length >= 2)
            hint = "list[" + GetTypeHint(typeName, typeArguments, arraySuffix.Substring(2), state, true) + "]";
        else
        {
            switch (JavaTypes.GetBasicType(typeName))
            {
                case PrimitiveType.Boolean: hint = "bool"; break;
                case PrimitiveType.Char: case PrimitiveType.String: hint = "str"; break;
                case PrimitiveType.Double: case PrimitiveType.Float: case PrimitiveType.Decimal: hint = "float"; break;
                case PrimitiveType.Object: hint = "object"; break;
                case PrimitiveType.None: hint = ""; break;
                default: hint = "int"; break;
            }
            isReference = hint.Length == 0 || JavaTypes.IsBoxedType(typeName) || typeName == "String" || typeName == "Object";
            if (hint.Length == 0)
            {
                string name = CodeAnalysis.RemoveTypeArguments(typeName);
                if (JavaTypes.IsCollectionType(name))
                    hint = "list[" + ArgumentHint(arguments, 0, state) + "]";
                else if (JavaTypes.IsSetType(name))
                    hint = "set[" + ArgumentHint(arguments, 0, state) + "]";
                else if (JavaTypes.IsMapType(name))
                    hint = "dict[" + ArgumentHint(arguments, 0, state) + ", " + ArgumentHint(arguments, 1, state) + "]";
                else if (state.GenericTypeParameters.Contains(name) || _typeVariables.Contains(name))
                {
                    hint = name;
                    RecordTypeParameters(name, name);
                }
                else
                    hint = "'" + name.Substring(name.LastIndexOf('.') + 1) + "'";
            }
        }
        if (isReference && (!isNested || !Options.PythonTargetOptions.LimitOptionalTypeHintsToOuterLevel))
        {
            state.RequiredImports.AddTyping();
            hint = "Optional[" + hint + "]";
        }
        return hint;
    }

    private static string ArgumentHint(string[] arguments, int index, JavaToPythonPasses.ConversionState state)
    {
        if (index >= arguments.Length || arguments[index].Trim() == "?")
            return "object";
        string typeName, typeArguments, arraySuffix;
        CodeAnalysis.SplitType(arguments[index].Replace("? extends ", "").Replace("? super ", ""), out typeName, out typeArguments, out arraySuffix);
        return GetTypeHint(typeName, typeArguments, arraySuffix, state, true);
    }
}
