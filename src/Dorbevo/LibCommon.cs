using System;
using System.IO;

namespace DorbevoSoftwareSolutions
{
    /// <summary>
    /// Text and file services shared by the main window.
    /// </summary>
    internal static class LibCommon
    {
        internal static class FileService
        {
            /// <summary>
            /// Replaces every occurrence of find; matchCase and wholeWord narrow what matches.
            /// </summary>
            public static string ReplaceText(string text, string find, string replacement, bool matchCase, bool allowPartialWord)
            {
                var result = new System.Text.StringBuilder();
                int start = 0;
                for (int index = Dorbevo.TextSearch.FindNext(text, find, 0, matchCase, !allowPartialWord); index >= 0; index = Dorbevo.TextSearch.FindNext(text, find, start, matchCase, !allowPartialWord))
                {
                    result.Append(text, start, index - start).Append(replacement);
                    start = index + find.Length;
                }
                return result.Append(text, start, text.Length - start).ToString();
            }

            /// <summary>
            /// Whether the folder holds a file with the extension; the search starts at the folder
            /// given by the first position characters of the path.
            /// </summary>
            public static bool HasFile(string folder, int lastPosition, string extension, bool includeSubfolders, bool matchCase)
            {
                string path = folder.Substring(0, Math.Min(folder.Length, lastPosition + 1));
                if (!Directory.Exists(path))
                    return false;
                string ext = extension.StartsWith(".") ? extension : "." + extension;
                foreach (string file in Directory.EnumerateFiles(path, "*", includeSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                {
                    if (file.EndsWith(ext, matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                return false;
            }
        }

        internal static class StringFileService
        {
            public static bool EncodingDialogShown
            {
                get { return DorbevoSettings.GetBoolean("encoding_dialog_shown", false); }
                set { DorbevoSettings.SetBoolean("encoding_dialog_shown", value); }
            }
        }
    }
}
