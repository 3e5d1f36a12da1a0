/// <summary>
/// The state that a conversion keeps for a file, a class, a method or a line, cleared where the
/// passes enter a new one.
/// </summary>
internal static class ScopeResets
{
    /// <summary>
    /// A new file: temporary names, recorded type usage, type variables and module imports start
    /// again.
    /// </summary>
    public static void ResetFile()
    {
        TemporaryNames.Reset();
        TypeUsage.Reset();
        TypeHints.Reset();
        TypeInference.Imports.Clear();
        ModuleImports.Reset();
    }

    /// <summary>
    /// A class starts or ends: no local variable of a method stays known.
    /// </summary>
    public static void ResetClass()
    {
        TargetData.Instance.ClearLocalVariables();
        ConversionContext.Current.StatementQualifier = "";
    }

    /// <summary>
    /// A method ends: its locals go out of scope.
    /// </summary>
    public static void ResetMethod()
    {
        TargetData.Instance.ClearLocalVariables();
    }

    /// <summary>
    /// A line starts: the qualifier for its statements is set by the line, if at all.
    /// </summary>
    public static void ResetLine()
    {
        ConversionContext.Current.StatementQualifier = "";
    }
}
