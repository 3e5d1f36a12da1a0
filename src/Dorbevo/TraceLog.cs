using System;
using System.IO;
using System.Text;

namespace Dorbevo
{
    /// <summary>
    /// Traces the program's start: each line goes to the log file and is kept in memory, so a crash
    /// report can tell how far the start came.
    /// </summary>
    internal static class TraceLog
    {
        private static readonly StringBuilder _trace = new StringBuilder();

        public static void Write(string line)
        {
            lock (_trace)
            {
                _trace.AppendLine(line);
                try
                {
                    File.AppendAllText(StartupChecks.GetOrCreateLogFilePath(), DateTime.Now.ToString("s") + " " + line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// The trace written so far.
        /// </summary>
        public static string FormNameString
        {
            get { lock (_trace) return _trace.ToString(); }
        }
    }

    internal static class StartupChecks
    {
        /// <summary>
        /// Makes sure the program's data folder exists and starts a new log for this run.
        /// </summary>
        public static void CheckConvertIt()
        {
            string log = GetOrCreateLogFilePath();
            if (File.Exists(log) && new FileInfo(log).Length > 1000000)
                File.Delete(log);
        }

        public static string GetOrCreateLogFilePath()
        {
            return Path.Combine(AppCore.AppDataFolder, "log.txt");
        }
    }

    /// <summary>
    /// Keeps the second viewer at the same vertical position as the first.
    /// </summary>
    internal static class ScrollSync
    {
        public static void SyncVerticalOffset(Avalonia.Controls.ScrollViewer from, Avalonia.Controls.ScrollViewer to)
        {
            if (from == null || to == null)
                return;
            to.Offset = new Avalonia.Vector(to.Offset.X, Math.Min(from.Offset.Y, Math.Max(0, to.Extent.Height - to.Viewport.Height)));
        }
    }
}
