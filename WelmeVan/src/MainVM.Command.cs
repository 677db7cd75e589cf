/*
 * Holds the commands and helpers behind the main window's lists of effect packages, videos, web
 * effects, designs and plugins, along with thumbnail loading, image downloads and shutdown. Each
 * command is a DelegateCommand built the first time its property is read and then cached in the
 * paired field. Most command delegates check the type of the bound parameter, act on
 * curMonitorEffectSetting or on a shared list/dictionary pair, and log any exception instead of
 * letting it reach the UI. In each pair, the vLocal… collection is what the UI displays and the
 * vExits… dictionary is the lookup by lower-case path or identify key; adding or removing an item
 * must touch both so they stay in step. Video thumbnails are cached as PNG files named by an MD5
 * of the lower-cased video path. Image decoding and downloads run on two lazily built
 * FxSchedulerBase schedulers, one for each.
 */
using QuameNix.Tool;
using QuameNix.UI;
using QuameNix.LibCurl;
using QuameNix.Scheduler;
using LANVENIXToolFuction;

using WelmeVan.TaskbarTool;
using WelmeVan.ViewModel;
using WelmeVan.Helper;

using LANVENIXMsg;
using Newtonsoft.Json.Linq;
using WelmeVanModelBase;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WpfToolkit.Controls;
using MessageBox = System.Windows.MessageBox;


