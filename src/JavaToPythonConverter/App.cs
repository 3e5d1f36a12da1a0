using System.Text;
using Dorbevo;

/// <summary>
/// The state of the conversion that the engine reads: cancellation, snippet or whole-file
/// conversion, the Free Edition's line limit, and the line being converted.
/// </summary>
internal static class App
{
    public static string ProductName => AppCore.ProductName;
    public static string CurrentLanguageName => AppCore.TargetLanguageName;
    public static string HeaderFileExtension => AppCore.OutputCodeFileExtension;

    /// <summary>
    /// A cancel asked for in the main window; the passes stop at their next check.
    /// </summary>
    public static bool IsCancelled => AppCore.ConversionAborted;

    public static volatile bool IsConverting;

    /// <summary>
    /// A snippet (rather than a whole file of a folder or a sample) is being converted.
    /// </summary>
    public static bool IsSnippetConversion;

    public static bool IsFreeEdition => LicenseProcessing.IsFreeEdition;

    /// <summary>
    /// An edition other than the Free Edition; some conversion options work only there.
    /// </summary>
    public static bool IsFullEdition => !LicenseProcessing.IsFreeEdition;

    /// <summary>
    /// The Free Edition converts snippets up to its line limit.
    /// </summary>
    public static bool LineLimitActive => IsFreeEdition && IsSnippetConversion;

    /// <summary>
    /// True once the converted line count passes the limit: the output then ends with a note
    /// that says so, and the main window shows the Free Edition notice after the conversion.
    /// </summary>
    public static bool LineLimitReached(int lineCount, StringBuilder output)
    {
        if (lineCount <= LicenseProcessing.FreeEditionLineLimit)
            return false;
        string restriction = "The Free Edition converts up to " + LicenseProcessing.FreeEditionLineLimit + " lines of a snippet at a time.";
        output.Append((output.Length > 0 ? System.Environment.NewLine : "") + "# " + restriction);
        FormNetSnippetConversion.FreeEditionRestriction = restriction;
        FormNetSnippetConversion.RunAfterConversion = true;
        return true;
    }

    /// <summary>
    /// The Free Edition's notice after a folder conversion, with the purchase link.
    /// </summary>
    public static System.Threading.Tasks.Task ShowFreeEditionNotice()
    {
        return new winFreeEditionNag("This folder was converted by the Free Edition of " + ProductName + ".").ShowDialog(Program.MainWindow);
    }

    /// <summary>
    /// The source line and the partly converted line that the engine works on, for the
    /// messages of a failed conversion.
    /// </summary>
    public static string CurrentSourceLine { get; private set; } = "";
    public static string CurrentLine { get; private set; } = "";

    public static void SetCurrentSourceLine(string line)
    {
        CurrentSourceLine = line;
    }

    public static void SetCurrentLine(string line)
    {
        CurrentLine = line;
    }

    /// <summary>
    /// The file being converted, "" for a snippet.
    /// </summary>
    public static string CurrentFileName { get; set; } = "";

    /// <summary>
    /// Set while the symbols are collected, so that a declaration's notes are written once, by
    /// the main pass.
    /// </summary>
    public static bool SuppressParameterNotes { get; set; }

    /// <summary>
    /// A snippet has no imports: the types that it uses are recorded instead.
    /// </summary>
    public static bool TrackTypeUsage => IsSnippetConversion;
}
