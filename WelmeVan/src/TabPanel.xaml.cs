/*
 * Code-behind for a user control whose only work is to load its XAML layout in the constructor.
 */
using WelmeVan.Localization;
using WelmeVan.Models;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace WelmeVan
{
    /// <summary>
    /// TabPanel.xaml 的交互逻辑
    /// </summary>
    public partial class TabPanel : UserControl
    {
        public TabPanel()
        {
            InitializeComponent();
        }

    }
}
