namespace Options
{
    /// <summary>
    /// General output and window options.
    /// </summary>
    internal static class General
    {
        /// <summary>
        /// Converted code uses "\n" line endings instead of "\r\n".
        /// </summary>
        public static bool UseSlashNLineEndings
        {
            get { return DorbevoSettings.GetBoolean("use_slash_n_line_endings", false); }
            set { DorbevoSettings.SetBoolean("use_slash_n_line_endings", value); }
        }

        /// <summary>
        /// Spaces in one level of indentation, from 2 to 8.
        /// </summary>
        public static int NumberOfSpaces
        {
            get { return DorbevoSettings.GetInteger("number_of_spaces", 4); }
            set { DorbevoSettings.SetInteger("number_of_spaces", value); }
        }

        public static bool UseTabs
        {
            get { return DorbevoSettings.GetBoolean("use_tabs", false); }
            set { DorbevoSettings.SetBoolean("use_tabs", value); }
        }

        /// <summary>
        /// A folder conversion also copies the files that are not Java code.
        /// </summary>
        public static bool CopyNonCodeFiles
        {
            get { return DorbevoSettings.GetBoolean("copy_non_code_files", false); }
            set { DorbevoSettings.SetBoolean("copy_non_code_files", value); }
        }

        public static bool SyncVerticalScrolling
        {
            get { return DorbevoSettings.GetBoolean("sync_vertical_scrolling", true); }
            set { DorbevoSettings.SetBoolean("sync_vertical_scrolling", value); }
        }

        /// <summary>
        /// Text put before the code of each converted file, "" for none.
        /// </summary>
        public static string FileHeader
        {
            get { return DorbevoSettings.GetString("file_header", ""); }
            set { DorbevoSettings.SetString("file_header", value); }
        }

        /// <summary>
        /// A line whose indentation was kept from the source (a comment, a continued line) is
        /// indented with the unit that the options say, level for level.
        /// </summary>
        public static void ApplyIndentation(ref string line, System.Collections.Generic.List<string> lines, int index)
        {
            string indentation = TextUtilities.GetIndentation(line);
            if (indentation.Length == 0)
                return;
            string unit = PyFormatting.Indent;
            int width = 0;
            foreach (char c in indentation)
                width += c == '\t' ? NumberOfSpaces : 1;
            int spaces = UseTabs ? 1 : System.Math.Max(1, NumberOfSpaces);
            int levels = UseTabs ? width / System.Math.Max(1, NumberOfSpaces) : width / spaces;
            int rest = UseTabs ? width % System.Math.Max(1, NumberOfSpaces) : width % spaces;
            line = TextUtilities.Repeat(levels, unit) + new string(' ', rest) + line.TrimStart();
        }
    }
}

namespace Options
{
    /// <summary>
    /// The words that begin the conversion messages which the converter leaves in its output as
    /// comments.
    /// </summary>
    internal static class Tokens
    {
        public const string WarningMessageToken = "WARNING:";
        public const string NoteMessageToken = "NOTE:";
        public const string TaskMessageToken = "TODO TASK:";
    }
}
