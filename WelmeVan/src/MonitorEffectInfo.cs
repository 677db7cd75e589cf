/*
 * Holds the playback state for one monitor's desktop effect and drives it through one of two
 * backends: an out-of-process EffectService when bMultiprocess is true, or an in-process
 * EffectWindow otherwise. The package, video, web and design methods each update the shared fields
 * sCurIdentifyKey, sEffectDll and one argument field. If the effect is stopped, they mark it
 * started and hand this object to MainVM.Instance.UpdataMoitor; if it is running, they push the
 * change live through SwitchEffectDll or SwitchEffect. Saved plugin power states are reapplied
 * whenever the service reports a successful run. A one-second timer walks vPlayList to switch
 * items automatically and marshals each switch back to the WPF dispatcher.
 */
using QuameNix.State;
using LANVENIXMsg;
using LANVENIXToolFuction;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;


namespace WelmeVan
{
    public class MonitorEffectInfo : QuameNix.UI.ViewModelBase
    {
        /// <summary>
        /// Chooses the backend for the control methods: true routes calls to service and false to
        /// effectWindow. ShowDesign and SwitchEffect do nothing when it is false, and the plugin
        /// methods only ever call service.
        /// </summary>
        bool _bMultiprocess = true;
        public bool bMultiprocess
        {
            get => _bMultiprocess;
            set => Set(nameof(bMultiprocess), ref _bMultiprocess, value);
        }

        /// <summary>
        /// Identifier passed to both EffectService and DefaultEffectWindow. RunEffect fills it with
        /// a new GUID in "N" format only when it first creates the service.
        /// </summary>
        string _sGuid = "";
        public string sGuid
        {
            get => _sGuid;
            set => Set(nameof(sGuid), ref _sGuid, value);
        }

        int _iMonitorIndex = 0;
        public int iMonitorIndex
        {
            get => _iMonitorIndex;
            set => Set(nameof(iMonitorIndex), ref _iMonitorIndex, value);
        }

        int _iUserDesignId = 0;

        public int iUserDesignId
        {
            get => _iUserDesignId;
            set => Set(nameof(iUserDesignId), ref _iUserDesignId, value);
        }


        /// <summary>
        /// Whether an effect should be running on this monitor. The Run methods test it to choose
        /// between a first start (set true, then UpdataMoitor) and a live switch. SwitchEffectDll
        /// and StartAutoSwitch do nothing while it is false.
        /// </summary>
        bool _bStartEffect = false;
        public bool bStartEffect
        {
            get => _bStartEffect;
            set => Set(nameof(bStartEffect), ref _bStartEffect, value);
        }

        /// <summary>
        /// Key of the active package. RunEffect and RunWebSit compare it exactly with the video and
        /// web module keys, while RunLocalPackage, RunVideo and RunDesign test them as
        /// case-insensitive substrings. Any other key is handled as a designable effect with a
        /// config argument.
        /// </summary>
        string _sCurIdentifyKey = "";
        public string sCurIdentifyKey
        {
            get => _sCurIdentifyKey;
            set => Set(nameof(sCurIdentifyKey), ref _sCurIdentifyKey, value);
        }

        /// <summary>
        /// Fallback module that SetEffectDllPath uses when neither the requested dll nor the
        /// current one exists on disk.
        /// </summary>
        string _sEffectDll = "DefaultEffectModule.dll";
        public string sEffectDll
        {
            get => _sEffectDll;
            set => Set(nameof(sEffectDll), ref _sEffectDll, value);
        }

        string _sEffectName = "默认特效";
        public string sEffectName
        {
            get => _sEffectName;
            set => Set(nameof(sEffectName), ref _sEffectName, value);
        }



        /// <summary>
        /// sVideoPath, sWebInfo and sConfigInfo are the three start arguments. RunEffect passes
        /// exactly one of them to the service, chosen by sCurIdentifyKey.
        /// </summary>
        string _sVideoPath = "";
        public string sVideoPath
        {
            get => _sVideoPath;
            set => Set(nameof(sVideoPath), ref _sVideoPath, value);
        }


        string _sWebPath = "";
        public string sWebPath
        {
            get => _sWebPath;
            set => Set(nameof(sWebPath), ref _sWebPath, value);
        }


        /// <summary>
        /// Base64 text of the UTF-8 JSON of the selected LocalWebItem, built in RunWebSit.
        /// </summary>
        string _sWebInfo = "";
        public string sWebInfo
        {
            get => _sWebInfo;
            set => Set(nameof(sWebInfo), ref _sWebInfo, value);
        }


