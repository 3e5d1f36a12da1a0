using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Brings Java source into the shape that the line passes expect: one statement or header per
/// line, block braces on lines of their own, block comments as line comments, and string
/// literals and comments intact.
/// </summary>
internal static class JavaSource
{
    public static string Parse(string source, out int parseResult, bool keepComments, bool fullConversion, string filePath, bool isNested)
    {
        parseResult = 0;
        var lines = new List<string>();
        var splitter = new LineSplitter();
        foreach (string line in BlockCommentsToLineComments(source.Replace("\t", PyFormatting.Indent)))
            splitter.SplitLine(line, lines);
        splitter.Finish(lines);
        return string.Join("\r\n", lines);
    }

    /// <summary>
    /// Turns each line of a block comment into a line comment at its indentation; a block
    /// comment inside a line of code moves to the end of that line.
    /// </summary>
    private static IEnumerable<string> BlockCommentsToLineComments(string source)
    {
        var result = new List<string>();
        bool inComment = false;
        string indentation = "";
        foreach (string raw in TextUtilities.ConvertToLinesArray(source))
        {
            string line = raw.TrimEnd();
            if (inComment)
            {
                int end = line.IndexOf("*/");
                string text = (end < 0 ? line : line.Substring(0, end)).Trim().TrimStart('*').Trim();
                if (text.Length > 0)
                    result.Add(indentation + Comments.LineComment + " " + text);
                if (end < 0)
                    continue;
                inComment = false;
                line = indentation + line.Substring(end + 2).Trim();
                if (line.Trim().Length == 0)
                    continue;
            }
            byte[] map = TextUtilities.CodeMap(line);
            int start = -1;
            for (int i = 0; i + 1 < line.Length; i++)
            {
                if (map[i] == 2 && line[i] == '/' && line[i + 1] == '*' && (i == 0 || map[i - 1] != 2))
                {
                    start = i;
                    break;
                }
            }
            if (start < 0)
            {
                result.Add(line);
                continue;
            }
            string code = line.Substring(0, start).TrimEnd();
            int close = line.IndexOf("*/", start + 2);
            indentation = TextUtilities.GetIndentation(line);
            if (close < 0)
            {
                if (code.Trim().Length > 0)
                    result.Add(code);
                string text = line.Substring(start + 2).Trim().TrimStart('*').Trim();
                if (text.Length > 0)
                    result.Add(indentation + Comments.LineComment + " " + text);
                inComment = true;
                continue;
            }
            string comment = line.Substring(start + 2, close - start - 2).Trim().Trim('*').Trim();
            string after = line.Substring(close + 2);
            string rest = (code + " " + after.Trim()).TrimEnd();
            if (rest.Trim().Length == 0)
                result.Add(indentation + Comments.LineComment + " " + comment);
            else
                result.AddRange(BlockCommentsToLineComments(rest + (comment.Length > 0 ? " " + Comments.LineComment + " " + comment : "")));
        }
        return result;
    }

    /// <summary>
    /// Splits source lines at statement ends and block braces. A statement whose brackets,
    /// initializer braces or lambda body are still open at the end of a line continues on the
    /// next one and is joined into one line; braces of array initializers and lambda bodies stay
    /// in the statement, and "} while (...);" stays whole.
    /// </summary>
    private sealed class LineSplitter
    {
        private readonly StringBuilder _current = new StringBuilder();
        private string _indentation = "";
        private int _parens, _inlineBraces;
        // The anonymous classes created inside brackets, "f(new T() {": the brackets open around
        // each and the blocks open in its body.
        private readonly Stack<int[]> _anonymousClasses = new Stack<int[]>();

