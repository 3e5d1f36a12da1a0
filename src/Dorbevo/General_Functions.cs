using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Dorbevo
{
    /// <summary>
    /// The diagnostic records that the Diagnostic Options dialog turns on and shows: the files of
    /// the last folder conversion with the time each took, and the lines that a cancelled
    /// conversion had parsed.
    /// </summary>
    internal static class General_Functions
    {
        public static bool _Process_By_File_And_Record_Time
        {
            get { return DorbevoSettings.GetBoolean("process_by_file_and_record_time", false); }
            set { DorbevoSettings.SetBoolean("process_by_file_and_record_time", value); }
        }

        public static bool _Record_Last_Cancelled_Conversion_Lines_Parsed
        {
            get { return DorbevoSettings.GetBoolean("record_last_cancelled_conversion_lines_parsed", false); }
            set { DorbevoSettings.SetBoolean("record_last_cancelled_conversion_lines_parsed", value); }
        }

        public static string _Last_Conversion_Process_File_Name => Path.Combine(AppCore.AppDataFolder, "last_conversion_process.txt");

        public static string _Last_Cancelled_Conversion_File_Name => Path.Combine(AppCore.AppDataFolder, "last_cancelled_conversion_lines_parsed.txt");

        private static readonly StringBuilder _process = new StringBuilder();
        private static readonly StringBuilder _linesParsed = new StringBuilder();

        /// <summary>
        /// Starts the records of a new conversion.
        /// </summary>
        public static void BeginConversion()
        {
            lock (_process) _process.Clear();
            lock (_linesParsed) _linesParsed.Clear();
        }

        public static void RecordFileProcessed(string file, Stopwatch time)
        {
            if (_Process_By_File_And_Record_Time)
                lock (_process) _process.AppendLine(file + "\t" + time.ElapsedMilliseconds + " ms");
        }

        /// <summary>
        /// Records a line that a pass is about to convert; lines of nested fragments are marked.
        /// </summary>
        public static void RecordLineParsed(string line, string pass, string fileName, bool isNested)
        {
            if (_Record_Last_Cancelled_Conversion_Lines_Parsed)
                lock (_linesParsed) _linesParsed.AppendLine(fileName + " " + pass + (isNested ? " (fragment)" : "") + ": " + line);
        }

        /// <summary>
        /// Records how long a pass over a file took.
        /// </summary>
        public static void RecordPassTime(string fileName, int milliseconds, string pass)
        {
            if (_Process_By_File_And_Record_Time)
                lock (_process) _process.AppendLine(fileName + "\t" + pass + "\t" + milliseconds + " ms");
        }

        /// <summary>
        /// Writes the records that are turned on; the lines parsed only for a cancelled conversion.
        /// </summary>
        public static void EndConversion(bool cancelled)
        {
            if (_Process_By_File_And_Record_Time)
                lock (_process) File.WriteAllText(_Last_Conversion_Process_File_Name, _process.ToString());
            if (_Record_Last_Cancelled_Conversion_Lines_Parsed && cancelled)
                lock (_linesParsed) File.WriteAllText(_Last_Cancelled_Conversion_File_Name, _linesParsed.ToString());
        }
    }
}
