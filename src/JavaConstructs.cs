/// <summary>
/// Java constructs that Python has in another form: assertions, annotations, and the outer
/// instance that an inner class holds.
/// </summary>
internal static class JavaConstructs
{
    /// <summary>
    /// The parameter and field through which an inner class reaches its outer instance.
    /// </summary>
    public const string OuterInstanceName = "outerInstance";

    /// <summary>
    /// "assert x &gt; 0 : "message";" becomes "assert x &gt; 0, "message"".
    /// </summary>
    public static void ConvertAssert(ref string line)
    {
        int start = TextUtilities.IndexOfWord(line, "assert", 0, true);
        if (start < 0)
            return;
        int colon = -1;
        byte[] map = TextUtilities.CodeMap(line);
        int depth = 0;
        for (int i = start; i < line.Length; i++)
        {
            if (map[i] != 0) continue;
            char c = line[i];
            if (c == '(' || c == '[') depth++;
            else if (c == ')' || c == ']') depth--;
            else if (c == '?' && depth == 0) return;
            else if (c == ':' && depth == 0) { colon = i; break; }
        }
        if (colon > -1)
            line = line.Substring(0, colon).TrimEnd() + ", " + line.Substring(colon + 1).TrimStart();
    }

    /// <summary>
    /// The argument that passes the outer instance on to the constructor of a base class
    /// declared in the same outer type: this class's own outer instance.
    /// </summary>
    public static string OuterArgument(string baseClassQualifiedName, string currentTypeQualifiedName)
    {
        return OuterInstanceName;
    }

    /// <summary>
    /// Takes the annotations off the start of a line. @interface declarations have no Python
    /// form; @FunctionalInterface and @Override need none; other annotations are kept as a
    /// comment with a note.
    /// </summary>
    public static void ConvertAnnotations(ref string line, bool isNested, bool inEnum, out string annotationText, out bool hasAnnotation, out bool isAnnotationInterface, out bool annotationRemoved)
    {
        annotationText = "";
        hasAnnotation = false;
        annotationRemoved = false;
        isAnnotationInterface = TextUtilities.IndexOfCode(line, "@interface", 0, true, true) > -1;
        if (isAnnotationInterface)
            return;
        string indentation = TextUtilities.GetIndentation(line);
        string rest = line.Trim();
        while (rest.StartsWith("@"))
        {
            hasAnnotation = true;
            int end = 1;
            while (end < rest.Length && (TextUtilities.IsIdentifierChar(rest[end]) || rest[end] == '.'))
                end++;
            string name = rest.Substring(1, end - 1);
            if (end < rest.Length && rest[end] == '(')
            {
                int close = Brackets.FindClosing(rest, end);
                end = close < 0 ? rest.Length : close + 1;
            }
            string annotation = rest.Substring(0, end);
            rest = rest.Substring(end).TrimStart();
            if (name == "Override" || name == "FunctionalInterface" || name == "SuppressWarnings" || name == "SafeVarargs" || name == "Deprecated")
            {
                annotationRemoved = true;
                continue;
            }
            annotationText = annotationText.Length == 0 ? annotation : annotationText + " " + annotation;
        }
        if (!hasAnnotation)
            return;
        if (annotationText.Length > 0)
            ConversionErrors.AddError(ConversionNoteType.Annotations);
        line = rest.Length > 0 ? indentation + rest : "";
    }

    /// <summary>
    /// A static member reached through this or super, "this.count", is written through its
    /// class, "Counter.count": through an instance Python would read a class attribute but
    /// assign a new instance one.
    /// </summary>
    public static void QualifyStaticReference(ref string code, string ownerName, ref string qualifier, ref int start, ref int index, ref int end)
    {
        if ((qualifier != JavaKeywords.THIS_KEYWORD && qualifier != JavaKeywords.SUPER_KEYWORD) || ownerName.Length == 0 || start < 0)
            return;
        code = code.Substring(0, start) + ownerName + code.Substring(start + qualifier.Length);
        int shift = ownerName.Length - qualifier.Length;
        index += shift;
        end += shift;
        qualifier = ownerName;
    }