        public void SplitLine(string line, List<string> lines)
        {
            string code = line.Trim();
            bool continuing = _current.Length > 0;
            if (!continuing)
                _indentation = TextUtilities.GetIndentation(line);
            if (code.Length == 0 || code.StartsWith(Comments.LineComment))
            {
                if (!continuing)
                    lines.Add(line);
                return;
            }
            if (continuing)
                _current.Append(' ');
            byte[] map = TextUtilities.CodeMap(code);
            for (int i = 0; i < code.Length; i++)
            {
                char c = code[i];
                if (map[i] == 2)
                {
                    // A trailing line comment stays with the statement before it.
                    string comment = code.Substring(i);
                    if (_current.ToString().Trim().Length > 0)
                    {
                        if (_parens == 0 && _inlineBraces == 0)
                            _current.Append(' ').Append(comment);
                    }
                    else if (lines.Count > 0 && lines[lines.Count - 1].Trim() != "{" && lines[lines.Count - 1].Trim() != "}")
                        lines[lines.Count - 1] += " " + comment;
                    else
                        lines.Add(_indentation + comment);
                    break;
                }
                if (map[i] == 1)
                {
                    _current.Append(c);
                    continue;
                }
                if (c == '(' || c == '[') _parens++;
                else if (c == ')' || c == ']') _parens--;
                if (c == '{' && _parens > 0 && _inlineBraces == 0 && AnonymousClasses.EndsWithCreation(_current.ToString(), out _, out _))
                {
                    // An anonymous class body splits into lines as a class body does; the
                    // statement goes on after its closing brace.
                    _anonymousClasses.Push(new[] { _parens, 0 });
                    _parens = 0;
                    Flush(lines);
                    lines.Add(_indentation + "{");
                    continue;
                }
                if (c == '}' && _parens == 0 && _inlineBraces == 0 && _anonymousClasses.Count > 0 && _anonymousClasses.Peek()[1] == 0)
                {
                    Flush(lines);
                    _parens = _anonymousClasses.Pop()[0];
                    _current.Append(c);
                    continue;
                }
                if (c == '{' && _parens == 0)
                {
                    if (_inlineBraces > 0 || IsInlineBrace(_current.ToString()))
                    {
                        _inlineBraces++;
                        _current.Append(c);
                        continue;
                    }
                    if (_anonymousClasses.Count > 0)
                        _anonymousClasses.Peek()[1]++;
                    Flush(lines);
                    lines.Add(_indentation + "{");
                    continue;
                }
                if (c == '}' && _parens == 0)
                {
                    if (_inlineBraces > 0)
                    {
                        _inlineBraces--;
                        _current.Append(c);
                        continue;
                    }
                    if (_anonymousClasses.Count > 0)
                        _anonymousClasses.Peek()[1]--;
                    Flush(lines);
                    string after = code.Substring(i + 1).TrimStart();
                    if (TextUtilities.StartsWithAt(after, 0, "while", false, false, true))
                    {
                        _current.Append('}');
                        continue;
                    }
                    if (after.StartsWith(";") || after.StartsWith(")") || after.StartsWith(","))
                    {
                        _current.Append('}');
                        continue;
                    }
                    lines.Add(_indentation + "}");
                    continue;
                }
                _current.Append(c);
                if (c == ';' && _parens == 0 && _inlineBraces == 0)
                    Flush(lines);
                else if (c == ':' && _parens == 0 && _inlineBraces == 0 && IsSwitchLabel(_current.ToString()))
                    Flush(lines);
                else if (_parens == 0 && _inlineBraces == 0 && EndsControlHeader(_current.ToString(), c, code.Substring(i + 1)))
                    Flush(lines);
            }
            if (_parens <= 0 && _inlineBraces <= 0 && !EndsOpen(_current.ToString()))
                Flush(lines);
        }

        /// <summary>
        /// "case 1:", "default:" or a statement label: a label ends its own line, so the
        /// statements after it on the same line go on the next.
        /// </summary>
        private static bool IsSwitchLabel(string text)
        {
            string code = text.Trim();
            // A statement label, "outer:", ends its line the same way.
            return code == "default:" || (TextUtilities.StartsWithAt(code, 0, "case", false, false, true) && code.IndexOf('?') < 0 && code.IndexOf("->") < 0)
                || (code.Length > 1 && Identifiers.IsIdentifier(code.Substring(0, code.Length - 1).Trim()) && !JavaKeywords.IsKeyword(code.Substring(0, code.Length - 1).Trim()));
        }

        /// <summary>
        /// A line that ends in an operator, '=', ',' or "->" continues on the next one.
        /// </summary>
        private static bool EndsOpen(string text)
        {
            string code = text.TrimEnd();
            if (code.Length == 0)
                return false;
            char last = code[code.Length - 1];
            return "=+-*/%&|^,.?:<".IndexOf(last) > -1 && !code.EndsWith("++") && !code.EndsWith("--")
                && !(last == ':' && (TextUtilities.StartsWithAt(code, 0, "case", false, false, true) || code == "default:" || Identifiers.IsIdentifier(code.TrimEnd(':'))));
        }

