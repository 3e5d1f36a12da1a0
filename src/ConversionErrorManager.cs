using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Tracks which helper classes and the main function were used during a conversion, and either
/// appends them to the output or writes them as separate files.
/// </summary>
internal static class ConversionErrorManager
{
    private static readonly Dictionary<ErrorFile, ConversionErrorManagementObject> _errorFileDict =
        new Dictionary<ErrorFile, ConversionErrorManagementObject>();

    private static string _primaryCode;
    private static string _callToMain;

    /// <summary>
    /// The map is filled once per process; ResetErrorFiles only clears the used flags, and keys are
    /// never removed.
    /// </summary>
    static ConversionErrorManager() { InitializeErrorFileDict(); }

    private static void InitializeErrorFileDict()
    {
        _errorFileDict.Clear();

        _errorFileDict.Add(ErrorFile.ArrayHelper, new ConversionErrorManagementObject(
            JavaToPythonHelperClasses.ArrayHelperClassName,
            JavaToPythonHelperClasses.ArrayHelperClassName + App.HeaderFileExtension,
            JavaToPythonHelperClasses.ArrayHelperClassText));

        _errorFileDict.Add(ErrorFile.CloseableInterface, new ConversionErrorManagementObject(
            JavaToPythonHelperClasses.CloseableInterfaceFileName,
            JavaToPythonHelperClasses.ClosesableInterfaceClassName + App.HeaderFileExtension,
            JavaToPythonHelperClasses.CloseableInterfaceClassText));

        // The main function has no class name, file name or fixed text; CreateMainFunction sets
        // its file name and generates its text.
        _errorFileDict.Add(ErrorFile.MainFunction, new ConversionErrorManagementObject("", "", ""));
    }

    public static void MarkErrorFileUsed(ErrorFile file) { if (_errorFileDict.ContainsKey(file)) _errorFileDict[file].MarkUsed(); }

    public static bool IsErrorFileUsed(ErrorFile file) { return _errorFileDict.ContainsKey(file) && _errorFileDict[file].FileIsUsed; }

    public static void ResetErrorFiles() { foreach (ErrorFile file in _errorFileDict.Keys) _errorFileDict[file].ResetUsedFile(); }

    public static void SetFilename(ErrorFile file, string filename) { if (_errorFileDict.ContainsKey(file)) _errorFileDict[file].SetFilename(filename); }

    /// <summary>
    /// Appends each used helper to the converted text and clears its used flag, so a second call
    /// adds nothing unless the helper is marked again.
    /// </summary>
    public static void AppendErrorContentToConvertedCode(ref string cfi)
    {
        foreach (ErrorFile file in _errorFileDict.Keys)
        {
            if (!_errorFileDict[file].FileIsUsed)
                continue;

            var sb = new StringBuilder();
            sb.Append("\r\n\r\n" +
                "# " + (file == ErrorFile.MainFunction ? "Main function" : "Helper class") + " added by " + App.ProductName + ":");

            // The main function text lives in _callToMain, not in TextContent, which stays empty
            // for that entry.
            if (file == ErrorFile.MainFunction)
                sb.Append("\r\n\r\n" + _callToMain);
            else
                sb.Append("\r\n\r\n" + _errorFileDict[file].TextContent);

            cfi += sb.ToString();
            _errorFileDict[file].ResetUsedFile();
        }
    }

    /// <summary>
    /// Writes every used helper into folder without resetting the used flags.
    /// </summary>
    public static void WriteErrorFiles(string folder)
    {
        // Only one kind of trailing separator is removed, since a separator is added again before
        // each file name.
        if (folder.EndsWith("\\"))
            folder = folder.TrimEnd('\\');
        else if (folder.EndsWith("/"))
            folder = folder.TrimEnd('/');

        foreach (ErrorFile file in _errorFileDict.Keys)
        {
            if (!_errorFileDict[file].FileIsUsed)
                continue;
            string path = folder + Path.DirectorySeparatorChar + _errorFileDict[file].Filename;
            string content;

            if (file == ErrorFile.MainFunction)
                content = _callToMain + "\r\n";
            else
                content = _errorFileDict[file].TextContent + "\r\n";

            StreamWriterWithEncoding.WriteAllText(path, content, new UTF8Encoding(StreamWriterWithEncoding.UseByteOrderMark));
        }
    }

    public static bool HasErrorFileUsage
    {
        get
        {
            foreach (ErrorFile file in _errorFileDict.Keys)
                if (_errorFileDict[file].FileIsUsed)
                    return true;
            return false;
        }
    }

    /// <summary>
    /// Builds the main function and marks it used. Call it after the package tracker holds the
    /// module and package names, because both are read here.
    /// </summary>
    public static void CreateMainFunction()
    {
        _callToMain = "";

        _primaryCode = PackageTracker.Instance.GetModuleName();

        // A snippet with no module name falls back to "snippet", so the file becomes
        // "snippet_main" plus the header extension rather than a bare "_main".
        if (App.IsSnippetConversion && _primaryCode.Length == 0)
            _primaryCode = "snippet";

        MarkErrorFileUsed(ErrorFile.MainFunction);
        SetFilename(ErrorFile.MainFunction, _primaryCode.ToLower() + "_main" + App.HeaderFileExtension);

        // A non-empty package gives a qualified call, so package "app" produces "app.main([])".
        string codeSpace = PackageTracker.Instance.PackageName;
        if (codeSpace.Length > 0)
            codeSpace = codeSpace + ".";

        _callToMain += "def main():";
        _callToMain += "\r\n" + PyFormatting.Indent + codeSpace + "main([])";
        _callToMain += "\r\n" + "";
        _callToMain += "\r\n" + "if __name__ == \"__main__\":";
        _callToMain += "\r\n" + PyFormatting.Indent + "main()";

        // Snippet output gets no trailing line break after the final main() call.
        if (!App.IsSnippetConversion)
            _callToMain += "\r\n";
    }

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
            // In a snippet, a helper with a class name is registered as an extra file; the main
            // function has none and is skipped.
            if (App.IsSnippetConversion && this.ClassName.Length > 0)
                SnippetFiles.AddFileName(this.ClassName);
        }

        public void ResetUsedFile() { FileIsUsed = false; }

        public void SetFilename(string filename) { Filename = filename; }
    }
}
