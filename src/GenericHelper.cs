using System.Collections.Generic;

/// <summary>
/// Reads Java type arguments and type parameter lists.
/// </summary>
internal static class GenericHelper
{
    /// <summary>
    /// The type argument at position (0 for the first) of "K, V", or "".
    /// </summary>
    public static string TypeArgumentAt(string typeArguments, int position)
    {
        string[] arguments = TextUtilities.SplitOutsideBrackets(WithoutBrackets(typeArguments), ',', false);
        return position < arguments.Length ? arguments[position] : "";
    }

    /// <summary>
    /// "K, V" of "&lt;K, V&gt;"; a list without the angle brackets stays as it is.
    /// </summary>
    public static string WithoutBrackets(string typeArguments)
    {
        string text = (typeArguments ?? "").Trim();
        return text.StartsWith("<") && Brackets.FindClosing(text, 0) == text.Length - 1 ? text.Substring(1, text.Length - 2).Trim() : text;
    }

    /// <summary>
    /// The element type of a collection's type arguments: the last argument, so the value type of
    /// a map.
    /// </summary>
    public static string GetElementDeclaration(string typeArguments)
    {
        int count = CountArguments(typeArguments);
        return count == 0 ? "" : TypeArgumentAt(typeArguments, count - 1);
    }

    public static string FirstTypeArgument(string typeArguments)
    {
        return TypeArgumentAt(typeArguments, 0);
    }

    /// <summary>
    /// The only type argument, or "" when there is not exactly one.
    /// </summary>
    public static string SingleTypeArgument(string typeArguments)
    {
        string[] arguments = TextUtilities.SplitOutsideBrackets(WithoutBrackets(typeArguments), ',', false);
        return arguments.Length == 1 ? arguments[0] : "";
    }

    public static int CountArguments(string typeArguments)
    {
        return TextUtilities.SplitOutsideBrackets(WithoutBrackets(typeArguments), ',', false).Length;
    }

    public static string JoinTypeParameters(List<string> typeParameters)
    {
        return typeParameters == null ? "" : string.Join(", ", typeParameters);
    }

    /// <summary>
    /// The type parameters of a type header, as T and U of "class Box&lt;T extends
    /// Comparable&lt;T&gt;, U&gt;", with the bounds of each.
    /// </summary>
    public static void ParseTypeParameters(string header, out List<string> typeParameters, out Dictionary<string, List<string>> bounds)
    {
        typeParameters = new List<string>();
        bounds = new Dictionary<string, List<string>>();
        string rest = JavaSyntax.RemoveModifiers(header, out List<string> _);
        string name = "";
        foreach (string keyword in new[] { "class", "interface", "record", "enum" })
        {
            if (TextUtilities.StartsWithAt(rest, 0, keyword, false, false, true))
            {
                name = Identifiers.GetIdentifierAt(rest, keyword.Length);
                rest = rest.Substring(rest.IndexOf(name, keyword.Length) + name.Length).TrimStart();
                break;
            }
        }
        if (name.Length == 0 || !rest.StartsWith("<"))
            return;
        foreach (string parameter in TextUtilities.SplitOutsideBrackets(Brackets.TextBetween(rest, 0), ',', false))
        {
            string parameterName = Identifiers.GetIdentifierAt(parameter, 0);
            typeParameters.Add(parameterName);
            var parameterBounds = new List<string>();
            int extends = TextUtilities.IndexOfWord(parameter, "extends", 0, true);
            if (extends > -1)
            {
                foreach (string bound in parameter.Substring(extends + "extends".Length).Split('&'))
                    parameterBounds.Add(bound.Trim());
            }
            bounds[parameterName] = parameterBounds;
        }
    }
}