namespace WelmeVan
{
    public partial class MainVM : ViewModelBase
    {
        /// <summary>
        /// Backing field for SwichEffectCmd. It stays null until the getter first runs; after that
        /// the same command instance is returned every time.
        /// </summary>
        DelegateCommand _SwichEffectCmd;
        /// <summary>
        /// 切换特效
        /// </summary>
        public DelegateCommand SwichEffectCmd
        {
            get
            {
                // The ?? with an assignment inside builds the command once and caches it, so every
                // later read returns the same instance and bindings never see a new command
                // object.
                return _SwichEffectCmd ?? (_SwichEffectCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        // The parameter comes from the bound list item. Anything that is not a
                        // LocalPackageItem, including null, is ignored without a message.
                        if (obj != null && obj is LocalPackageItem)
                        {
                            LocalPackageItem package = obj as LocalPackageItem;
                            // The package is handed to the selected monitor's setting, so the
                            // effect changes only on the monitor currently chosen in vMonitorList.
                            curMonitorEffectSetting.RunLocalPackage(package);
                        }
                    }
                    catch (Exception e)
                    {
                        // Only the exception message is logged; the stack trace is dropped and the
                        // user sees nothing.
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _OpenEffectFolderCmd;
        /// <summary>
        /// 打开特效文件夹
        /// </summary>
        public DelegateCommand OpenEffectFolderCmd
        {
            get
            {
                return _OpenEffectFolderCmd ?? (_OpenEffectFolderCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null && obj is LocalPackageItem)
                        {
                            LocalPackageItem package = obj as LocalPackageItem;
                            // sPackagePath is the package folder. OpenFolder opens Explorer on
                            // that folder's parent with the package folder selected.
                            OpenFolder(package.sPackagePath);
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }


        DelegateCommand _SwichVideoCmd;
        public DelegateCommand SwichVideoCmd
        {
            get
            {
                return _SwichVideoCmd ?? (_SwichVideoCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null && obj is LocalVideoItem)
                        {
                            LocalVideoItem video = obj as LocalVideoItem;
                            // iId 0 marks the "add video" placeholder that Init puts into
                            // vLocalVideoList. Real videos take ids from iVideoId, which starts at
                            // 1, so a click on the placeholder opens a file picker instead of
                            // playing anything.
                            if (video.iId == 0)
                            {
                                try
                                {
                                    OpenFileDialog openFileDialog = new OpenFileDialog();
                                    // Several files can be picked at once; each one goes through
                                    // the loop below on its own.
                                    openFileDialog.Multiselect = true;
                                    openFileDialog.Filter = @"(视频文件)|*.mp4;*.mkv";
                                    if (DialogResult.OK == openFileDialog.ShowDialog())
                                    {
                                        string[] vRes = openFileDialog.FileNames;
                                        foreach (string keyFile in vRes)
                                        {
                                            // The path is lower-cased because vExitsVideoList is
                                            // keyed by lower-case paths (LoadVideoEffect
                                            // lower-cases too). For example, "C:\A.MP4" and
                                            // "c:\a.mp4" count as the same video.
                                            string key = keyFile.ToLower();
                                            // Files that are already listed are skipped without a
                                            // message.
                                            if (!vExitsVideoList.ContainsKey(key))
                                            {
                                                try
                                                {
                                                    // The list entry is not added here. OnAddVideoItem,
                                                    // which the constructor subscribes to
                                                    // CoverFromVideo's actAddVideoItem, is where
                                                    // successful results join vLocalVideoList and
                                                    // vExitsVideoList on the UI thread.
                                                    CoverFromVideo.Instance.GetVideoItem(key);

                                                    // The status shows one more than GetAddLeftCount
                                                    // reports; for example, a report of 2 is shown as 3.
                                                    // OnAddVideoItem later shows the raw count and
                                                    // clears the text when it reaches 0.
                                                    int iLeftCount = CoverFromVideo.Instance.GetAddLeftCount() + 1;
                                                    sAddVideoStateInfo = string.Format("添加中, 还剩{0}个视频", iLeftCount);
                                                    // bVideoScan stays true until OnAddVideoItem finds
                                                    // no videos left to add.
                                                    bVideoScan = true;
                                                }
                                                catch (Exception e)
                                                {
                                                    // A failure on one file is logged and the loop
                                                    // continues with the next file.
                                                    LogHelper.LogError(e.Message);
                                                }
                                            }

                                        };
                                    }
                                }
                                catch (Exception e)
                                {
                                    // An error from the dialog itself ends the whole add and is
                                    // only logged.
                                    LogHelper.LogError(e.Message);
                                }

                            }
                            else
                            {
                                // 运行特效
                                curMonitorEffectSetting.RunVideo(video);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }



        DelegateCommand _SwichWebCmd;
        /// <summary>
        /// 切换特效
        /// </summary>
        public DelegateCommand SwichWebCmd
        {
            get
            {
                return _SwichWebCmd ?? (_SwichWebCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null && obj is LocalWebItem)
                        {
                            LocalWebItem web = obj as LocalWebItem;
                            // As with videos, iId 0 is Init's "add web effect" placeholder. iWebId
                            // starts at 1, so real entries never take this branch.
                            if (web.iId == 0)
                            {
                                try
                                {
                                    OpenFileDialog openFileDialog = new OpenFileDialog();
                                    // Only JSON descriptor files are offered, matching what
                                    // LoadWebFile parses.
                                    openFileDialog.Filter = @"(JSON文件)|*.json;";
                                    if (DialogResult.OK == openFileDialog.ShowDialog())
                                    {
                                        string sFileFullPath = openFileDialog.FileName;
                                        // With showError set to true, LoadWebFile reports a
                                        // duplicate, a missing file or a broken descriptor in a
                                        // message box and returns null. Only a usable item reaches
                                        // the checks below.
                                        LocalWebItem item = LoadWebFile(sFileFullPath, true);
                                        if (item != null)
                                        {
                                            // EffectJsonPath is already lower case from
                                            // LoadWebFile, which matches the key form of
                                            // vExitsWebList. An item with no EffectJsonPath is
                                            // dropped.
                                            if (!string.IsNullOrEmpty(item.EffectJsonPath) && !vExitsWebList.ContainsKey(item.EffectJsonPath))
                                            {
                                                try
                                                {
                                                    // An id is taken only when the item is really added,
                                                    // so rejected files do not use up ids. The uint
                                                    // counter is cast to int for iId.
                                                    item.iId = (int)(iWebId++);
                                                    // The display list and the lookup dictionary both
                                                    // get the item, keeping the pair in step;
                                                    // DeleteWebCmd later removes it from both.
                                                    vLocalWebList.Add(item);
                                                    vExitsWebList.Add(item.EffectJsonPath, item);
                                                }
                                                catch (Exception e)
                                                {
                                                    LogHelper.LogError(e.Message);
                                                }
                                            }
                                        }

                                    }
                                }
                                catch (Exception e)
                                {
                                    // Any failure while picking or reading the file produces a
                                    // generic message box as well as a log entry.
                                    MessageBox.Show("打开网页错误错误.");
                                    LogHelper.LogError(e.Message);

                                }
                            }
                            else
                            {
                                // A real entry runs on the current monitor; RunWebSit receives the
                                // whole item, not just its path.
                                curMonitorEffectSetting.RunWebSit(web);
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }


        DelegateCommand _SwichDesignCmd;
        /// <summary>
        /// 切换特效
        /// </summary>
        public DelegateCommand SwichDesignCmd
        {
            get
            {
                return _SwichDesignCmd ?? (_SwichDesignCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null && obj is LocalDesignItem)
                        {
                            LocalDesignItem design = obj as LocalDesignItem;
                            // A design runs on the current monitor. The design carries its own
                            // config path and effect DLL path, which LoadDesign or RefreshDesign
                            // filled in.
                            curMonitorEffectSetting.RunDesign(design);
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }


        DelegateCommand _PluginSwitchCmd;
        public DelegateCommand PluginSwitchCmd
        {
            get
            {
                return _PluginSwitchCmd ?? (_PluginSwitchCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null && obj is LocalPluginItem)
                        {
                            LocalPluginItem plugin = obj as LocalPluginItem;
                            // SwitchPlugin is called with the plugin's key on the current
                            // monitor's setting. bPowerOn is then read back through GetPluginPower
                            // rather than set here, so the item shows whatever state the setting
                            // reports after the call.
                            curMonitorEffectSetting.SwitchPlugin(plugin.sIdentifyKey);
                            plugin.bPowerOn = curMonitorEffectSetting.GetPluginPower(plugin.sIdentifyKey);
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _PluginConfigCmd;
        public DelegateCommand PluginConfigCmd
        {
            get
            {
                return _PluginConfigCmd ?? (_PluginConfigCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null && obj is LocalPluginItem)
                        {
                            LocalPluginItem plugin = obj as LocalPluginItem;
                            // The plugin's configuration is opened through the current monitor's
                            // setting, keyed by the plugin's identify key.
                            curMonitorEffectSetting.ShowPluginConfig(plugin.sIdentifyKey);
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _DeleteDesignCmd;
        public DelegateCommand DeleteDesignCmd
        {
            get
            {
                return _DeleteDesignCmd ?? (_DeleteDesignCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null && obj is LocalDesignItem)
                        {
                            LocalDesignItem item = obj as LocalDesignItem;
                            // Only designs registered in vExitsDesignPath (keyed by design path)
                            // are deleted; an unknown path does nothing at all.
                            if (vExitsDesignPath.ContainsKey(item.designPath))
                            {
                                // The display list is searched by designPath, not by object
                                // reference, so an equal path is enough to find the entry.
                                foreach (var gItem in vLocalDesignList)
                                {
                                    if (gItem.designPath == item.designPath)
                                    {
                                        vLocalDesignList.Remove(gItem);
                                        // The loop must end right after Remove. Continuing a
                                        // foreach over an ObservableCollection that has just
                                        // changed throws InvalidOperationException.
                                        break;
                                    }
                                }

                                vExitsDesignPath.Remove(item.designPath);

                                // designPath is a file path (LoadDesign builds it as the folder
                                // plus "\design.cfg"), so GetDirectoryName gives the design
                                // folder, which is deleted with all its contents. If this throws,
                                // the list and dictionary entries are already gone and the error
                                // is only logged.
                                Directory.Delete(Path.GetDirectoryName(item.designPath), true);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _DeleteVideoCmd;
        public DelegateCommand DeleteVideoCmd
        {
            get
            {
                return _DeleteVideoCmd ?? (_DeleteVideoCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null && obj is LocalVideoItem)
                        {
                            LocalVideoItem item = obj as LocalVideoItem;
                            // Only the list entries are removed; the video file on disk is left
                            // alone. vExitsVideoList is keyed by sPath, as in OnAddVideoItem and
                            // InitializeEffect, so the same value finds it. Removing an absent key
                            // just returns false.
                            vLocalVideoList.Remove(item);
                            vExitsVideoList.Remove(item.sPath);
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _OpenDesignFolderCmd;
        /// <summary>
        /// 打开特效文件夹
        /// </summary>
        public DelegateCommand OpenDesignFolderCmd
        {
            get
            {
                return _OpenDesignFolderCmd ?? (_OpenDesignFolderCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null && obj is LocalDesignItem)
                        {
                            LocalDesignItem item = obj as LocalDesignItem;
                            // designPath is the design file itself, so Explorer opens the design
                            // folder with that file selected.
                            OpenFolder(item.designPath);
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _OpenVideoFolderCmd;
        /// <summary>
        /// 打开特效文件夹
        /// </summary>
        public DelegateCommand OpenVideoFolderCmd
        {
            get
            {
                return _OpenVideoFolderCmd ?? (_OpenVideoFolderCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null && obj is LocalVideoItem)
                        {
                            LocalVideoItem item = obj as LocalVideoItem;
                            // sPath is the video file, so Explorer opens its folder with the video
                            // selected.
                            OpenFolder(item.sPath);
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _DeleteWebCmd;
        public DelegateCommand DeleteWebCmd
        {
            get
            {
                return _DeleteWebCmd ?? (_DeleteWebCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null && obj is LocalWebItem)
                        {
                            LocalWebItem item = obj as LocalWebItem;
                            // Only the list entries go; the web effect's files on disk stay. The
                            // dictionary key is the lower-case descriptor path that SwichWebCmd
                            // and LoadWebsitEffect used when adding.
                            vExitsWebList.Remove(item.EffectJsonPath);
                            vLocalWebList.Remove(item);
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _OpenWebFolderCmd;
        /// <summary>
        /// 打开特效文件夹
        /// </summary>
        public DelegateCommand OpenWebFolderCmd
        {
            get
            {
                return _OpenWebFolderCmd ?? (_OpenWebFolderCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null && obj is LocalWebItem)
                        {
                            LocalWebItem item = obj as LocalWebItem;
                            // EffectPath is the web effect's entry file (the descriptor folder
                            // plus the JSON's FileName), so Explorer opens that folder with the
                            // entry file selected.
                            OpenFolder(item.EffectPath);
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        /// <summary>
        /// 打开目录
        /// </summary>
        /// <param name="fileName"></param>
        public void OpenFolder(string fileName)
        {

            // Explorer's "/Select," switch opens the folder that contains the path and highlights
            // the item. The path is quoted so that spaces do not split the argument. Nothing here
            // checks that the path exists.
            Process.Start(new ProcessStartInfo() { FileName = "Explorer.exe", UseShellExecute = false, Arguments = string.Format("/Select, \"{0}\"", fileName) });
        }

        DelegateCommand _SwitchSettingCmd;

        public DelegateCommand SwitchSettingCmd
        {
            get
            {
                return _SwitchSettingCmd ?? (_SwitchSettingCmd = new DelegateCommand(delegate (object o)
                {

                }));
            }
        }

        DelegateCommand _switchPlayListCmd;
        public DelegateCommand switchPlayListCmd
        {
            get
            {
                return _switchPlayListCmd ?? (_switchPlayListCmd = new DelegateCommand(delegate (object o)
                {
                    try
                    {
                        // This is a direct cast. A parameter of another type throws
                        // InvalidCastException, which the catch logs; a null parameter casts to
                        // null and returns just below.
                        PlayListFile file = (PlayListFile)o;
                        if (file == null)
                        {
                            return;
                        }

                        // The user is asked only when the current monitor's playlist already has
                        // entries. An empty playlist is replaced without a prompt.
                        if (curMonitorEffectSetting.vPlayList.Count != 0)
                        {
                            if (MessageBox.Show(_mainWindow, "是否覆盖当前列表", "提示", MessageBoxButton.YesNo) == MessageBoxResult.No)
                            {
                                return;
                            }
                        }
                        // The loaded list replaces the current monitor's whole vPlayList; the
                        // playlists of other monitors are untouched.
                        var ret = MainSettingMgr.Instance.LoadPlayList(file.FilePath);
                        curMonitorEffectSetting.vPlayList = ret;

                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        /// <summary>
        /// Reloads the given monitor's current effect DLL with a new command string, but only while
        /// that monitor's effect is running; a stopped monitor is left as it is.
        /// </summary>
        public void SwitchEffect(MonitorEffectInfo MonitorEffect, string command = "")
        {
            try
            {
                if (MonitorEffect.bStartEffect)
                {
                    MonitorEffect.SetEffectDllPath(MonitorEffect.sEffectDll, command);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }

        }

        /// <summary>
        /// Same as SwitchEffect, applied to whichever monitor is currently selected.
        /// </summary>
        public void SwitchCurrentEffect(string command = "")
        {
            try
            {
                if (curMonitorEffectSetting.bStartEffect)
                {
                    curMonitorEffectSetting.SetEffectDllPath(curMonitorEffectSetting.sEffectDll, command);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }

        }

        DelegateCommand _SwichTabCmd;

        public DelegateCommand SwichTabCmd
        {
            get
            {
                return _SwichTabCmd ?? (_SwichTabCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        // The parameter is turned into text and parsed. A non-numeric value throws
                        // FormatException and is logged, and a click on the tab already shown
                        // returns at once.
                        int iIndex = int.Parse(obj.ToString());
                        int iLast = iTabIndex;
                        if(iIndex ==iLast)
                        {
                            return;
                        }

                        // Only indices 0 to 6 are accepted. Tabs 1 to 5 attach their collection
                        // view to the matching list control only while that tab is shown, tab 6
                        // shows the wallpaper web page, and tab 0 binds nothing.
                        if (iIndex >= 0 && iIndex <= 6)
                        {
                            switch (iIndex)
                            {
                                case 1:
                                    LocalPackageList.ItemsSource = Instance.LocalPackageCollectionView;
                                    break;
                                case 2:
                                    LocalVideoList.ItemsSource = Instance.LocalVideoCollectionView;
                                    break;
                                case 3:
                                    LocalWebsitList.ItemsSource = Instance.LocalWebSitCollectionView;
                                    break;
                                case 4:
                                    LocalPluginList.ItemsSource = Instance.LocalPluginCollectionView;
                                    break;
                                case 5:
                                    LocalDesignList.ItemsSource = Instance.LocalDesignCollectionView;
                                    break;
                                case 6:
                                    wallpaperWebSite.Show();
                                    break;
                                default:
                                    break;
                            }
                            // iTabIndex changes only for an accepted index. A value outside 0 to 6
                            // keeps the old index, but the block below still unbinds the old tab.
                            iTabIndex = iIndex;
                        }


                        // The tab being left is unbound by setting ItemsSource to null, or hidden
                        // for tab 6, so its items are dropped from the control while it is not
                        // visible.
                        if (iLast > 0 && iLast <= 6)
                        {
                            switch (iLast)
                            {
                                case 1:
                                    LocalPackageList.ItemsSource = null;
                                    break;
                                case 2:
                                    LocalVideoList.ItemsSource = null;
                                    break;
                                case 3:
                                    LocalWebsitList.ItemsSource = null;
                                    break;
                                case 4:
                                    LocalPluginList.ItemsSource = null;
                                    break;
                                case 5:
                                    LocalDesignList.ItemsSource = null;
                                    break;
                                case 6:
                                    wallpaperWebSite.Hide();
                                    break;
                                default:
                                    break;
                            }

                            // The sequence of collect, wait for finalizers, collect again lets the
                            // second pass reclaim objects whose finalizers ran in between. This
                            // frees memory held by the list that was just unbound.
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();
                        }
                    }

                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _ShowPlayListCmd;

        public DelegateCommand ShowPlayListCmd
        {
            get
            {
                return _ShowPlayListCmd ?? (_ShowPlayListCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        // Toggles between 0 and 1; any value other than 0 also becomes 0.
                        iShowPlayList = iShowPlayList == 0 ? 1 : 0;
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        /// <summary>
        /// Linear search of vLocalPackageList for the first item with this key. It returns null
        /// when there is no match or when the search throws.
        /// </summary>
        public LocalPackageItem GetLocalPackageItem(string sIdentifyKey)
        {
            try
            {
                foreach (LocalPackageItem item in vLocalPackageList)
                {
                    if (item.sIdentifyKey == sIdentifyKey)
                    {
                        return item;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
            return null;
        }

        /// <summary>
        /// Saves every list and setting, stops effects, restores the desktop and ends the process.
        /// Environment.Exit does not return, so the catch runs only when a step before it throws,
        /// and in that case the process keeps running.
        /// </summary>
        internal void CloseAndClean()
        {
            try
            {
                // Unlike SaveLastConfig, this saves every list, the plugin list included, whatever
                // its size.
                MainSettingMgr.Instance.SaveConfig();
                MainSettingMgr.Instance.SaveEffectInfo(vLocalPackageList);
                MainSettingMgr.Instance.SavePluginInfo(vLocalPluginList);
                MainSettingMgr.Instance.SaveLocalVideoList(vLocalVideoList);
                MainSettingMgr.Instance.SaveLocalWebList(vLocalWebList);
                MainSettingMgr.Instance.SaveDesignInfo(vLocalDesignList);

                // Only monitors whose bMultiprocess is false are stopped; the others are left as
                // they are.
                foreach (var item in vDictMonitorEffect)
                {
                    if (item.Value.bMultiprocess == false)
                        item.Value.StopEffect();

                }
                int iTemp = 0;
                // Sends window message 0x052C to the handle that DesktopWindowManger holds as
                // ProgmanHandle, giving up after 1000 ms. The result lands in iTemp and is not
                // read. The one-second sleep after it runs before the desktop refresh.
                Win32.SendMessageTimeout(DesktopWindowManger.Instance.ProgmanHandle, 0x052C, 1, 0, 0, 1000, ref iTemp);
                Thread.Sleep(1000);

                AssistTools.Instance.RefreshDesktop();
                Environment.Exit(0);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);

            }



        }

        DelegateCommand _startupCmd;
        public DelegateCommand StartupCmd
        {
            get
            {
                return _startupCmd ?? (_startupCmd = new DelegateCommand(delegate (object o)
                     {
                         // The work runs on a thread-pool task so the click returns at once; any
                         // failure there is only logged.
                         Task.Run(() =>
                         {
                             try
                             {
                                 // BaseDirectory ends with a directory separator, so concatenating
                                 // "icon.ico" onto it gives a full path.
                                 string sExePath = AppDomain.CurrentDomain.BaseDirectory;
                                 if (Process.GetCurrentProcess().MainModule != null)
                                 {
                                     var sIcon = sExePath + "icon.ico";
                                     var sStartCommand = Path.Combine(sExePath, "WelmeVan.exe");
                                     LogHelper.LogInfo("Exe Path=>" + sStartCommand);
                                     // SetStartUp is called only when the application folder and
                                     // its exe are both present.
                                     if (Directory.Exists(sExePath) && File.Exists(sStartCommand))

                                     {
                                         // Passes the current bAutoStart value to SetStartUp,
                                         // together with the folder, exe name, icon and the
                                         // "/auto" argument. The command itself does not change
                                         // bAutoStart; Init sets its starting value from
                                         // IsStartUp.
                                         QuameNix.Tool.Impl.SetStartUp(sExePath, "WelmeVan.exe", "酷壁", bAutoStart, sIcon, "/auto", "酷壁");
                                     }
                                 }
                             }
                             catch (Exception e)
                             {
                                 LogHelper.LogError(e.Message);
                             }
                         });


                     }));
            }
        }

        #region 预览图片

        /// <summary>
        /// Maps a video path to its cached thumbnail file. The path is lower-cased and hashed with
        /// GetStringMD5, the hash is lower-cased, and the file becomes "&lt;hash&gt;.png" under
        /// WelmeVan\videoThumb in the folder that GetAppdataPath("") returns. The same path in any
        /// letter case therefore maps to the same file. Empty input or any exception gives an empty
        /// string.
        /// </summary>
        public string GetThumbnailMd5Path(string filePath)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return "";
                }
                string key = filePath.ToLower();
                key = QuameNix.Tools.StringTools.GetStringMD5(ref key).ToLower();
                return AssistTools.Instance.GetAppdataPath("") + "\\WelmeVan\\videoThumb\\" + key + ".png";
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Returns a thumbnail 330 pixels wide for a video, trying in order the cached file named
        /// by md5Path, the MD5-named cache file for filePath, and finally a fresh shell thumbnail.
        /// When filePath exists, md5Path is set to its cache path so the caller can store it. The
        /// result is null when filePath does not exist and md5Path gave nothing.
        /// </summary>
        public BitmapSource GetThumbnailPath(string filePath, ref string md5Path)
        {
            if (!string.IsNullOrEmpty(md5Path))
            {
                if (File.Exists(md5Path))
                {
                    BitmapImage thumb = ConvImage(md5Path, 330);
                    if (thumb != null)
                    {
                        // A frozen image can be used from any thread, which matters because
                        // LoadVideoEffect calls this from a worker task.
                        thumb.Freeze();
                        return thumb;
                    }
                }
            }



            // The path is lower-cased before hashing so the file name agrees with
            // GetThumbnailMd5Path.
            string sVideoPath = filePath.ToLower();
            if (File.Exists(sVideoPath))
            {
                string key = sVideoPath;
                key = QuameNix.Tools.StringTools.GetStringMD5(ref key).ToLower();
                string pngPath = AssistTools.Instance.GetAppdataPath("") + "\\WelmeVan\\videoThumb\\";
                string path = pngPath + key + ".png";
                md5Path = path;
                if (File.Exists(path))
                {
                    BitmapImage thumb = ConvImage(path, 330);

                    if (thumb != null)
                    {
                        thumb.Freeze();
                        return thumb;
                    }
                }
                // The cache folder is created on first use so the background write below has
                // somewhere to go.
                if (!Directory.Exists(pngPath))
                {
                    Directory.CreateDirectory(pngPath);
                }

                var bmp = GetThumbnailByPath(filePath);
                // Freezing before Task.Run lets the background encoder read the bitmap from
                // another thread; an unfrozen BitmapSource would throw there.
                bmp.Freeze();
                // The PNG is written in the background and the bitmap is returned at once, so the
                // caller does not wait for the disk write.
                Task.Run(() =>
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bmp));
                    // FileMode.Create overwrites any file already at the path.
                    using (FileStream stream = new FileStream(path, FileMode.Create))
                        encoder.Save(stream);
                });
                return bmp;


            }

            return null;
        }

        /// <summary>
        /// Asks the Windows shell, through WindowsAPICodePack's ShellFile, for the file's
        /// extra-large thumbnail and turns it into a WPF BitmapSource by way of a GDI bitmap
        /// handle.
        /// </summary>
        public static BitmapSource GetThumbnailByPath(string filePath)
        {
            var shell = Microsoft.WindowsAPICodePack.Shell.ShellFile.FromFilePath(filePath);
            BitmapSource bmp;
            // The picture is copied into the BitmapSource, so the bitmaps and the GDI handle go.
            using (System.Drawing.Bitmap thumb = shell.Thumbnail.ExtraLargeBitmap)
            using (System.Drawing.Bitmap copy = new System.Drawing.Bitmap(thumb))
            {
                IntPtr hBitmap = copy.GetHbitmap();
                try
                {
                    bmp = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    // GetHbitmap creates a GDI object that the garbage collector does not track.
                    // Deleting it in finally releases it even when the conversion throws.
                    Win32.DeleteObject(hBitmap);
                }
            }
            shell.Dispose();
            return bmp;
        }

        public static Dictionary<string, BitmapImage> _cacheBitmap = new Dictionary<string, BitmapImage>();
        /// <summary>
        /// Shared fallback image that ConvImage returns for any local path that does not exist, so
        /// a missing file still shows a picture.
        /// </summary>
        public static BitmapImage _defaultImage = new BitmapImage(new Uri("pack://application:,,,/WelmeVan;Component/Resources/Ui/default.jpg"));

        /// <summary>
        /// 转成 图片
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static BitmapImage ConvImage(string value, int limit = 0)
        {
            // Decodes an image from a file path or a pack URI into a frozen BitmapImage. Null or
            // empty input gives null, and a missing local file gives _defaultImage.
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // The whole string, pack URIs included, is lower-cased and then used as an absolute
            // URI.
            string key = value.ToLower();
            BitmapImage bmp;

            if (value.IndexOf("pack://") == -1)
            {
                if (!File.Exists(key))
                {
                    return _defaultImage;
                }
            }

            Uri uri = new Uri(key, UriKind.Absolute);
            bmp = new BitmapImage();
            bmp.BeginInit();

            // Setting only DecodePixelWidth makes WPF decode at that width and scale the height to
            // keep the aspect ratio. For example, a limit of 330 turns a 1920×1080 image into
            // about 330×186 in memory, while 0 decodes at full size.
            if (limit != 0)
                bmp.DecodePixelWidth = limit;

            bmp.CreateOptions = BitmapCreateOptions.None;
            bmp.CacheOption = BitmapCacheOption.None;
            bmp.UriSource = uri;
            bmp.EndInit();
            // Freezing makes the image usable both from LoadImageAsync's scheduler threads and
            // from the UI thread.
            bmp.Freeze();

            return bmp;
        }

        /// <summary>
        /// Scheduler for LoadImageAsync, created on first use with the arguments 10 and
        /// ThreadPriority.BelowNormal. Lazy ensures only one is built.
        /// </summary>
        static Lazy<FxSchedulerBase> LoadImageTask = new Lazy<FxSchedulerBase>(() => { return new FxSchedulerBase(10, ThreadPriority.BelowNormal); });

        public static async Task<BitmapImage> LoadImageAsync(String uri, int w)
        {
            // Runs ConvImage on LoadImageTask's scheduler instead of the default pool and awaits
            // the result. Any exception turns into a null result rather than a faulted task.
            return await Task<BitmapImage>.Factory.StartNew(() =>
            {
                try
                {
                    return ConvImage(uri, w);
                }
                catch
                {
                }
                return null;
            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, LoadImageTask.Value);
        }
        #endregion

        DelegateCommand _FocreResetCommand;

        public DelegateCommand FocreResetCommand
        {
            get
            {
                return _FocreResetCommand ?? (_FocreResetCommand = new DelegateCommand(delegate (object o)
                {
                    // Reset re-detects monitors and reloads the saved per-monitor settings; see
                    // Reset in MainVM.cs.
                    Reset();
                }));
            }
        }

        DelegateCommand _OpenTransCommand;
        public DelegateCommand OpenTransCommand
        {
            get
            {
                return _OpenTransCommand ?? (_OpenTransCommand = new DelegateCommand(delegate (object o)
                {

                    // Passes true for bForeceUpdate, unlike the color and blur setters, which call
                    // RefreshTaskBarEffect with the default false.
                    RefreshTaskBarEffect(true);
                }));
            }
        }

        /// <summary>
        /// 任务栏特效
        /// </summary>
        public void RefreshTaskBarEffect(bool bForeceUpdate = false)
        {
            // Sends the three current taskbar settings to TaskbarVM. The taskSelectColor and
            // bUserTaskbarBlur setters call this on every change, but the bOpenTransTaskbar setter
            // does not.
            TaskbarVM.Instance.SetTaskbarState(bOpenTransTaskbar, taskSelectColor, bUserTaskbarBlur, bForeceUpdate);
        }

        /// <summary>
        /// 加载Web特效
        /// </summary>
        public LocalWebItem LoadWebFile(string FileName, bool showError = false)
        {
            // Reads a web effect descriptor JSON into a LocalWebItem and fills in its derived
            // paths. It returns null for a descriptor already registered, a missing file, JSON
            // that yields null, or a descriptor without FileName. Message boxes for those cases
            // appear only when showError is true, but the catch at the end shows one in every
            // case.
            try
            {
                // The list's keys are lower case.
                if (vExitsWebList.ContainsKey(FileName.ToLower()))
                {
                    if (showError)
                    {
                        MessageBox.Show("已经存在此特效");
                    }
                    return null;
                }

                if (!File.Exists(FileName))
                {
                    if (showError)
                    {
                        MessageBox.Show("文件不存在");
                    }
                    return null;
                }
                // From here on the path is lower case, so EffectJsonPath and the folder part of
                // EffectPath, ThumbnailPath and EffectConfigPath are lower case too. Thumbnail and
                // ConfigFileName keep the case they have in the JSON.
                FileName = FileName.ToLower();
                string jsContent = "";
                using (StreamReader sr = new StreamReader(FileName))
                {
                    jsContent = sr.ReadToEnd();
                }

                // System.Text.Json matches property names case-sensitively by default, so the JSON
                // keys must match LocalWebItem's property names exactly.
                LocalWebItem item = JsonSerializer.Deserialize<LocalWebItem>(jsContent);
                if (item == null)
                {
                    if (showError)
                    {
                        MessageBox.Show("web特效读取错误");
                    }
                    return null;
                }
                if (string.IsNullOrEmpty(item.FileName))
                {
                    if (showError)
                    {
                        MessageBox.Show("web特效读取错误");
                    }
                    return null;
                }

                string sJsonName = Path.GetFileName(FileName).ToLower();

                // Two descriptor file names get their own defaults for the config file and the
                // listener function when the JSON leaves those fields empty. Any other file name
                // falls through to the general defaults further down.
                if (sJsonName == "livelyinfo.json")
                {
                    // livelyinfo
                    if (string.IsNullOrEmpty(item.ConfigFileName))
                    {
                        item.ConfigFileName = @"LivelyProperties.json";
                    }
                    if (string.IsNullOrEmpty(item.ConfigFunction))
                    {
                        item.ConfigFunction = "livelyPropertyListener";
                    }
                }

                if (sJsonName == "effectinfo.json")
                {
                    if (string.IsNullOrEmpty(item.ConfigFileName))
                    {
                        item.ConfigFileName = @"effectProperties.json";
                    }
                    if (string.IsNullOrEmpty(item.ConfigFunction))
                    {
                        item.ConfigFunction = "effectPropertyListener";
                    }
                }

                // For example, "D:\Fx\Rain\effectinfo.json" with FileName "index.html" and no
                // ConfigFileName gives EffectJsonPath "d:\fx\rain\effectinfo.json", EffectPath
                // "d:\fx\rain\index.html", ConfigFileName "effectProperties.json" and
                // EffectConfigPath "d:\fx\rain\effectProperties.json".
                item.EffectJsonPath = FileName.ToLower();
                item.EffectPath = Path.GetDirectoryName(FileName) + @"\" + item.FileName;
                item.EffectPath = item.EffectPath.ToLower();
                item.ThumbnailPath = Path.GetDirectoryName(FileName) + @"\" + item.Thumbnail;
                // If ConfigFileName is still empty (only possible for a descriptor with neither
                // special name), the config file defaults to effectConfig.json beside the
                // descriptor.
                if (string.IsNullOrEmpty(item.ConfigFileName))
                {
                    item.EffectConfigPath = Path.GetDirectoryName(FileName) + @"\effectConfig.json";
                }
                else
                {
                    item.EffectConfigPath = Path.GetDirectoryName(FileName) + @"\" + item.ConfigFileName;
                }

                // The listener name always ends up set: either from the JSON, from the per-name
                // default above, or from this general default.
                if (string.IsNullOrEmpty(item.ConfigFunction))
                {
                    item.ConfigFunction = "effectPropertyListener";
                }

                return item;

            }
            catch (Exception e)
            {
                MessageBox.Show("打开网页错误错误.");
                LogHelper.LogError(e.Message);
            }
            return null;
        }


        /// <summary>
        /// 刷新插件电源状态
        /// </summary>
        void RefreshPluginPower()
        {
            // Copies each plugin's power state from the current monitor's setting, so the list
            // matches whichever monitor is selected. It is called after curMonitorEffectSetting
            // changes and after the plugin list is filled.
            try
            {
                foreach (LocalPluginItem item in vLocalPluginList)
                {
                    item.bPowerOn = curMonitorEffectSetting.GetPluginPower(item.sIdentifyKey);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        /// <summary>
        /// 获取插件
        /// </summary>
        public LocalPluginItem GetPluginItem(string key)
        {
            // Lookup by identify key, as written in the plugin's config without any case change;
            // returns null when the key is absent.
            if (vExitsPluginList.ContainsKey(key))
            {
                return vExitsPluginList[key];
            }
            return null;
        }

        DelegateCommand _OpenUrlCmd;

        public DelegateCommand OpenUrlCmd
        {
            get
            {
                return _OpenUrlCmd ?? (_OpenUrlCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null)
                        {
                            string Url = obj.ToString();
                            // Any non-empty string is handed to the shell, which opens it with the
                            // program registered for it, such as the default browser for an http
                            // link.
                            if (Url.Length != 0)
                            {
                                Process.Start(new ProcessStartInfo() { FileName = Url, UseShellExecute = true });
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        public void ShowConfigWindow()
        {
            try
            {
                // Only one config window exists at a time. While _configWindow is set, further
                // calls do nothing, not even bring the window forward, and the Closed handler
                // clears the field so the next call builds a new window.
                if (_configWindow == null)
                {
                    _configWindow = new ConfigWindow();
                    // Setting Owner keeps the window above the main window and closes it together
                    // with the main window.
                    _configWindow.Owner = _mainWindow;
                    _configWindow.Closed += (s, e) =>
                    {
                        try
                        {
                            _configWindow = null;
                        }
                        catch
                        {

                        }
                    };
                    _configWindow.Show();
                    // The popup menu is hidden here only when a new window opens; ShowSettingCmd
                    // also hides it before calling.
                    MainVM.Instance.bShowPopupMenu = false;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        public void ShowUpdataWindow()
        {
            try
            {
                // Same single-window pattern as the config window, using _updataWindow as the
                // guard.
                if (_updataWindow == null)
                {
                    _updataWindow = new UpdataWindow();
                    _updataWindow.Owner = _mainWindow;
                    _updataWindow.Closed += (s, e) =>
                    {
                        try
                        {
                            _updataWindow = null;
                        }
                        catch
                        {

                        }
                    };
                    _updataWindow.Show();
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }
        public void ShowAboutWindow()
        {
            try
            {
                // Same single-window pattern again, using _aboutWindow as the guard.
                if (_aboutWindow == null)
                {
                    _aboutWindow = new AboutWindow();
                    _aboutWindow.Owner = _mainWindow;
                    _aboutWindow.Closed += (s, e) =>
                    {
                        try
                        {
                            _aboutWindow = null;
                        }
                        catch
                        {

                        }
                    };
                    _aboutWindow.Show();
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        DelegateCommand _ShowSettingCmd;

        public DelegateCommand ShowSettingCmd
        {
            get
            {
                return _ShowSettingCmd ?? (_ShowSettingCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        // The popup is closed before the window is shown, whether or not a config
                        // window is already open.
                        MainVM.Instance.bShowPopupMenu = false;
                        ShowConfigWindow();
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _ShowUpdateCmd;

        public DelegateCommand ShowUpdateCmd
        {
            get
            {
                return _ShowUpdateCmd ?? (_ShowUpdateCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        MainVM.Instance.bShowPopupMenu = false;
                        ShowUpdataWindow();
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _ShowAboutCmd;

        public DelegateCommand ShowAboutCmd
        {
            get
            {
                return _ShowAboutCmd ?? (_ShowAboutCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        MainVM.Instance.bShowPopupMenu = false;
                        ShowAboutWindow();
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _OpenUpdateUrlCmd;

        public DelegateCommand OpenUpdateUrlCmd
        {
            get
            {
                return _OpenUpdateUrlCmd ?? (_OpenUpdateUrlCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {


                        // sNewUpdataUrl is filled by OnGetUpdateInfo after the update check. While
                        // it is still empty, nothing opens.
                        string Url = sNewUpdataUrl;
                        if (Url.Length != 0)
                        {
                            Process.Start(new ProcessStartInfo() { FileName = Url, UseShellExecute = true });
                        }

                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _StartUpdataCmd;

        public DelegateCommand StartUpdataCmd
        {
            get
            {
                return _StartUpdataCmd ?? (_StartUpdataCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        // StartDownloaUpdata returns at once if a download is already running, so
                        // repeated clicks start at most one.
                        StartDownloaUpdata();

                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _ExitStyleCmd;

        public DelegateCommand ExitStyleCmd
        {
            get
            {
                return _ExitStyleCmd ?? (_ExitStyleCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null)
                        {
                            // The parameter is parsed to an int. A non-numeric value throws
                            // FormatException, is logged, and leaves iExitStyle unchanged; a null
                            // parameter is ignored.
                            int iIndex = int.Parse(obj.ToString());
                            iExitStyle = iIndex;
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _VideoPlaySettingCmd;

        public DelegateCommand VideoPlaySettingCmd
        {
            get
            {
                return _VideoPlaySettingCmd ?? (_VideoPlaySettingCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null)
                        {
                            // Parsed the same way as ExitStyleCmd; a bad value leaves
                            // iPlayVideoType unchanged.
                            int iIndex = int.Parse(obj.ToString());
                            iPlayVideoType = iIndex;
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _PluginIndepSettingCmd;

        public DelegateCommand PluginIndepSettingCmd
        {
            get
            {
                return _PluginIndepSettingCmd ?? (_PluginIndepSettingCmd = new DelegateCommand(delegate (object obj)
                {
                    try
                    {
                        if (obj != null)
                        {
                            // Parsed the same way; a bad value leaves iPluginIndepType unchanged.
                            int iIndex = int.Parse(obj.ToString());
                            iPluginIndepType = iIndex;
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        /// <summary>
        /// _lastChangeTick and _lastSaveTick hold TimeHelp.GetTickCount64 readings, taken in
        /// OnEffectChanged and SaveLastConfig respectively.
        /// </summary>
        public ulong _lastChangeTick;
        public ulong _lastSaveTick;
        public ulong CloseDonwloadPageTick;
        public ulong CloseDonwloadPageMaxTick = 180000;
        public ulong RefreshMainPage;
        public ulong RefreshMainPageSpan = 3600000;

        public void OnEffectChanged()
        {
            _lastChangeTick = TimeHelp.GetTickCount64();
        }

        /// <summary>
        /// Saves settings and lists without exiting, then records the time of the save.
        /// </summary>
        public void SaveLastConfig()
        {
            MainSettingMgr.Instance.SaveConfig();
            // The package list is written only when it holds more than the three built-in packages
            // that Init adds. The plugin list is not saved here, unlike in CloseAndClean.
            if (vLocalPackageList.Count > 3)
            {
                MainSettingMgr.Instance.SaveEffectInfo(vLocalPackageList);
            }
            if (vLocalVideoList.Count > 0)
            {
                MainSettingMgr.Instance.SaveLocalVideoList(vLocalVideoList);
            }

            if (vLocalWebList.Count > 0)
            {
                MainSettingMgr.Instance.SaveLocalWebList(vLocalWebList);
            }
            if (vLocalDesignList.Count > 0)
            {
                MainSettingMgr.Instance.SaveDesignInfo(vLocalDesignList);
            }
            _lastSaveTick = TimeHelp.GetTickCount64();
        }

        #region 主页的图片显示
        public string GetTempDownloadFolder()
        {
            try
            {
                // Uses the configured sTempFolder and creates it if needed. An empty setting, or
                // any error such as an invalid path or no right to create the folder, falls back
                // to the default folder.
                if (string.IsNullOrEmpty(sTempFolder))
                {
                    return GetDefaultDownloadFolder();
                }
                if (!Directory.Exists(sTempFolder))
                {
                    Directory.CreateDirectory(sTempFolder);
                }

                return sTempFolder;
            }
            catch
            {

            }

            return GetDefaultDownloadFolder();
        }

        public string GetDefaultDownloadFolder()
        {
            // The default folder is RenlevexDownload under the path from AssistTools' GetTempPath,
            // created on demand. Unlike the method above, errors here are not caught.
            string appTempFolder = Path.Combine(AssistTools.Instance.GetTempPath(), "RenlevexDownload");
            if (!Directory.Exists(appTempFolder))
            {
                Directory.CreateDirectory(appTempFolder);
            }

            return appTempFolder;
        }

        int _iCurDownloadCount = 0;

        /// <summary>
        /// 当前下载数量
        /// </summary>
        public int iCurDownloadCount
        {
            get
            {
                return _iCurDownloadCount;
            }
            set
            {
                // 设置值

                Set(() => iCurDownloadCount, ref _iCurDownloadCount, value);
            }
        }

        public async void DownloadCCImage(string key, Action<string> onDownloaded = null, bool reWrite = false)
        {
            // Fetches the web page built from key, takes the first full-size image link in it, and
            // downloads that image into the temp download folder unless a file of that name is
            // already there. onDownloaded gets the local path, or an empty string if anything
            // throws. The callback runs on the DownImageTask scheduler thread, not the UI thread.
            await Task.Factory.StartNew(() =>
            {

                try
                {
                    // iCurDownloadCount counts downloads in progress. It is raised here and
                    // lowered on both the success and the error paths.
                    iCurDownloadCount += 1;
                    string sUrl = "https://wallhaven.cc/w/" + key;
                    string sRet = "";
                    string sPicMax = "";
                    string sPicName = "";
                    LibCurlService.Instance.HttpGet(sUrl, 10, out sRet);
                    // The link is found by its fixed prefix, ignoring case, and ends at the next
                    // double quote, as in an HTML attribute. For example, a page holding
                    // "<prefix>ab/name.jpg" followed by a quote gives sPicMax as that whole link
                    // and a file name of "name.jpg".
                    int iPos = sRet.IndexOf("https://w.wallhaven.cc/full/", StringComparison.CurrentCultureIgnoreCase);
                    if (iPos != -1)
                    {
                        int iRt = sRet.IndexOf("\"", iPos);
                        if (iRt != -1)
                        {
                            sPicMax = sRet.Substring(iPos, iRt - iPos);
                            // LastIndexOf plus one points just past the last slash, so the file
                            // name is everything after it.
                            int iName = sPicMax.LastIndexOf(@"/") + 1;
                            if (iName != -1)
                            {
                                string sFname = sPicMax.Substring(iName, sPicMax.Length - iName);
                                sPicName = Path.Combine(GetTempDownloadFolder(), sFname);
                            }
                        }
                    }

                    // A file of the same name in the temp folder is reused; only a missing file is
                    // fetched, with 60 passed as the timeout.
                    if (!File.Exists(sPicName))
                    {
                        LibCurlService.Instance.HttpDownFile(sPicMax, 60, sPicName);
                    }

                    if (onDownloaded != null)
                    {
                        onDownloaded(sPicName);
                    }
                    iCurDownloadCount -= 1;
                    // Math.Max with 0 keeps the counter from dropping below zero.
                    iCurDownloadCount = Math.Max(iCurDownloadCount, 0);
                }
                catch
                {
                    onDownloaded?.Invoke("");
                    iCurDownloadCount -= 1;
                    iCurDownloadCount = Math.Max(iCurDownloadCount, 0);
                }

            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, DownImageTask.Value);
        }

        public async void DownloadImage(string url, string downPath, Action<string> onDownloaded = null, bool reWrite = false)
        {
            // Downloads url to downPath on the DownImageTask scheduler. An existing file is reused
            // unless reWrite is set, in which case it is deleted first; if that delete fails, the
            // callback gets an empty string and nothing is downloaded. onDownloaded gets downPath
            // on success and an empty string on failure, on the scheduler thread.
            await Task.Factory.StartNew(() =>
            {
                if (File.Exists(downPath))
                {
                    if (!reWrite)
                    {
                        if (onDownloaded != null)
                        {
                            onDownloaded(downPath);
                        }
                        return;
                    }
                    try
                    {
                        File.Delete(downPath);
                    }
                    catch
                    {
                        // A file still in use is not rewritten; the caller hears of it.
                        onDownloaded?.Invoke("");
                        return;
                    }
                }

                try
                {
                    string downFloder = Path.GetDirectoryName(downPath);
                    // Missing parent folders are created so the download can write its file.
                    if (!Directory.Exists(downFloder))
                    {
                        Directory.CreateDirectory(downFloder);
                    }
                    // The counter is raised only after the early-return checks, so a reused file
                    // never changes it.
                    iCurDownloadCount += 1;
                    LibCurlService.Instance.HttpDownFile(url, 60, downPath);
                    if (onDownloaded != null)
                    {
                        onDownloaded(downPath);
                    }
                    iCurDownloadCount -= 1;
                    iCurDownloadCount = Math.Max(iCurDownloadCount, 0);
                }
                catch
                {
                    onDownloaded?.Invoke("");
                    iCurDownloadCount -= 1;
                    iCurDownloadCount = Math.Max(iCurDownloadCount, 0);
                }

            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, DownImageTask.Value);
        }

        /// <summary>
        /// Scheduler shared by DownloadCCImage and DownloadImage, created on first use with the
        /// arguments 2 and ThreadPriority.BelowNormal.
        /// </summary>
        static Lazy<FxSchedulerBase> DownImageTask = new Lazy<FxSchedulerBase>(() => { return new FxSchedulerBase(2, ThreadPriority.BelowNormal); });


        #endregion

    }


}