        /// <summary>
        /// A brace opens an array initializer or a lambda body when "=", "]", ",", "(", "return"
        /// or "->" stands before it.
        /// </summary>
        private static bool IsInlineBrace(string before)
        {
            string code = before.TrimEnd();
            return code.EndsWith("=") || code.EndsWith("]") || code.EndsWith(",") || code.EndsWith("(") || code.EndsWith("->")
                || code.EndsWith("return") || code.EndsWith("{");
        }

        /// <summary>
        /// A control header ("if (c)", "for (...)", "while (c)", "else", "do") followed on the same
        /// line by its one-statement body ends its own line; the body goes on the next.
        /// </summary>
        private static bool EndsControlHeader(string current, char last, string after)
        {
            string rest = after.TrimStart();
            if (rest.Length == 0 || rest.StartsWith("{") || rest.StartsWith(";") || rest.StartsWith(Comments.LineComment))
                return false;
            string code = current.Trim();
            if (last == ')')
            {
                foreach (string keyword in new[] { "if", "for", "while", "else if", "catch", "switch", "synchronized" })
                {
                    if (code.StartsWith(keyword) && TextUtilities.StartsWithAt(code, 0, keyword, false, false, true))
                    {
                        int open = code.IndexOf('(');
                        return open > -1 && Brackets.FindClosing(code, open) == code.Length - 1;
                    }
                }
                return false;
            }
            return (code == "else" || code == "do" || code == "try" || code == "finally") && char.IsWhiteSpace(after.Length > 0 ? after[0] : 'x') && !TextUtilities.StartsWithAt(rest, 0, "if", false, false, true);
        }

        public void Finish(List<string> lines)
        {
            Flush(lines);
        }

        private void Flush(List<string> lines)
        {
            string text = _current.ToString().Trim();
            if (text.Length > 0)
                lines.Add(_indentation + text);
            _current.Clear();
            _parens = Math.Max(0, _parens);
        }
    }

}

/// <summary>
/// The rewrite of Java constructs that the passes have no line form for before they run.
/// </summary>
internal static class JavaCode
{
    /// <summary>
    /// A static initializer block ("static" then "{") becomes the method
    /// "static void _static_initializer()", which the main pass calls after the class.
    /// </summary>
    public static string PreJavaConversionStatic(string code)
    {
        var lines = new List<string>(TextUtilities.ConvertToLinesArray(code));
        for (int i = 0; i < lines.Count; i++)
        {
            if (lines[i].Trim() == "static")
            {
                int next = CodeAnalysis.NextNonBlankLine(lines, i + 1);
                if (next > -1 && lines[next].Trim() == "{")
                    lines[i] = TextUtilities.GetIndentation(lines[i]) + "static void _static_initializer()";
            }
        }
        return string.Join("\r\n", lines);
    }
}

/// <summary>
/// Looks at the whole source before the passes run.
/// </summary>
internal static class SymbolCollector
{
    /// <summary>
    /// Whether the source declares a type (or, in a snippet, a method) at its top level; a snippet
    /// without one is a list of statements and converts as the body of a method.
    /// </summary>
    public static bool HasTypeDeclarations(string code)
    {
        int depth = 0;
        foreach (string line in TextUtilities.ConvertToLinesArray(code))
        {
            string text = line.Trim();
            if (text == "{") depth++;
            else if (text == "}") depth--;
            else if (depth == 0 && text.Length > 0 && !text.StartsWith(Comments.LineComment) && !text.StartsWith("@")
                && (JavaSyntax.IsTypeDeclaration(JavaSyntax.ClassifyLine(text, true, "")) || JavaSyntax.ClassifyLine(text, true, "") == SectionType.MethodHeader))
                return true;
        }
        return false;
    }