        string _sConfigInfo = "";
        public string sConfigInfo
        {
            get => _sConfigInfo;
            set => Set(nameof(sConfigInfo), ref _sConfigInfo, value);
        }


        /// <summary>
        /// Set false for the video and web modules and true for every other package.
        /// </summary>
        bool _bShowDesignBtn = false;
        public bool bShowDesignBtn
        {
            get => _bShowDesignBtn;
            set => Set(nameof(bShowDesignBtn), ref _bShowDesignBtn, value);
        }


        public nint MoitorHandle = IntPtr.Zero;

        /// <summary>
        /// Created on the first multiprocess RunEffect and not cleared in this class. Every call on
        /// it uses ?., so those calls are no-ops before the first RunEffect.
        /// </summary>
        public EffectService service = null;
        public EffectWindow effectWindow = null;

        public LocalPackageItem curPackageItem = null;//保存当前的资源包类型
        /// <summary>
        /// Player type (MainVM.Instance.iPlayVideoType) used by the last full video switch.
        /// RunVideo compares against it to detect a change of player.
        /// </summary>
        int _ilastVideoType = 0;
        ObservableCollection<LocalPlayListItem> _vPlayList = new();

        public ObservableCollection<LocalPlayListItem> vPlayList
        {
            get => _vPlayList;
            set => Set(nameof(vPlayList), ref _vPlayList, value);
        }

        /// <summary>
        /// Last power state requested for each plugin key. RunLastPluginList re-sends the true
        /// entries after a successful start, and GetPluginPower reads a missing key as off.
        /// </summary>
        Dictionary<string, bool> _vPluginPowerInfo = new();

        public Dictionary<string, bool> vPluginPowerInfo
        {
            get => _vPluginPowerInfo;
            set => Set(nameof(vPluginPowerInfo), ref _vPluginPowerInfo, value);
        }

        /// <summary>
        /// Key of the playlist entry now playing. Every Run method clears it and RunPlayList sets
        /// it afterwards, so it is non-empty only for items started from the playlist.
        /// GetNextPlayListItem uses it to find the current position.
        /// </summary>
        string _sCurPlayListKey = "";

        public string sCurPlayListKey
        {
            get => _sCurPlayListKey;
            set => Set(nameof(sCurPlayListKey), ref _sCurPlayListKey, value);
        }

        string _sCurPlayListName = "";

        public string sCurPlayListName
        {
            get => _sCurPlayListName;
            set => Set(nameof(sCurPlayListName), ref _sCurPlayListName, value);
        }

        /// <summary>
        /// True while the playlist timer is meant to run. StopEffect checks it before stopping the
        /// timer.
        /// </summary>
        private bool _bStartAutoSwitch;

        public bool bStartAutoSwitch
        {
            get { return _bStartAutoSwitch; }
            set { Set(nameof(bStartAutoSwitch), ref _bStartAutoSwitch, value); }
        }

        int _iAutoSwitchMinuteSpan = 1;

        public int iAutoSwitchMinuteSpan
        {
            get => _iAutoSwitchMinuteSpan;
            set => Set(nameof(iAutoSwitchMinuteSpan), ref _iAutoSwitchMinuteSpan, value);
        }

        /// <summary>
        /// Seconds left until the next automatic switch, updated on each timer tick.
        /// </summary>
        int _iAutoSwitchLeftSec;

        public int iAutoSwitchLeftSec
        {
            get { return _iAutoSwitchLeftSec; }
            set { Set(nameof(iAutoSwitchLeftSec), ref _iAutoSwitchLeftSec, value); }
        }

        /// <summary>
        /// Makes GetNextPlayListItem pick a random entry instead of following list order.
        /// </summary>
        bool _bRandomSwitch;

        public bool bRandomSwitch
        {
            get { return _bRandomSwitch; }
            set { Set(nameof(bRandomSwitch), ref _bRandomSwitch, value); }
        }

        int _iAutoSwitchHourSpan = 0;

        public int iAutoSwitchHourSpan
        {
            get => _iAutoSwitchHourSpan;
            set => Set(nameof(iAutoSwitchHourSpan), ref _iAutoSwitchHourSpan, value);
        }

        /// <summary>
        /// Total switch interval in minutes: 2 hours and 15 minutes gives 2 × 60 + 15 = 135. Both
        /// fields at zero give 0.
        /// </summary>
        public int GetCurSwitchSpan()
        {
            return (iAutoSwitchHourSpan * 60) + iAutoSwitchMinuteSpan;
        }


