/// <summary>
/// Runs a conversion with progress reporting, and opens the dialogs that list conversion messages
/// or compare source files with converted files. RunConversion connects the conversion's four
/// progress reporters to the main form. In command-line mode it then converts on the calling
/// thread; otherwise it runs the conversion as a task while pumping UI messages. In both modes the
/// converting flag is cleared afterwards. ShowConversionMessages and ShowFileComparison gather file
/// paths by extension under the given folders, using GetFilePaths for folder pairs, and report
/// missing paths in message boxes. The last conversion started is kept in a static field.
/// </summary>
internal static class MiscMethods
{
    private static BaseConversion currentConversion;

    public static void RunConversion(BaseConversion conversion)
    {
        // Set before the try, so the finally below resets it whether Convert returns or throws.
        Globals.IsConverting = true;
        try
        {
            currentConversion = conversion;

            // Each Progress<T> captures the current SynchronizationContext when it is created, so
            // when this runs on the UI thread the four main-form handlers are posted back to that
            // thread instead of being called on the conversion's thread.
            currentConversion.SetProgressReporters(new System.Progress<string>(Globals.MainForm.ReportStatus), new System.Progress<string>(Globals.MainForm.ReportCurrentFile), new System.Progress<int>(Globals.MainForm.ReportProgress), new System.Progress<int>(Globals.MainForm.ReportProgressMaximum));

            if (Globals.IsCommandLineMode)
            {
                // In command-line mode the conversion runs synchronously on this thread and no
                // progress window is shown, so its exceptions propagate directly.
                currentConversion.Convert();
            }
            else
            {
                // Shown before the task starts; the matching HideProgress call is in the finally
                // below.
                Globals.MainForm.ShowProgress(currentConversion.Description);

                // The task is created cold and started explicitly, so Convert runs on a
                // thread-pool thread under the default scheduler.
                System.Threading.Tasks.Task conversionTask = new System.Threading.Tasks.Task(currentConversion.Convert);
                conversionTask.Start();
                // The UI thread is not blocked with Wait: DoEvents lets the posted progress
                // reports and repaints run, and the 10 ms sleep keeps the loop from spinning a
                // core. An exception in the task is rethrown once it has completed.
                while (conversionTask.IsCompleted == false)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                // GetAwaiter().GetResult() rethrows the task's original exception instead of
                // wrapping it in an AggregateException, as Wait or Result would.
                conversionTask.GetAwaiter().GetResult();
            }
        }
        finally
        {
            Globals.IsConverting = false;
            // Hidden only outside command-line mode, which mirrors where ShowProgress was called.
            if (!Globals.IsCommandLineMode)
            {
                Globals.MainForm.HideProgress();
            }
        }
    }

    public static void ShowConversionMessages(string folderPath)
    {
        // An existing folder is scanned; otherwise only a not-found message is shown.
        if (System.IO.Directory.Exists(folderPath))
        {
            try
            {
                Globals.BeginWaitCursor();

                System.Collections.Generic.List<string> filePaths = new System.Collections.Generic.List<string>();
                // C++ output is split into headers and sources, so both *.h and *.cpp files are
                // collected. Other targets use the single target extension: an extension of .vb,
                // for example, gives the pattern *.vb.
                if (App.IsToCpp)
                {
                    FileSystemUtilities.AddFilesRecursively(folderPath, "*.h", filePaths);
                    FileSystemUtilities.AddFilesRecursively(folderPath, "*.cpp", filePaths);
                }
                else
                {
                    FileSystemUtilities.AddFilesRecursively(folderPath, "*" + App.TargetFileExtension, filePaths);
                }
                bool noConversionMessages;
                // The form reports through the out flag whether the files have no messages; when
                // the flag comes back true a message box is shown instead of the dialog, and the
                // form is disposed either way.
                using (frmConversionMessages frm = new frmConversionMessages(filePaths, out noConversionMessages))
                {
                    if (noConversionMessages)
                    {
                        MessageDisplay.Show((System.Windows.Forms.Form)Globals.MainForm, "There are no remaining conversion messages for this item.");
                    }
                    else
                    {
                        frm.ShowDialog(Globals.MainForm);
                    }
                }
            }
            finally
            {
                // Ends the wait cursor even if collecting files or building the form throws.
                Globals.EndWaitCursor();
            }
        }
        else
        {
            MessageDisplay.Show("The path " + folderPath + " was not found.");
        }
    }

