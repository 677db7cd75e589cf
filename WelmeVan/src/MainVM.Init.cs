/*
 * Builds MainVM's starting state: the built-in packages, plugin and placeholder entries, the
 * monitor list, and then every effect, video, web effect, design and plugin known from saved
 * settings or found in the app-data folders. The constructor runs Init, which adds the built-ins,
 * calls LoadMonitor (which needs the default package) and then starts InitializeEffect.
 * InitializeEffect loads saved packages at once and does the rest on a worker task, handing the
 * results to the UI thread in a single dispatcher call because the collections are bound to
 * controls. The vExits… dictionaries are filled during loading so that duplicates are rejected by
 * lower-case path or by identify key. This file also holds the methods that select, start and stop
 * per-monitor effects, and a few setting properties.
 */
using QuameNix.Tool;
using QuameNix.UI;
using QuameNix.LibCurl;
using LANVENIXToolFuction;

using WelmeVan.TaskbarTool;
using WelmeVan.ViewModel;
using WelmeVan.Helper;

using LANVENIXMsg;
using Newtonsoft.Json.Linq;
using WelmeVanModelBase;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Application = System.Windows.Application;

namespace WelmeVan
{
    public partial class MainVM : ViewModelBase
    {
        public MainVM()
        {
            Init();
            // Results of video adds started in SwichVideoCmd arrive through this handler.
            CoverFromVideo.Instance.actAddVideoItem += OnAddVideoItem;
            sVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            fVersion = GetVersion(sVersion);
            ImageLibrayItems.Add("wallhaven.cc");
            ImageLibrayItems.Add("wallpaperscraft.com");
        }

        /// <summary>
        /// 增加视频
        /// </summary>
        private void OnAddVideoItem(bool bSuccess, LocalVideoItem v)
        {

            // Failed adds are dropped without a message; only a success updates the list and the
            // status text.
            if (bSuccess == true)
            {
                // InvokeAsync queues the work on the UI thread, which owns the bound collections
                // and status properties.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        // A path that is already registered is skipped, but the remaining count
                        // below is still updated.
                        if (!vExitsVideoList.ContainsKey(v.sPath))
                        {
                            // Ids come from iVideoId, which starts at 1, so 0 stays reserved for
                            // the "add video" placeholder.
                            v.iId = (int)(iVideoId++);
                            vLocalVideoList.Add(v);
                            vExitsVideoList.Add(v.sPath, v);
                        }

                        int iLeftCount = CoverFromVideo.Instance.GetAddLeftCount();
                        // While videos remain, the text shows how many; at zero the text is
                        // cleared and bVideoScan is turned off.
                        if (iLeftCount > 0)
                        {
                            sAddVideoStateInfo = string.Format("添加中, 还剩{0}个视频", iLeftCount);
                            bVideoScan = true;
                        }
                        else
                        {

                            sAddVideoStateInfo = "";
                            bVideoScan = false;
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                });
            }
        }