    /// <summary>
    /// A pass over the declarations that fills the symbol table with one category of symbols:
    /// the types, their base types, the members, the members that the types inherit, and the
    /// initial values of instance fields. The passes run in that order, each on the same code.
    /// </summary>
    public static void CollectSymbols(string code, MemberSearchScope category, bool hasTypeDeclarations, string filePath, string typePrefix)
    {
        var lines = new List<string>(TextUtilities.ConvertToLinesArray(code));
        var state = new JavaToPythonPasses.ConversionState();
        var typeBodies = new Stack<bool>();
        string pendingHeader = "";
        SectionType pendingKind = SectionType.Other;
        ConversionContext.Current.Reset();
        App.SuppressParameterNotes = true;
        try
        {
            for (int i = 0; i < lines.Count; i++)
            {
                if (App.IsCancelled)
                    return;
                string text = lines[i].Trim();
                if (text.Length == 0 || text == "ignore" || text.StartsWith(Comments.LineComment) || text.StartsWith("@"))
                    continue;
                if (text == "{")
                {
                    bool isType = pendingHeader.Length > 0;
                    typeBodies.Push(isType);
                    if (isType)
                        EnterType(pendingHeader, pendingKind, category, typeBodies.Count > 1);
                    pendingHeader = "";
                    continue;
                }
                if (text.StartsWith("}"))
                {
                    if (typeBodies.Count > 0 && typeBodies.Pop())
                        ConversionContext.Current.PopType();
                    continue;
                }
                bool atTypeLevel = typeBodies.Count > 0 ? typeBodies.Peek() : hasTypeDeclarations;
                if (!atTypeLevel)
                    continue;
                string className = ConversionContext.Current.ClassName;
                SectionType kind = JavaSyntax.ClassifyLine(text, true, className);
                if (JavaSyntax.IsTypeDeclaration(kind) && kind != SectionType.RecordHeader)
                {
                    pendingHeader = text;
                    pendingKind = kind;
                }
                else if (kind == SectionType.PackageStatement)
                    ConversionContext.Current.SetPackage(JavaSyntax.GetPackageName(text));
                else if (ConversionContext.Current.CurrentTypeKind == TypeKind.EnumType && !EnumConstantsEnded(lines, i))
                    CollectEnumConstants(text, category);
                else if (kind == SectionType.MethodHeader || kind == SectionType.AbstractMethodHeader || kind == SectionType.APIDeclaration
                    || (kind == SectionType.Other && ConversionContext.Current.CurrentTypeKind == TypeKind.InterfaceType && text.EndsWith(";") && JavaSyntax.GetMethodName(text).Length > 0))
                {
                    if (category == MemberSearchScope.Members)
                    {
                        string declaration = TextUtilities.GetStatementText(lines, i);
                        List<string> modifiers;
                        JavaSyntax.RemoveModifiers(declaration, out modifiers);
                        TargetData.Instance.AddMethod(declaration, JavaSyntax.GetMethodName(declaration), className, modifiers.Contains("private"), modifiers.Contains("static"), false, false,
                            ConversionContext.Current.CurrentTypeKind == TypeKind.InterfaceType);
                    }
                    if (ConversionContext.Current.CurrentTypeKind == TypeKind.EnumType)
                        MarkComplexEnum(category);
                    int open = CodeAnalysis.NextNonBlankLine(lines, i + 1);
                    if (open > -1 && lines[open].Trim() == "{")
                        i = System.Math.Max(i, JavaSyntax.FindClosingBraceLine(lines, open));
                }
                else if (kind == SectionType.FieldDeclaration && (category == MemberSearchScope.Members || category == MemberSearchScope.FieldInitializers))
                {
                    if (ConversionContext.Current.CurrentTypeKind == TypeKind.EnumType)
                        MarkComplexEnum(category);
                    string field = lines[i];
                    // Interface fields are constants of the interface, as the main pass writes them.
                    if (ConversionContext.Current.CurrentTypeKind == TypeKind.InterfaceType && TextUtilities.IndexOfWord(field, "static", 0, true) < 0)
                        field = TextUtilities.GetIndentation(field) + "static " + field.TrimStart();
                    bool handled, isInstanceMember;
                    string typeHint;
                    // The declarators after the first go on lines of their own after this one,
                    // which the loop reaches next.
                    int fieldLine = i;
                    StatementConversions.ConvertFieldDeclaration(ref field, className, category, false, lines, ref fieldLine, state, out handled, out isInstanceMember, out typeHint);
                }
            }
        }
        finally
        {
            App.SuppressParameterNotes = false;
        }
    }