    public static void ShowFileComparison(string fromPath, string toPath)
    {
        // Routing depends on the conversion direction. The C#/VB and C++ branches check whether
        // the path is a single file or a folder, while any other direction goes straight to
        // GetFilePaths and the comparison dialog.
        if (App.IsCSharpToVB || App.IsVBToCSharp)
        {
            // A path is treated as a single file first, and as a folder only when no file has that
            // path.
            if (System.IO.File.Exists(fromPath))
            {
                string fromSource = fromPath;
                if (System.IO.File.Exists(fromSource))
                {
                    string cutFromFolderPath = System.IO.Path.GetDirectoryName(fromSource);
                    string toSource = toPath;
                    if (System.IO.File.Exists(toSource))
                    {
                        string cutToFolderPath = System.IO.Path.GetDirectoryName(toSource);
                    }
                    else
                    {
                        MessageDisplay.Show((System.Windows.Forms.Form)Globals.MainForm, "The file " + toSource + " was not found.");
                    }
                }
                else
                {
                    MessageDisplay.Show((System.Windows.Forms.Form)Globals.MainForm, "The file " + fromSource + " was not found.");
                }
            }
            else if (System.IO.Directory.Exists(fromPath))
            {
                string fromRootPath = fromPath;
                string toRootPath = toPath;
                GetFilePaths(fromRootPath, toRootPath, out System.Collections.Generic.List<string> fromFilePaths, out System.Collections.Generic.List<string> toFilePaths);
            }
        }
        else if (App.IsCppToCSharp || App.IsCppToVB)
        {
            if (System.IO.File.Exists(fromPath))
            {
                string fromSource = fromPath;
                if (System.IO.File.Exists(fromSource))
                {
                    string cutFromFolderPath = System.IO.Path.GetDirectoryName(fromSource);
                    string toRootPath = toPath;
                    // For C++ sources the target side is checked as a folder, not as a file.
                    if (!System.IO.Directory.Exists(toRootPath))
                    {
                        MessageDisplay.Show((System.Windows.Forms.Form)Globals.MainForm, "The path " + toRootPath + " was not found.");
                    }
                }
                else
                {
                    MessageDisplay.Show((System.Windows.Forms.Form)Globals.MainForm, "The file " + fromSource + " was not found.");
                }
            }
            else if (System.IO.Directory.Exists(fromPath))
            {
                string fromRootPath = fromPath;
                string toRootPath = toPath;
                GetFilePaths(fromRootPath, toRootPath, out System.Collections.Generic.List<string> fromFilePaths, out System.Collections.Generic.List<string> toFilePaths);
            }
        }
        else
        {
            string fromRootPath = fromPath;
            string toRootPath = toPath;
            GetFilePaths(fromRootPath, toRootPath, out System.Collections.Generic.List<string> fromFilePaths, out System.Collections.Generic.List<string> toFilePaths);
            // GetFilePaths leaves fromFilePaths empty, after showing its own message, when either
            // folder is missing or no source files were found, so the dialog opens only when there
            // are source files to compare.
            if (fromFilePaths.Count > 0)
            {
                using (frmFileComparison frm = new frmFileComparison(fromFilePaths, toFilePaths))
                {
                    frm.ShowDialog(Globals.MainForm);
                }
            }
        }
    }

    /// <summary>
    /// Both out lists are always assigned and start empty. Example: if fromRootPath exists but
    /// holds no files with the source extension, a message is shown and both lists stay empty; the
    /// target folder is scanned for target-extension files only when at least one source file was
    /// found.
    /// </summary>
    private static void GetFilePaths(string fromRootPath, string toRootPath, out System.Collections.Generic.List<string> fromFilePaths, out System.Collections.Generic.List<string> toFilePaths)
    {
        fromFilePaths = new System.Collections.Generic.List<string>();
        toFilePaths = new System.Collections.Generic.List<string>();

        if (System.IO.Directory.Exists(fromRootPath))
        {
            if (System.IO.Directory.Exists(toRootPath))
            {
                FileSystemUtilities.AddFilesRecursively(fromRootPath, "*" + App.SourceFileExtension, fromFilePaths);
                if (fromFilePaths.Count > 0)
                {
                    FileSystemUtilities.AddFilesRecursively(toRootPath, "*" + App.TargetFileExtension, toFilePaths);
                }
                else
                {
                    MessageDisplay.Show((System.Windows.Forms.Form)Globals.MainForm, "The path " + fromRootPath + " did not contain any original source code files.");
                }
            }
            else
            {
                MessageDisplay.Show((System.Windows.Forms.Form)Globals.MainForm, "The path " + toRootPath + " was not found.");
            }
        }
        else
        {
            MessageDisplay.Show((System.Windows.Forms.Form)Globals.MainForm, "The path " + fromRootPath + " was not found.");
        }
    }
}
