/*
 * Code-behind for a list of local designs. The constructor groups the shared view-model collection
 * by name and hands its list control to MainVM. Each context-menu handler takes the clicked row's
 * item from the MenuItem's DataContext and passes it to a MainVM command or method. A search
 * toolbar works through MainVM flags: the find button toggles the search box, Enter applies the
 * typed filter, and Escape or closing the box clears it. The toolbar brightens while the pointer
 * is over it.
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
    /// LocalDesignList.xaml 的交互逻辑
    /// </summary>
    public partial class LocalDesignList : UserControl
    {
        #region 生命周期
        public LocalDesignList()
        {
            // InitializeComponent must run first, because it creates the DesignList element that
            // is handed to the view model below.
            InitializeComponent();
            this.IsVisibleChanged += LocalDesignList_IsVisibleChanged;

            // GetDefaultView returns the single default view WPF keeps for this collection. The
            // grouping added next therefore shows wherever vLocalDesignList is bound through that
            // view.
            MainVM.Instance.LocalDesignCollectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(MainVM.Instance.vLocalDesignList);
            MainVM.Instance.LocalDesignCollectionView.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("sName"));
            MainVM.Instance.LocalDesignList = DesignList;
        }
        #endregion
        #region 界面事件
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            // The MenuItem's DataContext is expected to be the row's LocalDesignItem. Any other
            // type throws InvalidCastException here, and a null DataContext passes null on.
            LocalDesignItem item = (LocalDesignItem)((MenuItem)sender).DataContext;
            // The null-conditional call does nothing if the command has not been assigned.
            MainVM.Instance.SwichDesignCmd?.Execute(item);
        }

        private void LocalDesignList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void AddPlayList_Click(object sender, RoutedEventArgs e)
        {
            LocalDesignItem item = (LocalDesignItem)((MenuItem)sender).DataContext;
            MainVM.Instance.InsertPlayList(item);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            LocalDesignItem item = (LocalDesignItem)((MenuItem)sender).DataContext;
            MainVM.Instance.DeleteDesignCmd?.Execute(item);
        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            LocalDesignItem item = (LocalDesignItem)((MenuItem)sender).DataContext;
            MainVM.Instance.OpenDesignFolderCmd?.Execute(item);
        }

        private void find_Click(object sender, RoutedEventArgs e)
        {
            // Closing the box also clears the filter, so a hidden search never leaves the list
            // filtered. Opening it changes no filter.
            MainVM.Instance.bShowDesignFind = !MainVM.Instance.bShowDesignFind;
            if (!MainVM.Instance.bShowDesignFind)
            {
                MainVM.Instance.sShowDesignFilter = "";
                DesignFilter.Text = "";
            }
        }

        private void ToolBar_MouseEnter(object sender, MouseEventArgs e)
        {
            // #30000000 is black with a low alpha, giving a faint shade while hovered.
            ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30000000"));
            ToolBar.Opacity = 1;
        }

        private void ToolBar_MouseLeave(object sender, MouseEventArgs e)
        {
            // The alpha is near zero but the brush is not null, so the toolbar's empty area stays
            // hit-testable and MouseEnter can fire again.
            ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01000000"));
            ToolBar.Opacity = 0.3;
        }

        private void DesignFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The filter is applied only on Enter. Typing "abc" without pressing Enter keeps the
            // previous filter.
            if (e.Key == Key.Enter)
            {
                MainVM.Instance.sShowDesignFilter = DesignFilter.Text;
            }
            if (e.Key == Key.Escape)
            {
                // Escape does the same as closing with the find button: it hides the box and
                // clears both the filter and the text.
                MainVM.Instance.bShowDesignFind = false;
                MainVM.Instance.sShowDesignFilter = "";
                DesignFilter.Text = "";
            }
        }
        #endregion
    }
}
