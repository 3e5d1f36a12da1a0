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
    /// before conversion; the symbols of an earlier conversion are forgotten first.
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
        OutputCode = JavaToPythonConverter.CodeConverter.Convert(source, FullConversion, FilePath);
        MessageCount = ConversionErrors.NotesWritten;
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
