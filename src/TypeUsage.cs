using System.Collections.Generic;

/// <summary>
/// The types that a snippet uses: a snippet has no imports, so the types that its declarations,
/// creations and casts name are recorded instead.
/// </summary>
internal static class TypeUsage
{
    private static readonly HashSet<string> _types = new HashSet<string>();

    public static IEnumerable<string> Types => _types;

    public static void Reset()
    {
        _types.Clear();
    }

    public static void Record(string typeName)
    {
        string name = CodeAnalysis.RemoveTypeArguments(typeName.Trim()).TrimEnd('[', ']', ' ');
        if (Identifiers.IsTypeName(name))
            _types.Add(name);
    }

    /// <summary>
    /// Records the type of a declaration line: "List&lt;String&gt; names = ...".
    /// </summary>
    public static void RecordDeclaration(string line)
    {
        string rest = JavaSyntax.RemoveModifiers(line, out List<string> _);
        if (!CodeAnalysis.IsLocalDeclaration(rest))
            return;
        string typeName, typeArguments, arraySuffix, declarators;
        CodeAnalysis.SplitDeclaration(rest, out typeName, out typeArguments, out arraySuffix, out declarators);
        Record(typeName);
        foreach (string argument in TextUtilities.SplitOutsideBrackets(GenericHelper.WithoutBrackets(typeArguments), ',', false))
            Record(argument);
    }

    /// <summary>
    /// Records the types that a statement creates ("new HashMap&lt;&gt;()") or calls static
    /// members of ("Collections.sort(x)").
    /// </summary>
    public static void RecordCreationsAndStaticCalls(string line)
    {
        byte[] map = TextUtilities.CodeMap(line);
        for (int i = 0; i < line.Length; i++)
        {
            if (map[i] != 0 || !char.IsUpper(line[i]) || (i > 0 && (TextUtilities.IsIdentifierChar(line[i - 1]) || line[i - 1] == '.')))
                continue;
            string name = Identifiers.GetIdentifierAt(line, i);
            int after = i + name.Length;
            if (TextUtilities.MatchesBefore(line, i - 1, JavaKeywords.NEW_KEYWORD, true, false, true) || (after < line.Length && line[after] == '.'))
                Record(name);
            i = after;
        }
    }
}
