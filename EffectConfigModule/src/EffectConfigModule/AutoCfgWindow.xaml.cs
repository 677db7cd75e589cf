using System.Windows;
using System.Windows.Input;
using CydeRel;

namespace EffectConfigModule
{
    /// <summary>
    /// Sets how many minutes automatic switching waits between saved option files.
    /// </summary>
    public partial class AutoCfgWindow : Window
    {
        public AutoCfgWindow(EffectConfigInfo vm)
        {
            InitializeComponent();
            // Edits bind straight to the caller's view model.
            DataContext = vm;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
