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

    public void Convert()
    {
        throw new NotSupportedException("The conversion engine is not in the build yet.");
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
