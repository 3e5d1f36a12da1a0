/*
 * Tracks which extra Python code a conversion needs (a list helper class, a Closeable class or a
 * main function) and emits it. Converter code marks an entry as used. For a snippet,
 * OutputCleanup.Apply appends every used entry to the output and clears its flag. Otherwise
 * WriteErrorFiles writes each used entry to its own file in a given folder. CreateMainFunction
 * builds the main text from the current ConversionContext and marks that entry used, and
 * ResetErrorFiles clears every flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dorbevo;
using JavaToPythonConverter;

internal static class ConversionErrorManager
{
    /// <summary>
    /// Holds the three entries; the static constructor fills it, and its flags are shared by all
    /// callers.
    /// </summary>
    private static readonly Dictionary<HelperKind, ConversionErrorManagementObject> _errorFileDict =
        new Dictionary<HelperKind, ConversionErrorManagementObject>();

    private static string _primaryCode;
    private static string _callToMain;

    static ConversionErrorManager() { InitializeErrorFileDict(); }

    private static void InitializeErrorFileDict()
    {
        _errorFileDict.Clear();

        _errorFileDict.Add(HelperKind.ArrayHelper, new ConversionErrorManagementObject(
            JavaToPythonHelperClasses.ArrayHelperClassName,
            JavaToPythonHelperClasses.ArrayHelperClassName + App.HeaderFileExtension,
            JavaToPythonHelperClasses.ArrayHelperClassText));

        _errorFileDict.Add(HelperKind.CloseableInterface, new ConversionErrorManagementObject(
            JavaToPythonHelperClasses.CloseableInterfaceFileName,
            JavaToPythonHelperClasses.ClosesableInterfaceClassName + App.HeaderFileExtension,
            JavaToPythonHelperClasses.CloseableInterfaceClassText));

        // The main entry starts with no class name, file name or text. CreateMainFunction sets its
        // file name, its content comes from _callToMain, and the empty class name keeps MarkUsed
        // from adding it to SnippetFiles.
        _errorFileDict.Add(HelperKind.MainFunction, new ConversionErrorManagementObject("", "", ""));
    }

    /// <summary>
    /// A kind missing from the dictionary is ignored here and reads as unused.
    /// </summary>
    public static void MarkErrorFileUsed(HelperKind file) { if (_errorFileDict.ContainsKey(file)) _errorFileDict[file].MarkUsed(); }

    public static bool IsErrorFileUsed(HelperKind file) { return _errorFileDict.ContainsKey(file) && _errorFileDict[file].FileIsUsed; }

    public static void ResetErrorFiles() { foreach (HelperKind file in _errorFileDict.Keys) _errorFileDict[file].ResetUsedFile(); }

    public static void SetFilename(HelperKind file, string filename) { if (_errorFileDict.ContainsKey(file)) _errorFileDict[file].SetFilename(filename); }

    public static void AppendErrorContentToConvertedCode(ref string convertedCode)
    {
        foreach (HelperKind file in _errorFileDict.Keys)
        {
            if (!_errorFileDict[file].FileIsUsed)
                continue;

            var sb = new StringBuilder();
            sb.Append("\r\n\r\n" +
                "# " + (file == HelperKind.MainFunction ? "Main function" : "Helper class") + " added by " + App.ProductName + ":");

            if (file == HelperKind.MainFunction)
                sb.Append("\r\n\r\n" + _callToMain);
            else
                sb.Append("\r\n\r\n" + _errorFileDict[file].TextContent);

            convertedCode += sb.ToString();
            // Because the flag is cleared after appending, a later WriteErrorFiles or
            // HasErrorFileUsage no longer sees this entry.
            _errorFileDict[file].ResetUsedFile();
        }
    }

    public static void WriteErrorFiles(string folder)
    {
        // Only one kind of trailing separator is looked for, but TrimEnd removes every repeat of
        // it, so "out//" becomes "out".
        if (folder.EndsWith("\\"))
            folder = folder.TrimEnd('\\');
        else if (folder.EndsWith("/"))
            folder = folder.TrimEnd('/');

        foreach (HelperKind file in _errorFileDict.Keys)
        {
            if (!_errorFileDict[file].FileIsUsed)
                continue;
            string path = folder + Path.DirectorySeparatorChar + _errorFileDict[file].Filename;
            string content;

            if (file == HelperKind.MainFunction)
                content = _callToMain + "\r\n";
            else
                content = _errorFileDict[file].TextContent + "\r\n";

            // The main entry writes _callToMain and the others write their fixed text, each
            // followed by a closing line break.
            FileIO.WriteFile(path, content, new UTF8Encoding(FileIO.WriteByteOrderMark));
        }
    }

    public static bool HasErrorFileUsage
    {
        get
        {
            foreach (HelperKind file in _errorFileDict.Keys)
                if (_errorFileDict[file].FileIsUsed)
                    return true;
            return false;
        }
    }

    public static void CreateMainFunction()
    {
        _callToMain = "";

        // This is the module name of the code being converted. An empty name in a snippet falls
        // back to "snippet", so the main file name becomes "snippet_main" plus the header
        // extension.
        _primaryCode = ConversionContext.Current.GetModuleName();

        if (App.IsSnippetConversion && _primaryCode.Length == 0)
            _primaryCode = "snippet";

        MarkErrorFileUsed(HelperKind.MainFunction);
        SetFilename(HelperKind.MainFunction, _primaryCode.ToLower() + "_main" + App.HeaderFileExtension);

        // The call goes to the class that declares main: "App.main([])". Beside a converted file,
        // the main function imports that class from its module.
        string className = ConversionContext.Current.ClassName;
        // With no class name the call is a bare "main([])" and no import is written. A snippet
        // never gets the import, since its main text is appended to the same output.
        string codeSpace = className.Length > 0 ? className + "." : "";
        if (!App.IsSnippetConversion && className.Length > 0 && ConversionContext.Current.ModuleName.Length > 0)
            _callToMain += "from " + ConversionContext.Current.ModuleName + " import " + className + "\r\n\r\n";

        _callToMain += "def main():";
        _callToMain += "\r\n" + PyFormatting.Indent + codeSpace + "main([])";
        _callToMain += "\r\n" + "";
        _callToMain += "\r\n" + "if __name__ == \"__main__\":";
        _callToMain += "\r\n" + PyFormatting.Indent + "main()";

        if (!App.IsSnippetConversion)
            _callToMain += "\r\n";
    }

    /// <summary>
    /// One helper entry: its class name for SnippetFiles, the file name it is written under, the
    /// text it contributes, and whether it has been marked used since its last reset.
    /// </summary>
    private class ConversionErrorManagementObject
    {
        private readonly string ClassName;
        public readonly string TextContent;

        public string Filename { get; private set; }

        public bool FileIsUsed { get; private set; }

        public ConversionErrorManagementObject(string classname, string filename, string textContent)
        {
            ClassName = classname;
            Filename = filename;
            TextContent = textContent;
        }

        public void MarkUsed()
        {
            FileIsUsed = true;
            // In a snippet conversion, a used helper with a class name is also recorded in
            // SnippetFiles, which keeps each name once.
            if (App.IsSnippetConversion && this.ClassName.Length > 0)
                SnippetFiles.AddFileName(this.ClassName);
        }

        public void ResetUsedFile() { FileIsUsed = false; }

        public void SetFilename(string filename) { Filename = filename; }
    }
}

/// <summary>
/// The last step of a conversion: a snippet gets the helper classes and main function that it
/// used appended; for a file, the folder conversion writes them beside the output instead.
/// "ignore" marker lines go, the placeholder "python_print" becomes print, and an empty block
/// gets "pass".
/// </summary>
internal static class OutputCleanup
{
    /// <summary>
    /// Order matters: the appended helper and main text also pass through the marker removal, the
    /// print rewrite and the pass insertion below.
    /// </summary>
    public static void Apply(ref string pythonCode)
    {
        if (App.IsSnippetConversion)
            ConversionErrorManager.AppendErrorContentToConvertedCode(ref pythonCode);
        var lines = new List<string>(TextUtilities.ConvertToLinesArray(pythonCode));
        lines.RemoveAll(line => line == "ignore");
        // The console calls are written as "python_print" so that no rewrite of user names
        // touches them; in the output they are print.
        for (int i = 0; i < lines.Count; i++)
            lines[i] = TextUtilities.ReplaceWord(lines[i], "python_print", "print", true, true);
        // A block header whose block kept no statement (an empty Java block, a case that only
        // breaks) gets "pass".
        for (int i = lines.Count - 1; i >= 0; i--)
        {
            // Walking from the end lets an inserted "pass" sit at i + 1 without shifting the lines
            // still to be visited.
            string code = lines[i].Trim();
            if (!code.EndsWith(":") || code.StartsWith("#"))
                continue;
            int next = i + 1;
            // Blank and comment lines are skipped, so a header followed only by a comment still
            // counts as empty.
            while (next < lines.Count && (lines[next].Trim().Length == 0 || lines[next].TrimStart().StartsWith("#")))
                next++;
            string indentation = TextUtilities.GetIndentation(lines[i]);
            // Example: "    if x:" followed by "    else:" has no deeper line after it, so a
            // "pass" one Indent deeper is inserted beneath it. A header on the last line gets one
            // too.
            if (next >= lines.Count || TextUtilities.GetIndentation(lines[next]).Length <= indentation.Length)
                lines.Insert(i + 1, indentation + PyFormatting.Indent + "pass");
        }
        pythonCode = string.Join("\r\n", lines);
    }
}
