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
}
