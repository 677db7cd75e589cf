using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
using LANVENIXToolFuction;

namespace WelmeVan
{
    /// <summary>
    /// The main window: the owner of every dialog, the tray icon, and the timer for the work
    /// MainVM's ticks ask for.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly NotifyIcon _notifyIcon = new NotifyIcon();
        private readonly DispatcherTimer _timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };

        public MainWindow()
        {
            InitializeComponent();
            MainVM.Instance._mainWindow = this;
            CreateTrayIcon();
            _timer.Tick += OnTimer;
            _timer.Start();
            Closing += MainWindow_Closing;
        }

        private void CreateTrayIcon()
        {
            ContextMenuStrip menu = MainVM.Instance._menu;
            menu.Items.Add("显示", null, (s, e) => ShowFromTray());
            menu.Items.Add("退出", null, (s, e) => ExitFromTray());
            _notifyIcon.Text = "WelmeVan";
            _notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
            _notifyIcon.ContextMenuStrip = menu;
            _notifyIcon.MouseDoubleClick += (s, e) => ShowFromTray();
            _notifyIcon.Visible = true;
        }

        private void ShowFromTray()
        {
            Show();
            WindowState = WindowState.Normal;
            Activate();
        }

        private void ExitFromTray()
        {
            _notifyIcon.Visible = false;
            MainVM.Instance.CloseAndClean();
        }

        /// <summary>
        /// Exit style 0 hides the window in the tray; any other exits.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (MainVM.Instance.iExitStyle == 0)
            {
                e.Cancel = true;
                Hide();
            }
            else
            {
                ExitFromTray();
            }
        }

        /// <summary>
        /// Saves the settings after an effect change, reloads the home page every
        /// RefreshMainPageSpan, and frees the gallery's browser once it has been hidden for
        /// CloseDonwloadPageMaxTick.
        /// </summary>
        private void OnTimer(object sender, EventArgs e)
        {
            MainVM vm = MainVM.Instance;
            ulong now = TimeHelp.GetTickCount64();
            if (vm._lastChangeTick > vm._lastSaveTick)
            {
                vm.SaveLastConfig();
            }
            if (vm.RefreshMainPage != 0 && now - vm.RefreshMainPage > vm.RefreshMainPageSpan)
            {
                vm.RefreshMainPage = now;
                vm.MainPage?.RefreshMainPage();
            }
            if (vm.CloseDonwloadPageTick != 0 && now - vm.CloseDonwloadPageTick > vm.CloseDonwloadPageMaxTick)
            {
                vm.CloseDonwloadPageTick = 0;
                vm.wallpaperWebSite?.Destroy();
            }
        }

        private void DeletePlayList_Click(object sender, RoutedEventArgs e)
        {
            MainVM.Instance.DeletePlayListFile((PlayListFile)((System.Windows.Controls.MenuItem)sender).DataContext);
        }
    }
}
