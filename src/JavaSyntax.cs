using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Reads what kind of Java line the converter is looking at. The passes see one statement or
/// header per line, with braces on lines of their own.
/// </summary>
internal static class JavaSyntax
{
    private static readonly string[] _modifiers = { "public", "protected", "private", "static", "final", "abstract", "native", "synchronized", "transient", "volatile", "strictfp", "default", "sealed", "non-sealed" };

    public static void ClassifyBlockStatement(string line, bool inEnum, out bool isBlockStatement, out bool isTry, out bool isFinally, out bool isElse, out bool isDo, out bool isOpeningBrace, out bool isClosingBrace, out bool isBreak, out bool isContinue)
    {
        string code = line.Trim();
        isOpeningBrace = code == "{";
        isClosingBrace = code == "}" || code == "};";
        isElse = code == "else";
        isTry = code == "try";
        isFinally = code == "finally";
        isDo = code == "do";
        isBreak = Ordinal.RemoveWhitespace(code) == "break;";
        isContinue = Ordinal.RemoveWhitespace(code) == "continue;";
        isBlockStatement = isOpeningBrace || isClosingBrace || isElse || isTry || isFinally || isDo || isBreak || isContinue;
    }

    /// <summary>
    /// The line without its leading modifiers, and the modifiers found.
    /// </summary>
    public static string RemoveModifiers(string line, out List<string> modifiers)
    {
        modifiers = new List<string>();
        string rest = line.Trim();
        bool found = true;
        while (found)
        {
            found = false;
            foreach (string modifier in _modifiers)
            {
                if (TextUtilities.StartsWithAt(rest, 0, modifier, false, false, true))
                {
                    modifiers.Add(modifier);
                    rest = rest.Substring(modifier.Length).TrimStart();
                    found = true;
                }
            }
        }
        return rest;
    }

    /// <summary>
    /// The kind of a line outside method bodies: a package, import, type header, method header,
    /// field, or anything else.
    /// </summary>
    public static SectionType ClassifyLine(string line, bool isCompleteStatement, string className)
    {
        string code = line.Trim();
        if (TextUtilities.StartsWithAt(code, 0, "package", false, false, true))
            return SectionType.PackageStatement;
        if (TextUtilities.StartsWithAt(code, 0, "import", false, false, true))
            return SectionType.ImportStatement;
        if (TextUtilities.IndexOfCode(code, "@interface", 0, true, true) > -1)
            return SectionType.AnnotationType;

        string rest = RemoveModifiers(code, out List<string> modifiers);
        if (TextUtilities.StartsWithAt(rest, 0, "class", false, false, true)) return SectionType.ClassHeader;
        if (TextUtilities.StartsWithAt(rest, 0, "interface", false, false, true)) return SectionType.InterfaceHeader;
        if (TextUtilities.StartsWithAt(rest, 0, "enum", false, false, true)) return SectionType.EnumHeader;
        if (TextUtilities.StartsWithAt(rest, 0, "record", false, false, true) && rest.IndexOf('(') > -1) return SectionType.RecordHeader;

        int paren = TextUtilities.IndexOfCode(rest, "(", 0, true, true);
        int equals = TextUtilities.IndexOfCode(rest, "=", 0, true, true);
        if (paren > 0 && (equals < 0 || paren < equals) && IsMethodHead(rest.Substring(0, paren), className))
        {
            if (modifiers.Contains("native"))
                return SectionType.APIDeclaration;
            if (Ordinal.EndsWith(rest, ';'))
                return modifiers.Contains("abstract") ? SectionType.AbstractMethodHeader : SectionType.Other;
            return SectionType.MethodHeader;
        }
        if (IsDeclaration(rest))
            return SectionType.FieldDeclaration;
        return SectionType.Other;
    }

    /// <summary>
    /// "void run", "List&lt;T&gt; items", "&lt;T&gt; T first" or the class's own name (a
    /// constructor): the text before the '(' of a method header.
    /// </summary>
    private static bool IsMethodHead(string head, string className)
    {
        head = head.Trim();
        if (head.StartsWith("<"))
        {
            int close = Brackets.FindClosing(head, 0);
            if (close < 0)
                return false;
            head = head.Substring(close + 1).Trim();
        }
        string[] words = TextUtilities.SplitOutsideBrackets(head, ' ', false);
        if (words.Length == 1)
            return Identifiers.IsIdentifier(words[0]) && (words[0] == className || className.Length == 0 && char.IsUpper(words[0][0]));
        string name = words[words.Length - 1];
        return words.Length == 2 && Identifiers.IsIdentifier(name) && IsTypeText(words[0]) && words[0] != "new" && words[0] != "return" && words[0] != "throw";
    }

