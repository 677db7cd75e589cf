using System.Linq;
using System.Windows;

namespace WelmeVan
{
    /// <summary>
    /// Creates the view model on the UI thread and shows the main window; started with "/auto"
    /// (the auto-start shortcut) it stays in the tray. It ends only through the tray's exit or
    /// MainVM.CloseAndClean.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _ = MainVM.Instance;
            MainWindow window = new MainWindow();
            if (!e.Args.Contains("/auto"))
            {
                window.Show();
            }
        }
    }
}
