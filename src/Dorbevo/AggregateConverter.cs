/*
 * Converts each .java file under a source folder into a .py file at the same relative path under a
 * target folder, and can also copy the other files across. The folders are checked first, then the
 * files are listed and the window is put into its busy, progress-showing state. Each file is
 * converted on a worker task, and the helper files it needs are written beside it. The abort flag
 * is checked before each file and before copying. A finally block always gives the window back,
 * even when an I/O error or an abort ends the run. History and completion messages happen only
 * when the run finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dorbevo;

namespace AggregateConverterAvalonia
{
    /// <summary>
    /// Converts a folder: every .java file under the source folder becomes a .py file at the same
    /// relative path under the target folder, off the UI thread, with the main window showing the
    /// pass, the file and the count.
    /// </summary>
    internal static class Converter
    {
        /// <summary>
        /// multiple: one of several conversions in a row, which reports only failures; silent: no
        /// questions or messages at all. True when the folder was converted to the end.
        /// </summary>
        public static async Task<bool> AggregateConvert(string sourceFolder, string targetFolder, bool multiple, bool silent)
        {
            winMain window = Program.MainWindow;

            if (sourceFolder.Length == 0)
                return await Refuse(silent, "Select a folder for the " + AppCore.SourceLanguageName + " source files.");
            if (!Directory.Exists(sourceFolder))
                return await Refuse(silent, "The " + AppCore.SourceLanguageName + " source folder specified was not found.");
            if (targetFolder.Length == 0)
                return await Refuse(silent, "Enter the " + AppCore.TargetLanguageName + " output folder.");
            // Trailing separators are trimmed so that both paths compare in one form. A source of
            // /a/src refuses a target of /a/src/out, because that target starts with "/a/src/". A
            // target of /a/src2 is allowed, because the appended separator stops it from matching.
            string fullSource = Path.GetFullPath(sourceFolder).TrimEnd(Path.DirectorySeparatorChar);
            string fullTarget = Path.GetFullPath(targetFolder).TrimEnd(Path.DirectorySeparatorChar);
            if (string.Equals(fullSource, fullTarget, StringComparison.Ordinal) || fullTarget.StartsWith(fullSource + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                return await Refuse(silent, "The output folder must not be the source folder or inside it.");

            // The question is asked only for an interactive, single conversion into a target
            // folder that already has entries; batch and silent runs overwrite without asking.
            if (!silent && !multiple && Directory.Exists(fullTarget) && Directory.EnumerateFileSystemEntries(fullTarget).Any())
            {
                if (!await MessageDialogs.AskYesNo(window, "The output folder " + fullTarget + " already exists - files in it may be overwritten - continue?"))
                    return false;
            }

            // Ordinal sorting gives the same processing and progress order on every run; the
            // unsorted full list is kept for the optional copy of non-code files.
            List<string> files = Directory.EnumerateFiles(fullSource, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToList();
            List<string> codeFiles = files.Where(IsCodeFile).ToList();
            if (codeFiles.Count == 0)
                return await Refuse(silent, "No " + AppCore.SourceLanguageName + " source files were found in the folder specified.");
            bool copyOthers = Options.General.CopyNonCodeFiles;

            window.SetBusy(true);
            window.ConversionLinksEnabled = false;
            window.TurnOnProgress(codeFiles.Count);
            window.FolderConversionAllowed = false;
            int messages = 0;
            bool completed = false;
            string error = null;
            General_Functions.BeginConversion();
            try
            {
                window.SetPass("Converting");
                // An abort takes effect between files: the file being converted is finished and
                // written, and the loop stops before the next one.
                for (int i = 0; i < codeFiles.Count && !AppCore.ConversionAborted; i++)
                {
                    // Removes the source folder and its separator: /a/src/pkg/A.java gives
                    // pkg/A.java, which becomes /out/pkg/A.py.
                    string relative = codeFiles[i].Substring(fullSource.Length + 1);
                    window.SetFile(relative);
                    string output = Path.Combine(fullTarget, Path.ChangeExtension(relative, AppCore.OutputCodeFileExtension));
                    var time = System.Diagnostics.Stopwatch.StartNew();
                    // The conversion runs off the UI thread and returns the number of messages it
                    // left in that file, which is added to the run's total.
                    messages += await Task.Run(() => ConvertFile(codeFiles[i], output));
                    // The helper classes and main function that the file used go beside it.
                    ConversionErrorManager.WriteErrorFiles(Path.GetDirectoryName(output));
                    // Clears the collected helper files so the next file's folder gets only what
                    // that file used.
                    ConversionErrorManager.ResetErrorFiles();
                    General_Functions.RecordFileProcessed(relative, time);
                    window.SetProgress(i + 1);
                    AppCore.MarkActivity(true);
                }

                if (copyOthers && !AppCore.ConversionAborted)
                {
                    window.SetPass("Copying other files");
                    foreach (string file in files.Where(f => !IsCodeFile(f)))
                    {
                        string relative = file.Substring(fullSource.Length + 1);
                        window.SetFile(relative);
                        string copy = Path.Combine(fullTarget, relative);
                        // The target subfolder may not exist yet, and an existing copy is
                        // overwritten.
                        await Task.Run(() => { Directory.CreateDirectory(Path.GetDirectoryName(copy)); File.Copy(file, copy, true); });
                    }
                }
                // An abort during the loop or the copy leaves completed false, so the run is
                // reported as cancelled.
                completed = !AppCore.ConversionAborted;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                error = "The conversion stopped: " + e.Message;
            }
            finally
            {
                window.TurnOffProgress();
                window.SetBusy(false);
                window.FolderConversionAllowed = true;
                General_Functions.EndConversion(AppCore.ConversionAborted);
            }

            if (error != null)
                return await Refuse(silent, error);
            // A cancelled run adds no history entry and does not mark the conversion complete in
            // the window.
            if (!completed)
            {
                if (!silent)
                    await MessageDialogs.ShowMessage(window, "The folder conversion was cancelled.");
                return false;
            }

            ConversionHistory.Add(fullSource, fullTarget, DateTime.Now, messages);
            window.ConversionCompleted(fullTarget);
            if (App.IsFreeEdition && !silent)
                await App.ShowFreeEditionNotice();
            if (!silent && !multiple)
                await MessageDialogs.ShowMessage(window, "The conversion is complete: " + codeFiles.Count + " " + AppCore.SourceLanguageName + " file" + (codeFiles.Count == 1 ? "" : "s") + " converted.");
            return true;
        }

        private static bool IsCodeFile(string path)
        {
            return string.Equals(Path.GetExtension(path), AppCore.SourceCodeFileExtension, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Converts one file and writes its output; gives the number of conversion messages in it.
        /// </summary>
        private static int ConvertFile(string sourceFile, string outputFile)
        {
            FileIO.ReadOrImportTextFile(sourceFile, out string code);
            var conversionData = new ConversionData(code, true, sourceFile);
            conversionData.Convert();
            string output = conversionData.OutputCode;
            // Converts Windows line endings to "\n" when that option is set.
            if (Options.General.UseSlashNLineEndings)
                output = output.Replace("\r\n", "\n");
            // FileIO.WriteByteOrderMark decides whether the UTF-8 output starts with a byte order
            // mark.
            FileIO.WriteFile(outputFile, output, new System.Text.UTF8Encoding(FileIO.WriteByteOrderMark));
            return conversionData.MessageCount;
        }

        private static async Task<bool> Refuse(bool silent, string message)
        {
            if (!silent)
                await MessageDialogs.ShowMessage(Program.MainWindow, message);
            return false;
        }
    }
}