    /// <summary>
    /// A type's body starts: the type is recorded (its kind, type parameters and whether it is
    /// an inner class), with its base types, and its members take the inherited ones.
    /// </summary>
    private static void EnterType(string header, SectionType kind, MemberSearchScope category, bool isNested)
    {
        List<string> modifiers;
        JavaSyntax.RemoveModifiers(header, out modifiers);
        string name = JavaSyntax.GetDeclaredTypeName(header);
        List<string> typeParameters;
        Dictionary<string, List<string>> bounds;
        GenericHelper.ParseTypeParameters(header, out typeParameters, out bounds);
        TypeKind typeKind = kind == SectionType.InterfaceHeader ? TypeKind.InterfaceType : kind == SectionType.EnumHeader ? TypeKind.EnumType : TypeKind.ClassType;
        bool isStatic = modifiers.Contains("static") || typeKind != TypeKind.ClassType;
        bool outerIsInterface = ConversionContext.Current.CurrentTypeKind == TypeKind.InterfaceType;
        ConversionContext.Current.PushType(name, typeParameters, bounds, typeKind, modifiers.Contains("abstract"), isStatic, false, null);
        string path = ConversionContext.Current.TypePath;
        if (category == MemberSearchScope.TypesAndStaticMembers)
            TargetData.Instance.AddType(path, ConversionContext.Current.PackageName, typeParameters.Count, typeKind, isNested && !isStatic && !outerIsInterface);
        TargetType type = TargetData.Instance.FindType(path);
        if (type == null)
            return;
        string line = header;
        var interfaces = new List<string>();
        string baseClass;
        bool isSerializable, isFinal, isStaticClass;
        StatementConversions.ConvertClassHeader(ref line, interfaces, out baseClass, out isSerializable, out isFinal, out isStaticClass);
        if (typeKind == TypeKind.InterfaceType)
        {
            int extendsIndex = TextUtilities.IndexOfWord(header, JavaKeywords.EXTENDS_KEYWORD, 0, true);
            if (extendsIndex > -1)
                interfaces.AddRange(TextUtilities.SplitOutsideBrackets(header.Substring(extendsIndex + JavaKeywords.EXTENDS_KEYWORD.Length).TrimEnd('{', ' '), ',', false));
            baseClass = "";
        }
        if (category == MemberSearchScope.BaseClasses)
        {
            if (baseClass.Length > 0)
            {
                string baseName, baseArguments;
                CodeAnalysis.SplitNameAndArguments(baseClass, out baseName, out baseArguments);
                type.BaseClass = new TypeReference(CodeAnalysis.QualifyName(baseName), baseName, baseName, baseArguments);
                type.BaseTypes.Add(type.BaseClass);
            }
            foreach (string implemented in interfaces)
            {
                string interfaceName, interfaceArguments;
                CodeAnalysis.SplitNameAndArguments(implemented, out interfaceName, out interfaceArguments);
                type.BaseTypes.Add(new TypeReference(CodeAnalysis.QualifyName(interfaceName), interfaceName, interfaceName, interfaceArguments));
            }
        }
        else if (category == MemberSearchScope.BaseClassMembers && type.BaseClass != null)
            TargetData.Instance.InheritMembers(path, type.BaseClass.Name);
        else if (category == MemberSearchScope.BaseInterfaceMembers)
        {
            foreach (TypeReference baseType in type.BaseTypes)
            {
                if (type.BaseClass == null || baseType.Name != type.BaseClass.Name)
                    TargetData.Instance.InheritMembers(path, baseType.Name);
            }
        }
    }

    /// <summary>
    /// Whether the constant list of the enum whose body holds line index has ended before it.
    /// </summary>
    private static bool EnumConstantsEnded(List<string> lines, int index)
    {
        for (int i = index - 1; i >= 0; i--)
        {
            string text = lines[i].Trim();
            if (text == "{")
                return false;
            if (text.EndsWith(";") || text == "}")
                return true;
        }
        return false;
    }

    /// <summary>
    /// The constants on an enum line, "A, B(2), C;", are recorded; a constant with arguments or a
    /// body makes the enum complex.
    /// </summary>
    private static void CollectEnumConstants(string text, MemberSearchScope category)
    {
        foreach (string constant in TextUtilities.SplitOutsideBrackets(text.TrimEnd(';', ' '), ',', false))
        {
            string name = Identifiers.GetIdentifierAt(constant, 0);
            if (category == MemberSearchScope.Members && name.Length > 0)
                TargetData.Instance.AddEnumConstant(name, ConversionContext.Current.TypePath);
            if (constant.IndexOf('{') > -1)
                MarkComplexEnum(category);
        }
    }

    private static void MarkComplexEnum(MemberSearchScope category)
    {
        TargetType type = TargetData.Instance.FindType(ConversionContext.Current.TypePath);
        if (type != null && category == MemberSearchScope.Members)
            type.IsComplexEnum = true;
    }
}
