using System;
using System.IO;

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
}
