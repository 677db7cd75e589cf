/*
 * Loads and saves the application's persisted state as JSON files under the WelmeVan folder in
 * AppData. Building the single MainSettingMgr runs Init once, which reads the main settings and
 * each library list from its own file. A file that is missing or fails to parse is logged and
 * skipped, leaving that part at its in-memory default. Getters hand back the objects held in
 * memory rather than rereading disk. Each list Save method replaces the in-memory list and then
 * rewrites its whole file, while SaveConfig gathers its values from the MainVM singleton;
 * playlists are written to and read from separate .pls files.
 */
using WelmeVan.TaskbarTool;
using LANVENIXToolFuction;
using System;
using System.Text.Json;
using System.IO;
using System.Collections.Generic;
using Renlevex.Constants;
using System.Collections.ObjectModel;

namespace WelmeVan.ViewModel
{
    /// <summary>
    /// Taskbar state saved by SaveConfig from MainVM and handed back by GetTaskBarTrans.
    /// </summary>
    public class TaskbarInfo
    {
        public bool bTransTaskbar { get; set; }
        public bool bTaskbarBlur { get; set; }
        public System.Windows.Media.Color taskbarColor { get; set; }
    }

    /// <summary>
    /// Whole contents of config.json. Property names are used as the JSON keys, so renaming one
    /// stops an existing file's value from loading.
    /// </summary>
    public class MainSetting
    {
        /// <summary>
        /// The initializer also applies when config.json is missing or has no such key, since the
        /// deserializer starts from a new instance.
        /// </summary>
        public bool bShowTransTaskbar { get; set; } = true;
        public int iPlayVideoType { get; set; }
        public int iPluginIndepType { get; set; }
        public int iExitStyle { get; set; }
        /// <summary>
        /// Stays null until a saved config supplies it, so GetTaskBarTrans can return null on a
        /// first run.
        /// </summary>
        public TaskbarInfo taskbarInfo { get; set; }
        // 壁纸信息需要保存
        public List<MonitorEffectInfo> vDictInfo { get; set; }
        public string sTempFolder { get; set; }
        public int iImgLibSelIndex { get; set; }
    }

    public class MainSettingMgr
    {
        #region Singleton

        /// <summary>
        /// The parameterless Lazy builds the instance through the public constructor on first
        /// access to Instance.
        /// </summary>
        private static readonly Lazy<MainSettingMgr> Lazy = new Lazy<MainSettingMgr>();
        public static MainSettingMgr Instance
        {
            get { return Lazy.Value; }
        }
        #endregion


        #region Data Member

        private LocalEffectListConfig _tlocalEffectConfig = new LocalEffectListConfig();
        private MainSetting _tMainSetting = new MainSetting();
        private VideoItemConfig _tVideoConfig = new VideoItemConfig();
        private WebEffectItemConfig _tWebConfig = new WebEffectItemConfig();
        private DesignItemConfig _tDesginConfig = new DesignItemConfig();
        private PlayListConfig _tPlayListConfig = new PlayListConfig();
        private LocalPluginListConfig _tPluginListConfig = new LocalPluginListConfig();

        private string _sConfigPath;
        private string _sVideoConfigPath;
        private string _sWebConfigPath;
        private string _sLocalEffectPath;
        private string _sLocalDesginPath;
        private string _sPluginConfigPath;

        private string _sLocalPlayListCfgPath;
        /// <summary>
        /// Ends in a backslash because SavePlayList appends the file name by plain concatenation
        /// instead of Path.Combine.
        /// </summary>
        private string _sPlayListDir;
        /// <summary>
        /// Guards Init so the files are read at most once per instance.
        /// </summary>
        private bool _bInit = false;

        public MainSettingMgr()
        {
            Init();
        }

