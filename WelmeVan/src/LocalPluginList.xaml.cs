/*
 * Code-behind for a list of local plugins. It sets up name grouping on the shared collection view
 * and gives the list element to MainVM. Its search toolbar works like the other local lists:
 * toggle the box, apply the filter on Enter, and clear it on Escape or close. The context-menu
 * handlers take the row's LocalPluginItem and either run the configuration command or switch the
 * plugin on or off in the current monitor effect setting by its identify key.
 */
using QuameNix;
using QuameNix.Tool;
using CefSharp;
using CefSharp.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace WelmeVan
{
    /// <summary>
    /// LocalPluginList.xaml 的交互逻辑
    /// </summary>
    public partial class LocalPluginList : UserControl
    {
        #region 生命周期
        public LocalPluginList()
        {
            // Must come before PluginList is used, since InitializeComponent creates that named
            // element.
            InitializeComponent();
            this.IsVisibleChanged += LocalPluginList_IsVisibleChanged;

            // The default view is shared per collection, so grouping by sName here affects every
            // binding that goes through it.
            MainVM.Instance.LocalPluginCollectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(MainVM.Instance.vLocalPluginList);
            MainVM.Instance.LocalPluginCollectionView.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("sName"));
            MainVM.Instance.LocalPluginList = PluginList;
        }
        #endregion
        #region 界面事件
        private void LocalPluginList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void find_Click(object sender, RoutedEventArgs e)
        {
            MainVM.Instance.bShowPluginFind = !MainVM.Instance.bShowPluginFind;
            // When the box is hidden, the filter is cleared in both the view model and the text
            // box.
            if (!MainVM.Instance.bShowPluginFind)
            {
                MainVM.Instance.sShowPluginFilter = "";
                PluginFilter.Text = "";
            }
        }

        private void ToolBar_MouseEnter(object sender, MouseEventArgs e)
        {
            ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30000000"));
            ToolBar.Opacity = 1;
        }

        private void ToolBar_MouseLeave(object sender, MouseEventArgs e)
        {
            // A nearly transparent but non-null brush keeps the dimmed toolbar receiving mouse
            // events.
            ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01000000"));
            ToolBar.Opacity = 0.3;
        }

        private void PluginFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter commits the typed text as the filter; other keys leave it unchanged.
            if (e.Key == Key.Enter)
            {
                MainVM.Instance.sShowPluginFilter = PluginFilter.Text;
            }
            if (e.Key == Key.Escape)
            {
                MainVM.Instance.bShowPluginFind = false;
                MainVM.Instance.sShowPluginFilter = "";
                PluginFilter.Text = "";
            }
        }

        private void PluginConfig_Click(object sender, RoutedEventArgs e)
        {
            // The cast requires the MenuItem's DataContext to be a LocalPluginItem, or it throws.
            LocalPluginItem item = (LocalPluginItem)((MenuItem)sender).DataContext;
            MainVM.Instance.PluginConfigCmd?.Execute(item);
        }

        private void PluginOn_Click(object sender, RoutedEventArgs e)
        {
            LocalPluginItem item = (LocalPluginItem)((MenuItem)sender).DataContext;
            // Unlike the command calls, this dereferences curMonitorEffectSetting directly, so
            // that setting must be assigned first. The second argument true turns the plugin on,
            // keyed by sIdentifyKey.
            MainVM.Instance.curMonitorEffectSetting.SwitchPlugin(item.sIdentifyKey, true);
        }

        private void PluginOff_Click(object sender, RoutedEventArgs e)
        {
            LocalPluginItem item = (LocalPluginItem)((MenuItem)sender).DataContext;
            // Same call with false to switch the plugin off.
            MainVM.Instance.curMonitorEffectSetting.SwitchPlugin(item.sIdentifyKey, false);
        }
        #endregion
    }
}
