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
}
