/*
 * Code-behind for a list of local videos. The constructor groups MainVM's video collection by
 * sName through its default view and registers the VideoList element with MainVM. Context-menu
 * handlers play, queue, delete or open the folder of the clicked LocalVideoItem through MainVM.
 * The search box is shown and hidden through bShowVideoFind, and sShowVideoFilter carries the
 * committed filter text. After every key handled by the filter box, a full garbage collection is
 * forced.
 */
using QuameNix;
using QuameNix.Tool;
using CefSharp;
using CefSharp.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace WelmeVan
{
    /// <summary>
    /// LocalVideoList.xaml 的交互逻辑
    /// </summary>
    public partial class LocalVideoList : UserControl
    {
        #region 生命周期
        public LocalVideoList()
        {
            // InitializeComponent creates VideoList, so it has to run before the assignment below.
            InitializeComponent();
            this.IsVisibleChanged += LocalVideoList_IsVisibleChanged;
            // WPF keeps one default view per collection, so this grouping is seen by every binding
            // that uses that default view.
            MainVM.Instance.LocalVideoCollectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(MainVM.Instance.vLocalVideoList);
            MainVM.Instance.LocalVideoCollectionView.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("sName"));
            MainVM.Instance.LocalVideoList = VideoList;
        }
        #endregion
        #region 界面事件
        private void LocalVideoList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }


        private void Play_Click(object sender, RoutedEventArgs e)
        {
            // The row's LocalVideoItem is read from the MenuItem's DataContext. A different type
            // throws, and null is passed on unchanged.
            LocalVideoItem item = (LocalVideoItem)((MenuItem)sender).DataContext;
            // If SwichVideoCmd is null, the click does nothing.
            MainVM.Instance.SwichVideoCmd?.Execute(item);
        }

        private void AddPlayList_Click(object sender, RoutedEventArgs e)
        {
            LocalVideoItem item = (LocalVideoItem)((MenuItem)sender).DataContext;
            // Queues the item directly on MainVM, without going through a command.
            MainVM.Instance.InsertPlayList(item);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            LocalVideoItem item = (LocalVideoItem)((MenuItem)sender).DataContext;
            MainVM.Instance.DeleteVideoCmd?.Execute(item);
        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            LocalVideoItem item = (LocalVideoItem)((MenuItem)sender).DataContext;
            MainVM.Instance.OpenVideoFolderCmd?.Execute(item);
        }

        private void find_Click(object sender, RoutedEventArgs e)
        {
            MainVM.Instance.bShowVideoFind = !MainVM.Instance.bShowVideoFind;
            // Toggling the box off resets the filter, so reopening it starts with an empty box.
            if (!MainVM.Instance.bShowVideoFind)
            {
                MainVM.Instance.sShowVideoFilter = "";
                VideoFilter.Text = "";
            }
        }

        private void ToolBar_MouseEnter(object sender, MouseEventArgs e)
        {
            ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30000000"));
            ToolBar.Opacity = 1;
        }

        private void ToolBar_MouseLeave(object sender, MouseEventArgs e)
        {
            ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01000000"));
            // The alpha is near zero but the brush is not null, so the toolbar stays hit-testable
            // for the next MouseEnter.
            ToolBar.Opacity = 0.3;
        }

        private void VideoFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Typing alone does not filter; the text is committed only on Enter.
            if (e.Key == Key.Enter)
            {
                MainVM.Instance.sShowVideoFilter = VideoFilter.Text;
            }
            if (e.Key == Key.Escape)
            {
                MainVM.Instance.bShowVideoFind = false;
                MainVM.Instance.sShowVideoFilter = "";
                VideoFilter.Text = "";
            }
            // Runs for every key that reaches this handler, not only Enter or Escape. It collects,
            // waits for finalizers, then collects again so objects freed by finalizers are also
            // reclaimed.
            GC.Collect(); GC.WaitForPendingFinalizers(); GC.Collect();
        }

        #endregion
    }
}
