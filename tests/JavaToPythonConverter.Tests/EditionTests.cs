/*
 * Checks the program's Free Edition behaviour. A registration attempt is refused. A snippet
 * conversion is cut off at 100 lines, while a full conversion is not. Help opens through the
 * desktop opener found on PATH. The update check reads its data from a local stub server started
 * by the test. xUnit creates a new instance for each test, so TestSetup.Init runs before each one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dorbevo;
using Xunit;

public class EditionTests
{
    public EditionTests()
    {
        TestSetup.Init();
    }

    [Fact]
    public void UnlockIsRefusedAndTheEditionStaysFree()
    {
        LicenseProcessing.Register("ABCD-1234-EFGH", out bool accepted);

        Assert.False(accepted);
        Assert.True(LicenseProcessing.IsFreeEdition);
        Assert.False(AppCore.IsPremiumEdition);
    }

    [Fact]
    public void FreeEditionConvertsASnippetUpToTheLineLimitAndAFullConversionInFull()
    {
        var source = new System.Text.StringBuilder();
        // 150 declarations, more than the snippet limit, each line "int vN = N;".
        for (int n = 1; n <= 150; n++)
            source.Append("int v" + n + " = " + n + ";\n");

        var snippet = new ConversionData(source.ToString(), false, "");
        snippet.Convert();
        Assert.Contains("v100 = 100", snippet.OutputCode);
        Assert.DoesNotContain("v101 = 101", snippet.OutputCode);
        Assert.EndsWith("# The Free Edition converts up to 100 lines of a snippet at a time.", snippet.OutputCode.TrimEnd());

        // The same source with true as the second argument is converted in full.
        var full = new ConversionData(source.ToString(), true, "");
        full.Convert();
        Assert.Contains("v150 = 150", full.OutputCode);
    }

    [Fact]
    public void HelpOpensItsTopicThroughTheDesktopOpener()
    {
        string folder = Path.Combine(TestSetup.ConfigFolder, "opener"), opened = Path.Combine(folder, "opened.txt");
        Directory.CreateDirectory(folder);
        // A fake xdg-open that writes its first argument to opened.txt. It is put first on PATH,
        // so it is found before any real opener.
        File.WriteAllText(Path.Combine(folder, "xdg-open"), "#!/bin/sh\necho \"$1\" > '" + opened + "'\n");
        Process.Start("chmod", "+x \"" + Path.Combine(folder, "xdg-open") + "\"").WaitForExit();
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
        try
        {
            DorbevoSettings.SetString("site_url", "http://127.0.0.1:8765");
            AppCore.DisplayHelpViaWeb("misc-options");
            // Polls for up to 50 × 100 ms, which is 5 seconds, until the opener has written a
            // non-empty file.
            for (int wait = 0; wait < 50 && !(File.Exists(opened) && new FileInfo(opened).Length > 0); wait++)
                Thread.Sleep(100);
            // The expected URL is site_url plus "/help/java-to-python/" plus the topic plus
            // ".html".
            Assert.Equal("http://127.0.0.1:8765/help/java-to-python/misc-options.html", File.ReadAllText(opened).Trim());
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    [Fact]
    public void UpdateCheckReadsTheLatestBuildAndTheFlaggedVersionFromTheSite()
    {
        // Port 0 lets the OS pick a free port. The listener is stopped so the stub server can bind
        // to that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "update-server.py");
        using (Process site = Process.Start(new ProcessStartInfo("python3", "\"" + server + "\" --port " + port + " --latest-build 2030-01-15 --flag-version 2026.12") { UseShellExecute = false }))
        {
            try
            {
                DorbevoSettings.SetString("site_url", "http://127.0.0.1:" + port);
                // Gives the Python server time to start listening.
                Thread.Sleep(1500);
                UpdateChecker.CheckForUpdates();

                Assert.Equal(new DateTime(2030, 1, 15), UpdateChecker.LatestBuildDate);
                // The flagged version matches a build number that begins with it, and not one that
                // begins differently.
                Assert.True(UpdateChecker.IsUpdateFlagged("2026.12.14.0", AppCore.ProductName));
                Assert.False(UpdateChecker.IsUpdateFlagged("2025.01.01.0", AppCore.ProductName));
            }
            finally
            {
                // Killed in the finally, so the server does not keep running after a failed
                // assertion.
                site.Kill();
            }
        }
    }
}
