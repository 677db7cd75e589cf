using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WelmeVan
{
    /// <summary>
    /// The effect packages; the tab shows them through MainVM.LocalPackageList.
    /// </summary>
    public partial class LocalPackageList : UserControl
    {
        public LocalPackageList()
        {
            InitializeComponent();
            // GetDefaultView returns the one default view for vLocalPackageList, so any filter or
            // sort MainVM sets on it shows up in this list.
            MainVM.Instance.LocalPackageCollectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(MainVM.Instance.vLocalPackageList);
            // This has to come after InitializeComponent, because that call is what assigns
            // PackageList.
            MainVM.Instance.LocalPackageList = PackageList;
        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's DataContext is the row's LocalPackageItem, and the cast throws if it
            // is anything else. If SwichEffectCmd has not been set, nothing runs.
            MainVM.Instance.SwichEffectCmd?.Execute((LocalPackageItem)((MenuItem)sender).DataContext);
        }

        private void AddPlayList_Click(object sender, RoutedEventArgs e)
        {
            MainVM.Instance.InsertPlayList((LocalPackageItem)((MenuItem)sender).DataContext);
        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            MainVM.Instance.OpenEffectFolderCmd?.Execute((LocalPackageItem)((MenuItem)sender).DataContext);
        }

        private void find_Click(object sender, RoutedEventArgs e)
        {
            // Hiding the box clears the filter both in MainVM and in the TextBox, so the whole
            // list shows again and the box reopens empty.
            MainVM.Instance.bShowPackageFind = !MainVM.Instance.bShowPackageFind;
            if (!MainVM.Instance.bShowPackageFind)
            {
                MainVM.Instance.sShowPackageFilter = "";
                PackageFilter.Text = "";
            }
        }

        private void ToolBar_MouseEnter(object sender, MouseEventArgs e)
        {
            // The resting brush in MouseLeave has alpha 0x01. That keeps the toolbar hit-testable
            // while it is nearly invisible, so MouseEnter can still fire.
            ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30000000"));
            ToolBar.Opacity = 1;
        }

        private void ToolBar_MouseLeave(object sender, MouseEventArgs e)
        {
            ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01000000"));
            ToolBar.Opacity = 0.3;
        }

        /// <summary>
        /// Enter applies the filter; Escape clears it and hides the box.
        /// </summary>
        private void PackageFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Typing alone does not filter; the text is applied only when Enter is pressed.
                MainVM.Instance.sShowPackageFilter = PackageFilter.Text;
            }
            if (e.Key == Key.Escape)
            {
                MainVM.Instance.bShowPackageFind = false;
                MainVM.Instance.sShowPackageFilter = "";
                PackageFilter.Text = "";
            }
        }
    }
}
