using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Headless;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test run a settings folder of its own.
/// </summary>
public static class TestSetup
{
    public static readonly string ConfigFolder = Path.Combine(Path.GetTempPath(), "j2p-tests-" + Guid.NewGuid().ToString("N"));

    static TestSetup()
    {
        Directory.CreateDirectory(ConfigFolder);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigFolder);
        DorbevoSettings.Load();
    }

    public static void Init()
    {
    }

    private static HeadlessUnitTestSession _session;

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<Dorbevo.App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    /// <summary>
    /// Runs a job of the windows on the UI thread of Avalonia's headless platform.
    /// </summary>
    public static void OnUIThread(Func<Task> job)
    {
        _session = _session ?? HeadlessUnitTestSession.StartNew(typeof(TestSetup));
        try
        {
            _session.Dispatch(() =>
            {
                // The job's awaits come back to the UI thread, which runs them until it is done.
                Task task = job();
                var done = new CancellationTokenSource();
                task.ContinueWith(_ => done.Cancel(), TaskScheduler.Default);
                Avalonia.Threading.Dispatcher.UIThread.MainLoop(done.Token);
                task.GetAwaiter().GetResult();
            }, CancellationToken.None).GetAwaiter().GetResult();
        }
        finally
        {
            // The other tests convert as the program does off its window.
            Program.MainWindow = null;
        }
    }
}
