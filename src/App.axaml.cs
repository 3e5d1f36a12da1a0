using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;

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
            AvaloniaXamlLoader.Load(this);
        }

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
                desktop.MainWindow = new winMain();

            base.OnFrameworkInitializationCompleted();
        }
    }
}
