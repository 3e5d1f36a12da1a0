/// <summary>
/// The Java keywords that the converter looks for.
/// </summary>
internal static class JavaKeywords
{
    /// <summary>
    /// The constants give the keyword text that other code matches, and IsKeyword does not read
    /// them, so "abstract" or "void" count as keywords only where a caller compares with the
    /// constant.
    /// </summary>
    public const string ABSTRACT_KEYWORD = "abstract";
    public const string BREAK_KEYWORD = "break";
    public const string CASE_KEYWORD = "case";
    public const string CATCH_KEYWORD = "catch";
    public const string CLASS_KEYWORD = "class";
    public const string CONTINUE_KEYWORD = "continue";
    public const string DEFAULT_KEYWORD = "default";
    public const string EXTENDS_KEYWORD = "extends";
    public const string FINAL_KEYWORD = "final";
    public const string IMPLEMENTS_KEYWORD = "implements";
    public const string PRIVATE_KEYWORD = "private";
    public const string PROTECTED_KEYWORD = "protected";
    public const string PUBLIC_KEYWORD = "public";
    public const string RETURN_KEYWORD = "return";
    public const string STATIC_KEYWORD = "static";
    public const string SUPER_KEYWORD = "super";
    public const string SWITCH_KEYWORD = "switch";
    public const string THIS_KEYWORD = "this";
    public const string THROW_KEYWORD = "throw";
    public const string THROWS_KEYWORD = "throws";
    public const string TRY_KEYWORD = "try";
    public const string VOID_KEYWORD = "void";
    public const string WHILE_KEYWORD = "while";
    /// <summary>
    /// QualifyCalls checks for this word before a name so that a constructor call, "new T(x)", gets
    /// no qualifier.
    /// </summary>
    public const string NEW_KEYWORD = "new";

    public const string Override = "@Override";

    /// <summary>
    /// QualifyCalls leaves a name in this set unqualified, so "if (x)" stays as it is, and
    /// IsSwitchLabel does not take "word:" as a statement label when the word is here.
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<string> _statementKeywords = new System.Collections.Generic.HashSet<string>
    {
        "if", "else", "for", "while", "do", "switch", "case", "catch", "try", "finally", "return", "throw", "new", "synchronized",
        "this", "super", "assert", "break", "continue", "instanceof", "class", "interface", "enum", "import", "package"
    };

    /// <summary>
    /// Whether the word is a Java keyword that can stand before a '(' without being a call.
    /// </summary>
    public static bool IsKeyword(string word)
    {
        // The set uses the default ordinal comparer, so the match is case-sensitive: "If" gives
        // false.
        return _statementKeywords.Contains(word);
    }
}
