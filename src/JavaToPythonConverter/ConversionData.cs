using System;

/// <summary>
/// One conversion: the Java source in, the Python output out.
/// </summary>
internal class ConversionData
{
    public ConversionData(string sourceCode, bool fullConversion, string filePath)
    {
        SourceCode = sourceCode;
        FullConversion = fullConversion;
        FilePath = filePath;
    }

    public string SourceCode { get; }
    public bool FullConversion { get; }
    public string FilePath { get; }
    public string OutputCode { get; private set; } = "";

    /// <summary>
    /// The conversion messages that the output holds.
    /// </summary>
    public int MessageCount { get; private set; }

    /// <summary>
    /// Runs the converter's pipeline on the source, after the custom replacements that apply
    /// before conversion; the symbols of an earlier conversion are forgotten first. The user's
    /// type replacements rename the types in the output (the member replacements of a type have
    /// already applied to its members' uses).
    /// </summary>
    public void Convert()
    {
        App.IsSnippetConversion = FilePath.Length == 0;
        App.CurrentFileName = FilePath;
        ConversionContext.Current.ModuleName = FilePath.Length == 0 ? "" : System.IO.Path.GetFileNameWithoutExtension(FilePath);
        TargetData.Instance.ClearData();
        InstanceFieldTracker.Clear();
        ConversionErrors.ResetCount();
        if (App.IsSnippetConversion)
            ConversionErrorManager.ResetErrorFiles();
        string source = Dorbevo.FormCustomStringReplacements.Apply(SourceCode, true);
        OutputCode = ApplyTypeReplacements(JavaToPythonConverter.CodeConverter.Convert(source, FullConversion, FilePath));
        MessageCount = ConversionErrors.NotesWritten;
    }

    private static string ApplyTypeReplacements(string code)
    {
        System.Collections.Generic.Dictionary<string, string> types;
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Dorbevo.MemberReplacement>> members;
        Dorbevo.TypeAndMemberReplacements.Load(out types, out members);
        foreach (System.Collections.Generic.KeyValuePair<string, string> type in types)
        {
            string original = CodeAnalysis.RemoveTypeArguments(type.Key);
            string replacement = CodeAnalysis.RemoveTypeArguments(type.Value);
            if (original.Length > 0 && replacement.Length > 0)
                code = TextUtilities.ReplaceCode(code, original, replacement, true, true, true);
        }
        return code;
    }
}

/// <summary>
/// Makes the converter ready for a new conversion.
/// </summary>
internal static class Dependencies
{
    public static void PrepareForConvert()
    {
        Dorbevo.AppCore.ConversionAborted = false;
    }
}
