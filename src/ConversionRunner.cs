/*
 * Runs one conversion job at a time, either directly on the console or on a shared
 * BackgroundWorker while the caller keeps the form responsive. Job events are turned into progress
 * reports and routed to the main form. RunConversion must store the job in currentJob before
 * starting the worker, because worker_DoWork reads it there, and any exception from the worker is
 * carried back through workerError. The other helpers gather converted or source files by
 * extension, then show the remaining-messages dialog or the folder comparison.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;

static class ConversionRunner
{
	/// <summary>
	/// Created once in the static constructor and reused by every GUI conversion, so a new run can
	/// only start after IsBusy has gone false.
	/// </summary>
	private static readonly BackgroundWorker worker;
	/// <summary>
	/// Holds the job handed to RunConversion so worker_DoWork can reach it; one static worker
	/// means only one conversion at a time.
	/// </summary>
	private static ConversionJob currentJob;
	/// <summary>
	/// Written by the RunWorkerCompleted handler from e.Error and rethrown by RunConversion after
	/// the wait loop ends; null means the run finished without throwing.
	/// </summary>
	private static Exception workerError;

	static ConversionRunner()
	{
		worker = new BackgroundWorker();
		worker.WorkerReportsProgress = true;
		worker.WorkerSupportsCancellation = true;

		worker.DoWork += worker_DoWork;
		worker.ProgressChanged += worker_ProgressChanged;
		worker.RunWorkerCompleted += (sender, e) => workerError = e.Error;
	}

	private static void worker_DoWork(object sender, DoWorkEventArgs e)
	{
		currentJob.Run();
	}

	private static void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
	{
		// Order matters: the progress-maximum report also uses -1 but carries an int, so it must
		// be caught here before the -1 branch below casts UserState to string. For example,
		// ReportProgress(-1, 250) sets the maximum to 250, while ReportProgress(-1, "Pass:") shows
		// a status.
		if (e.UserState is int)
		{
			AppHost.MainForm.SetProgressMaximum((int)e.UserState);
		}
		else if (e.ProgressPercentage == -1)
		{
			AppHost.MainForm.ReportStatus((string)e.UserState);
		}
		else if (e.ProgressPercentage == -2)
		{
			AppHost.MainForm.ReportDetail((string)e.UserState);
		}
		else
		{
			// Any other percentage, including those from ReportProgress(fileCount, null), is
			// passed on as the current file count.
			AppHost.MainForm.ReportProgress(e.ProgressPercentage);
		}
	}

	public static void RunConversion(ConversionJob job)
	{
		// The finally block clears this again even when the job throws.
		AppHost.IsConverting = true;
		try
		{
			currentJob = job;

			// On the command line the job runs synchronously on the calling thread, prints status
			// and file names, and ignores count and maximum updates.
			if (AppHost.IsCommandLine)
			{
				currentJob.ReportStatus += pass =>
				{
					Console.WriteLine(pass + "...");
				};

				currentJob.ReportDetail += fileName =>
				{
					Console.WriteLine(fileName);
				};

				currentJob.ReportProgress += fileCount =>
				{

				};

				currentJob.ReportProgressMaximum += newMax =>
				{

				};

				currentJob.Run();
			}
			else
			{
				// These handlers run on the worker thread and only post reports;
				// worker_ProgressChanged, not the job, touches the form.
				currentJob.ReportStatus += pass =>
				{
					worker.ReportProgress(-1, pass + ":");
				};

				currentJob.ReportDetail += fileName =>
				{
					worker.ReportProgress(-2, fileName);
				};

				currentJob.ReportProgress += fileCount =>
				{
					worker.ReportProgress(fileCount, null);
				};

				currentJob.ReportProgressMaximum += newMax =>
				{
					worker.ReportProgress(-1, newMax);
				};

				// Hands the job's Cancel method to the progress display before the worker starts.
				AppHost.MainForm.ShowProgress(currentJob.Cancel);

				// Cleared so an error left over from an earlier run is not rethrown for this one.
				workerError = null;
				worker.RunWorkerAsync();

				// Pumps the message queue while waiting so the ProgressChanged and
				// RunWorkerCompleted handlers can run and the form stays responsive.
				while (worker.IsBusy)
				{
					Application.DoEvents();
					Thread.Sleep(1);
				}
				// A conversion that threw on the worker fails here too.
				if (workerError != null)
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(workerError).Throw();
			}
		}
		finally
		{
			AppHost.IsConverting = false;

			if (!AppHost.IsCommandLine)
			{
				AppHost.MainForm.HideProgress();
			}
		}
	}

	public static void ShowRemainingMessages(string path)
	{
		if (Directory.Exists(path))
		{
			try
			{
				AppHost.BeginWaitCursor();

				List<string> files = new List<string>();

				// C++ output is spread over headers and sources, so both patterns are collected;
				// other targets use the single target extension.
				if (App.IsCppTarget)
				{
					FileUtility.AddFiles(path, "*.h", files);
					FileUtility.AddFiles(path, "*.cpp", files);
				}
				else
				{
					FileUtility.AddFiles(path, "*" + App.TargetFileExtension, files);
				}

				bool noMessages;
				// The form's constructor reports through noMessages whether the files hold any
				// messages, so the dialog is opened only when there is something to list.
				using (frmConversionMessages frm = new frmConversionMessages(files, out noMessages))
				{
					if (noMessages)
					{
						MessageBoxHelper.ShowMessage(AppHost.MainForm, "There are no remaining conversion messages for this item.");
					}
					else
					{
						frm.ShowDialog(AppHost.MainForm);
					}
				}
			}
			finally
			{
				AppHost.EndWaitCursor();
			}
		}
		else
		{
			MessageBoxHelper.ShowMessage("The path " + path + " was not found.");
		}
	}

	public static void CompareConversion(string path, string destinationPath)
	{
		if (App.CompareVariantA || App.CompareVariantB)
		{
			if (File.Exists(path))
			{
				string csFile = path;

				if (File.Exists(csFile))
				{
					string cppFolder = Path.GetDirectoryName(csFile); // file's folder if any

					string cppPath = destinationPath;

					if (File.Exists(cppPath))
					{
						string csFolder = Path.GetDirectoryName(cppPath); // file's folder if any
					}
					else
					{
						MessageBoxHelper.ShowMessage(AppHost.MainForm, "The file " + cppPath + " was not found.");
					}
				}
				else
				{
					MessageBoxHelper.ShowMessage(AppHost.MainForm, "The file " + csFile + " was not found.");
				}
			}
			else if (Directory.Exists(path))
			{
				string csPath = path;
				string cppPath = destinationPath;

				List<string> csFiles;
				List<string> unusedList;
				GetComparisonFiles(csPath, cppPath, out csFiles, out unusedList);

				int count = csFiles.Count;
			}
		}
		else if (App.CompareVariantC)
		{
			if (File.Exists(path))
			{
				string csFile = path;

				if (File.Exists(csFile))
				{
					string csFolder = Path.GetDirectoryName(csFile); // file's folder if any

					string cppPath = destinationPath;

					if (!Directory.Exists(cppPath))
					{
						MessageBoxHelper.ShowMessage(AppHost.MainForm, "The path " + cppPath + " was not found.");
					}
				}
				else
				{
					MessageBoxHelper.ShowMessage(AppHost.MainForm, "The file " + csFile + " was not found.");
				}
			}
			else if (Directory.Exists(path))
			{
				string csPath = path;
				string cppPath = destinationPath;

				List<string> csFiles;
				List<string> unusedList;
				GetComparisonFiles(csPath, cppPath, out csFiles, out unusedList);

				int count = csFiles.Count;
			}
		}
		else
		{
			// Folder comparison opens only when GetComparisonFiles found source files; if a path
			// is missing it has already shown a message and returns empty lists.
			string csPath = path;
			string cppPath = destinationPath;

			List<string> csFiles;
			List<string> alternateCppFiles;
			GetComparisonFiles(csPath, cppPath, out csFiles, out alternateCppFiles);

			if (csFiles.Count > 0)
			{
				using (frmFolderComparison frm = new frmFolderComparison(csFiles, alternateCppFiles))
				{
					frm.ShowDialog(AppHost.MainForm);
				}
			}
		}
	}

	/// <summary>
	/// Always returns two non-null lists, which are left empty when either folder is missing or no
	/// source files exist.
	/// </summary>
	private static void GetComparisonFiles(string path, string destinationPath, out List<string> sourceFiles, out List<string> alternateCppFiles)
	{
		sourceFiles = new List<string>();
		alternateCppFiles = new List<string>();

		if (Directory.Exists(path))
		{
			if (Directory.Exists(destinationPath))
			{
				FileUtility.AddFiles(path, "*" + App.SourceFileExtension, sourceFiles);
				if (sourceFiles.Count > 0)
				{
					if (App.CompareVariantA || App.CompareVariantB || App._g13 || App._g15 || App._g32)
					{
						for (int i = 0; i < sourceFiles.Count; i++)
						{
							// Builds an expected output path for each source file by replacing its
							// last SourceFileExtension.Length characters with the target
							// extension. For example, with ".cs" and ".cpp", a result ending
							// "a.cs" becomes "a.cpp".
							string file = StringFunctions.ChangePrePathToStrAddress(sourceFiles[i], path, destinationPath, false, true, true);
							file = file.Substring(0, file.Length - App.SourceFileExtension.Length) + App.TargetFileExtension;
							alternateCppFiles.Add(file);
						}
					}
					else if (App.IsCppTarget)
					{
						string[] extensions = new string[] {".h", ".cpp"};
						for (int i = 0; i < extensions.Length; i++)
						{
							FileUtility.AddFiles(destinationPath, "*" + extensions[i], alternateCppFiles);
						}
					}
					else
					{
						FileUtility.AddFiles(destinationPath, "*" + App.TargetFileExtension, alternateCppFiles);
					}
				}
				else
				{
					MessageBoxHelper.ShowMessage(AppHost.MainForm, "The path " + path + " did not contain any original source code files.");
				}
			}
			else
			{
				MessageBoxHelper.ShowMessage(AppHost.MainForm, "The path " + destinationPath + " was not found.");
			}
		}
		else
		{
			MessageBoxHelper.ShowMessage(AppHost.MainForm, "The path " + path + " was not found.");
		}
	}

	/// <summary>
	/// Collects the output files by the same extension rule as ShowRemainingMessages and leaves the
	/// list empty, after a message, when the folder is missing.
	/// </summary>
	private static void GetConvertedFiles(string path, out List<string> convertedFiles)
	{
		convertedFiles = new List<string>();

		if (Directory.Exists(path))
		{
			if (App.IsCppTarget)
			{
				string[] extensions = new string[] {".h", ".cpp"};
				for (int i = 0; i < extensions.Length; i++)
				{
					FileUtility.AddFiles(path, "*" + extensions[i], convertedFiles);
				}
			}
			else
			{
				FileUtility.AddFiles(path, "*" + App.TargetFileExtension, convertedFiles);
			}
		}
		else
		{
			MessageBoxHelper.ShowMessage(AppHost.MainForm, "The path " + path + " was not found.");
		}
	}
}