    /// <summary>
    /// The calls of the statement that have no qualifier get the scope's qualifier: "f(x)"
    /// becomes "q.f(x)".
    /// </summary>
    public static void QualifyCalls(ref string line, string qualifier)
    {
        byte[] map = TextUtilities.CodeMap(line);
        for (int i = line.Length - 1; i > 0; i--)
        {
            if (line[i] != '(' || map[i] != 0)
                continue;
            string name = Identifiers.IdentifierEndingAt(line, i - 1);
            int start = line.LastIndexOf(name, i, System.StringComparison.Ordinal);
            if (name.Length == 0 || name.Contains(".") || start < 0 || TextUtilities.PreviousNonSpaceChar(line, start - 1) == '.' || JavaKeywords.IsKeyword(name) || TextUtilities.MatchesBefore(line, start - 1, JavaKeywords.NEW_KEYWORD, true, false, true))
                continue;
            line = line.Insert(start, qualifier + ".");
        }
    }

    /// <summary>
    /// A case label in the arrow form, "case A, B -> x;", has the colon form; a type pattern,
    /// "case Circle c:", keeps its type, and its variable is noted.
    /// </summary>
    public static void ConvertCaseLabel(ref string line)
    {
        int arrow = TextUtilities.IndexOfCode(line, "->", 0, false, true);
        if (arrow > -1 && TextUtilities.NextNonSpaceChar(line, arrow + 2) != '\0' && TextUtilities.NextNonSpaceChar(line, arrow + 2) != '{')
            return;
        if (arrow > -1)
            line = line.Substring(0, arrow).TrimEnd() + ":";
        string label = line.Trim().TrimEnd(':').Substring(JavaKeywords.CASE_KEYWORD.Length).Trim();
        string[] words = label.Split(' ');
        if (words.Length == 2 && Identifiers.IsTypeName(words[0]) && Identifiers.IsIdentifier(words[1]))
        {
            ConversionErrors.AddError(ConversionNoteType.CasePatternVariable);
            line = TextUtilities.GetIndentation(line) + JavaKeywords.CASE_KEYWORD + " " + words[0] + ":";
        }
    }

    /// <summary>
    /// An array initializer after '=', "{1, 2}" (with its lines when it goes on over several),
    /// becomes the list "[1, 2]".
    /// </summary>
    public static void ConvertArrayInitializers(ref string line, System.Collections.Generic.List<string> lines, int index)
    {
        int equals = TextUtilities.IndexOfCode(line, "=", 0, false, true);
        if (equals < 0 || TextUtilities.NextNonSpaceChar(line, equals + 1) != '{' || (equals > 0 && "=!<>".IndexOf(line[equals - 1]) > -1))
            return;
        int open = line.IndexOf('{', equals);
        while (Brackets.FindClosing(line, open) < 0 && index + 1 < lines.Count && lines[index + 1] != "ignore")
        {
            line = line.TrimEnd() + " " + lines[index + 1].Trim();
            lines.RemoveAt(index + 1);
        }
        int close = Brackets.FindClosing(line, open);
        if (close < 0)
            return;
        string items = line.Substring(open, close + 1 - open);
        items = TextUtilities.ReplaceCode(TextUtilities.ReplaceCode(items, "{", "[", false, false, true), "}", "]", false, false, true);
        line = line.Substring(0, open) + items + line.Substring(close + 1);
    }

    /// <summary>
    /// An inner class without a constructor gets one, so that the outer instance has a place to
    /// be passed: "ClassName() { }" after the class's opening brace.
    /// </summary>
    public static void AddInnerClassConstructor(string line, string className, System.Collections.Generic.List<string> lines, int index, string baseClass)
    {
        TargetType type = TargetData.Instance.FindType(ConversionContext.Current.TypePath);
        if (type != null && type.HasExplicitConstructor)
            return;
        int open = CodeAnalysis.NextNonBlankLine(lines, index + 1);
        if (open < 0 || lines[open].Trim() != "{")
            return;
        string indentation = TextUtilities.GetIndentation(lines[open]) + PyFormatting.Indent;
        lines.Insert(open + 1, indentation + className + "()");
        lines.Insert(open + 2, indentation + "{");
        lines.Insert(open + 3, indentation + "}");
        if (type != null)
            type.SetHasExplicitConstructor();
    }

