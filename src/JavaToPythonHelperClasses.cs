internal static class JavaToPythonHelperClasses
{
    /// <summary>
    /// The file name is returned as a fixed literal, while the array helper's file name is built
    /// from the class name plus the header extension.
    /// </summary>
    public static string CloseableInterfaceFileName { get { return "closeable_interface.py"; } }

    public static string ClosesableInterfaceClassName { get { return "Closeable"; } }

    /// <summary>
    /// Closeable provides a no-op close so converted classes that implemented the Java interface
    /// still have a base class with that method.
    /// </summary>
    public static string CloseableInterfaceClassText
    {
        get
        {
            string text =
                "class " + ClosesableInterfaceClassName + ":\r\n" +
                "    def close(self):\r\n" +
                "        pass";
            return text;
        }
    }

    public static string ArrayHelperClassName { get { return "Arrays"; } }

    public static string ArrayHelperCopyOfMethodName { get { return "copy_of"; } }

    /// <summary>
    /// Python keeps only the last def of a given name, so one fill takes both Java forms: a value
    /// alone fills the whole list, an index range and a value fill that range.
    /// </summary>
    public static string ArrayHelperClassText
    {
        get
        {
            string text =
"# ---------------------------------------------------------------------------------------------------------\r\n" +
"# Copyright © " + CopyrightInfo.CopyrightYearRange(App.ProductName) + " Contoso Labs, Inc.\r\n" +
"# This class can be used by anyone provided that the copyright notice remains intact.\r\n" +
"#\r\n" +
"# This class is used to replace some calls to java.util.Arrays methods with the Python equivalent.\r\n" +
"# ---------------------------------------------------------------------------------------------------------\r\n" +
"class " + ArrayHelperClassName + ":\r\n" +
"    @staticmethod\r\n" +
"    def " + ArrayHelperCopyOfMethodName + "(lst, length, default):\r\n" +
"        out = lst.copy()\r\n" +
"        out[length:] = [default for _ in range(length - len(lst))]\r\n" +
"        return out\r\n" +
"\r\n" +
"    @staticmethod\r\n" +
"    def fill(lst, *args):\r\n" +
"        from_index, to_index, value = (0, len(lst)) + args if len(args) == 1 else args\r\n" +
"        for i in range(from_index, to_index):\r\n" +
"            lst[i] = value\r\n";
            return text;
        }
    }
}

internal static class CopyrightInfo
{
    /// <summary>
    /// The years of the copyright notice in the helper classes: the build year of this copy.
    /// </summary>
    public static string CopyrightYearRange(string productName)
    {
        return Dorbevo.LicenseProcessing.InstalledCopyBuildDate.Substring(0, 4);
    }
}

/// <summary>
/// The helper classes that a snippet conversion appended to its output.
/// </summary>
internal static class SnippetFiles
{
    private static readonly System.Collections.Generic.List<string> _fileNames = new System.Collections.Generic.List<string>();

    public static System.Collections.Generic.IEnumerable<string> FileNames => _fileNames;

    public static void Clear()
    {
        _fileNames.Clear();
    }

    public static void AddFileName(string className)
    {
        if (!_fileNames.Contains(className))
            _fileNames.Add(className);
    }
}
