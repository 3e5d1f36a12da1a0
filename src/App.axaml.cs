using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using System.Threading.Tasks;

namespace Dorbevo
{
    /// <summary>
    /// The Avalonia application: loads the theme, styles and resources of App.axaml, then opens the
    /// main window.
    /// </summary>
    internal partial class App : Application
    {
        public override void Initialize()
        {
            // A Windows Forms form would otherwise put its own context on the UI thread, and awaits
            // there would wait for a Windows Forms message loop that has ended with the form.
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            AvaloniaXamlLoader.Load(this);
        }

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
                OpenMainWindowAfterUpdateCheck(desktop);

            base.OnFrameworkInitializationCompleted();
        }

        /// <summary>
        /// The update check downloads from the web site off the UI thread; the main window opens
        /// when it has finished, or after five seconds without an answer.
        /// </summary>
        private static async void OpenMainWindowAfterUpdateCheck(IClassicDesktopStyleApplicationLifetime desktop)
        {
            Task check = Task.Run(() =>
            {
                UpdateChecker.CheckForUpdates();
                AppCore.ShowUpdate = UpdateChecker.LatestBuildDate > System.DateTime.Parse(AppCore.InstalledCopyBuildDate);
                AppCore.UpdateAvailable = UpdateChecker.IsUpdateFlagged(AppCore.Version, AppCore.ProductName);
            });
            await Task.WhenAny(check, Task.Delay(5000));
            desktop.MainWindow = new winMain();
            desktop.MainWindow.Show();
        }
    }
}