    /// <summary>
    /// In an anonymous class, "this" is the anonymous object; code that meant the enclosing
    /// object through it is noted.
    /// </summary>
    public static void NoteThisInAnonymousClass(ref string line)
    {
        if (ConversionContext.Current.ClassName.Contains(AnonymousClasses.NameMarker) && TextUtilities.IndexOfWord(line, JavaKeywords.THIS_KEYWORD, 0, true) > -1)
            ConversionErrors.AddError(ConversionNoteType.ThisUsedInAnonymousInnerClass);
    }

    /// <summary>
    /// "System.exit(n)" becomes "exit(n)".
    /// </summary>
    public static void ConvertSystemExit(ref string line)
    {
        MethodRewriter.RenameStaticCall(ref line, "System.exit", "exit", 1);
    }

    /// <summary>
    /// An instance initializer block in a class body leaves its place: its statements join the
    /// instance field initializations, which the class's initializer method runs, and
    /// removedLines gets them.
    /// </summary>
    public static void MoveInitializerBlock(System.Collections.Generic.List<string> lines, int index, System.Collections.Generic.List<string> removedLines)
    {
        int close = JavaSyntax.FindClosingBraceLine(lines, index);
        if (close < 0)
            return;
        for (int n = index + 1; n < close; n++)
        {
            if (lines[n].Trim().Length > 0 && lines[n] != "ignore")
            {
                removedLines.Add(lines[n]);
                InstanceFieldTracker.AddInstanceField(lines[n]);
            }
        }
        lines.RemoveRange(index, close + 1 - index);
    }

    /// <summary>
    /// Inside the initializer method, an initializer block's statements stay and its braces go.
    /// </summary>
    public static void UnwrapInitializerBlock(System.Collections.Generic.List<string> lines, int index)
    {
        int close = JavaSyntax.FindClosingBraceLine(lines, index);
        if (close < 0)
            return;
        lines.RemoveAt(close);
        lines.RemoveAt(index);
    }

    /// <summary>
    /// "Outer.this" in an inner class is its outer instance: "Outer.this.x" becomes
    /// "this.outerInstance.x".
    /// </summary>
    public static void ConvertOuterThis(ref string line)
    {
        string outer = ConversionContext.Current.OuterTypeName;
        if (outer.Length > 0)
            line = TextUtilities.ReplaceCode(line, outer + "." + JavaKeywords.THIS_KEYWORD, JavaKeywords.THIS_KEYWORD + "." + OuterInstanceName, true, false, true);
    }

    /// <summary>
    /// A comment line with no text left (the ends of a doc comment) is not written.
    /// </summary>
    public static void SkipEmptyComment(string line, System.Text.StringBuilder output, System.Collections.Generic.List<string> lines, int index, out bool handled)
    {
        handled = line.Trim().TrimStart('#').Trim().Trim('*').Length == 0;
    }

    /// <summary>
    /// A switch expression, "x = switch (v) { ... };", has no Python form: it is kept commented
    /// out with its block, under a note. converted tells that the line was handled this way.
    /// </summary>
    public static bool ConvertSwitchExpression(ref string line, System.Collections.Generic.List<string> lines, ref int index, out bool converted)
    {
        converted = false;
        int switchIndex = TextUtilities.IndexOfWord(line, JavaKeywords.SWITCH_KEYWORD, 0, true);
        if (switchIndex <= 0 || line.Substring(0, switchIndex).Trim().Length == 0)
            return false;
        ConversionErrors.AddError(ConversionNoteType.SwitchExpressionNotConverted);
        StatementReader.CommentOutBlock(ref line, lines, index);
        int end = CodeAnalysis.NextNonBlankLine(lines, index + 1);
        if (end > -1 && lines[end].Trim() == Comments.LineComment + "{")
        {
            int close = end;
            while (close + 1 < lines.Count && lines[close].TrimStart().StartsWith(Comments.LineComment) && !lines[close].Trim().StartsWith(Comments.LineComment + "}"))
                close++;
            if (close + 1 < lines.Count && lines[close + 1].Trim() == ";")
                lines[close + 1] = "";
        }
        converted = true;
        return false;
    }
}
