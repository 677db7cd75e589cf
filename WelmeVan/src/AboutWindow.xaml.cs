using System.Windows;

namespace WelmeVan
{
    /// <summary>
    /// The version and the web site.
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
