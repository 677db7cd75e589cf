using System.Windows;
using System.Windows.Media;

namespace WelmeVan
{
    /// <summary>
    /// WelmeVan's settings: how closing the window behaves, the video player, the plug-in mode,
    /// auto start and the taskbar.
    /// </summary>
    public partial class ConfigWindow : Window
    {
        public ConfigWindow()
        {
            InitializeComponent();
            MainVM vm = MainVM.Instance;
            (vm.iExitStyle == 0 ? ExitToTray : ExitProgram).IsChecked = true;
            (vm.iPlayVideoType == 0 ? VideoDefault : VideoMpv).IsChecked = true;
            (vm.iPluginIndepType == 0 ? PluginEmbedded : PluginIndependent).IsChecked = true;
        }

        private void TaskbarColor_Click(object sender, RoutedEventArgs e)
        {
            Color color = MainVM.Instance.taskSelectColor;
            System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
            dialog.Color = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The dialog has no alpha: the transparency chosen before is kept.
                MainVM.Instance.taskSelectColor = Color.FromArgb(color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B);
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
