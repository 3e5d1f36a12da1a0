/*
 * Cleans up a converted source folder: it checks the folder paths and stops early with a message
 * when they fail, then switches the form into a busy state. Next it collects the source files,
 * runs the file cleanup on them, records the conversion counts and can copy the other files
 * across. Finally it reports the result to the console or the form. The shared error and cleanup
 * data, and the conversion paths, are reset and set before the cleanup runs, since the cleanup and
 * the counts read from them.
 */
#pragma warning disable 109

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

static class CodeCleanup
{
	public static void CleanupFolder(string sourcePath, string targetPath, bool setPath, bool silent = false)
	{
		ConsoleApp.MainForm.Log("");
		if (App.IsConverting == true)
		{
			return;
		}

		// An empty path and a missing folder are handled the same way: the console flag is
		// cleared, a message is written and the control panel is shown instead of converting.
		if (sourcePath.Length == 0)
		{
			if (ConsoleApp.IsConsoleApplication == true)
			{
				ConsoleApp.IsConsoleApplication = false;
			}
			ConsoleApp.WriteLine("Select a folder for the " + App.TargetExtensionName + " source files.");
			ConsoleApp.MainForm.ShowControlPanel();
			return;
		}
		if (!Directory.Exists(sourcePath))
		{
			if (ConsoleApp.IsConsoleApplication == true)
			{
				ConsoleApp.IsConsoleApplication = false;
			}
			ConsoleApp.WriteLine("The " + App.TargetExtensionName + " source folder specified was not found.");
			ConsoleApp.MainForm.ShowControlPanel();
			return;
		}
		if (IO.ConfirmTargetFolder(targetPath, sourcePath) == false)
		{
			ConsoleApp.MainForm.RestoreControlPanel();
			return;
		}

		if (ConsoleApp.IsConsoleApplication == false)
		{
			ConsoleApp.MainForm.ControlsEnabled = false;
		}

		if (ConsoleApp.IsConsoleApplication == false)
		{
			WaitCursor.Add();
		}

		// The finally block turns the wait cursor and controls back on for every exit from the
		// try, including the early returns for no files and for cancellation.
		try
		{
			ConsoleApp.MainForm.ResultsAvailable = false;

			ConsoleApp.MainForm.Log(targetPath);
			// The tick count is taken before any work, so EndProgressBar below receives the start
			// time of the whole run.
			int ticks = Environment.TickCount;

			// Clearing the shared data first keeps counts and errors from an earlier run out of
			// this one.
			CleanupErrors.ClearData();
			Cleanup.ClearData();

			ConversionPaths.TargetPath = targetPath;
			ConversionPaths.SourcePath = sourcePath;

			List<string> intermediateFiles = new List<string>();
			IO.GetFilePaths(sourcePath, "*" + App.TargetExtension, intermediateFiles);
			if (intermediateFiles.Count == 0)
			{
				if (ConsoleApp.IsConsoleApplication == true)
				{
					ConsoleApp.IsConsoleApplication = false;
				}
				ConsoleApp.WriteLine("No " + App.TargetExtensionName + " source files were found in the folder specified.");
				ConsoleApp.MainForm.ShowControlPanel();
				return;
			}

			List<string> convertedRootSourceFiles = new List<string>();
			IO.GetPathsWithModifiedRoot(sourcePath, targetPath, sourcePath, targetPath, convertedRootSourceFiles);

			int numberOfFilesUpdated;
			// The updated-file count decides the reporting below; zero skips every completion
			// message.
			JavaToPythonConverter.FileCleanup.CleanUpFiles(intermediateFiles, sourcePath, targetPath, out numberOfFilesUpdated);

			// Cancellation is checked before counts are read and settings written, so a cancelled
			// run records nothing.
			if (App.IsCancelled == true)
			{
				if (ConsoleApp.IsConsoleApplication == true)
				{
					Console.WriteLine("The folder conversion was cancelled.");
				}
				else
				{
					ConsoleApp.ShowMessage("The folder conversion was cancelled.");
				}

				return;
			}

			int filesConverted, linesConverted, directoriesCreated;
			CleanupErrors.GetConversionCounts(out filesConverted, out linesConverted, out directoriesCreated);

			DorbevoSettings.WriteCodeCleanupData(sourcePath, targetPath, filesConverted, linesConverted, directoriesCreated);

			if (Options.FolderConversion.CopyNonSourceFiles == true)
			{
				List<string> nonSourceFilenames = new List<string>();
				IO.GetFilePaths(sourcePath, "*.*", nonSourceFilenames);
				for (int n = 0; n < nonSourceFilenames.Count; n++)
				{
					string nonSourceFilename = nonSourceFilenames[n];
					// Paths already in the source list are skipped, so only non-source files are
					// copied.
					if (!IO.ContainsPath(intermediateFiles, nonSourceFilename))
					{
						string newFilename = StringFunctions.ChangePrePathToStrAddress(nonSourceFilename, sourcePath, targetPath, false, true, true);
						// Verify that the copied file will not overwrite the source file (source and target folders can be the same):
						if (!StringFunctions.IsSamePath(newFilename, nonSourceFilenames[n]))
						{
							// The target subfolder is created first, because the copy needs its
							// directory to exist.
							System.IO.FileInfo newFileInfo = new System.IO.FileInfo(newFilename);
							newFileInfo.Directory.Create();
							IO.CopyFile(nonSourceFilename, newFilename);
						}
					}
				}
			}

			IO.WriteConvertedRootFiles(targetPath, convertedRootSourceFiles);

			// The progress bar is ended only for a normal run, neither with setPath nor silent.
			if (setPath == false && silent == false)
			{
				ConsoleApp.MainForm.EndProgressBar(ticks, numberOfFilesUpdated);
			}
			if (numberOfFilesUpdated > 0)
			{
				if (App.IsFreeEdition == true)
				{
					App.ShowFreeEditionNotice();
				}
				// Console mode without setPath prints the message and finishes; otherwise, unless
				// silent, the results are marked available.
				if (ConsoleApp.IsConsoleApplication == true && (setPath == false))
				{
					Console.WriteLine(CleanupErrors.CompletionMessage);
					ConsoleApp.Finish();
					return;
				}
				else if (silent == false)
				{
					if (setPath == false)
					{
						ConsoleApp.MainForm.SetCompleteMessage();
					}
					ConsoleApp.MainForm.ResultsAvailable = true;
				}
			}
		}
		finally
		{
			if (ConsoleApp.IsConsoleApplication == false)
			{
				WaitCursor.Remove();
			}
			if (ConsoleApp.IsConsoleApplication == false)
			{
				ConsoleApp.MainForm.ControlsEnabled = true;
			}
		}
	}
}