        /// <summary>
        /// Loads the packages remembered in the settings, keeping only those whose DLL still
        /// exists. It runs synchronously from InitializeEffect before the background scan, so the
        /// paths it records in vExitsPackagePathList make ScanLocalEffect skip those folders.
        /// </summary>
        private void LoadLocalEffect()
        {
            try
            {
                List<LocalPackageItem> vPackageList = MainSettingMgr.Instance.GetLocalEffectList();
                if (vPackageList != null)
                {
                    foreach (LocalPackageItem inPackage in vPackageList)
                    {
                        if (File.Exists(inPackage.GetPackageDllPath().ToLower()))
                        {
                            LocalPackageItem item = inPackage;
                            // The lower-cased path is the form that ScanLocalEffect compares
                            // against with file.ToLower().
                            item.sPackagePath = item.sPackagePath.ToLower();
                            item.iId = iEffectId++;
                            // Dictionary.Add throws on a key that is already present. The catch
                            // then ends the whole loop, so saved entries after a repeated key are
                            // not loaded.
                            vExitsPackageList.Add(item.sIdentifyKey, item);
                            vExitsPackagePathList.Add(inPackage.sPackagePath, 1);
                            vLocalPackageList.Add(item);


                        }
                    }

                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        /// <summary>
        /// 在线程中执行录入
        /// </summary>
        List<LocalPackageItem> ScanLocalEffect()
        {
            // Scans each subfolder of the app-data Effect folder for packages not yet known and
            // returns them without touching the bound list; InitializeEffect adds them on the UI
            // thread. A folder counts when its path is not already known, it holds a config.json
            // with a non-empty sIdentifyKey that is not yet registered, and it contains the model
            // file named in that config.
            List<LocalPackageItem> vTmpLocalPackageList = new List<LocalPackageItem>();
            // sEffectPath is set here, so it holds the Effect folder only after the first scan.
            sEffectPath = AssistTools.Instance.GetAppdataPath("WelmeVan\\Effect");

            try
            {
                if (Directory.Exists(sEffectPath))
                {
                    string[] vFiles = Directory.GetFileSystemEntries(sEffectPath);

                    foreach (string file in vFiles)
                    {
                        string fileKey = file.ToLower();
                        // Folders of saved packages, recorded by LoadLocalEffect, are skipped so
                        // their packages are not listed twice.
                        if (vExitsPackagePathList.ContainsKey(fileKey))
                        {
                            continue;
                        }

                        // GetFileSystemEntries also returns files; only directories can be
                        // packages.
                        if (File.Exists(file))
                        {
                            continue;
                        }

                        string sPackageJsonFile = file + @"\config.json";
                        if (!File.Exists(sPackageJsonFile))
                        {
                            continue;
                        }
                        else
                        {
                            string jsonContent = "";
                            using (FileStream fsRead = new FileStream(sPackageJsonFile, FileMode.Open, FileAccess.Read))
                            {
                                // The file is read into one buffer and decoded with
                                // Encoding.Default, so its text must be in that encoding.
                                byte[] bytes = new byte[(int)fsRead.Length];
                                fsRead.Read(bytes, 0, ((int)fsRead.Length));
                                fsRead.Close();
                                jsonContent = Encoding.Default.GetString(bytes);
                            }

                            LocalPackageJson package = new LocalPackageJson();
                            try
                            {
                                package = Newtonsoft.Json.JsonConvert.DeserializeObject<LocalPackageJson>(jsonContent);
                            }
                            catch (Exception e)
                            {
                                LogHelper.LogError(e.Message);
                            }
                            // An empty or broken package file, or one with no key, is passed over.
                            if (package == null || string.IsNullOrEmpty(package.sIdentifyKey))
                            {
                                continue;
                            }

                            string identifyKey = package.sIdentifyKey;
                            // A key that is already registered (built-in, saved, or scanned
                            // earlier in this loop) wins, and this folder is skipped.
                            if (vExitsPackageList.ContainsKey(identifyKey))
                            {
                                // 已存在相同内容
                                continue;
                            }

                            try
                            {
                                // The model file named in config.json must exist in the folder, or
                                // the package is skipped.
                                if (!File.Exists(file + @"\" + package.sModelName))
                                {
                                    continue;
                                }
                                LocalPackageItem item = new LocalPackageItem();
                                item.iId = iEffectId++;
                                // Scanned packages get iMenuType 1 and iResourceType 1; the
                                // built-ins from Init use iResourceType 0.
                                item.iMenuType = 1;
                                item.iResourceType = 1;

                                item.sIdentifyKey = identifyKey;
                                item.sName = package.sName;
                                item.sDesc = package.sDesc;
                                item.sThumbPicPath = file + "\\" + package.sThumbPicName;
                                item.iOverheadLevel = package.iOverheadLevel;
                                item.sModelName = package.sModelName.ToLower();
                                item.sPackagePath = file;

                                // The key is registered here, on the worker thread, so LoadDesign,
                                // which runs later in the same task, can accept designs whose
                                // sEffectName is this package.
                                vExitsPackageList.Add(item.sIdentifyKey, item);
                                vTmpLocalPackageList.Add(item);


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
                LogHelper.LogError(e.Message);
            }
            return vTmpLocalPackageList;

        }

        /// <summary>
        /// Backing value that ShowPlayListCmd toggles between 0 and 1.
        /// </summary>
        int _iShowPlayList = 0;

        public int iShowPlayList
        {
            get
            {
                return _iShowPlayList;
            }
            set
            {
                // 设置值

                Set(() => iShowPlayList, ref _iShowPlayList, value);
            }
        }

        /// <summary>
        /// Collects designs from the saved list and from the app-data Design folder and returns
        /// them for InitializeEffect to add on the UI thread. Each design is keyed in
        /// vExitsDesignPath by its lower-case design.cfg path, so a design saved in the settings is
        /// not added again by the folder scan.
        /// </summary>
        private List<LocalDesignItem> LoadDesign()
        {
            List<LocalDesignItem> vTempLocalDesignList = new List<LocalDesignItem>();
            try
            {
                sDesignPath = AssistTools.Instance.GetAppdataPath("WelmeVan\\Design");
                List<LocalDesignItem> vDesignList = MainSettingMgr.Instance.GetLocalDesignList();
                if (vDesignList != null)
                {
                    foreach (var inDesign in vDesignList)
                    {
                        LocalDesignItem item = inDesign;
                        item.iId = iDesignId++;
                        // The saved object's paths are lower-cased in place before being used as
                        // keys.
                        inDesign.designPath = inDesign.designPath.ToLower();
                        inDesign.sConfigPath = inDesign.sConfigPath.ToLower();
                        // A saved design is kept only while its file still exists and its path has
                        // not been seen before.
                        if (File.Exists(inDesign.designPath))
                        {
                            if (!vExitsDesignPath.ContainsKey(inDesign.designPath))
                            {
                                vTempLocalDesignList.Add(inDesign);
                                vExitsDesignPath.Add(inDesign.designPath, inDesign);
                            }
                        }
                    }

                }

                if (Directory.Exists(sDesignPath))
                {
                    string[] vFiles = Directory.GetFileSystemEntries(sDesignPath);

                    foreach (string file in vFiles)
                    {
                        // A design folder is recognised by a design.cfg file inside it; the
                        // lower-cased path is the key checked against the saved designs.
                        string sDesignFile = file.ToLower() + @"\design.cfg";
                        if (vExitsDesignPath.ContainsKey(sDesignFile))
                        {
                            continue;
                        }


                        if (File.Exists(file))
                        {
                            continue;
                        }

                        if (!File.Exists(sDesignFile))
                        {
                            continue;
                        }
                        else
                        {
                            string jsonContent = "";
                            using (FileStream fsRead = new FileStream(sDesignFile, FileMode.Open, FileAccess.Read))
                            {
                                byte[] bytes = new byte[(int)fsRead.Length];
                                fsRead.Read(bytes, 0, ((int)fsRead.Length));
                                fsRead.Close();
                                jsonContent = Encoding.Default.GetString(bytes);
                            }

                            // Newtonsoft returns null for empty text. design would then be null,
                            // the next line throws, and the outer catch logs it, which ends the
                            // folder scan.
                            EffectDesignJson design = Newtonsoft.Json.JsonConvert.DeserializeObject<EffectDesignJson>(jsonContent);

                            // A design that names DefaultPluginModule_v1.0 as its effect is mapped
                            // to DefaultEffectModule_v1.0, the built-in effect package, because
                            // only package keys are accepted by the next check.
                            if (design.sEffectName == "DefaultPluginModule_v1.0")
                            {
                                design.sEffectName = "DefaultEffectModule_v1.0";
                            }
                            // Designs whose effect package is not registered are skipped.
                            // ScanLocalEffect has already run in the same task, so scanned
                            // packages count.
                            if (vExitsPackageList.ContainsKey(design.sEffectName))
                            {
                                try
                                {
                                    LocalDesignItem item = new LocalDesignItem();
                                    item.iId = iDesignId++;
                                    item.designPath = sDesignFile.ToLower();
                                    item.author = design.author;
                                    item.authorEmail = design.email;
                                    item.sName = design.sName;
                                    item.sDesc = design.sDesc;
                                    item.sConfigPath = file + @"\" + design.sConfigFile;
                                    item.sConfigPath = item.sConfigPath.ToLower();
                                    item.sEffectName = design.sEffectName;
                                    // The design keeps the lower-cased DLL path of its effect
                                    // package, taken from the registered package.
                                    item.sModelParh = vExitsPackageList[design.sEffectName].GetPackageDllPath().ToLower();
                                    item.lCreateTime = design.lCreatTime;
                                    item.sThumbFile = file + @"\" + design.sThumbFile;
                                    item.sDesignRatio = design.sDesignRatio;
                                    vTempLocalDesignList.Add(item);
                                    vExitsDesignPath.Add(item.designPath, item);

                                }
                                catch (Exception e)
                                {
                                    LogHelper.LogError(e.Message);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
            return vTempLocalDesignList;
        }

        /// <summary>
        /// Loads plugins the same two-step way as LoadDesign: first saved plugins whose DLL still
        /// exists, then new folders under the app-data plugin folder that hold a config.json with a
        /// key not yet registered and an existing model file.
        /// </summary>
        private List<LocalPluginItem> LoadPlugin()
        {
            List<LocalPluginItem> vTempLocalPluginList = new List<LocalPluginItem>();
            try
            {
                sPluginPath = AssistTools.Instance.GetAppdataPath("WelmeVan\\plugin");
                List<LocalPluginItem> vPluginList = MainSettingMgr.Instance.GetLocalPluginList();
                // This local dictionary only tracks folder paths within this call and is separate
                // from the package field of the same name.
                Dictionary<string, int> vExitsPackagePathList = new Dictionary<string, int>();
                if (vPluginList != null)
                {
                    foreach (var inPlugin in vPluginList)
                    {
                        if (File.Exists(inPlugin.GetPackageDllPath().ToLower()))
                        {
                            LocalPluginItem item = inPlugin;
                            item.sPackagePath = item.sPackagePath.ToLower();
                            item.iId = iPluginId++;
                            // vExitsPluginList already holds Init's built-in plugin. A saved entry
                            // with a key that is already present makes Add throw, and the catch
                            // ends the whole load.
                            vExitsPluginList.Add(item.sIdentifyKey, item);
                            vExitsPackagePathList.Add(inPlugin.sPackagePath, 1);
                            vTempLocalPluginList.Add(item);
                        }
                    }

                }

                if (Directory.Exists(sPluginPath))
                {
                    string[] vFiles = Directory.GetFileSystemEntries(sPluginPath);

                    foreach (string file in vFiles)
                    {
                        string fileKey = file.ToLower();
                        if (vExitsPackagePathList.ContainsKey(fileKey))
                        {
                            continue;
                        }


                        if (File.Exists(file))
                        {
                            continue;
                        }

                        string sPackageJsonFile = file + @"\config.json";
                        if (!File.Exists(sPackageJsonFile))
                        {
                            continue;
                        }
                        else
                        {
                            string jsonContent = "";
                            using (FileStream fsRead = new FileStream(sPackageJsonFile, FileMode.Open, FileAccess.Read))
                            {
                                byte[] bytes = new byte[(int)fsRead.Length];
                                fsRead.Read(bytes, 0, ((int)fsRead.Length));
                                fsRead.Close();
                                jsonContent = Encoding.Default.GetString(bytes);
                            }

                            // A null result from an empty file makes the next line throw and ends
                            // the scan through the outer catch.
                            LocalPluginJson plugin = Newtonsoft.Json.JsonConvert.DeserializeObject<LocalPluginJson>(jsonContent);

                            string identifyKey = plugin.sIdentifyKey;
                            if (vExitsPluginList.ContainsKey(identifyKey))
                            {
                                // 已存在相同内容
                                continue;
                            }

                            try
                            {
                                string sFullModelPath = file + @"\" + plugin.sModelName;
                                if (!File.Exists(sFullModelPath))
                                {
                                    continue;
                                }
                                LocalPluginItem item = new LocalPluginItem();
                                item.iId = iPluginId++;
                                // Scanned plugins get iResourceType 1; the built-in plugin uses 0.
                                item.iResourceType = 1;

                                item.sIdentifyKey = identifyKey;
                                item.sName = plugin.sName;
                                item.sDesc = plugin.sDesc;
                                item.sThumbPicPath = file + "\\" + plugin.sThumbPicName;
                                item.iOverheadLevel = plugin.iOverheadLevel;
                                item.sModelName = plugin.sModelName.ToLower();
                                item.sPackagePath = file;

                                // Both dictionaries are updated at once, so a second folder with
                                // the same key or path is skipped later in this loop.
                                vExitsPluginList.Add(item.sIdentifyKey, item);
                                vExitsPackagePathList.Add(item.sPackagePath, 1);
                                vTempLocalPluginList.Add(item);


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
                LogHelper.LogError(e.Message);
            }
            return vTempLocalPluginList;
        }

        private List<LocalVideoItem> LoadVideoEffect()
        {
            // Rebuilds video items from the saved list, keeping only files that still exist. Ids
            // and registration in vExitsVideoList are left to InitializeEffect on the UI thread.
            List<LocalVideoItem> vVideoItem = new List<LocalVideoItem>();
            try
            {
                var videoList = MainSettingMgr.Instance.GetVideoList();
                if (videoList != null)
                {
                    foreach (var item in videoList)
                    {
                        // The saved object's path is lower-cased so it matches the keys used by
                        // the other video code.
                        item.sPath = item.sPath.ToLower();
                        if (!File.Exists(item.sPath))
                        {
                            continue;
                        }
                        LocalVideoItem vTempItem = new LocalVideoItem();
                        vTempItem.sPath = item.sPath;
                        vTempItem.sName = item.sName;
                        vTempItem.sDuration = item.sDuration;
                        vTempItem.iVideoWidth = item.iVideoWidth;
                        vTempItem.iVideoHeight = item.iVideoHeight;
                        string thumPath = item.sThumbPicPath;
                        // When the saved thumbnail file is gone, GetThumbnailPath finds or creates
                        // the MD5-named cache file and writes its path into thumPath. Only that
                        // path is kept; imgThumbPic is cleared straight after.
                        if (!File.Exists(thumPath))
                        {
                            vTempItem.imgThumbPic = GetThumbnailPath(item.sPath, ref thumPath);
                            vTempItem.imgThumbPic = null;
                        }

                        vTempItem.sThumbPicPath = thumPath;
                        vVideoItem.Add(vTempItem);


                    }
                }

            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
            return vVideoItem;
        }

        private List<LocalWebItem> LoadWebsitEffect()
        {
            // Collects web effects: first saved ones whose entry file still exists, then
            // subfolders of the app-data WebSiteEffect folder that hold livelyinfo.json or
            // effectinfo.json. Unlike the video loader, it registers items in vExitsWebList and
            // assigns ids immediately on the worker thread; the UI thread only appends the
            // results.
            List<LocalWebItem> vWebItem = new List<LocalWebItem>();
            try
            {
                var webEffectItem = MainSettingMgr.Instance.GetWebEffectList();
                if (webEffectItem != null)
                {
                    foreach (var item in webEffectItem)
                    {
                        item.EffectPath = item.EffectPath.ToLower();
                        item.EffectJsonPath = item.EffectJsonPath.ToLower();
                        // Existence is checked on the entry file (EffectPath), not on the JSON
                        // descriptor.
                        if (!File.Exists(item.EffectPath))
                        {
                            continue;
                        }

                        item.iId = (int)iWebId++;
                        vExitsWebList.Add(item.EffectJsonPath, item);
                        vWebItem.Add(item);
                    }
                }

                //从文件录入
                sEffectWebPath = AssistTools.Instance.GetAppdataPath("WelmeVan\\WebSiteEffect");
                if (Directory.Exists(sEffectWebPath))
                {
                    string[] vFiles = Directory.GetFileSystemEntries(sEffectWebPath);

                    foreach (string file in vFiles)
                    {
                        string fileKey = file.ToLower();
                        string livelyInfoPath = fileKey + @"\livelyinfo.json";
                        string effectInfoPath = fileKey + @"\effectinfo.json";
                        // A folder is skipped if either descriptor path is already registered, so
                        // an effect from the saved list is not loaded twice.
                        if (vExitsWebList.ContainsKey(livelyInfoPath) || vExitsWebList.ContainsKey(effectInfoPath))
                        {
                            continue;
                        }

                        // livelyinfo.json is tried first, so a folder holding both descriptors
                        // loads only that one.
                        if (!vExitsWebList.ContainsKey(livelyInfoPath) && File.Exists(livelyInfoPath))
                        {
                            // showError is left false, so LoadWebFile's checks fail quietly by
                            // returning null.
                            LocalWebItem item = LoadWebFile(livelyInfoPath);
                            if (item != null)
                            {
                                item.iId = (int)iWebId++;
                                vExitsWebList.Add(item.EffectJsonPath, item);
                                vWebItem.Add(item);
                            }
                            continue;
                        }
                        if (!vExitsWebList.ContainsKey(effectInfoPath) && File.Exists(effectInfoPath))
                        {
                            LocalWebItem item = LoadWebFile(effectInfoPath);
                            if (item != null)
                            {
                                item.iId = (int)iWebId++;
                                vExitsWebList.Add(item.EffectJsonPath, item);
                                vWebItem.Add(item);
                            }
                            continue;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
            return vWebItem;
        }

        int _iExitStyle = 0;

        public int iExitStyle
        {
            get
            {
                return _iExitStyle;
            }
            set
            {
                // 设置值

                Set(() => iExitStyle, ref _iExitStyle, value);

            }
        }

        int _iPlayVideoType = 0;

        public int iPlayVideoType
        {
            get
            {
                return _iPlayVideoType;
            }
            set
            {
                // 设置值

                Set(() => iPlayVideoType, ref _iPlayVideoType, value);

            }
        }

        int _iPluginIndepType = 0;
        public int iPluginIndepType
        {
            get
            {
                return _iPluginIndepType;
            }
            set
            {
                // 设置值

                Set(() => iPluginIndepType, ref _iPluginIndepType, value);

            }
        }


        string _sPluinDesignDir = "";
        public string sPluinDesignDir
        {
            get
            {
                return _sPluinDesignDir;
            }
            set
            {
                // 设置值

                Set(() => sPluinDesignDir, ref _sPluinDesignDir, value);
            }
        }

        ObservableCollection<string> _ImageLibrayItems = new ObservableCollection<string>()
        {

        };
        public ObservableCollection<string> ImageLibrayItems
        {
            get
            {
                return _ImageLibrayItems;
            }
            set
            {
                Set(() => ImageLibrayItems, ref _ImageLibrayItems, value);
            }
        }

        public Dictionary<string, bool> PluginDesign = new Dictionary<string, bool>();

        string _sTempFolder = "";
        public string sTempFolder
        {
            get
            {
                return _sTempFolder;
            }
            set
            {
                // 设置值

                Set(() => sTempFolder, ref _sTempFolder, value);
            }
        }

        int _iImgLibSelIndex = 0;
        public int iImgLibSelIndex
        {
            get
            {
                return _iImgLibSelIndex;
            }
            set
            {
                // 设置值

                Set(() => iImgLibSelIndex, ref _iImgLibSelIndex, value);
                // Changing the library while tab 6 is shown makes the wallpaper web page refresh
                // its image library at once; on other tabs nothing is refreshed.
                if (iTabIndex == 6)
                {
                    wallpaperWebSite?.RefreshImgLib();
                }
            }
        }

        /// <summary>
        /// Copies stored settings into properties. It runs inside InitializeEffect's worker task,
        /// before the taskbar and monitor settings are loaded.
        /// </summary>
        private void LoadExitStyle()
        {
            iExitStyle = MainSettingMgr.Instance.GetExitStyle();
            bShowTransTaskbar = MainSettingMgr.Instance.IsShowTransTaskbar();
            iPlayVideoType = MainSettingMgr.Instance.GetPlayVideoType();
            iPluginIndepType = MainSettingMgr.Instance.GetPluginIndepType();

            //临时文件位置
            sTempFolder = MainSettingMgr.Instance.GetTempFolder();
            iImgLibSelIndex = MainSettingMgr.Instance.GetImgLibSelIndex();

        }

        /// <summary>
        /// 加载任务栏配置
        /// </summary>
        void LoadTaskbarConfig()
        {
            // Applies the saved taskbar settings, if any, and then always pushes the state to the
            // taskbar without forcing, so the defaults are applied when nothing was saved.
            try
            {
                TaskbarInfo taskbarInfo = MainSettingMgr.Instance.GetTaskBarTrans();
                if (taskbarInfo != null)
                {
                    // The bUserTaskbarBlur and taskSelectColor setters each trigger a refresh on
                    // their own, but bOpenTransTaskbar's setter does not; the final call below
                    // applies all three together.
                    bOpenTransTaskbar = taskbarInfo.bTransTaskbar;
                    bUserTaskbarBlur = taskbarInfo.bTaskbarBlur;
                    taskSelectColor = taskbarInfo.taskbarColor;

                }
                RefreshTaskBarEffect(false);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        /// <summary>
        /// 加载上一次使用的特效
        /// </summary>
        void LoadLastMonitorEffect()
        {
            // Reads the saved per-monitor effects on the calling thread and applies them on the UI
            // thread. A saved entry replaces the default only for a monitor index that LoadMonitor
            // created; entries for monitors no longer present are ignored.
            try
            {
                List<MonitorEffectInfo> vEffectList = MainSettingMgr.Instance.GetMonitorEffectList();
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        if (vEffectList != null)
                        {
                            foreach (MonitorEffectInfo effectInfo in vEffectList)
                            {
                                if (vDictMonitorEffect.ContainsKey(effectInfo.iMonitorIndex))
                                {
                                    vDictMonitorEffect[effectInfo.iMonitorIndex] = effectInfo;
                                    // UpdataMoitor starts or stops the effect according to the
                                    // saved bStartEffect.
                                    UpdataMoitor(effectInfo);

                                    if (effectInfo.bStartAutoSwitch)
                                    {
                                        effectInfo.StartAutoSwitch();
                                    }
                                }
                            }
                            // 默认选择第一个
                            if (vDictMonitorEffect != null)
                            {
                                // Passing bInit as true keeps SelectMoitorByName from writing the
                                // old current setting back over an entry that was just loaded.
                                SelectMoitorByName(vMonitorList[0].sMonitorName, true);
                            }
                        }
                        else
                        {
                            // With nothing saved, the first monitor's default setting becomes
                            // current.
                            curMonitorEffectSetting = vDictMonitorEffect[0];
                            RefreshPluginPower();
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                });


            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        /// <summary>
        /// 加载特效文件
        /// </summary>
        void InitializeEffect()
        {
            // LoadLocalEffect runs first and synchronously, so saved packages are listed before
            // anything else and their folders are already known to the scan.
            LoadLocalEffect();
            // The rest runs on a worker task. Order matters: ScanLocalEffect registers package
            // keys before LoadDesign checks designs against them.
            Task.Run(() =>
            {
                try
                {

                    List<LocalPackageItem> tmpLocalPackageList = ScanLocalEffect();
                    LoadExitStyle();
                    LoadTaskbarConfig();
                    LoadLastMonitorEffect();
                    List<LocalVideoItem> tmpVideoList = LoadVideoEffect();

                    List<LocalWebItem> tmpWebEffect = LoadWebsitEffect();

                    List<LocalDesignItem> tmpDesignList = LoadDesign();

                    List<LocalPluginItem> tmpPluginList = LoadPlugin();


                    // All lists are appended in one UI-thread call because the collections are
                    // bound. Scanned packages come after the built-ins and the saved ones.
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        try
                        {
                            foreach (var item in tmpLocalPackageList)
                            {
                                vLocalPackageList.Add(item);
                            }

                            foreach (var item in tmpVideoList)
                            {
                                // Videos are registered and given ids here, skipping paths already
                                // in vExitsVideoList.
                                if (!vExitsVideoList.ContainsKey(item.sPath))
                                {
                                    item.iId = (int)(iVideoId++);
                                    vLocalVideoList.Add(item);
                                    vExitsVideoList.Add(item.sPath, item);
                                }
                            }

                            foreach (var item in tmpWebEffect)
                            {
                                vLocalWebList.Add(item);
                            }

                            foreach (var item in tmpDesignList)
                            {
                                vLocalDesignList.Add(item);
                            }

                            foreach (var item in tmpPluginList)
                            {
                                vLocalPluginList.Add(item);
                            }

                            // Plugin power flags are refreshed once the plugin list is complete.
                            RefreshPluginPower();
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError(e.Message);
                        }

                    });

                    // The update check is started after the list additions are queued; it runs on
                    // its own task.
                    CheckUpdata();
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.Message);
                }

                // Playlist files (*.pls) in the app-data PlayList folder are listed by name, and
                // their contents are read only when switchPlayListCmd picks one. This step runs
                // even if the loading above threw.
                string sPlayListPath = AssistTools.Instance.GetAppdataPath("WelmeVan\\PlayList");
                if (Directory.Exists(sPlayListPath))
                {
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        try
                        {
                            string[] vFiles = Directory.GetFiles(sPlayListPath, "*.pls");
                            foreach (var file in vFiles)
                            {
                                PlayListFile playList = new PlayListFile();
                                playList.Name = System.IO.Path.GetFileNameWithoutExtension(file);
                                playList.FilePath = file.ToLower();
                                vLocalPlayListFile.Add(playList);
                            }
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError(e.Message);
                        }
                    });
                }

            });
        }

        void Init()
        {
            // Built-in entries are added first, with ids taken from the counters; then monitors
            // are set up; then loading starts.
            try
            {
                // bAutoStart starts as whatever IsStartUp reports for the name passed.
                bAutoStart = QuameNix.Tool.Impl.IsStartUp("酷壁");
                // 本地资源绑定
                DesktopWindowManger.Instance.InitData(false);

                #region 特效添加

                // DefaultEffectModule_v1.0

                LocalPackageItem _defaultEffectItem = new LocalPackageItem();
                _defaultEffectItem.iId = iEffectId++;
                _defaultEffectItem.iMenuType = 1;
                _defaultEffectItem.iResourceType = 0;

                _defaultEffectItem.sIdentifyKey = "DefaultEffectModule_v1.0";
                _defaultEffectItem.sName = "Distortion of Art";
                _defaultEffectItem.sDesc = "扭曲的线条";
                _defaultEffectItem.sThumbPicPath = @"pack://application:,,,/WelmeVan;Component/Resources/ui/defaultThumb.png";
                _defaultEffectItem.iOverheadLevel = 1;
                _defaultEffectItem.sModelName = "defaulteffectmodule.dll";
                _defaultEffectItem.sPackagePath = AppDomain.CurrentDomain.BaseDirectory;
                // _defaultPackageItem must be set before LoadMonitor, which gives every monitor
                // this package as its starting effect.
                _defaultPackageItem = _defaultEffectItem;
                vExitsPackageList.Add(_defaultEffectItem.sIdentifyKey, _defaultEffectItem);


                vLocalPackageList.Add(_defaultEffectItem);

                LocalPackageItem _videoEffectItem = new LocalPackageItem();
                _videoEffectItem.iId = iEffectId++;
                _videoEffectItem.iMenuType = 0;
                _videoEffectItem.iResourceType = 0;

                _videoEffectItem.sIdentifyKey = "VideoEffectModule_v1.0";
                _videoEffectItem.sName = "Video Effect";
                _videoEffectItem.sDesc = "视频桌面";
                _videoEffectItem.sThumbPicPath = @"pack://application:,,,/WelmeVan;Component/Resources/ui/VideoThumb.jpg";
                _videoEffectItem.iOverheadLevel = 0;
                _videoEffectItem.sModelName = "videoeffectmodule.dll";
                _videoEffectItem.sPackagePath = AppDomain.CurrentDomain.BaseDirectory;
                vExitsPackageList.Add(_videoEffectItem.sIdentifyKey, _videoEffectItem);
                vLocalPackageList.Add(_videoEffectItem);

                LocalVideoItem _defaultVideo = new LocalVideoItem();
                // iId 0 makes this entry the "add video" item that SwichVideoCmd treats as a
                // request to open a file picker.
                _defaultVideo.iId = 0;
                _defaultVideo.sThumbPicPath = @"pack://application:,,,/WelmeVan;Component/Resources/ui/insertVideo.png";
                _defaultVideo.sName = "添加视频";
                _defaultVideo.sPath = "";
                vLocalVideoList.Add(_defaultVideo);

                LocalPackageItem _webEffectItem = new LocalPackageItem();
                _webEffectItem.iId = iEffectId++;
                _webEffectItem.iMenuType = 0;
                _webEffectItem.iResourceType = 0;

                _webEffectItem.sIdentifyKey = "WebEffectModule_v1.0";
                _webEffectItem.sName = "Web Effect";
                _webEffectItem.sDesc = "网页桌面";
                _webEffectItem.sThumbPicPath = @"pack://application:,,,/WelmeVan;Component/Resources/ui/webThumb.jpg";
                _webEffectItem.iOverheadLevel = 2;
                _webEffectItem.sModelName = "webeffectmodule.dll";
                _webEffectItem.sPackagePath = AppDomain.CurrentDomain.BaseDirectory;
                vExitsPackageList.Add(_webEffectItem.sIdentifyKey, _webEffectItem);
                vLocalPackageList.Add(_webEffectItem);

                LocalWebItem _defaultWebSite = new LocalWebItem();
                // iId 0 likewise marks the "add web effect" entry for SwichWebCmd.
                _defaultWebSite.iId = 0;
                _defaultWebSite.ThumbnailPath = @"pack://application:,,,/WelmeVan;Component/Resources/ui/insertWeb.jpg";
                _defaultWebSite.Title = "添加网页特效";
                vLocalWebList.Add(_defaultWebSite);


                LocalPluginItem _defaultPluginItem = new LocalPluginItem();
                _defaultPluginItem.iId = iPluginId++;
                _defaultPluginItem.iResourceType = 0;
                _defaultPluginItem.sIdentifyKey = "DefaultPluginModule_v1.0";
                _defaultPluginItem.sName = "时间插件";
                _defaultPluginItem.sDesc = "显示当前日期时间";
                _defaultPluginItem.sThumbPicPath = "pack://application:,,,/WelmeVan;Component/Resources/ui/DefaultPlugin.jpg";
                _defaultPluginItem.iOverheadLevel = 1;
                _defaultPluginItem.sModelName = "DefaultPluginModule.dll";
                _defaultPluginItem.sPackagePath = AppDomain.CurrentDomain.BaseDirectory;
                vExitsPluginList.Add(_defaultPluginItem.sIdentifyKey, _defaultPluginItem);
                vLocalPluginList.Add(_defaultPluginItem);

                #endregion

                // Monitors must exist before InitializeEffect, whose LoadLastMonitorEffect
                // replaces entries only for monitor indices that LoadMonitor created.
                LoadMonitor();
                // 显示器特效处理
                InitializeEffect();

            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }



        }


        /// <summary>
        /// Creates one MonitorItem and one MonitorEffectInfo for each monitor, numbered i + 1 in
        /// the name. Each one is preset to the default package, and the first is checked and
        /// becomes current. Errors are swallowed without logging.
        /// </summary>
        private void LoadMonitor()
        {
            try
            {
                int iMaxMonitor = MonitorToolFunction.Instance.GetMonitorCount();
                for (int i = 0; i < iMaxMonitor; i++)
                {
                    MonitorItem item = new MonitorItem();
                    item.sMonitorName = string.Format("显示器{0}", i + 1);
                    if (i == 0)
                    {
                        sMonitorName = item.sMonitorName;
                        item.bItemChecked = true;
                    }
                    vMonitorList.Add(item);
                    // The indexer assigns, so an existing key is overwritten rather than throwing
                    // as Add would.
                    vDictMonitorEffect[i] = new MonitorEffectInfo(i);
                    vDictMonitorEffect[i].sCurIdentifyKey = _defaultPackageItem.sIdentifyKey;
                    vDictMonitorEffect[i].curPackageItem = _defaultPackageItem;
                    vDictMonitorEffect[i].sEffectName = _defaultPackageItem.sName;

                }

                // Monitor 0 becomes current, and the plugin power flags are read from its setting.
                curMonitorEffectSetting = vDictMonitorEffect[0];
                RefreshPluginPower();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Rebuilds the monitor list after a display change and restarts each monitor's effect. The
        /// previously selected name stays selected if a monitor with that name still exists;
        /// otherwise the first monitor is selected.
        /// </summary>
        public void ReloadCurrentEffect()
        {
            try
            {
                vMonitorList?.Clear();
                MonitorToolFunction.Instance.RefreshMonitor();
                int iMaxMonitor = MonitorToolFunction.Instance.GetMonitorCount();
                bool bFindExistsItem = false;
                for (int i = 0; i < iMaxMonitor; i++)
                {
                    MonitorItem item = new MonitorItem();
                    item.sMonitorName = string.Format("显示器{0}", i + 1);
                    // Names are positional, so "the same name" means the same index. For example,
                    // with monitor 2 selected and only one monitor left, monitor 1 is selected
                    // instead.
                    if (sMonitorName == item.sMonitorName)
                    {
                        sMonitorName = item.sMonitorName;
                        item.bItemChecked = true;
                        bFindExistsItem = true;
                    }
                    vMonitorList.Add(item);
                }

                if (!bFindExistsItem && iMaxMonitor > 0)
                {
                    sMonitorName = vMonitorList[0].sMonitorName;
                    vMonitorList[0].bItemChecked = true;
                }

                foreach (var monitor in vDictMonitorEffect)
                {
                    // Settings for monitor indices beyond the new count are neither stopped nor
                    // restarted.
                    if (monitor.Key >= vMonitorList.Count)
                    {
                        continue;
                    }
                    // Each remaining effect is stopped, and UpdataMoitor then restarts it or
                    // leaves it stopped according to bStartEffect.
                    monitor.Value.StopEffect();
                    UpdataMoitor(monitor.Value);
                }
            }
            catch (Exception)
            {

            }

        }


        /// <summary>
        /// 切换显示器
        /// </summary>
        public void SelectMoitorByName(string monitorName, bool bInit = false)
        {
            // Checks the monitor with the given name and unchecks all the others. On a match, the
            // current setting is stored back under its own index (unless bInit is set), a setting
            // is created for the new index if missing, and that setting becomes current.
            try
            {
                for (int i = 0; i < vMonitorList.Count; i++)
                {
                    if (vMonitorList[i].sMonitorName == monitorName)
                    {
                        vMonitorList[i].bItemChecked = true;
                        sMonitorName = vMonitorList[i].sMonitorName;
                        if (!bInit)
                        {
                            // Storing back keeps the dictionary pointing at the object that was
                            // being edited. During init this is skipped, because the dictionary
                            // already holds the freshly loaded entries.
                            vDictMonitorEffect[curMonitorEffectSetting.iMonitorIndex] = curMonitorEffectSetting;
                        }

                        if (!vDictMonitorEffect.ContainsKey(i))
                        {
                            MonitorEffectInfo pInfo = new MonitorEffectInfo(i);
                            vDictMonitorEffect.Add(i, pInfo);
                        }

                        curMonitorEffectSetting = vDictMonitorEffect[i];
                        // Plugin power flags are re-read for the newly selected monitor.
                        RefreshPluginPower();

                    }
                    else
                    {
                        vMonitorList[i].bItemChecked = false;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }

        }

        /// <summary>
        /// 刷新状态
        /// </summary>
        public void UpdataCurrentMoitor()
        {
            try
            {
                UpdataMoitor(curMonitorEffectSetting);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        /// <summary>
        /// 刷新状态
        /// </summary>
        public void UpdataMoitor(MonitorEffectInfo effect)
        {
            // Logs the state, then starts or stops one monitor's effect to match bStartEffect. An
            // index outside the current monitor list is ignored. A valid index missing from
            // vDictMonitorEffect is added, but an existing entry is not replaced.
            try
            {
                LogHelper.LogInfo(string.Format("bStart={0}, monitor={1}, effectPath={2}",
                     effect.bStartEffect, effect.iMonitorIndex, effect.sEffectDll));
                if (effect.iMonitorIndex < 0 || effect.iMonitorIndex >= vMonitorList.Count)
                {
                    return;
                }

                if (!vDictMonitorEffect.ContainsKey(effect.iMonitorIndex))
                {
                    vDictMonitorEffect.Add(effect.iMonitorIndex, effect);
                }

                if (effect.bStartEffect)
                {
                    effect.RunEffect();
                }
                else
                {
                    effect?.StopEffect();
                }

            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }
    }
}
