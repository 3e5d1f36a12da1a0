using System;
using Avalonia;
using Avalonia.ReactiveUI;
using Dorbevo;

/// <summary>
/// Starts the program: Avalonia with the App class, a classic desktop lifetime and ReactiveUI
/// (the view models are ReactiveObjects).
/// </summary>
internal static class Program
{
    /// <summary>
    /// The main window once App has created it; the one place where the code looks for it.
    /// </summary>
    public static winMain MainWindow;

    /// <summary>
    /// Off the UI thread no window waits on a conversion, so the converter runs it on the
    /// calling thread; the window's conversions run that way, through Task.Run.
    /// </summary>
    public static bool IsBatchMode => MainWindow == null || !Avalonia.Threading.Dispatcher.UIThread.CheckAccess();

    [STAThread]
    public static int Main(string[] args)
    {
        return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp()
    {
        return AppBuilder.Configure<Dorbevo.App>().UsePlatformDetect().LogToTrace().UseReactiveUI();
    }
}