    private static bool IsTypeText(string text)
    {
        string name = text;
        int angle = name.IndexOf('<');
        if (angle > -1)
            name = name.Substring(0, angle);
        name = name.Replace("[]", "").Replace("...", "");
        return name.Length > 0 && name.Split('.').All(Identifiers.IsIdentifier);
    }

    /// <summary>
    /// "Type name", "Type name = value" or "Type a, b": a declaration.
    /// </summary>
    public static bool IsDeclaration(string text)
    {
        string code = text.Trim().TrimEnd(';');
        int equals = TextUtilities.IndexOfCode(code, "=", 0, true, true);
        if (equals > -1 && (equals + 1 >= code.Length || code[equals + 1] != '='))
            code = code.Substring(0, equals);
        string[] declarators = TextUtilities.SplitOutsideBrackets(code, ',', false);
        if (declarators.Length == 0)
            return false;
        // "List<T> [] a" and "int a []" keep the brackets with the word before them.
        string[] words = TextUtilities.SplitOutsideBrackets(System.Text.RegularExpressions.Regex.Replace(declarators[0], @"\s+\[", "["), ' ', false);
        return words.Length == 2 && IsTypeText(words[0]) && Identifiers.IsIdentifier(words[1].Replace("[]", ""))
            && !JavaKeywords.IsKeyword(words[0]) && !ReservedWords.IsReserved(words[0]);
    }

    /// <summary>
    /// Whether line index declares an instance field, when the caller knows it stands at class
    /// level.
    /// </summary>
    public static bool IsFieldDeclaration(List<string> lines, int index, bool atClassLevel)
    {
        if (!atClassLevel)
            return false;
        string line = lines[index];
        return ClassifyLine(line, StatementReader.IsCompleteStatement(line, lines, index), ConversionContext.Current.ClassName) == SectionType.FieldDeclaration
            && TextUtilities.IndexOfWord(line, "static", 0, true) < 0;
    }

    /// <summary>
    /// A brace at class level that no header waits for opens an instance initializer block.
    /// </summary>
    public static bool IsInitializerBlock(List<string> lines, int index, bool inBody)
    {
        return !inBody && lines[index].Trim() == "{";
    }

    public static string GetClassName(string line)
    {
        return WordAfter(line, "class");
    }

    public static string GetInterfaceName(string line)
    {
        return WordAfter(line, "interface");
    }

    private static string WordAfter(string line, string keyword)
    {
        int index = TextUtilities.IndexOfWord(line, keyword, 0, true);
        return index < 0 ? "" : Identifiers.GetIdentifierAt(line, index + keyword.Length);
    }

    public static string GetAccessModifier(string line)
    {
        foreach (string modifier in new[] { "public", "protected", "private" })
        {
            if (TextUtilities.IndexOfWord(line, modifier, 0, true) > -1)
                return modifier;
        }
        return "";
    }

    public static string GetPackageName(string line)
    {
        return line.Trim().Substring("package".Length).Trim().TrimEnd(';').Trim();
    }

    /// <summary>
    /// Whether a method header is followed by a body.
    /// </summary>
    public static bool HasDefaultBody(string line, List<string> lines, int index)
    {
        if (Ordinal.EndsWith(line, '{'))
            return true;
        int next = CodeAnalysis.NextNonBlankLine(lines, index + 1);
        return next > -1 && lines[next].Trim() == "{";
    }

    /// <summary>
    /// The braces of the try block that starts at index, and what follows it.
    /// </summary>
    public static void GetTryExtents(List<string> lines, int index, out int openingBraceIndex, out int closingBraceIndex, out int catchIndex, out bool hasCatch, out bool hasFinally)
    {
        openingBraceIndex = CodeAnalysis.NextNonBlankLine(lines, index + 1);
        closingBraceIndex = FindClosingBraceLine(lines, openingBraceIndex);
        catchIndex = closingBraceIndex < 0 ? -1 : CodeAnalysis.NextNonBlankLine(lines, closingBraceIndex + 1);
        string next = catchIndex < 0 ? "" : lines[catchIndex];
        hasCatch = TextUtilities.StartsWithAt(next, 0, "catch", true, false, true);
        hasFinally = TextUtilities.StartsWithAt(next, 0, "finally", true, false, true);
        if (!hasCatch)
            catchIndex = -1;
    }