        public MonitorEffectInfo()
        {

        }

        public MonitorEffectInfo(int monitorIndex)
        {
            iMonitorIndex = monitorIndex;
        }

        /// <summary>
        /// Handler for the service's RunEffectSuccend event. runCode is ignored, so remembered
        /// plugins are restored after every reported start.
        /// </summary>
        private void RunEffectSuccendCallBack(int runCode)
        {
            RunLastPluginList();
        }

        public void RunEffect()
        {
            if (bMultiprocess)
            {
                
                // Created only once, so the event handler is attached once and sGuid stays the
                // same across later stop and start cycles.
                if (service == null)
                {
                    sGuid = Guid.NewGuid().ToString("N");
                    service = new EffectService(sGuid, iMonitorIndex);
                    service.RunEffectSuccend += RunEffectSuccendCallBack;
                }
                //特效应该已经初始化好了，可以直接运行
                if (sCurIdentifyKey == "VideoEffectModule_v1.0")
                {
                    bShowDesignBtn = false;
                    service.Run(sEffectDll, sVideoPath);//启动进程播放视频
                }
                else if (sCurIdentifyKey == "WebEffectModule_v1.0")
                {
                    bShowDesignBtn = false;
                    service.Run(sEffectDll, sWebInfo);//启动进程播放网页
                }
                else
                {
                    // Any other key is a design or generic package: it takes sConfigInfo as its
                    // argument and shows the design button.
                    bShowDesignBtn = true;
                    service.Run(sEffectDll, sConfigInfo);//启动进程播放特效
                }

            }
            else
            {
                // In-process mode builds the window once and stretches it over the monitor. Later
                // calls only swap the dll and show the hidden window again.
                if (effectWindow == null)
                {
                    effectWindow = new DefaultEffectWindow(sGuid, iMonitorIndex);
                    MonitorToolFunction.Instance.SetWindowToDeskTop(effectWindow, iMonitorIndex);//设置特效窗口铺满屏幕
                    effectWindow.SetEffect(sEffectDll);
                }
                else
                {
                    effectWindow.SetEffect(sEffectDll);
                    effectWindow.Show();
                }
            }

            AssistTools.Instance.RefreshDesktop();
        }

        /// <summary>
        /// In in-process mode the window is only stopped and hidden, not disposed, so RunEffect can
        /// reuse it. If no window exists, the method returns before refreshing the desktop.
        /// bStopAutoSwitch matters only in service mode.
        /// </summary>
        public void StopEffect(bool bStopAutoSwitch = true)
        {
            if (bMultiprocess)
            {
                // The playlist timer is stopped first, so it cannot start another item after the
                // effect stops; switching from one web item to the next keeps it.
                if (bStopAutoSwitch && bStartAutoSwitch)//强制关闭播放器
                {
                    StopAutoSwitch();
                }

                service?.Stop();
            }
            else
            {
                if (effectWindow == null)
                    return;
                effectWindow.Stop();
                effectWindow.Hide();
            }
            AssistTools.Instance.RefreshDesktop();
        }

        /// <summary>
        /// Reloads the current sEffectDll with a new argument, but only while bStartEffect is true.
        /// Callers set sEffectDll first and pass their mode's argument as command. Exceptions are
        /// logged, not thrown.
        /// </summary>
        public void SwitchEffectDll(string command = "")//切换特效
        {

            try
            {
                if (bStartEffect)
                    SetEffectDllPath(sEffectDll, command);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }

        }

        /// <summary>
        /// An empty or missing dllPath keeps the current sEffectDll if that file exists and
        /// otherwise falls back to the default module; an existing dllPath replaces it. For
        /// example, SwitchEffectDll passes sEffectDll itself, so a package dll missing on disk is
        /// replaced by the default. command reaches only the service; the window receives the dll
        /// alone.
        /// </summary>
        public void SetEffectDllPath(string dllPath, string command = "")
        {
            if (string.IsNullOrEmpty(dllPath) || !File.Exists(dllPath))
            {
                if (string.IsNullOrEmpty(sEffectDll) || !File.Exists(sEffectDll))
                {
                    sEffectDll = "DefaultEffectModule.dll";
                }
            }
            else
            {
                sEffectDll = dllPath;
            }

            if (bMultiprocess)
            {
                service?.SetNewEffect(sEffectDll, command);
            }
            else
            {
                effectWindow?.SetEffect(sEffectDll);
            }

        }

