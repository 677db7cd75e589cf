/*
 * Code-behind for a list of local web items. Unlike the other local lists, it groups MainVM's web
 * collection by Title instead of sName, then hands the WebsitList element to MainVM. Context-menu
 * handlers take the clicked LocalWebItem and play it, add it to the play list, delete it or open
 * its folder through MainVM. The search toolbar keeps bShowWebsitFind and sShowWebsitFilter in
 * step with the WebsitFilter text box.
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
    /// LocalWebEffectList.xaml 的交互逻辑
    /// </summary>
    public partial class LocalWebEffectList : UserControl
    {
        #region 生命周期
        public LocalWebEffectList()
        {
            // WebsitList only exists after InitializeComponent, so it must run before the
            // assignment below.
            InitializeComponent();
            this.IsVisibleChanged += LocalWebEffectList_IsVisibleChanged;

            MainVM.Instance.LocalWebSitCollectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(MainVM.Instance.vLocalWebList);
            // Items are grouped by their Title property; the default view is shared, so this
            // grouping applies to every binding that uses it.
            MainVM.Instance.LocalWebSitCollectionView.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("Title"));
            MainVM.Instance.LocalWebsitList = WebsitList;
        }
        #endregion
        #region 界面事件
        private void LocalWebEffectList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            // The MenuItem's DataContext must be a LocalWebItem for this cast to succeed.
            LocalWebItem item = (LocalWebItem)((MenuItem)sender).DataContext;
            // With no SwichWebCmd assigned, the null-conditional call makes the click do nothing.
            MainVM.Instance.SwichWebCmd?.Execute(item);
        }

        private void AddPlayList_Click(object sender, RoutedEventArgs e)
        {
            LocalWebItem item = (LocalWebItem)((MenuItem)sender).DataContext;
            MainVM.Instance.InsertPlayList(item);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            LocalWebItem item = (LocalWebItem)((MenuItem)sender).DataContext;
            MainVM.Instance.DeleteWebCmd?.Execute(item);
        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            LocalWebItem item = (LocalWebItem)((MenuItem)sender).DataContext;
            MainVM.Instance.OpenWebFolderCmd?.Execute(item);
        }

        private void find_Click(object sender, RoutedEventArgs e)
        {
            MainVM.Instance.bShowWebsitFind = !MainVM.Instance.bShowWebsitFind;
            // When the box is closed, the filter is cleared too, so no hidden filter stays active.
            if (!MainVM.Instance.bShowWebsitFind)
            {
                MainVM.Instance.sShowWebsitFilter = "";
                WebsitFilter.Text = "";
            }
        }

        
        private void ToolBar_MouseEnter(object sender, MouseEventArgs e)
        {
            // Black at low alpha gives a faint backdrop while hovered.
            ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30000000"));
            ToolBar.Opacity = 1;
        }

        private void ToolBar_MouseLeave(object sender, MouseEventArgs e)
        {
            // A near-transparent but non-null brush keeps the toolbar's empty area receiving mouse
            // events.
            ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01000000"));
            ToolBar.Opacity = 0.3;
        }

        private void WebsitFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The filter changes only on Enter; typed text is not applied live.
                MainVM.Instance.sShowWebsitFilter = WebsitFilter.Text;
            }
            if (e.Key == Key.Escape)
            {
                // Escape hides the box and clears both the filter and the typed text.
                MainVM.Instance.bShowWebsitFind = false;
                MainVM.Instance.sShowWebsitFilter = "";
                WebsitFilter.Text = "";
            }

        }
        #endregion
    }
}
