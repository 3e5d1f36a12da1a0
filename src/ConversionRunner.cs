using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Runs a conversion either synchronously on the console or on a background worker while the UI
/// thread keeps pumping messages, and opens the message and comparison views for converted output.
/// </summary>
static class ConversionRunner
{
	private static readonly BackgroundWorker worker;
	/// <summary>
	/// Holds the method handed to RunConversion so worker_DoWork can reach it; one static worker
	/// means only one conversion at a time.
	/// </summary>
	private static _g2647 currentMethod;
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
		currentMethod._g2655();
	}

	private static void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
	{
		// Progress is encoded in the percentage and state: an int state carries a new maximum, -1
		// with a string is a pass name, -2 with a string is a file name, and any other percentage
		// is a file count.
		if (e.UserState is int)
		{
			// Checked before the -1 test because a new maximum is also reported with percentage
			// -1.
			_g2449.Copyright_LorriVik_g2451._g940((int)e.UserState);
		}
		else if (e.ProgressPercentage == -1)
		{
			_g2449.Copyright_LorriVik_g2451.Copyright_LorriVik_g941((string)e.UserState);
		}
		else if (e.ProgressPercentage == -2)
		{
			_g2449.Copyright_LorriVik_g2451._g942((string)e.UserState);
		}
		else
		{
			_g2449.Copyright_LorriVik_g2451._g943(e.ProgressPercentage);
		}
	}

	public static void RunConversion(_g2647 method)
	{
		// The flag is set for the whole run and cleared in finally, so it is reset even if the
		// conversion throws.
		_g2449._g2462 = true;
		try
		{
			currentMethod = method;

			if (_g2449._g2453)
			{
				// Console mode: pass and file names are printed, while count and maximum updates
				// are ignored.
				currentMethod.Copyright_LorriVik_g941 += pass =>
				{
					Console.WriteLine(pass + "...");
				};

				currentMethod._g942 += fileName =>
				{
					Console.WriteLine(fileName);
				};

				currentMethod._g943 += fileCount =>
				{

				};

				currentMethod._g2648 += newMax =>
				{

				};

				// Called directly on this thread, so the worker and the progress display are never
				// used in this branch.
				currentMethod._g2655();
			}
			else
			{
				currentMethod.Copyright_LorriVik_g941 += pass =>
				{
					// ReportProgress marshals to the thread that started the worker, so these
					// handlers may update the UI even though they fire on the worker thread.
					worker.ReportProgress(-1, pass + ":");
				};

				currentMethod._g942 += fileName =>
				{
					worker.ReportProgress(-2, fileName);
				};

				currentMethod._g943 += fileCount =>
				{
					worker.ReportProgress(fileCount, null);
				};

				currentMethod._g2648 += newMax =>
				{
					worker.ReportProgress(-1, newMax);
				};

				_g2449.Copyright_LorriVik_g2451._g938(currentMethod._g2653);

				// Busy-waits with DoEvents so progress events and repaints are processed while
				// still blocking the caller until the conversion ends; the 1 ms sleep keeps the
				// loop from spinning at full CPU.
				workerError = null;
				worker.RunWorkerAsync();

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
			_g2449._g2462 = false;

			if (!_g2449._g2453)
			{
				// Progress display is only closed in UI mode, matching the branch that opened it.
				_g2449.Copyright_LorriVik_g2451._g939();
			}
		}
	}

	public static void ShowRemainingMessages(string path)
	{
		if (Directory.Exists(path))
		{
			try
			{
				_g2449.Copyright_LorriVik_g2456();

				List<string> files = new List<string>();

				if (App.Copyright_LorriVik_g26)
				{
					// C++ output is split across headers and sources, so both patterns are
					// gathered into the same list.
					_g638._g653(path, "*.h", files);
					_g638._g653(path, "*.cpp", files);
				}
				else
				{
					_g638._g653(path, "*" + App._g104, files);
				}

				bool noMessages;
				using (_g819 frm = new _g819(files, out noMessages))
				{
					if (noMessages)
					{
						Copyright_LorriVik_g2471._g2472(_g2449.Copyright_LorriVik_g2451, "There are no remaining conversion messages for this item.");
					}
					else
					{
						frm.ShowDialog(_g2449.Copyright_LorriVik_g2451);
					}
				}
			}
			finally
			{
				_g2449._g2457();
			}
		}
		else
		{
			Copyright_LorriVik_g2471._g2472("The path " + path + " was not found.");
		}
	}

	public static void CompareConversion(string path, string destinationPath)
	{
		if (App._g7 || App._g8)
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
						Copyright_LorriVik_g2471._g2472(_g2449.Copyright_LorriVik_g2451, "The file " + cppPath + " was not found.");
					}
				}
				else
				{
					Copyright_LorriVik_g2471._g2472(_g2449.Copyright_LorriVik_g2451, "The file " + csFile + " was not found.");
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
		else if (App._g34)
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
						Copyright_LorriVik_g2471._g2472(_g2449.Copyright_LorriVik_g2451, "The path " + cppPath + " was not found.");
					}
				}
				else
				{
					Copyright_LorriVik_g2471._g2472(_g2449.Copyright_LorriVik_g2451, "The file " + csFile + " was not found.");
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
			string csPath = path;
			string cppPath = destinationPath;

			List<string> csFiles;
			List<string> alternateCppFiles;
			GetComparisonFiles(csPath, cppPath, out csFiles, out alternateCppFiles);

			if (csFiles.Count > 0)
			{
				using (Copyright_LorriVik_g666 frm = new Copyright_LorriVik_g666(csFiles, alternateCppFiles))
				{
					frm.ShowDialog(_g2449.Copyright_LorriVik_g2451);
				}
			}
		}
	}

	private static void GetComparisonFiles(string path, string destinationPath, out List<string> sourceFiles, out List<string> alternateCppFiles)
	{
		sourceFiles = new List<string>();
		alternateCppFiles = new List<string>();

		if (Directory.Exists(path))
		{
			if (Directory.Exists(destinationPath))
			{
				_g638._g653(path, "*" + App._g103, sourceFiles);
				if (sourceFiles.Count > 0)
				{
					if (App._g7 || App._g8 || App._g13 || App._g15 || App._g32)
					{
						for (int i = 0; i < sourceFiles.Count; i++)
						{
							string file = _g1924.Copyright_LorriVik_g1966(sourceFiles[i], path, destinationPath, false, true, true);
							// Replaces the source extension with the target one on the mapped
							// path, e.g. with .java and .py, "out/A.java" becomes "out/A.py"; this
							// assumes the mapped name still ends with the source extension.
							file = file.Substring(0, file.Length - App._g103.Length) + App._g104;
							alternateCppFiles.Add(file);
						}
					}
					else if (App.Copyright_LorriVik_g26)
					{
						string[] extensions = new string[] {".h", ".cpp"};
						for (int i = 0; i < extensions.Length; i++)
						{
							_g638._g653(destinationPath, "*" + extensions[i], alternateCppFiles);
						}
					}
					else
					{
						_g638._g653(destinationPath, "*" + App._g104, alternateCppFiles);
					}
				}
				else
				{
					// On any failure a message is shown and the lists are left empty rather than
					// null, so callers can always read Count.
					Copyright_LorriVik_g2471._g2472(_g2449.Copyright_LorriVik_g2451, "The path " + path + " did not contain any original source code files.");
				}
			}
			else
			{
				Copyright_LorriVik_g2471._g2472(_g2449.Copyright_LorriVik_g2451, "The path " + destinationPath + " was not found.");
			}
		}
		else
		{
			Copyright_LorriVik_g2471._g2472(_g2449.Copyright_LorriVik_g2451, "The path " + path + " was not found.");
		}
	}

	private static void GetConvertedFiles(string path, out List<string> convertedFiles)
	{
		convertedFiles = new List<string>();

		if (Directory.Exists(path))
		{
			if (App.Copyright_LorriVik_g26)
			{
				string[] extensions = new string[] {".h", ".cpp"};
				for (int i = 0; i < extensions.Length; i++)
				{
					_g638._g653(path, "*" + extensions[i], convertedFiles);
				}
			}
			else
			{
				_g638._g653(path, "*" + App._g104, convertedFiles);
			}
		}
		else
		{
			Copyright_LorriVik_g2471._g2472(_g2449.Copyright_LorriVik_g2451, "The path " + path + " was not found.");
		}
	}
}
