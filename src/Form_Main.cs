/*
 * Drives snippet and sample conversion for the main window and saves converted code.
 * ConvertSnippetAndShow checks that no conversion is running and the source is not blank, blocks
 * further snippet conversions, then calls ConvertSnippet with RunConversionAsync, which runs the
 * conversion on a worker thread while the window shows busy. ConvertSnippet screens out ASP.NET
 * pages and known sample snippets and reports through a ConvertSnippetResult that the caller
 * applies. The shared IsConvertingSnippet flag is raised during each conversion and lowered in
 * finally blocks.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Dorbevo;
using JavaToPythonConverter;

internal static class Form_Main
{
    /// <summary>
    /// Lets the caller choose how the conversion is run, so ConvertSnippet itself never touches the
    /// main window.
    /// </summary>
    public delegate Task ConvertCodeAsync(ConversionData conversionData);

    internal class ConvertSnippetResult
    {
        /// <summary>
        /// Set only when one of the first two samples was converted; the caller then refreshes the
        /// window for the free edition.
        /// </summary>
        public bool refreshForFreeEdition;
        public string outputCode = "";
        public string message = "";
    }

    public static async Task<ConvertSnippetResult> ConvertSnippet(string sourceCode, string coding, string filenamesCommandLines, ConvertCodeAsync convertCodeAsync)
    {
        ConvertSnippetResult convertSnippetResult = new();

        if (AppCore.IsASP || AppCore.IsPHP)
        {
            // A quick text search comes first; only on a hit are lines examined one by one,
            // skipping blank and comment lines, after HandleExcludedStrings has processed each,
            // before the snippet is refused.
            if (TextUtilities.IndexOf(sourceCode, "page language") > -1 || TextUtilities.IndexOf(sourceCode, "script language") > -1)
            {
                FormCustomCodeConversion.BuildAspPhpJavaScriptCode();

                IReadOnlyList<string> lines = new List<string>(TextUtilities.ConvertToLinesArray(sourceCode));

                string dummySingleQuote = null;
                for (int i = 0; i < lines.Count; ++i)
                {
                    string line = lines[i].Trim();
                    if (line.Length == 0 || TextUtilities.StartsWith(line, FormCustomCodeConversion.StartOfCommentToken))
                        continue;

                    FormCustomCodeConversion.HandleExcludedStrings(ref line, ref dummySingleQuote);

                    if (TextUtilities.IndexOf(line, "page language", 0, false) > -1 || TextUtilities.IndexOf(line, "script language", 0, false) > -1)
                    {
                        convertSnippetResult.message = "ASP.NET script is not converted by " + AppCore.ProductName + ".";

                        return convertSnippetResult;
                    }
                }
            }
        }

        // Raised before the try so the finally lowers it on every path, including the early sample
        // returns.
        FormNetSnippetConversion.IsConvertingSnippet = true;

        try
        {
            Dependencies.PrepareForConvert();

            // When conversion is blocked, the sample output text is returned instead of converting
            // the real source.
            if (AppCore.isConversionBlocked)
            {
                convertSnippetResult.outputCode = SnippetSamples.GetConvertedText();
                return convertSnippetResult;
            }

            // Exact matches with the first two samples count as sample conversions and ask for a
            // free-edition refresh; the third and fourth return the same output without either.
            if (sourceCode == SnippetSamples.GetFirstSampleSource() || sourceCode == SnippetSamples.GetSecondSampleSource())
            {
                AppCore.RecordSampleConversion();
                convertSnippetResult.refreshForFreeEdition = true;
                convertSnippetResult.outputCode = SnippetSamples.GetConvertedText();
                return convertSnippetResult;
            }

            if (sourceCode == SnippetSamples.GetThirdSampleSource() || sourceCode == SnippetSamples.GetFourthSampleSource())
            {
                convertSnippetResult.outputCode = SnippetSamples.GetConvertedText();
                return convertSnippetResult;
            }

            ConversionData conversionData = new ConversionData(sourceCode, false, "");
            await convertCodeAsync(conversionData);
            convertSnippetResult.outputCode = conversionData.OutputCode;
        }
        finally
        {
            FormNetSnippetConversion.IsConvertingSnippet = false;
        }

        return convertSnippetResult;
    }

    public static void SaveFile(string filePath, string code)
    {
        // An existing file is never overwritten: it is renamed to .bak, or if that exists to the
        // first free .bakN; with file.cs.bak and file.cs.bak1 present it becomes file.cs.bak2.
        if (File.Exists(filePath))
        {
            if (!File.Exists(filePath + ".bak"))
            {
                File.Move(filePath, filePath + ".bak");
            }
            else
            {
                int backupNumber = 1;
                while (File.Exists(filePath + ".bak" + backupNumber.ToString()))
                {
                    backupNumber++;
                }
                File.Move(filePath, filePath + ".bak" + backupNumber.ToString());
            }
        }

        AppSettings.LastSaveFolder = Path.GetDirectoryName(filePath);

        // Code with any CRLF is written trimmed but otherwise untouched; code with only LF endings
        // has each LF turned into CRLF.
        if (code.Contains("\r\n"))
        {
            FileIO.WriteFile(filePath, code.Trim(), new UTF8Encoding(FileIO.WriteByteOrderMark));
            return;
        }

        FileIO.WriteFile(filePath, code.Trim().Replace("\n", "\r\n"), new UTF8Encoding(FileIO.WriteByteOrderMark));
    }

    public static async Task RunConversionAsync(ConversionData conversionData)
    {
        Program.MainWindow.SetBusy(true);
        try
        {
            // Convert runs on a thread-pool thread so the UI stays responsive; the finally clears
            // the busy state even if it throws.
            await Task.Run(() => conversionData.Convert());
        }
        finally
        {
            Program.MainWindow.SetBusy(false);
        }
    }

    public static async Task ConvertSample(bool showResult, Sample sample)
    {
        if (await Program.MainWindow.CheckForConversionInProgress())
            return;

        string sourceCode = null;
        string targetCode = null;
        Samples.GetSourceAndTarget(sample.ToString(), out sourceCode, out targetCode);

        FormNetSnippetConversion.IsConvertingSnippet = true;

        Dependencies.PrepareForConvert();

        try
        {
            // Samples go straight to RunConversionAsync, bypassing ConvertSnippet's ASP.NET and
            // sample screening.
            ConversionData conversionData = new ConversionData(sourceCode, true, "");
            await RunConversionAsync(conversionData);
            string convertedCode = conversionData.OutputCode;

            if (showResult)
            {
                Program.MainWindow.SourceCode = sourceCode;
                Program.MainWindow.SetConvertedCode(convertedCode);
            }
        }
        finally
        {
            FormNetSnippetConversion.IsConvertingSnippet = false;
        }
    }

    public static async Task ConvertSnippetAndShow(string sourceCode, string coding, string filenamesCommandLines, bool showMessages)
    {
        if (await Program.MainWindow.CheckForConversionInProgress())
            return;

        if (sourceCode.Trim().Length == 0)
        {
            if (showMessages)
            {
                await MessageDialogs.ShowMessage(Program.MainWindow, "Enter some " + AppCore.SourceLanguageName + " code to convert.");
                Program.MainWindow.FocusOnSnippetSource();
            }
            return;
        }

        // Disabled before the try so the finally always re-enables it, whatever the conversion
        // outcome.
        Program.MainWindow.SnippetConversionAllowed = false;

        try
        {
            ConvertSnippetResult convertSnippetResult = await ConvertSnippet(sourceCode, coding, filenamesCommandLines, RunConversionAsync);

            if (convertSnippetResult.refreshForFreeEdition)
            {
                Program.MainWindow.RefreshForFreeEdition();
            }

            if (convertSnippetResult.message.Length > 0 && showMessages)
            {
                await MessageDialogs.ShowMessage(Program.MainWindow, convertSnippetResult.message);
            }

            // An empty result clears the output pane rather than leaving text from a previous run.
            if (convertSnippetResult.outputCode.Length > 0)
            {
                Program.MainWindow.SetConvertedCode(convertSnippetResult.outputCode);
            }
            else
            {
                Program.MainWindow.OutputCode = "";
            }

            // Runs only when the flag is set, and still inside the try, so snippet conversion
            // stays disabled until it finishes.
            if (FormNetSnippetConversion.RunAfterConversion)
            {
                await Program.MainWindow.AfterSnippetConversionAsync();
            }
        }
        finally
        {
            Program.MainWindow.SnippetConversionAllowed = true;
        }
    }
}