        #endregion
        private void Init()
        {
            if (_bInit)
            {
                return;
            }
            // Set before any file is read, so a failure part way through is not retried by later
            // getters.
            _bInit = true;
            try
            {
                string sAppData = LANVENIXToolFuction.AssistTools.Instance.GetAppdataPath("");
                //列表部分
                _sLocalEffectPath = Path.Combine(sAppData, "WelmeVan\\Setting\\effectList.json");
                // Path.Combine joins the relative part under the AppData root, e.g. root
                // C:\Users\x\AppData\Roaming gives
                // C:\Users\x\AppData\Roaming\WelmeVan\Setting\config.json.
                _sConfigPath = Path.Combine(sAppData, "WelmeVan\\Setting\\config.json");
                _sVideoConfigPath = Path.Combine(sAppData, "WelmeVan\\Setting\\videoList.json");
                _sWebConfigPath = Path.Combine(sAppData, "WelmeVan\\Setting\\webList.json");
                _sPluginConfigPath = Path.Combine(sAppData, "WelmeVan\\Setting\\pluginList.json");
                _sLocalDesginPath = Path.Combine(sAppData, "WelmeVan\\Setting\\design.json");
                //播放列表
                _sPlayListDir = Path.Combine(sAppData, "WelmeVan\\PlayList\\");
                //主设置
                try
                {
                    // Each file has its own try, so a corrupt file leaves only that config at its
                    // default while the rest still load.
                    if (File.Exists(_sConfigPath))
                    {
                        string sJson = "";
                        using (StreamReader r = new StreamReader(_sConfigPath))
                        {
                            sJson = r.ReadToEnd();
                        }
                        // A JsonException from malformed text skips this assignment, so the
                        // default MainSetting built by the field initializer is kept.
                        _tMainSetting = JsonSerializer.Deserialize<MainSetting>(sJson);
                    }
                }
                catch (Exception e1)
                {
                    LogHelper.LogError(e1.Message);
                }
                //列表部分
                try
                {
                    if (File.Exists(_sLocalEffectPath))
                    {
                        string sJson = "";
                        using (StreamReader r = new StreamReader(_sLocalEffectPath))
                        {
                            sJson = r.ReadToEnd();
                        }
                        _tlocalEffectConfig = JsonSerializer.Deserialize<LocalEffectListConfig>(sJson);
                    }
                }
                catch (Exception e1)
                {
                    LogHelper.LogError(e1.Message);
                }

                // 获取本地Plugin列表
                try
                {
                    if (File.Exists(_sPluginConfigPath))
                    {
                        string sJson = "";
                        using (StreamReader r = new StreamReader(_sPluginConfigPath))
                        {
                            sJson = r.ReadToEnd();
                        }
                        _tPluginListConfig = JsonSerializer.Deserialize<LocalPluginListConfig>(sJson);
                    }

                }
                catch (Exception e1)
                {
                    LogHelper.LogError(e1.Message);
                }

                try
                {
                    if (File.Exists(_sLocalDesginPath))
                    {
                        string sJson = "";
                        using (StreamReader r = new StreamReader(_sLocalDesginPath))
                        {
                            sJson = r.ReadToEnd();
                        }
                        _tDesginConfig = JsonSerializer.Deserialize<DesignItemConfig>(sJson);
                    }
                }
                catch (Exception e1)
                {
                    LogHelper.LogError(e1.Message);
                }
                try
                {
                    if (File.Exists(_sVideoConfigPath))
                    {
                        string sJson = "";
                        using (StreamReader r = new StreamReader(_sVideoConfigPath))
                        {
                            sJson = r.ReadToEnd();

                        }
                        _tVideoConfig = JsonSerializer.Deserialize<VideoItemConfig>(sJson);
                    }
                }
                catch (Exception e1)
                {
                    LogHelper.LogError(e1.Message);
                }
                // Web库数据
                try
                {
                    if (File.Exists(_sWebConfigPath))
                    {
                        string sJson = "";
                        using (StreamReader r = new StreamReader(_sWebConfigPath))
                        {
                            sJson = r.ReadToEnd();
                        }
                        _tWebConfig = JsonSerializer.Deserialize<WebEffectItemConfig>(sJson);
                    }
                }
                catch (Exception e1)
                {
                    LogHelper.LogError(e1.Message);
                }
                try
                {
                    if (File.Exists(_sLocalPlayListCfgPath))
                    {
                        string sJson = "";
                        using (StreamReader r = new StreamReader(_sLocalPlayListCfgPath))
                        {
                            sJson = r.ReadToEnd();
                        }
                        _tPlayListConfig = JsonSerializer.Deserialize<PlayListConfig>(sJson);
                    }
                }
                catch (Exception e1)
                {
                    LogHelper.LogError(e1.Message);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }
        /// <summary>
        /// Init returns at once after construction. The returned list is the one held in memory, so
        /// caller changes to it show up in the next save of this config.
        /// </summary>
        public List<LocalPackageItem> GetLocalEffectList()
        {
            Init();
            return _tlocalEffectConfig.vEffectList;
        }
        public List<LocalDesignItem> GetLocalDesignList()
        {
            Init();
            return _tDesginConfig.vDesginList;
        }
        public List<LocalPluginItem> GetLocalPluginList()
        {
            Init();
            return _tPluginListConfig.vPluginList;
        }
        public List<MonitorEffectInfo> GetMonitorEffectList()
        {
            Init();
            return _tMainSetting.vDictInfo;
        }
        public List<LocalVideoBase> GetVideoList()
        {
            Init();
            return _tVideoConfig.vVideoList;
        }
        public List<LocalWebItem> GetWebEffectList()
        {
            Init();
            return _tWebConfig.vWebList;
        }
        public int GetExitStyle()
        {
            Init();
            return _tMainSetting.iExitStyle;
        }
        public bool IsShowTransTaskbar()
        {
            Init();
            return _tMainSetting.bShowTransTaskbar;
        }
        public int GetPlayVideoType()
        {
            Init();
            return _tMainSetting.iPlayVideoType;
        }

        public int GetPluginIndepType()
        {
            Init();
            return _tMainSetting.iPluginIndepType;
        }

        /// <summary>
        /// An empty value is filled from MainVM's default download folder and kept in memory. It
        /// reaches disk only through SaveConfig, which copies MainVM.sTempFolder instead.
        /// </summary>
        public string GetTempFolder()
        {
            Init();
            if (string.IsNullOrEmpty(_tMainSetting.sTempFolder))
            {
                _tMainSetting.sTempFolder = MainVM.Instance.GetDefaultDownloadFolder();
            }
            return _tMainSetting.sTempFolder;
        }

        public int GetImgLibSelIndex()
        {
            Init();
            return _tMainSetting.iImgLibSelIndex;
        }
        /// <summary>
        /// Null when no config.json was loaded or it had no taskbarInfo.
        /// </summary>
        public TaskbarInfo GetTaskBarTrans()
        {
            Init();
            return _tMainSetting.taskbarInfo;
        }
        public ObservableCollection<LocalPlayListItem> GetPlayList()
        {
            Init();
            return _tPlayListConfig.vPlayList;
        }
        //保存壁纸列表配置
        public void SaveEffectInfo(ObservableCollection<LocalPackageItem> vList)
        {
            try
            {
                // An empty list writes nothing, so the file keeps its earlier contents and an
                // empty list cannot be saved this way.
                if (vList.Count == 0)
                {
                    return;
                }
                List<LocalPackageItem> vTemItem = new List<LocalPackageItem>();
                foreach (var item in vList)
                {
                    // Only items with a positive iResourceType are kept, e.g. types 0, 2 and 1
                    // save two items.
                    if (item.iResourceType > 0)
                    {
                        vTemItem.Add(item);
                    }
                }
                // Replaced before writing, so GetLocalEffectList returns the filtered list even if
                // the write below fails.
                _tlocalEffectConfig.vEffectList = vTemItem;
                string folderPath = Path.GetDirectoryName(_sLocalEffectPath);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                var options = new JsonSerializerOptions { WriteIndented = true };
                string jsonString = JsonSerializer.Serialize(_tlocalEffectConfig, options);

                // File.CreateText truncates an existing file, so the whole list is rewritten each
                // time.
                using (StreamWriter outputFile = File.CreateText(_sLocalEffectPath))
                {
                    outputFile.Write(jsonString);
                    outputFile.Flush();
                }
            }
            catch (Exception e1)
            {
                // Failures here go to trace output with this prefix, not to LogHelper.
                System.Diagnostics.Trace.WriteLine("[calsafen] " + e1.Message);
            }
        }

        //保存Plugin基础壁纸列表配置
        public void SavePluginInfo(ObservableCollection<LocalPluginItem> vList)
        {
            try
            {
                if (vList.Count == 0)
                {
                    return;
                }
                List<LocalPluginItem> vTemItem = new List<LocalPluginItem>();
                foreach (var item in vList)
                {
                    if (item.iResourceType > 0)
                    {
                        vTemItem.Add(item);
                    }
                }
                _tPluginListConfig.vPluginList = vTemItem;
                string folderPath = Path.GetDirectoryName(_sPluginConfigPath);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                var options = new JsonSerializerOptions { WriteIndented = true };
                string jsonString = JsonSerializer.Serialize(_tPluginListConfig, options);

                using (StreamWriter outputFile = File.CreateText(_sPluginConfigPath))
                {
                    outputFile.Write(jsonString);
                    outputFile.Flush();
                }
            }
            catch (Exception e1)
            {
                System.Diagnostics.Trace.WriteLine("[calsafen] " + e1.Message);
            }
        }

        //保存设计列表配置
        public void SaveDesignInfo(ObservableCollection<LocalDesignItem> vList)
        {
            try
            {
                if (vList.Count == 0)
                {
                    return;
                }
                List<LocalDesignItem> vTemItem = new List<LocalDesignItem>();
                foreach (var item in vList)
                {
                    // Every item is kept, unlike the other list saves.
                    vTemItem.Add(item);
                }
                _tDesginConfig.vDesginList = vTemItem;
                string folderPath = Path.GetDirectoryName(_sLocalDesginPath);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                var options = new JsonSerializerOptions { WriteIndented = true };
                string jsonString = JsonSerializer.Serialize(_tDesginConfig, options);

                using (StreamWriter outputFile = File.CreateText(_sLocalDesginPath))
                {
                    outputFile.Write(jsonString);
                    outputFile.Flush();
                }
            }
            catch (Exception e1)
            {
                System.Diagnostics.Trace.WriteLine("[calsafen] " + e1.Message);
            }
        }
        //保存Context信息
        public void SaveConfig()
        {
            try
            {
                // Only the dictionary values are stored; the int keys are not written, so a load
                // yields a plain list.
                Dictionary<int, MonitorEffectInfo> vList = MainVM.Instance.vDictMonitorEffect;
                // Unlike the list saves there is no empty check; the file is always rewritten from
                // MainVM's current values.
                TaskbarInfo tInfo = new TaskbarInfo()
                {
                    taskbarColor = MainVM.Instance.taskSelectColor,
                    bTransTaskbar = MainVM.Instance.bOpenTransTaskbar,
                    bTaskbarBlur = MainVM.Instance.bUserTaskbarBlur
                };
                List<MonitorEffectInfo> _vList = new List<MonitorEffectInfo>();
                foreach (var kv in vList)
                {
                    _vList.Add(kv.Value);
                }
                _tMainSetting.vDictInfo = _vList;
                _tMainSetting.taskbarInfo = tInfo;
                _tMainSetting.iExitStyle = MainVM.Instance.iExitStyle;
                _tMainSetting.bShowTransTaskbar = MainVM.Instance.bShowTransTaskbar;
                _tMainSetting.iPlayVideoType = MainVM.Instance.iPlayVideoType;
                _tMainSetting.iPluginIndepType = MainVM.Instance.iPluginIndepType;
                _tMainSetting.sTempFolder = MainVM.Instance.sTempFolder;
                _tMainSetting.iImgLibSelIndex = MainVM.Instance.iImgLibSelIndex;

                string folderPath = Path.GetDirectoryName(_sConfigPath);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                var options = new JsonSerializerOptions { WriteIndented = true };
                string jsonString = JsonSerializer.Serialize(_tMainSetting, options);

                using (StreamWriter outputFile = File.CreateText(_sConfigPath))
                {
                    outputFile.Write(jsonString);
                    outputFile.Flush();
                }
            }
            catch (Exception e1)
            {
                System.Diagnostics.Trace.WriteLine("[calsafen] " + e1.Message);
            }
        }

        //保存视频信息
        public void SaveLocalVideoList(ObservableCollection<LocalVideoItem> vList)
        {
            try
            {
                if (vList.Count == 0)
                {
                    return;
                }
                List<LocalVideoBase> vTemItem = new List<LocalVideoBase>();
                foreach (var item in vList)
                {
                    // Items whose iId is 0 are left out, e.g. ids 5, 0 and 7 save two items.
                    if (item.iId != 0)
                    {
                        vTemItem.Add(item);
                    }
                }
                _tVideoConfig.vVideoList = vTemItem;
                string folderPath = Path.GetDirectoryName(_sVideoConfigPath);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                var options = new JsonSerializerOptions { WriteIndented = true };
                string jsonString = JsonSerializer.Serialize(_tVideoConfig, options);

                using (StreamWriter outputFile = File.CreateText(_sVideoConfigPath))
                {
                    outputFile.Write(jsonString);
                    outputFile.Flush();
                }
            }
            catch (Exception e1)
            {
                // Failures here go to LogHelper rather than trace output.
                LogHelper.LogError(e1.Message);
            }
        }
        //保存Web类型壁纸信息
        public void SaveLocalWebList(ObservableCollection<LocalWebItem> vList)
        {
            try
            {
                if (vList.Count == 0)
                {
                    return;
                }
                List<LocalWebItem> vTemItem = new List<LocalWebItem>();
                foreach (var item in vList)
                {
                    // Same non-zero iId filter as the video list.
                    if (item.iId != 0)
                    {
                        vTemItem.Add(item);
                    }
                }
                _tWebConfig.vWebList = vTemItem;
                string folderPath = Path.GetDirectoryName(_sWebConfigPath);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                var options = new JsonSerializerOptions { WriteIndented = true };
                string jsonString = JsonSerializer.Serialize(_tWebConfig, options);

                using (StreamWriter outputFile = File.CreateText(_sWebConfigPath))
                {
                    outputFile.Write(jsonString);
                    outputFile.Flush();
                }
            }
            catch (Exception e1)
            {
                LogHelper.LogError(e1.Message);
            }
        }

        /// <summary>
        /// Writes the list to "&lt;PlayList folder&gt;&lt;name&gt;.pls" and returns that path, e.g.
        /// name "Morning" gives "...\WelmeVan\PlayList\Morning.pls". Returns "" when the list is
        /// empty or the write fails.
        /// </summary>
        public string SavePlayList(string name, ObservableCollection<LocalPlayListItem> vList)
        {
            try
            {
                if (vList.Count == 0)
                {
                    return "";
                }
                // Keeps this list as the current playlist returned by GetPlayList, even though
                // only the list itself, not the config wrapper, is written.
                _tPlayListConfig.vPlayList = vList;
                string folderPath = _sPlayListDir;
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                var options = new JsonSerializerOptions { WriteIndented = true };

                // name is used as given, so separators or invalid characters in it change the
                // target path or make the write fail.
                string sFilePath = folderPath + name + ".pls";
                // The .pls file holds a bare JSON array of items, the shape LoadPlayList reads
                // back.
                string jsonString = JsonSerializer.Serialize(vList, options);

                using (StreamWriter outputFile = File.CreateText(sFilePath))
                {
                    outputFile.Write(jsonString);
                    outputFile.Flush();
                }
                return sFilePath;
            }
            catch (Exception e1)
            {
                LogHelper.LogError(e1.Message);
            }
            return "";
        }

        public ObservableCollection<LocalPlayListItem> LoadPlayList(string path)
        {
            try
            {
                // A missing file and any read or parse failure both end in the null return below,
                // so callers must check for null.
                if (File.Exists(path))
                {
                    string sJson = "";
                    using (StreamReader r = new StreamReader(path))
                    {
                        sJson = r.ReadToEnd();
                    }
                    // A file holding JSON null yields null here; the loop then throws, which is
                    // caught and also returns null.
                    ObservableCollection<LocalPlayListItem> vOri = JsonSerializer.Deserialize<ObservableCollection<LocalPlayListItem>>(sJson);

                    // A new collection is built, so the filtered result never contains entries
                    // dropped for missing files.
                    ObservableCollection<LocalPlayListItem> vTemp = new ObservableCollection<LocalPlayListItem>();

                    foreach (LocalPlayListItem pi in vOri)
                    {
                        // A design entry (type 3) whose file is gone is dropped; all others
                        // are kept.
                        if (pi.Type != 3 || System.IO.File.Exists(pi.EffectKey))
                        {
                            vTemp.Add(pi);
                        }
                    }
                    return vTemp;
                }
            }
            catch (Exception e1)
            {
                LogHelper.LogError(e1.Message);
            }
            return null;
        }
    }
}
