using System.Windows;

namespace WelmeVan
{
    /// <summary>
    /// The new version, its notes and the download's progress.
    /// </summary>
    public partial class UpdataWindow : Window
    {
        public UpdataWindow()
        {
            InitializeComponent();
        }
    }
}
