/*
 * Hosts an embedded Chromium browser on a wallpaper site and turns a click on a wallpaper's page
 * into a download that becomes the current monitor effect. The constructor prepares CefSharp and
 * then registers the control with MainVM. Show creates the browser lazily and Hide stamps a tick
 * count in MainVM. Destroy frees the browser only while hidden. Each address change is matched
 * against URL patterns; on a match the browser steps back, the image downloads into MainVM's temp
 * folder, and the callback passes the file to SwitchEffect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using CefSharp;
using QuameNix.UI.Controls.Buttons;
using WelmeVan.CefSharpBrower;
using CefSharp.Wpf;
using LANVENIXToolFuction;
using RenvaNia;
using WelmeVan.Models;

namespace WelmeVan
{
    /// <summary>
    /// WallpaperWebSite.xaml 的交互逻辑
    /// </summary>
    public partial class WallpaperWebSite : UserControl
    {
        private const int _mainPageCount = 1;
        /// <summary>
        /// Indexed by MainVM.Instance.iImgLibSelIndex, so that value must be 0 to 2 or the lookup
        /// throws.
        /// </summary>
        private string[] _mainPage = new string[] { "https://wallhaven.cc/", "https://wallpaperscraft.com/all/1920x1080/", "https://wallpaperscraft.com/all/2560x1080/"};

        public bool IsShow() { return _show; }
        private bool _show;
        private ChromiumWebBrowser _browser = null;
        public WallpaperWebSite()
        {
            // CefSharp is set up before the XAML builds its controls; a failure only shows a
            // message box and construction goes on.
            InitializeCefSettings();
            InitializeComponent();

            // Stores this instance on the shared view model so other code can reach it.
            MainVM.Instance.wallpaperWebSite = this;
        }
       
        
        public void Show()
        {
            _show = true;
            // While the page is shown the tick is 0; Hide replaces it with the current tick count.
            MainVM.Instance.CloseDonwloadPageTick = 0;
            CreateWebView();
        }
        public void Hide() {
            MainVM.Instance.CloseDonwloadPageTick = TimeHelp.GetTickCount64();
            _show = false;
        }
        private void CreateWebView()
        {
            // The browser is built once, so repeated Show calls keep the same page and history.
            if(null == _browser)
            {
                _browser = new ChromiumWebBrowser();
                _browser.LifeSpanHandler = new CefLifeSpanHandler();
                _browser.MenuHandler = new CefNullMenuHandler();
                this.Main.Children.Add(_browser);
                _browser.AddressChanged += _browser_AddressChanged;
                _browser.LoadingStateChanged += _browser_LoadingStateChanged;
                _browser.ConsoleMessage += _browser_ConsoleMessage;
                _browser.LoadError += _browser_LoadError;
                // Setting Address starts the first navigation to the site picked by the current
                // selection.
                _browser.Address = _mainPage[MainVM.Instance.iImgLibSelIndex];
            }
        }
        public void Destroy() {
            // A browser that is still shown is kept; Destroy then does nothing.
            if (null != _browser && !_show)
            {
                this.Main.Children.Remove(_browser);
                _browser.Dispose();
                _browser = null;
            }
        }

        private void _browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            switch(e.ErrorCode)
            {
                case CefErrorCode.NameNotResolved: //没网络
                case CefErrorCode.ConnectionFailed:
                case CefErrorCode.TimedOut:
                    return;
                default:
                    break;
            }
        }
        private void _browser_ConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
        }

        private void _browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
           if(e.IsLoading)
            {
            }
            else
            {
            }
        }

        private void InitializeCefSettings()
        {
            try
            {
                CefSharpHelp.Instance.Initialize("");
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        public void RefreshImgLib()
        {
            if (null != _browser)
            {
                // Before the first Show there is no browser, and the new selection only applies
                // when CreateWebView later reads the index.
                _browser?.Load(_mainPage[MainVM.Instance.iImgLibSelIndex]);
            }
        }

        private void forward_Click(object sender, RoutedEventArgs e)
        {
            _browser?.Forward();
        }

        private void back_Click(object sender, RoutedEventArgs e)
        {
            _browser?.Back();
        }

        private void home_Click(object sender, RoutedEventArgs e)
        {
            if (null != _browser)
            {
                _browser?.Load(_mainPage[MainVM.Instance.iImgLibSelIndex]);
            }
        }

        private void WebToolBar_MouseEnter(object sender, MouseEventArgs e)
        {
            // The toolbar is fully opaque under the mouse and fades to 0.3 when the mouse leaves.
            this.WebToolBar.Opacity = 1.0;

        }

        private void WebToolBar_MouseLeave(object sender, MouseEventArgs e)
        {
            this.WebToolBar.Opacity = 0.3;

        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            _browser?.Reload();
        }

      

        /// <summary>
        /// Checks that a path, once resolved, lies strictly below the folder; an empty folder means
        /// the current directory.
        /// </summary>
        private static bool IsInsideFolder(string folder, string file)
        {
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator stops a sibling such as "C:\tmp2\a.jpg" from matching the
            // root "C:\tmp".
            root = System.IO.Path.TrimEndingDirectorySeparator(root) + System.IO.Path.DirectorySeparatorChar;
            string full = System.IO.Path.GetFullPath(file);
            // The length test rejects the folder itself; "C:\tmp\..\x.jpg" resolves to "C:\x.jpg"
            // and fails the prefix test.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                && full.Length > root.Length;
        }

        private void _browser_AddressChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            string str = e.NewValue.ToString();
            {
                //www.wallpaperscraft.com/download/crown_bokeh_bubbles_background_gold_black_117402_2560x1080
                // https://images.wallpaperscraft.com/image/single/crown_bokeh_bubbles_background_gold_black_117402_2560x1080.jpg

                //https://wallpaperscraft.com/wallpaper/crown_bokeh_bubbles_background_gold_black_117402_2560x1080
                // https://images.wallpaperscraft.com/image/single/crown_bokeh_bubbles_background_gold_black_117402_1280x720.jpg

                string wallhavenSrc = "wallhaven.cc/w/";                
                // Everything after "wallhaven.cc/w/" becomes the name, so ".../w/abc" gives "abc",
                // with any query string included.
                int idx = str.IndexOf(wallhavenSrc, StringComparison.CurrentCultureIgnoreCase);
                if (idx != -1)
                {
                    string Name = str.Substring(idx + wallhavenSrc.Length );


                    // The callback gets the downloaded path and ignores an empty result or a
                    // missing file.
                    MainVM.Instance.DownloadCCImage(Name, (string str)=> {
                        if (string.IsNullOrEmpty(str))
                            return;
                        if (File.Exists(str))
                        {
                            MainVM.Instance.curMonitorEffectSetting.SwitchEffect(str, 1);
                        }
                    },false);
                    // Going back returns to the listing page, so the wallpaper page is never left
                    // open.
                    _browser.Back();
                }


                // The wallhaven branch does not return, so this test also runs for every address.
                if (str.IndexOf("wallpaperscraft.com", StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    string strSrc = "download/";
                    int index = str.IndexOf(strSrc, StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {

                        // Only one download may run at a time; while one is active the navigation
                        // is undone and ignored.
                        if (MainVM.Instance.iCurDownloadCount > 0)
                        {
                            _browser.Back();
                            return;
                        }

                        string Name = str.Substring(index + strSrc.Length);
                        // A path such as "download/name/2560x1080" yields "name_2560x1080", and
                        // the image URL becomes ".../image/single/name_2560x1080.jpg".
                        Name = Name.Replace("/", "_");

                        string strSrcFile = "https://images.wallpaperscraft.com/image/single/" + Name + ".jpg";

                        _browser.Back();
                        string folder = MainVM.Instance.GetTempDownloadFolder();
                        // Name comes straight from the URL, so the folder check stops a name with
                        // ".." segments from writing outside the temp folder.
                        string file = System.IO.Path.Combine(folder, Name + ".jpg");
                        if (!IsInsideFolder(folder, file))
                            return;
                        MainVM.Instance.DownloadImage(strSrcFile, file, (string str) => {
                            if (string.IsNullOrEmpty(str))
                                return;
                            if (File.Exists(str))
                            {
                                // The effect is switched using the captured target path, not the
                                // callback's argument.
                                MainVM.Instance.curMonitorEffectSetting.SwitchEffect(file, 1);
                            }
                        }, false);


                    }
                    // This check runs even when the "download/" branch has already matched the
                    // same address.
                    strSrc = "wallpaper/";
                    index = str.IndexOf(strSrc, StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {
                        if (MainVM.Instance.iCurDownloadCount > 0)
                        {
                            _browser.Back();
                            return;
                        }

                        string Name = str.Substring(index + strSrc.Length);

                        // A wallpaper page always fetches the fixed 1280x720 variant, and its name
                        // keeps any slashes.
                        string strSrcFile = "https://images.wallpaperscraft.com/image/single/" + Name + "_1280x720.jpg";

                        _browser.Back();
                        string folder = MainVM.Instance.GetTempDownloadFolder();
                        string file = System.IO.Path.Combine(folder, Name + "_1280x720.jpg");
                        if (!IsInsideFolder(folder, file))
                            return;
                        MainVM.Instance.DownloadImage(strSrcFile, file, (string str) => {
                            // File.Exists returns false for a null or empty path, so an empty
                            // result is ignored here as well.
                            if(File.Exists(str))
                            {
                                MainVM.Instance.curMonitorEffectSetting.SwitchEffect(file, 1);
                            }

                        }, false);

                    }

                }
            }
        
        }
}
}