        public void ShowConfig()
        {
            if (bMultiprocess)
            {
                service?.ShowConfig();
            }
            else
            {
                effectWindow?.ShowConfig();
            }
        }

        public void ShowDesign()//展示背景
        {
            if (bMultiprocess)
            {
                service?.ShowDesign();
            }
        }

        /// <summary>
        /// Sends a new path or argument to the running process without reloading the dll. iRes is
        /// passed through unchanged, and every caller here passes 1.
        /// </summary>
        public void SwitchEffect(string Path, int iRes)//切换视频，网页文件等，更通用一点
        {
            if (bMultiprocess)
            {
                service?.SwitchEffect(Path, iRes);
            }
        }

        public void StopServer()
        {
            service?.StopServer();
        }

        /// <summary>
        /// 切换资源包
        /// </summary>
        /// <param name="it"></param>
        public void RunLocalPackage(LocalPackageItem it)//加载资源包
        {
            // The playlist markers and design flag are cleared first. RunPlayList restores the
            // markers after this method returns.
            try
            {
                if (it == null)
                    return;

                MainVM.Instance.bCurRunDesign = false;
                sCurPlayListKey = "";
                sCurPlayListName = "";
                // A different package takes over its own dll and name and drops any design config.
                // The same package is only started if stopped; a running one is left as it is.
                if (sCurIdentifyKey != it.sIdentifyKey)
                {
                    //有必要切换资源包，正在运行的话，直接切换，没有运行的话，启动运行
                    sCurIdentifyKey = it.sIdentifyKey;
                    curPackageItem = it;
                    sEffectDll = it.GetPackageDllPath();
                    sEffectName = it.sName;
                    sConfigInfo = "";

                    // Not running: mark it started and let MainVM start the monitor. Running:
                    // reload the dll live, passing the argument the new mode needs (the stored
                    // video path, the stored web info, or nothing).
                    if (!bStartEffect)
                    {

                        bStartEffect = !bStartEffect;
                        if (sCurIdentifyKey.IndexOf("VideoEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            bShowDesignBtn = false;
                        }
                        else if (sCurIdentifyKey.IndexOf("WebEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            bShowDesignBtn = false;
                        }
                        else
                        {
                            bShowDesignBtn = true;
                        }
                        MainVM.Instance.UpdataMoitor(this);
                    }
                    else
                    {
                        if (sCurIdentifyKey.IndexOf("VideoEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            bShowDesignBtn = false;
                            SwitchEffectDll(sVideoPath);
                        }
                        else if (sCurIdentifyKey.IndexOf("WebEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            bShowDesignBtn = false;
                            SwitchEffectDll(sWebInfo);
                        }
                        else
                        {
                            bShowDesignBtn = true;
                            SwitchEffectDll("");
                        }


                    }
                }
                else//当前资源包
                {
                    if (!bStartEffect)
                    {
                        sConfigInfo = "";
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        /// <summary>
        /// Ignores a null item or one with iId 0. A full switch happens when the current key is not
        /// the video module or when MainVM's player type differs from _ilastVideoType. Otherwise
        /// the loaded player is kept and only the new path is sent.
        /// </summary>
        public void RunVideo(LocalVideoItem it)//播放视频
        {

            try
            {
                if (it == null || it.iId == 0)
                    return;
                bShowDesignBtn = false;
                MainVM.Instance.bCurRunDesign = false;
                sCurPlayListKey = "";
                sCurPlayListName = "";

                //判断当前是否特效都有没有运行在特效包模式下，
                if ((sCurIdentifyKey.IndexOf("VideoEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) == -1) || MainVM.Instance.iPlayVideoType != _ilastVideoType)
                {
                    //切换到默认的包
                    sVideoPath = it.sPath;
                    curPackageItem = MainVM.Instance.GetLocalPackageItem("VideoEffectModule_v1.0");
                    sCurIdentifyKey = curPackageItem.sIdentifyKey;
                    //判断是用哪种类型
                    if (MainVM.Instance.iPlayVideoType == 0)
                    {
                        // Type 0 selects videoeffectmodule.dll and any other value selects
                        // mpveffectmodule.dll, both under the application's base directory.
                        sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "videoeffectmodule.dll";
                    }
                    else
                    {
                        sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "mpveffectmodule.dll";
                    }

                    sEffectName = curPackageItem.sName;
                    if (!bStartEffect)
                    {
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);

                    }
                    else//如果处于运行状态
                    {
                        // Reloads the player dll with the clip path as its argument.
                        SwitchEffectDll(it.sPath);

                    }
                    // Recorded here so that a later change of player type forces this full-switch
                    // branch again.
                    _ilastVideoType = MainVM.Instance.iPlayVideoType;

                }
                else//当前已经处于视频模式下
                {
                    //切换到默认的包
                    if (MainVM.Instance.iPlayVideoType == 0)
                    {
                        sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "videoeffectmodule.dll";
                    }
                    else
                    {
                        sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "mpveffectmodule.dll";
                    }
                    sVideoPath = it.sPath;
                    if (!bStartEffect)
                    {
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);

                    }
                    else//如果处于运行状态
                    {
                        SwitchEffect(sVideoPath, 1);//直接发送播放视频的消息

                    }

                }

            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        /// <summary>
        /// 播放web内容
        /// </summary>
        /// <param name="it"></param>
        public void RunWebSit(LocalWebItem it)
        {
            // The web module receives the whole LocalWebItem as Base64 of its UTF-8, indented
            // JSON, so the argument is one string made only of Base64 characters.
            try
            {
                if (it == null || it.iId == 0)
                    return;
                bShowDesignBtn = false;
                MainVM.Instance.bCurRunDesign = false;
                sCurPlayListKey = "";
                sCurPlayListName = "";
                JsonSerializerOptions options = new JsonSerializerOptions
                {
                    WriteIndented = true
                };
                string jsonString = JsonSerializer.Serialize(it, options);//发送该信息解析
                string cmdStr = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonString));
                //切换到默认的包
                if (sCurIdentifyKey != "WebEffectModule_v1.0")//CefSharp内核
                {
                    // Entering web mode from another mode: store the item, switch to the web
                    // package and its module dll, then start it or reload it live.
                    sWebPath = it.EffectPath;
                    sWebInfo = cmdStr;
                    curPackageItem = MainVM.Instance.GetLocalPackageItem("WebEffectModule_v1.0");
                    sCurIdentifyKey = curPackageItem.sIdentifyKey;
                    sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "\\WebEffectModule.dll";//web模式下的特效名称
                    sEffectName = curPackageItem.sName;
                    if (!bStartEffect)
                    {
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);
                    }
                    else
                    {
                        SwitchEffectDll(sWebInfo);
                    }
                }
                else
                {
                    //切换到默认的包
                    sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "\\WebEffectModule.dll";//web模式下的特效名称
                    // Already in web mode, a running item is stopped first. Because bStartEffect
                    // is then false, the next block always takes the start path through
                    // UpdataMoitor, so the new web item is restarted rather than switched live.
                    if (bStartEffect)//如果处于运行状态
                    {
                        bStartEffect = false;//先关闭
                        StopEffect(false);
                    }
                    sWebPath = it.EffectPath;
                    sWebInfo = cmdStr;
                    if (!bStartEffect)
                    {
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);

                    }
                    else
                    {
                        SwitchEffect(sWebInfo, 1);

                    }
                }

            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        /// <summary>
        /// 开启特效
        /// </summary>
        public void RunDesign(LocalDesignItem it)
        {

            // Returns early for a null item or one whose sEffectName is not an installed package
            // key. bCurRunDesign is set true so that RunLastPluginList, or the same-package branch
            // below, applies the design's plugin list and then clears the flag.
            try
            {
                if (it == null)
                    return;
                if (!MainVM.Instance.vExitsPackageList.ContainsKey(it.sEffectName))
                    return;
                bShowDesignBtn = true;
                MainVM.Instance.bCurRunDesign = true;
                sCurPlayListKey = "";
                sCurPlayListName = "";

                //获取对应特效目录下的插件目录
                string designDir = Path.GetDirectoryName(it.designPath);
                LocalPackageItem packageItem = MainVM.Instance.vExitsPackageList[it.sEffectName];

                // Plugin settings sit next to the design file in a plugin subfolder. Its path is
                // stored on MainVM so SwitchDesignByPluginList can send it to each plugin that is
                // switched on.
                string pluginDir = designDir + "\\plugin\\";
                MainVM.Instance.sPluinDesignDir = pluginDir;
                MainVM.Instance.bHavePluginInfo = false;
                if (Directory.Exists(pluginDir))//查看是否包含设计好的插件信息
                {
                    string pluginListPath = pluginDir + "\\pluginList.cfg";
                    if (File.Exists(pluginListPath))//配置文件，里面是包含的插件数量和插件路径信息
                    {
                        MainVM.Instance.bHavePluginInfo = true;
                        var jsonStr = "";
                        using (StreamReader sr = new StreamReader(pluginListPath))
                        {
                            jsonStr = sr.ReadToEnd();
                        }
                        List<PluginLoadInfo> plugins = JsonSerializer.Deserialize<List<PluginLoadInfo>>(jsonStr);

                        // Every known plugin is first set off in PluginDesign and then the file's
                        // entries are applied, so plugins absent from pluginList.cfg end up off. A
                        // missing folder or file leaves bHavePluginInfo false and PluginDesign
                        // unchanged.
                        foreach (var v in MainVM.Instance.vLocalPluginList)
                        {
                            MainVM.Instance.PluginDesign[v.sIdentifyKey] = false;
                        }
                        foreach (var v in plugins)
                        {
                            MainVM.Instance.PluginDesign[v.sKey] = v.bPowerOn;
                        }

                    }
                }



                // A different package takes the design's module dll, the package name and the
                // design's config path.
                if (sCurIdentifyKey != it.sEffectName)
                {
                    //有必要切换资源包，正在运行的话，直接切换，没有运行的话，启动运行
                    sCurIdentifyKey = it.sEffectName;


                    curPackageItem = packageItem;
                    sEffectDll = it.sModelParh;
                    sEffectName = packageItem.sName;
                    sConfigInfo = it.sConfigPath;

                    if (!bStartEffect)
                    {
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);
                    }
                    else
                    {
                        // While running, a live reload happens only when the new key is neither
                        // the video nor the web module. For those keys the fields change, but
                        // nothing is sent until the next start.
                        if ((sCurIdentifyKey.IndexOf("VideoEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) == -1) && (sCurIdentifyKey.IndexOf("WebEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) == -1))
                        {
                            SwitchEffectDll(sConfigInfo);

                        }
                    }
                }
                else//当前资源包
                {
                    // Same package: start it if stopped. If running, send the new config path
                    // directly, then apply the design's plugins here and clear bCurRunDesign.
                    if (!bStartEffect)
                    {
                        sConfigInfo = it.sConfigPath;
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);
                    }
                    else
                    {
                        sConfigInfo = it.sConfigPath;
                        SwitchEffect(sConfigInfo, 1);
                        if (MainVM.Instance.bCurRunDesign && MainVM.Instance.bHavePluginInfo)//开启插件
                        {
                            SwitchDesignByPluginList(MainVM.Instance.PluginDesign);
                            MainVM.Instance.bCurRunDesign = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);

            }

        }

        // LocalPlayListItem Type 类型 ,0:资源包 1:视频 2:web 3:Design
        public void RunPlayList(LocalPlayListItem it)
        {
            // Looks up the entry's EffectKey in the MainVM dictionary for its type and runs it; an
            // unknown key or type does nothing. The key and name are set after the Run call
            // because every Run method clears them.
            if (it == null)
                return;
            switch (it.Type)
            {
                case 0:
                    if (MainVM.Instance.vExitsPackageList.ContainsKey(it.EffectKey))
                    {
                        RunLocalPackage(MainVM.Instance.vExitsPackageList[it.EffectKey]);
                        sCurPlayListKey = it.EffectKey;
                        sCurPlayListName = it.EffectName;
                        return;
                    }
                    break;
                case 1:
                    if (MainVM.Instance.vExitsVideoList.ContainsKey(it.EffectKey))
                    {
                        RunVideo(MainVM.Instance.vExitsVideoList[it.EffectKey]);
                        sCurPlayListKey = it.EffectKey;
                        sCurPlayListName = it.EffectName;
                        return;
                    }
                    break;
                case 2:
                    if (MainVM.Instance.vExitsWebList.ContainsKey(it.EffectKey))
                    {
                        RunWebSit(MainVM.Instance.vExitsWebList[it.EffectKey]);
                        sCurPlayListKey = it.EffectKey;
                        sCurPlayListName = it.EffectName;
                        return;
                    }
                    break;
                case 3:
                    if (MainVM.Instance.vExitsDesignPath.ContainsKey(it.EffectKey))
                    {
                        RunDesign(MainVM.Instance.vExitsDesignPath[it.EffectKey]);
                        sCurPlayListKey = it.EffectKey;
                        sCurPlayListName = it.EffectName;
                    }
                    break;
                default: break;
            }


        }

        /// <summary>
        /// Applies each entry through SwitchPlugin, which records the state and forwards it to the
        /// service.
        /// </summary>
        public void RunPluginList(Dictionary<string, bool> pluginOnList)
        {
            try
            {
                foreach (var v in pluginOnList)
                {
                    SwitchPlugin(v.Key, v.Value);
                }
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// Runs on a thread-pool task, so the caller is not blocked by the 1500 ms pause. The task
        /// applies the power states, waits, then sends the design's plugin folder to each plugin
        /// switched on. The method returns before any of this finishes.
        /// </summary>
        public void SwitchDesignByPluginList(Dictionary<string, bool> pluginOnList)
        {
            try
            {
                Task.Run(() =>
                {
                    RunPluginList(pluginOnList);
                    System.Threading.Thread.Sleep(1500);
                    foreach (var v in pluginOnList)
                    {
                        if (v.Value)
                        {
                            service?.SwitchPluginConfig(v.Key, MainVM.Instance.sPluinDesignDir);
                        }
                    }
                });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// The UI list's bPowerOn is updated later, queued on the dispatcher, while
        /// vPluginPowerInfo and the service call are handled at once on the calling thread. A key
        /// with no LocalPluginItem is still recorded but not sent.
        /// </summary>
        public void SwitchPlugin(string key, bool bPower)
        {
            try
            {
                Application.Current.Dispatcher.InvokeAsync(new Action(() =>
                {
                    foreach (var v in MainVM.Instance.vLocalPluginList)
                    {
                        if (v.sIdentifyKey == key)
                        {
                            v.bPowerOn = bPower;
                        }
                    }
                }));

                vPluginPowerInfo[key] = bPower;

                //判断插件东西是否存在
                LocalPluginItem plugin = MainVM.Instance.GetPluginItem(key);
                if (plugin != null)
                {
                    service?.RunPlugin(plugin, bPower);
                }

            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// toggle 
        /// </summary>
        /// <param name="key"></param>
        public void SwitchPlugin(string key)
        {
            // A key seen for the first time turns on, and each later call flips it: absent → true
            // → false → true. Unlike the two-argument overload, this one does not update the UI
            // plugin list.
            try
            {
                bool bPower = false;
                if (vPluginPowerInfo.ContainsKey(key))
                {
                    bPower = !vPluginPowerInfo[key];
                    vPluginPowerInfo[key] = bPower;
                }
                else
                {
                    bPower = true;
                    vPluginPowerInfo[key] = bPower;
                }


                //判断插件东西是否存在
                LocalPluginItem plugin = MainVM.Instance.GetPluginItem(key);
                if (plugin != null)
                {
                    service?.RunPlugin(plugin, bPower);
                }

            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// A key that was never switched reads as off.
        /// </summary>
        public bool GetPluginPower(string key)
        {
            return vPluginPowerInfo.ContainsKey(key) && vPluginPowerInfo[key];
        }

        /// <summary>
        /// Called after each successful start. A pending design with plugin info uses the design's
        /// list; otherwise every plugin recorded as on in vPluginPowerInfo is switched on again,
        /// and plugins recorded as off are not sent. bCurRunDesign is cleared either way, so later
        /// restarts fall back to vPluginPowerInfo.
        /// </summary>
        public void RunLastPluginList()
        {
            if (MainVM.Instance.bCurRunDesign && MainVM.Instance.bHavePluginInfo)//开启插件
            {
                SwitchDesignByPluginList(MainVM.Instance.PluginDesign);
            }
            else
            {
                foreach (var v in vPluginPowerInfo)
                {
                    if (v.Value)
                    {
                        LocalPluginItem plugin = MainVM.Instance.GetPluginItem(v.Key);
                        if (plugin != null)
                        {
                            service?.RunPlugin(plugin, true);
                        }
                    }
                }
            }
            MainVM.Instance.bCurRunDesign = false;
        }
        public void ShowPluginConfig(string key)
        {
            service?.ShowPluginConfig(key);
        }

        #region 特效列表相关

        /// <summary>
        /// Refuses to start, clearing bStartAutoSwitch, when no effect is running or the playlist
        /// is empty. The timer and its handler are created once. Each start resets _curTick, so the
        /// countdown begins a full span from now.
        /// </summary>
        public void StartAutoSwitch()//循环播放
        {
            if (!bStartEffect)
            {
                bStartAutoSwitch = false;
                return;
            }
            if (vPlayList.Count == 0)
            {
                bStartAutoSwitch = false;
                return;
            }

            if (_autoSwitchTimer == null)
            {
                _autoSwitchTimer = new System.Timers.Timer();
                _autoSwitchTimer.AutoReset = true;
                // The one-second tick only refreshes the countdown. The switch span itself is read
                // again from GetCurSwitchSpan on every tick.
                _autoSwitchTimer.Interval = 1000;//以秒为单位，交替选择

                _autoSwitchTimer.Elapsed += OnSwichTimer;
            }

            _curTick = TimeHelp.GetTickCount64();
            bStartAutoSwitch = true;
            _autoSwitchTimer.Start();
        }

        /// <summary>
        /// The timer object is kept, so StartAutoSwitch reuses it.
        /// </summary>
        public void StopAutoSwitch()
        {
            _autoSwitchTimer?.Stop();
            bStartAutoSwitch = false;
        }

        /// <summary>
        /// Tick at which the current span started, taken from TimeHelp.GetTickCount64 and replaced
        /// by the value CheckIntervalLeft returns.
        /// </summary>
        private ulong _curTick = 0;
        private System.Timers.Timer _autoSwitchTimer = null;
        /// <summary>
        /// Runs on a timer thread rather than the UI thread. Only the countdown fields are set
        /// here, and RunPlayList is queued on the WPF dispatcher.
        /// </summary>
        private void OnSwichTimer(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                int iLeftSec = 0;
                // The span in minutes becomes milliseconds: 1 hour 30 minutes is 90 × 60 × 1000 =
                // 5,400,000 ms. A zero result means the span has not elapsed yet, and iLeftSec is
                // shown as the seconds left. A nonzero result is stored as the new start tick, and
                // the next item is played.
                ulong curTick = TimeHelp.CheckIntervalLeft(_curTick, (ulong)(GetCurSwitchSpan() * 60 * 1000), ref iLeftSec);
                if (curTick == 0)
                {
                    iAutoSwitchLeftSec = iLeftSec;
                    return;
                }
                // The countdown restarts at the full span in seconds: a span of 90 minutes gives
                // 5400.
                iAutoSwitchLeftSec = GetCurSwitchSpan() * 60;
                _curTick = curTick;

                Application.Current.Dispatcher.InvokeAsync(new Action(() =>
                {
                    // The playlist may have emptied since StartAutoSwitch checked it, so auto
                    // switching stops here.
                    if (vPlayList.Count == 0)
                    {
                        bStartAutoSwitch = false;
                        StopAutoSwitch();
                        return;
                    }
                    RunPlayList(GetNextPlayListItem());//播放下一个

                }));

            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns null only for an empty list. A one-item list returns its only entry, even if
        /// that entry is already playing.
        /// </summary>
        LocalPlayListItem GetNextPlayListItem()
        {
            if (vPlayList.Count == 0)
                return null;
            if (vPlayList.Count == 1)
                return vPlayList[0];

            if (bRandomSwitch)
            {
                // In random mode, a pick equal to the current key moves to a neighbour: index 0
                // becomes 1, and any other index i becomes i - 1. With three items and the current
                // one at index 2, a pick of 2 returns index 1. There is a single adjustment, so
                // with duplicate keys the neighbour can still match the current key.
                int radIndex = AssistTools.Instance.Rand(vPlayList.Count);
                if (vPlayList[radIndex].EffectKey == sCurPlayListKey)
                {
                    if (radIndex == 0)
                    {
                        return vPlayList[++radIndex];
                    }
                    else
                    {
                        return vPlayList[--radIndex];
                    }

                }
                else
                    return vPlayList[radIndex];
            }
            else
            {
                int nextIndex = -1;
                if (string.IsNullOrEmpty(sCurPlayListKey))//为空说明是从空白切换过来的
                    return vPlayList[0];


                // Sequential order wraps around. With keys A, B, C, current B gives C and current
                // C gives A. A key not found in the list leaves nextIndex at -1, so A is returned.
                // With duplicate keys the first match is used.
                if (vPlayList[vPlayList.Count - 1].EffectKey == sCurPlayListKey)
                    return vPlayList[0];
                else
                {
                    for (int i = 0; i < vPlayList.Count; i++)
                    {
                        if (vPlayList[i].EffectKey == sCurPlayListKey)
                        {
                            nextIndex = i;
                            break;
                        }
                    }
                }

                nextIndex += 1;
                if (nextIndex >= vPlayList.Count)
                {
                    nextIndex = 0;
                }
                return vPlayList[nextIndex];
            }

        }
        #endregion
    }
}