    /// <summary>
    /// The line of the brace that closes the "{" line at openingIndex.
    /// </summary>
    public static int FindClosingBraceLine(List<string> lines, int openingIndex)
    {
        if (openingIndex < 0)
            return -1;
        int depth = 0;
        for (int i = openingIndex; i < lines.Count; i++)
        {
            byte[] map = TextUtilities.CodeMap(lines[i]);
            for (int k = 0; k < lines[i].Length; k++)
            {
                if (map[k] != 0) continue;
                if (lines[i][k] == '{') depth++;
                else if (lines[i][k] == '}' && --depth == 0) return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Records a single-type import, so later lines can use the simple name; known is set when
    /// the name was already imported.
    /// </summary>
    public static void RegisterImport(string line, Dictionary<string, string> importedTypes, Dictionary<string, string> importedMembers, out bool isKnown)
    {
        string qualifiedName = Identifiers.IdentifierEndingAt(line.Trim().TrimEnd(';', ' '), -1);
        string simpleName = qualifiedName.Substring(qualifiedName.LastIndexOf('.') + 1);
        TypeInference.Imports.Add(qualifiedName);
        isKnown = importedTypes.TryGetValue(simpleName, out string known) && known == qualifiedName;
        if (!isKnown)
            importedTypes[simpleName] = qualifiedName;
    }

    /// <summary>
    /// The kinds that declare a type.
    /// </summary>
    public static bool IsTypeDeclaration(SectionType kind)
    {
        return kind == SectionType.ClassHeader || kind == SectionType.InterfaceHeader || kind == SectionType.EnumHeader || kind == SectionType.RecordHeader || kind == SectionType.AnnotationType;
    }

    private static readonly string[] _accessModifiers = { "public", "protected", "private" };

    public static bool StartsWithAccessModifier(string line)
    {
        return _accessModifiers.Any(modifier => TextUtilities.StartsWithAt(line, 0, modifier, true, false, true));
    }

    /// <summary>
    /// Takes the access modifiers off the start of the line, keeping its indentation.
    /// </summary>
    public static void RemoveAccessModifiers(ref string line)
    {
        string indentation = TextUtilities.GetIndentation(line);
        string rest = line.TrimStart();
        bool found = true;
        while (found)
        {
            found = false;
            foreach (string modifier in _accessModifiers)
            {
                if (TextUtilities.StartsWithAt(rest, 0, modifier, false, false, true))
                {
                    rest = rest.Substring(modifier.Length).TrimStart();
                    found = true;
                }
            }
        }
        line = indentation + rest;
    }

    /// <summary>
    /// Whether the text is made of modifiers alone ("public static", or nothing).
    /// </summary>
    public static bool ContainsOnlyModifiers(string text)
    {
        return RemoveModifiers(text, out List<string> _).Length == 0;
    }

    public static bool IsListType(string typeName)
    {
        return Expressions.IsListType(CodeAnalysis.RemoveTypeArguments(typeName));
    }

    /// <summary>
    /// The name of the method that a header declares: the identifier before its '('.
    /// </summary>
    public static string GetMethodName(string line)
    {
        int paren = TextUtilities.IndexOfCode(line, '(', 0);
        return paren < 0 ? "" : Identifiers.LastWord(line.Substring(0, paren), -1);
    }

    /// <summary>
    /// The return type of a method header ("" for a constructor); removableText gets the
    /// modifiers that Python has no use for (final, abstract, native, default ...), which the
    /// caller takes out of the line.
    /// </summary>
    public static string GetReturnType(string line, out string removableText)
    {
        int paren = TextUtilities.IndexOfCode(line, '(', 0);
        string head = paren < 0 ? line.Trim() : line.Substring(0, paren).Trim();
        List<string> modifiers;
        string rest = RemoveModifiers(head, out modifiers);
        removableText = string.Join(" ", modifiers.Where(modifier => !_accessModifiers.Contains(modifier) && modifier != "static" && modifier != "synchronized"));
        if (rest.StartsWith("<"))
        {
            int close = Brackets.FindClosing(rest, 0);
            rest = close < 0 ? rest : rest.Substring(close + 1).Trim();
        }
        string name = Identifiers.LastWord(rest, -1);
        return rest.Substring(0, rest.Length - name.Length).Trim();
    }

    /// <summary>
    /// The name that a class, interface or enum header declares.
    /// </summary>
    public static string GetDeclaredTypeName(string line)
    {
        string rest = RemoveModifiers(line, out List<string> _);
        foreach (string keyword in new[] { "class", "interface", "enum", "record", "@interface" })
        {
            if (TextUtilities.StartsWithAt(rest, 0, keyword, false, false, true))
                return Identifiers.GetIdentifierAt(rest, keyword.Length + 1);
        }
        return "";
    }

    /// <summary>
    /// The line without its leading modifiers, and the modifiers as written, space-separated.
    /// </summary>
    public static string RemoveModifiers(string line, out string modifiers)
    {
        List<string> found;
        string rest = RemoveModifiers(line, out found);
        modifiers = string.Join(" ", found);
        return rest;
    }
}
