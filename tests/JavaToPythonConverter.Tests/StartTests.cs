using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Starts the program as a user does (mono on the exe, on the display that xvfb-run gives) and
    /// waits for the main window to have opened.
    /// </summary>
    [Fact]
    public void ProgramStartsAndOpensTheMainWindow()
    {
        string config = Path.Combine(Path.GetTempPath(), "j2p-start-" + Guid.NewGuid().ToString("N"));
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JavaToPythonConverter.exe") + "\"") { UseShellExecute = false, RedirectStandardError = true };
        start.EnvironmentVariables["XDG_CONFIG_HOME"] = config;
        start.EnvironmentVariables["LANG"] = "en_US.UTF-8";
        string log = Path.Combine(config, "JavaToPythonConverter", "log.txt");
        using (Process program = Process.Start(start))
        {
            try
            {
                for (int i = 0; i < 120 && !(File.Exists(log) && File.ReadAllText(log).Contains("- main form OnOpened")); i++)
                    Thread.Sleep(500);
                Assert.False(program.HasExited, program.HasExited ? program.StandardError.ReadToEnd() : "");
                Assert.Contains("- main form OnOpened", File.ReadAllText(log));
            }
            finally
            {
                if (!program.HasExited)
                    program.Kill();
            }
        }
    }
}
