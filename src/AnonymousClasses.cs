using System.Collections.Generic;

/// <summary>
/// Anonymous inner classes: "new Base(args)" followed by a class body becomes a creation of a
/// named nested class, "BaseAnonymousInnerClass", whose declaration the pass writes after the
/// member that used it.
/// </summary>
internal static class AnonymousClasses
{
    /// <summary>
    /// The part of the name of a class made from an anonymous class.
    /// </summary>
    public const string NameMarker = "AnonymousInnerClass";

    private static int _count;
    private static readonly List<string> _pending = new List<string>();

    /// <summary>
    /// A named class ended: the numbering of its anonymous classes starts again.
    /// </summary>
    public static void Reset()
    {
        _count = 0;
    }

    /// <summary>
    /// Whether the line ends with "new Base(args)" and the next line opens the class body:
    /// start is the index of "new", end that after the ')', bodyStart the line of the '{'.
    /// </summary>
    public static bool TryFind(string line, List<string> lines, int index, out string baseType, out string arguments, out int start, out int end, out int bodyStart)
    {
        baseType = arguments = "";
        start = end = bodyStart = -1;
        string code = line.TrimEnd();
        int nameStart;
        if (!EndsWithCreation(code, out baseType, out nameStart))
            return false;
        int next = CodeAnalysis.NextNonBlankLine(lines, index + 1);
        if (next < 0 || lines[next].Trim() != "{")
            return false;
        arguments = Brackets.InnerText(code, Brackets.FindOpening(code, code.Length - 1));
        start = code.LastIndexOf(JavaKeywords.NEW_KEYWORD, nameStart, System.StringComparison.Ordinal);
        end = code.Length;
        bodyStart = next;
        return true;
    }

    /// <summary>
    /// Whether the code ends with a creation, "new Base(args)": name is the created type, and
    /// nameStart the index before it.
    /// </summary>
    public static bool EndsWithCreation(string text, out string name, out int nameStart)
    {
        name = "";
        nameStart = -1;
        string code = text.TrimEnd();
        if (!code.EndsWith(")"))
            return false;
        int open = Brackets.FindOpening(code, code.Length - 1);
        if (open < 0)
            return false;
        int nameEnd = open;
        while (nameEnd > 0 && code[nameEnd - 1] == ' ')
            nameEnd--;
        nameStart = nameEnd > 0 && code[nameEnd - 1] == '>' ? Brackets.FindOpening(code, nameEnd - 1) : nameEnd;
        if (nameStart < 0)
            return false;
        nameStart -= Identifiers.IdentifierEndingAt(code, nameStart - 1).Length;
        name = nameStart < 0 ? "" : code.Substring(nameStart, nameEnd - nameStart).Trim();
        while (nameStart > 0 && code[nameStart - 1] == ' ')
            nameStart--;
        return name.Length > 0 && TextUtilities.MatchesBefore(code, nameStart - 1, JavaKeywords.NEW_KEYWORD, true, false, true);
    }

    /// <summary>
    /// Moves the class body into a pending nested class declaration and makes the line create
    /// it. False when the body cannot be found.
    /// </summary>
    public static bool Convert(ref string line, bool inMethodBody, bool isStaticMethod, Dictionary<string, string> importedTypes, Dictionary<string, string> importedMembers,
        string baseType, string arguments, List<string> lines, int index, int start)
    {
        int open = CodeAnalysis.NextNonBlankLine(lines, index + 1);
        int close = JavaSyntax.FindClosingBraceLine(lines, open);
        if (open < 0 || close < 0)
            return false;
        _count++;
        string simpleBase = CodeAnalysis.RemoveTypeArguments(baseType);
        string name = simpleBase.Substring(simpleBase.LastIndexOf('.') + 1) + NameMarker + (_count > 1 ? _count.ToString() : "");
        TargetType baseDeclaration = TargetData.Instance.LookupType(simpleBase);
        string header = "class " + name + (baseDeclaration == null ? "" : (baseDeclaration.IsInterface ? " implements " : " extends ") + baseType);
        TargetData.Instance.AddType(ConversionContext.Current.TypePath.Length > 0 ? ConversionContext.Current.TypePath + "." + name : name, ConversionContext.Current.PackageName, 0, TypeKind.ClassType, false);

        string bodyIndentation = TextUtilities.GetIndentation(lines[open]);
        _pending.Add(header);
        for (int n = open; n <= close; n++)
        {
            string bodyLine = n == close ? "}" : lines[n];
            _pending.Add(bodyLine.StartsWith(bodyIndentation) ? bodyLine.Substring(bodyIndentation.Length) : bodyLine.TrimStart());
        }
        string rest = lines[close].Trim().Substring(1).Trim();
        for (int n = open; n <= close; n++)
            lines[n] = "ignore";
        line = line.Substring(0, start) + JavaKeywords.NEW_KEYWORD + " " + name + "(" + arguments + ")" + rest;
        return true;
    }

    /// <summary>
    /// After a member that created anonymous classes, their declarations go into the lines, at
    /// the member's indentation, so that they are converted next as nested classes.
    /// </summary>
    public static void WritePending(List<string> lines, ref int index)
    {
        if (_pending.Count == 0 || index < 0 || index >= lines.Count)
            return;
        string indentation = TextUtilities.GetIndentation(lines[index]);
        int at = index + 1;
        foreach (string pendingLine in _pending)
            lines.Insert(at++, pendingLine.Trim().Length == 0 ? "" : indentation + pendingLine);
        _pending.Clear();
    }
}
