/*
 * Holds MainVM's single shared instance and its bindable state: id counters, monitor selection and
 * per-monitor effect settings, the list/dictionary pairs for packages, designs, videos, web
 * effects and plugins, list layout values, search filters, and taskbar and version fields. It also
 * checks for updates, downloads and runs an update, refreshes a single design after its files
 * change, and resets the monitors. The update path runs from CheckUpdata, which compares
 * GetVersion numbers, to OnGetUpdateInfo, which stores the details, then StartDownloaUpdata, which
 * fetches the file and checks its MD5, and finally RunUpdataExe, which saves state, starts the
 * file and exits. Most properties store their value through Set from ViewModelBase.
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
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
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
using System.Windows.Threading;
using QuameNix.Scheduler;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;
using Orientation = System.Windows.Controls.Orientation;
using WpfToolkit.Controls;

namespace WelmeVan
{
    public partial class MainVM : ViewModelBase
    {
        /// <summary>
        /// Lazy in its default mode builds exactly one MainVM even if several threads ask at once;
        /// the constructor runs on the first read of Instance.
        /// </summary>
        private static Lazy<MainVM> lazyVM = new Lazy<MainVM>(() => { return new MainVM(); });

        public static MainVM Instance
        {
            get
            {
                return lazyVM.Value;
            }
        }

        public System.Windows.Forms.ContextMenuStrip _menu = new System.Windows.Forms.ContextMenuStrip();
        /// <summary>
        /// These two keys match the identify keys that Init gives the built-in video and web
        /// packages.
        /// </summary>
        public string _sVideoIdentifyKey = "VideoEffectModule_v1.0";
        public string _sWebIdentifyKey = "WebEffectModule_v1.0";
        /// <summary>
        /// Counters that hand out iId values; Init and the loaders read each one and then increment
        /// it.
        /// </summary>
        int _iEffectId = 0;
        int _iPluginId = 0;
        int _iWebsitId = 0;
        /// <summary>
        /// Index of the shown tab. It starts at 0 and only SwichTabCmd changes it, for values 0 to
        /// 6.
        /// </summary>
        int _iTabIndex = 0;

        public string sVideoIdentifyKey
        {
            get { return _sVideoIdentifyKey; }
            set { Set(() => sVideoIdentifyKey, ref _sVideoIdentifyKey, value); }
        }

        public string sWebIdentifyKey
        {
            get { return _sWebIdentifyKey; }
            set { Set(() => sWebIdentifyKey, ref _sWebIdentifyKey, value); }
        }

        public int iEffectId
        {
            get { return _iEffectId; }
            set { Set(() => iEffectId, ref _iEffectId, value); }
        }

        public int iPluginId
        {
            get { return _iPluginId; }
            set { Set(() => iPluginId, ref _iPluginId, value); }
        }

        public int iWebsitId
        {
            get { return _iWebsitId; }
            set { Set(() => iWebsitId, ref _iWebsitId, value); }
        }

        public int iTabIndex
        {
            get { return _iTabIndex; }
            set { Set(() => iTabIndex, ref _iTabIndex, value); }
        }

        /// <summary>
        /// Matches the name LoadMonitor gives the first monitor, so the first monitor counts as
        /// selected before loading finishes.
        /// </summary>
        string _sMonitorName = "显示器1";

        public string sMonitorName
        {
            get { return _sMonitorName; }
            set { Set(() => sMonitorName, ref _sMonitorName, value); }
        }

        /// <summary>
        /// Effect settings for each monitor, keyed by monitor index from 0; curMonitorEffectSetting
        /// is normally one of these values.
        /// </summary>
        public Dictionary<int, MonitorEffectInfo> vDictMonitorEffect = new Dictionary<int, MonitorEffectInfo>();
        bool _bVideoScan = false;

        public bool bVideoScan
        {
            get { return _bVideoScan; }
            set { Set(() => bVideoScan, ref _bVideoScan, value); }
        }

        int _iImgFrame = 0;

        /// <summary>
        /// 选择列表
        /// </summary>
        ObservableCollection<MonitorItem> _vMonitorList = new ObservableCollection<MonitorItem>();

        public ObservableCollection<MonitorItem> vMonitorList
        {
            get { return _vMonitorList; }
            set { Set(() => vMonitorList, ref _vMonitorList, value); }
        }

        /// <summary>
        /// The default taskbar color is white with alpha 0x7F, that is 127 of 255, about half
        /// transparent.
        /// </summary>
        Color _taskSelectColor = System.Windows.Media.Color.FromArgb(0x7F, 0xFF, 0xFF, 0xFF);

        string _sAddVideoStateInfo = "";

        public string sAddVideoStateInfo
        {
            get
            {
                return _sAddVideoStateInfo;
            }
            set
            {
                // 设置值
                Set(() => sAddVideoStateInfo, ref _sAddVideoStateInfo, value);
            }
        }

        public Color taskSelectColor
        {
            get
            {
                return _taskSelectColor;
            }
            set
            {
                // 设置值
                Set(() => taskSelectColor, ref _taskSelectColor, value);
                // Every color change is applied to the taskbar at once through
                // RefreshTaskBarEffect, without forcing.
                Instance.RefreshTaskBarEffect();
            }
        }

        public int iImgFrame
        {
            get
            {
                return _iImgFrame;
            }
            set
            {
                // 设置值
                Set(() => iImgFrame, ref _iImgFrame, value);
            }
        }

        bool _bShowTransTaskbar = true;

        public bool bShowTransTaskbar
        {
            get
            {
                return _bShowTransTaskbar;
            }
            set
            {
                // 设置值
                Set(() => bShowTransTaskbar, ref _bShowTransTaskbar, value);
            }
        }

        bool _bOpenTransTaskbar = false;
        bool _bUserTaskbarBlur;
        bool _bAutoStart = false;

        public bool bOpenTransTaskbar
        {
            get { return _bOpenTransTaskbar; }
            // Unlike the color and blur setters, this setter does not refresh the taskbar;
            // OpenTransCommand does that with the force flag set.
            set { Set(() => bOpenTransTaskbar, ref _bOpenTransTaskbar, value); }
        }

        public bool bUserTaskbarBlur
        {
            get { return _bUserTaskbarBlur; }
            set
            {
                Set(() => bUserTaskbarBlur, ref _bUserTaskbarBlur, value);
                // Every blur change is applied at once, like the color change above.
                Instance.RefreshTaskBarEffect();
            }
        }

        public bool bAutoStart
        {
            get { return _bAutoStart; }
            set { Set(() => bAutoStart, ref _bAutoStart, value); }
        }

        string _sEffectPath = "";

        public string sEffectPath
        {
            get { return _sEffectPath; }
            set { Set(() => sEffectPath, ref _sEffectPath, value); }
        }

        string _sDesignPath = "";

        public string sDesignPath
        {
            get { return _sDesignPath; }
            set { Set(() => sDesignPath, ref _sDesignPath, value); }
        }

        string _sPluginPath = "";

        public string sPluginPath
        {
            get { return _sPluginPath; }
            set { Set(() => sPluginPath, ref _sPluginPath, value); }
        }

        string _sEffectWebPath = "";

        public string sEffectWebPath
        {
            get { return _sEffectWebPath; }
            set { Set(() => sEffectWebPath, ref _sEffectWebPath, value); }
        }

        LocalPackageItem _defaultPackageItem = null;

        public LocalPackageItem defaultPackageItem
        {
            get { return _defaultPackageItem; }
            set { Set(() => defaultPackageItem, ref _defaultPackageItem, value); }
        }

        MonitorEffectInfo _curMonitorEffectSetting;

        public MonitorEffectInfo curMonitorEffectSetting
        {
            get { return _curMonitorEffectSetting; }
            set { Set(() => curMonitorEffectSetting, ref _curMonitorEffectSetting, value); }
        }

        /// <summary>
        /// vExitsPackagePathList holds the lower-case folder paths of saved packages so that
        /// ScanLocalEffect skips them. vExitsPackageList holds every registered package by identify
        /// key and is used to check and resolve the effect names of designs.
        /// </summary>
        public Dictionary<string, int> vExitsPackagePathList = new Dictionary<string, int>();
        public Dictionary<string, LocalPackageItem> vExitsPackageList = new Dictionary<string, LocalPackageItem>();
        /// <summary>
        /// SwichTabCmd binds these collection views to the list controls, and the filter setters
        /// below replace their Filter. A view must be set before its filter text is changed.
        /// </summary>
        public ICollectionView LocalPackageCollectionView { get; set; }
        ObservableCollection<LocalPackageItem> _vLocalPackageList = new ObservableCollection<LocalPackageItem>();
        int iUserDesignId = -1;
        /// <summary>
        /// Design ids start at 1.
        /// </summary>
        int iDesignId = 1;

        /// <summary>
        /// 选择列表
        /// </summary>
        public ObservableCollection<LocalPackageItem> vLocalPackageList
        {
            get { return _vLocalPackageList; }
            set { Set(() => vLocalPackageList, ref _vLocalPackageList, value); }
        }
        public Dictionary<string, LocalDesignItem> vExitsDesignPath = new Dictionary<string, LocalDesignItem>();
        public ICollectionView LocalDesignCollectionView { get; set; }
        ObservableCollection<LocalDesignItem> _vLocalDesignList = new ObservableCollection<LocalDesignItem>();

        /// <summary>
        /// 选择列表
        /// </summary>
        public ObservableCollection<LocalDesignItem> vLocalDesignList
        {
            get { return _vLocalDesignList; }
            set { Set(() => vLocalDesignList, ref _vLocalDesignList, value); }
        }

        public Dictionary<string, LocalVideoItem> vExitsVideoList = new Dictionary<string, LocalVideoItem>();
        public ICollectionView LocalVideoCollectionView { get; set; }
        ObservableCollection<LocalVideoItem> _vLocalVideoList = new ObservableCollection<LocalVideoItem>();
        /// <summary>
        /// Video ids start at 1 because iId 0 marks the placeholder. The counter is a uint and is
        /// cast to int when assigned.
        /// </summary>
        uint iVideoId = 1;

        /// <summary>
        /// 选择列表
        /// </summary>
        public ObservableCollection<LocalVideoItem> vLocalVideoList
        {
            get { return _vLocalVideoList; }
            set { Set(() => vLocalVideoList, ref _vLocalVideoList, value); }
        }

        public Dictionary<string, LocalWebItem> vExitsWebList = new Dictionary<string, LocalWebItem>();
        public ICollectionView LocalWebSitCollectionView { get; set; }
        ObservableCollection<LocalWebItem> _vLocalWebList = new ObservableCollection<LocalWebItem>();
        /// <summary>
        /// Web ids start at 1 for the same reason as video ids.
        /// </summary>
        uint iWebId = 1;

        /// <summary>
        /// 选择列表
        /// </summary>
        public ObservableCollection<LocalWebItem> vLocalWebList
        {
            get { return _vLocalWebList; }
            set { Set(() => vLocalWebList, ref _vLocalWebList, value); }
        }

        /// <summary>
        /// 缓存取消段
        /// </summary>

        VirtualizationCacheLengthUnit _cacheUnit = VirtualizationCacheLengthUnit.Page;
        /// <summary>
        /// A cache length of 1, measured in the unit above, exposed as a bindable property together
        /// with the other layout values below.
        /// </summary>
        VirtualizationCacheLength _cacheLength = new VirtualizationCacheLength(1);

        public VirtualizationCacheLengthUnit CacheUnit
        {
            get { return _cacheUnit; }
            set { Set(() => CacheUnit, ref _cacheUnit, value); }
        }

        public VirtualizationCacheLength CacheLength
        {
            get { return _cacheLength; }
            set { Set(() => CacheLength, ref _cacheLength, value); }
        }

        /// <summary>
        /// 滚动片段
        /// </summary>

        ScrollUnit _scrollUnit = ScrollUnit.Pixel;

        public ScrollUnit ScrollUnit
        {
            get { return _scrollUnit; }
            set { Set(() => ScrollUnit, ref _scrollUnit, value); }
        }

        /// <summary>
        /// 控件模式
        /// </summary>

        VirtualizationMode _virtualizationMode = VirtualizationMode.Recycling;
        ScrollBarVisibility _horizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        ScrollBarVisibility _verticalScrollBarVisibility = ScrollBarVisibility.Auto;
        Orientation _orientation = Orientation.Vertical;
        SpacingMode _spacingMode = SpacingMode.Uniform;
        bool _stretchItems = true;

        public VirtualizationMode VirtualizationMode
        {
            get { return _virtualizationMode; }
            set { Set(() => VirtualizationMode, ref _virtualizationMode, value); }
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return _horizontalScrollBarVisibility; }
            set { Set(() => HorizontalScrollBarVisibility, ref _horizontalScrollBarVisibility, value); }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return _verticalScrollBarVisibility; }
            set { Set(() => VerticalScrollBarVisibility, ref _verticalScrollBarVisibility, value); }
        }

        public Orientation Orientation
        {
            get { return _orientation; }
            set { Set(() => Orientation, ref _orientation, value); }
        }

        public SpacingMode SpacingMode
        {
            get { return _spacingMode; }
            set { Set(() => SpacingMode, ref _spacingMode, value); }
        }

        public bool StretchItems
        {
            get { return _stretchItems; }
            set { Set(() => StretchItems, ref _stretchItems, value); }
        }

        /// <summary>
        /// 滚动控制
        /// </summary>

        double _scrollLineDelta = 16;
        double _mouseWheelDelta = 48;
        int _scrollLineDeltaItem = 1;
        int _mouseWheelDeltaItem = 3;

        public double ScrollLineDelta
        {
            get { return _scrollLineDelta; }
            set { Set(() => ScrollLineDelta, ref _scrollLineDelta, value); }
        }

        public double MouseWheelDelta
        {
            get { return _mouseWheelDelta; }
            set { Set(() => MouseWheelDelta, ref _mouseWheelDelta, value); }
        }

        public int ScrollLineDeltaItem
        {
            get { return _scrollLineDeltaItem; }
            set { Set(() => ScrollLineDeltaItem, ref _scrollLineDeltaItem, value); }
        }

        public int MouseWheelDeltaItem
        {
            get { return _mouseWheelDeltaItem; }
            set { Set(() => MouseWheelDeltaItem, ref _mouseWheelDeltaItem, value); }
        }

        public Dictionary<string, LocalPluginItem> vExitsPluginList = new Dictionary<string, LocalPluginItem>();
        public ICollectionView LocalPluginCollectionView { get; set; }
        ObservableCollection<LocalPluginItem> _vLocalPluginList = new ObservableCollection<LocalPluginItem>();

        /// <summary>
        /// 选择列表
        /// </summary>
        public ObservableCollection<LocalPluginItem> vLocalPluginList
        {
            get { return _vLocalPluginList; }
            set { Set(() => vLocalPluginList, ref _vLocalPluginList, value); }
        }

        int _iPackageItemWidth = 240;
        int _iPackageItemHeight = 200;
        int _iLocalListWidth = 300;
        /// <summary>
        /// _mainWindow is the owner for the dialogs. The other three fields are null while their
        /// window is closed, which the Show… methods use as a single-instance guard.
        /// </summary>
        public MainWindow _mainWindow;
        public ConfigWindow _configWindow;
        public AboutWindow _aboutWindow;
        public UpdataWindow _updataWindow;

        /// <summary>
        /// List controls whose ItemsSource SwichTabCmd sets and clears as tabs change.
        /// </summary>
        public VirtualizingItemsControl LocalPackageList;
        public VirtualizingItemsControl LocalVideoList;
        public VirtualizingItemsControl LocalWebsitList;
        public VirtualizingItemsControl LocalPluginList;
        public VirtualizingItemsControl LocalDesignList;

        public WallpaperWebSite wallpaperWebSite;
        public MainPage MainPage;

        public int iPackageItemWidth
        {
            get
            {
                return _iPackageItemWidth;
            }
            set
            {
                // 设置值
                Set(() => iPackageItemWidth, ref _iPackageItemWidth, value);
            }
        }

        public int iPackageItemHeight
        {
            get
            {
                return _iPackageItemHeight;
            }
            set
            {
                // 设置值
                Set(() => iPackageItemHeight, ref _iPackageItemHeight, value);
            }
        }

        public int iLocalListWidth
        {
            get
            {
                return _iLocalListWidth;
            }
            set
            {
                // 设置值
                Set(() => iLocalListWidth, ref _iLocalListWidth, value);
            }
        }


        /// <summary>
        /// 选择列表
        /// </summary>
        ObservableCollection<PlayListFile> _vLocalPlayListFile = new ObservableCollection<PlayListFile>();

        public ObservableCollection<PlayListFile> vLocalPlayListFile
        {
            get { return _vLocalPlayListFile; }
            set { Set(() => vLocalPlayListFile, ref _vLocalPlayListFile, value); }
        }


        bool _bShowPackageFind = false;

        public bool bShowPackageFind
        {
            get
            {
                return _bShowPackageFind;
            }
            set
            {
                // 设置值

                Set(() => bShowPackageFind, ref _bShowPackageFind, value);
            }
        }

        string _sShowPackageFilter = "";

        public string sShowPackageFilter
        {
            get
            {
                return _sShowPackageFilter;
            }
            set
            {

                // 设置值

                Set(() => sShowPackageFilter, ref _sShowPackageFilter, value);

                // Each change installs a new filter delegate, and assigning Filter makes the view
                // re-check every item. The delegate reads the field when it runs: an empty string
                // shows everything, and otherwise an item passes when its name or description
                // contains the text, ignoring case, so "rain" matches "Heavy Rain".
                LocalPackageCollectionView.Filter = delegate (object item)
                {
                    if (string.IsNullOrEmpty(_sShowPackageFilter))
                    {
                        return true;
                    }
                    else
                    {
                        if ((item as LocalPackageItem).sName.IndexOf(_sShowPackageFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }
                        if ((item as LocalPackageItem).sDesc.IndexOf(_sShowPackageFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }

                        return false;
                    }
                };

            }
        }

        bool _bShowDesignFind = false;

        public bool bShowDesignFind
        {
            get
            {
                return _bShowDesignFind;
            }
            set
            {
                // 设置值

                Set(() => bShowDesignFind, ref _bShowDesignFind, value);
            }
        }

        string _sShowDesignFilter = "";

        public string sShowDesignFilter
        {
            get
            {
                return _sShowDesignFilter;
            }
            set
            {

                // 设置值

                Set(() => sShowDesignFilter, ref _sShowDesignFilter, value);

                // Design filter: an item passes when the text appears in its name, author or
                // description, ignoring case.
                LocalDesignCollectionView.Filter = delegate (object item)
                {
                    if (string.IsNullOrEmpty(_sShowDesignFilter))
                    {
                        return true;
                    }
                    else
                    {
                        if ((item as LocalDesignItem).sName.IndexOf(_sShowDesignFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }
                        if ((item as LocalDesignItem).author.IndexOf(_sShowDesignFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }

                        if ((item as LocalDesignItem).sDesc.IndexOf(_sShowDesignFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }

                        return false;
                    }
                };

            }
        }


        bool _bShowVideoFind = false;

        public bool bShowVideoFind
        {
            get
            {
                return _bShowVideoFind;
            }
            set
            {
                // 设置值

                Set(() => bShowVideoFind, ref _bShowVideoFind, value);
            }
        }

        string _sShowVideoFilter = "";

        public string sShowVideoFilter
        {
            get
            {
                return _sShowVideoFilter;
            }
            set
            {

                // 设置值

                Set(() => sShowVideoFilter, ref _sShowVideoFilter, value);

                // Video filter: an item passes when the text appears in its name, path or duration
                // text, ignoring case.
                LocalVideoCollectionView.Filter = delegate (object item)
                {
                    if (string.IsNullOrEmpty(_sShowVideoFilter))
                    {
                        return true;
                    }
                    else
                    {
                        if ((item as LocalVideoItem).sName.IndexOf(_sShowVideoFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }
                        if ((item as LocalVideoItem).sPath.IndexOf(_sShowVideoFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }
                        if ((item as LocalVideoItem).sDuration.IndexOf(_sShowVideoFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }
                        return false;
                    }


                };

            }
        }

        bool _bShowWebsitFind = false;

        public bool bShowWebsitFind
        {
            get
            {
                return _bShowWebsitFind;
            }
            set
            {
                // 设置值

                Set(() => bShowWebsitFind, ref _bShowWebsitFind, value);
            }
        }

        string _sShowWebsitFilter = "";

        public string sShowWebsitFilter
        {
            get
            {
                return _sShowWebsitFilter;
            }
            set
            {
                // 设置值
                Set(() => sShowWebsitFilter, ref _sShowWebsitFilter, value);
                // Web filter: an item passes when the text appears in its Title, Desc, Author or
                // FileName, ignoring case.
                LocalWebSitCollectionView.Filter = delegate (object item)
                {
                    if (string.IsNullOrEmpty(_sShowWebsitFilter))
                    {
                        return true;
                    }
                    else
                    {
                        if ((item as LocalWebItem).Title.IndexOf(_sShowWebsitFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }
                        if ((item as LocalWebItem).Desc.IndexOf(_sShowWebsitFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }
                        if ((item as LocalWebItem).Author.IndexOf(_sShowWebsitFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }
                        if ((item as LocalWebItem).FileName.IndexOf(_sShowWebsitFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }
                        return false;
                    }


                };

            }
        }


        bool _bShowPluginFind = false;

        public bool bShowPluginFind
        {
            get
            {
                return _bShowPluginFind;
            }
            set
            {
                // 设置值

                Set(() => bShowPluginFind, ref _bShowPluginFind, value);
            }
        }

        string _sShowPluginFilter = "";

        public string sShowPluginFilter
        {
            get
            {
                return _sShowPluginFilter;
            }
            set
            {
                // 设置值
                Set(() => sShowPluginFilter, ref _sShowPluginFilter, value);
                // Plugin filter: an item passes when the text appears in its name, description or
                // module file name, ignoring case.
                LocalPluginCollectionView.Filter = delegate (object item)
                {
                    if (string.IsNullOrEmpty(_sShowPluginFilter))
                    {
                        return true;
                    }
                    else
                    {
                        if ((item as LocalPluginItem).sName.IndexOf(_sShowPluginFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }
                        if ((item as LocalPluginItem).sDesc.IndexOf(_sShowPluginFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }
                        if ((item as LocalPluginItem).sModelName.IndexOf(_sShowPluginFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            return true;
                        }

                        return false;
                    }


                };

            }
        }

        /// <summary>
        /// 版本信息
        /// </summary>
        public double GetVersion(string sVersion)
        {
            double fval = 0;
            sVersion = sVersion.Replace("v", "");
            string[] arrVer = sVersion.Replace("V", "").Split('.');
            long imax = Math.Min(arrVer.Length, 4);
            for (int i = 0; i < imax; i++)
            {
                double fcurval = double.Parse(arrVer[i]);
                fcurval = fcurval / Math.Pow(100, i + 1);
                fval += fcurval;
            }

            return fval;
        }

        /// <summary>
        /// Defaults that hold until the constructor reads the assembly version and CheckUpdata
        /// fills in the new-version fields.
        /// </summary>
        string _sVersion = "1.0.0.0";
        string _sNewVersion = "1.0.0.0";
        double _fVersion = 0;
        double _fNewVersion = 0;

        public string sVersion
        {
            get
            {
                return _sVersion;
            }
            set
            {
                // 设置值

                Set(() => sVersion, ref _sVersion, value);
            }
        }


        public string sNewVersion
        {
            get
            {
                return _sNewVersion;
            }
            set
            {
                // 设置值

                Set(() => sNewVersion, ref _sNewVersion, value);
            }
        }

        public double fVersion
        {
            get
            {
                return _fVersion;
            }
            set
            {
                // 设置值

                Set(() => fVersion, ref _fVersion, value);
            }
        }

        public double fNewVersion
        {
            get
            {
                return _fNewVersion;
            }
            set
            {
                // 设置值

                Set(() => fNewVersion, ref _fNewVersion, value);
            }
        }

        string _sNewUpdataUrl = "";

        public string sNewUpdataUrl
        {
            get
            {
                return _sNewUpdataUrl;
            }
            set
            {
                // 设置值

                Set(() => sNewUpdataUrl, ref _sNewUpdataUrl, value);
            }
        }

        string _sNewUpdataMd5 = "";

        public string sNewUpdataMd5
        {
            get
            {
                return _sNewUpdataMd5;
            }
            set
            {
                // 设置值

                Set(() => sNewUpdataMd5, ref _sNewUpdataMd5, value);
            }
        }

        int _iNewUpdataType = 0;

        public int iNewUpdataType
        {
            get
            {
                return _iNewUpdataType;
            }
            set
            {
                // 设置值

                Set(() => iNewUpdataType, ref _iNewUpdataType, value);
            }
        }

        string _sNewUpdataFilePath = "";

        public string sNewUpdataFilePath
        {
            get
            {
                return _sNewUpdataFilePath;
            }
            set
            {
                // 设置值

                Set(() => sNewUpdataFilePath, ref _sNewUpdataFilePath, value);
            }
        }

        bool _bHaveUpdata = false;

        public bool bHaveUpdata
        {
            get
            {
                return _bHaveUpdata;
            }
            set
            {
                // 设置值

                Set(() => bHaveUpdata, ref _bHaveUpdata, value);
            }
        }

        string _sNewUpdataDesc = "";

        public string sNewUpdataDesc
        {
            get
            {
                return _sNewUpdataDesc;
            }
            set
            {
                // 设置值

                Set(() => sNewUpdataDesc, ref _sNewUpdataDesc, value);
            }
        }

        bool _bUpdataing = false;

        public bool bUpdataing
        {
            get
            {
                return _bUpdataing;
            }
            set
            {
                // 设置值

                Set(() => bUpdataing, ref _bUpdataing, value);
            }
        }

        int _iUpdataType = 0;

        public int iUpdataType
        {
            get
            {
                return _iUpdataType;
            }
            set
            {
                // 设置值

                Set(() => iUpdataType, ref _iUpdataType, value);
            }
        }


        bool _bUpdataingDownFinish = false;

        public bool bUpdataingDownFinish
        {
            get
            {
                return _bUpdataingDownFinish;
            }
            set
            {
                // 设置值

                Set(() => bUpdataingDownFinish, ref _bUpdataingDownFinish, value);
            }
        }

        bool _bShowPopupMenu = false;

        public bool bShowPopupMenu
        {
            get { return _bShowPopupMenu; }
            set { Set(() => bShowPopupMenu, ref _bShowPopupMenu, value); }
        }

        bool _bCurRunDesign = false;

        public bool bCurRunDesign
        {
            get { return _bCurRunDesign; }
            set { Set(() => bCurRunDesign, ref _bCurRunDesign, value); }
        }

        bool _bHavePluginInfo = false;

        public bool bHavePluginInfo
        {
            get { return _bHavePluginInfo; }
            set { Set(() => bHavePluginInfo, ref _bHavePluginInfo, value); }
        }

        private void OnGetUpdateInfo(UpdataInfo up)
        {
            // Copies the update details from the server reply into bindable properties.
            iUpdataType = up.type;
            sNewVersion = up.version;
            sNewUpdataDesc = up.desc;
            sNewUpdataUrl = up.url;
            sNewUpdataMd5 = up.md5;
            iNewUpdataType = up.type;
            // Literal backslash-n pairs in the description become real line breaks for display.
            sNewUpdataDesc = sNewUpdataDesc.Replace("\\n", "\n");
            // For types other than 0, the last path part of the version string names
            // update_<part>.exe in the app-data Updata folder; for example, version "2.0.1" gives
            // update_2.0.1.exe.
            if (iUpdataType != 0)
            {
                // Only the version's last path part names the file, so it stays in the Updata folder.
                sNewUpdataFilePath = AssistTools.Instance.GetAppdataPath("WelmeVan\\Updata\\update_" + Path.GetFileName(sNewVersion) + ".exe");
                // When that file is not there yet, the whole Updata folder is removed, clearing
                // files from earlier updates. StartDownloaUpdata creates the folder again.
                if (!File.Exists(sNewUpdataFilePath))
                {
                    string sUpdataDir = System.IO.Path.GetDirectoryName(sNewUpdataFilePath);
                    if (Directory.Exists(sUpdataDir))
                    {
                        Directory.Delete(sUpdataDir, true);
                    }
                }
            }
        }

        void CheckUpdata()
        {
            string updataServerUrl = "https://updates.example/updataV1.json";
            // The check runs on a worker task so startup is not held up; any failure is logged.
            Task.Run(() =>
            {
                try
                {
                    string httpResult = "";
                    // The timeout argument is 100, and an empty reply counts as failure.
                    LibCurlService.Instance.HttpGet(updataServerUrl, 100, out httpResult);
                    if (string.IsNullOrEmpty(httpResult))
                    {
                        LogHelper.LogError("获取更新信息失败");
                        return;
                    }

                    UpdataInfo upInfo = JsonSerializer.Deserialize<UpdataInfo>(httpResult);

                    // Only a strictly higher GetVersion number counts as an update. An equal or
                    // older version returns here before any details are stored.
                    fNewVersion = GetVersion(upInfo.version);
                    if (fNewVersion > fVersion)
                    {
                        bHaveUpdata = true;
                    }
                    else
                    {
                        bHaveUpdata = false;
                        return;
                    }

                    iUpdataType = upInfo.type;
                    // Types 0 and 1 only store the details, type 2 stores them and starts the
                    // download at once, and type 99 ends the process. Any other type stores only
                    // iUpdataType.
                    switch (upInfo.type)
                    {
                        case 0:
                        case 1:
                            OnGetUpdateInfo(upInfo);
                            break;
                        case 2:
                            OnGetUpdateInfo(upInfo);
                            StartDownloaUpdata();
                            break;
                        case 99:
                            System.Environment.Exit(0);
                            break;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.Message);
                }


            });
        }

        long _iDownMax = 0;

        public long iDownMax
        {
            get
            {
                return _iDownMax;
            }
            set
            {
                // 设置值

                Set(() => iDownMax, ref _iDownMax, value);
            }
        }

        long _iDownCur = 0;

        public long iDownCur
        {
            get
            {
                return _iDownCur;
            }
            set
            {
                // 设置值

                Set(() => iDownCur, ref _iDownCur, value);
                // Progress percentage from bytes read; for example, 512 of 2048 gives 512 * 100 /
                // 2048 = 25. iDownMax must be set first, and while it is 0 or negative the
                // percentage stays 0.
                iDownCurProcess = iDownMax > 0 ? (int)(value * 100 / iDownMax) : 0;
            }
        }


        int _iDownCurProcess = 0;

        public int iDownCurProcess
        {
            get
            {
                return _iDownCurProcess;
            }
            set
            {
                // 设置值

                Set(() => iDownCurProcess, ref _iDownCurProcess, value);
            }
        }

        /// <summary>
        /// Downloads the update to sNewUpdataFilePath from sNewUpdataUrl and runs it once its MD5
        /// matches sNewUpdataMd5. bUpdataing guards against a second start while one is running,
        /// and every failure path clears it again and shows a message on the UI thread.
        /// </summary>
        void StartDownloaUpdata()
        {
            try
            {
                if (bUpdataing)
                {
                    return;
                }

                bUpdataing = true;
                bUpdataingDownFinish = false;
                // A background thread does the setup and the request so the caller is not blocked;
                // IsBackground lets the process exit without waiting for it.
                new Thread((obj) =>
                {
                    try
                    {
                        string sUpdataDir = System.IO.Path.GetDirectoryName(sNewUpdataFilePath);
                        if (!Directory.Exists(sUpdataDir))
                        {
                            Directory.CreateDirectory(sUpdataDir);
                        }

                        // An earlier download that already matches the expected MD5 is run
                        // straight away; a file that does not match is deleted and fetched again.
                        if (File.Exists(sNewUpdataFilePath))
                        {
                            string sFileMd5 = AssistTools.Instance.GetFileMd5(sNewUpdataFilePath);
                            if (sFileMd5 == sNewUpdataMd5)
                            {
                                bUpdataing = false;
                                bUpdataingDownFinish = true;

                                RunUpdataExe();


                                return;
                            }
                            File.Delete(sNewUpdataFilePath);
                        }

                        string referUrl = "";
                        int iPos = sNewUpdataUrl.IndexOf("/", 8);
                        if (iPos != -1)
                        {
                            referUrl = sNewUpdataUrl.Substring(0, iPos);
                        }
                        else
                        {
                            referUrl = sNewUpdataUrl;
                        }

                        // The update is an executable: it is only taken over an encrypted connection.
                        if (!sNewUpdataUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                        {
                            throw new WebException("更新地址不是 https: " + sNewUpdataUrl);
                        }

                        // HttpWebRequest's Timeout of 500 ms applies to getting the response; the
                        // body is read afterwards under the separate read timeout.
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sNewUpdataUrl);
                        request.Method = "Get";
                        request.Timeout = 500;
                        request.ContentType = "application/x-www-form-urlencoded";
                        request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                        request.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.2; zh-CN; rv:1.9.2.8) Gecko/20100722 Firefox/3.6.8";
                        request.Referer = referUrl;
                        System.Net.WebResponse response = request.GetResponse();
                        // ContentLength is stored before reading starts so iDownCur can compute a
                        // percentage; it is -1 when the server sends no length.
                        iDownMax = response.ContentLength;

                        // The body is read on a thread-pool thread in 1024-byte chunks, updating
                        // iDownCur after each chunk.
                        ThreadPool.QueueUserWorkItem(
                            new WaitCallback(delegate
                            {
                                try
                                {

                                    // The response and the file are closed even when the read or the
                                    // write fails, so the file is not left locked.
                                    using (response)
                                    using (Stream stream_response = response.GetResponseStream())
                                    using (Stream stream_save = new FileStream(sNewUpdataFilePath, FileMode.Create))
                                    {
                                        var buffer = new byte[1024];
                                        long total_byte_read = 0;
                                        int cur_byte_read = stream_response.Read(buffer, 0, buffer.Length);
                                        while (cur_byte_read > 0)
                                        {
                                            stream_save.Write(buffer, 0, cur_byte_read);
                                            total_byte_read += cur_byte_read;
                                            iDownCur = total_byte_read;
                                            cur_byte_read = stream_response.Read(buffer, 0, buffer.Length);
                                        }
                                    }

                                    // The MD5 is computed after the using block has closed the
                                    // file, so the whole download is on disk when it is hashed.
                                    string sFileMd5 = AssistTools.Instance.GetFileMd5(sNewUpdataFilePath);
                                    if (sFileMd5 == sNewUpdataMd5)
                                    {
                                        bUpdataing = false;
                                        bUpdataingDownFinish = true;

                                        RunUpdataExe();
                                        return;
                                    }
                                    else
                                    {
                                        bUpdataing = false;
                                        bUpdataingDownFinish = false;
                                        // The message box goes through the dispatcher because this
                                        // code runs off the UI thread.
                                        Application.Current.Dispatcher.InvokeAsync(() =>
                                        {
                                            MessageBox.Show("下载更新失败.");

                                        });
                                    }
                                }
                                catch (Exception e)
                                {
                                    LogHelper.LogError(e.Message);
                                    bUpdataing = false;
                                    bUpdataingDownFinish = false;
                                    Application.Current.Dispatcher.InvokeAsync(() =>
                                    {
                                        MessageBox.Show("下载更新失败.");
                                    });
                                }
                            }), null
                        );
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                        bUpdataing = false;
                        bUpdataingDownFinish = false;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            MessageBox.Show("下载更新失败.");
                        });
                    }
                }) { IsBackground = true }.Start();
            }
            catch (Exception)
            {
                bUpdataing = false;
                bUpdataingDownFinish = false;
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    MessageBox.Show("下载更新失败.");
                });
            }
        }

        public void RunUpdataExe()
        {
            // Everything runs on the UI thread. The message box waits for the user; then all lists
            // are saved, effects with bMultiprocess false are stopped, the desktop message and
            // refresh are done as in CloseAndClean, the update file is started through the shell
            // with "-U", and the process ends.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                MessageBox.Show("即将退出进程并更新");

                MainSettingMgr.Instance.SaveConfig();
                MainSettingMgr.Instance.SaveEffectInfo(vLocalPackageList);
                MainSettingMgr.Instance.SavePluginInfo(vLocalPluginList);
                MainSettingMgr.Instance.SaveLocalVideoList(vLocalVideoList);
                MainSettingMgr.Instance.SaveLocalWebList(vLocalWebList);
                MainSettingMgr.Instance.SaveDesignInfo(vLocalDesignList);


                // 关闭正在运行的特效
                foreach (var item in vDictMonitorEffect)
                {
                    if (item.Value.bMultiprocess == false)
                        item.Value.StopEffect();

                }
                int iTemp = 0;
                Win32.SendMessageTimeout(DesktopWindowManger.Instance.ProgmanHandle, 0x052C, 1, 0, 0, 1000, ref iTemp);
                Thread.Sleep(1000);

                AssistTools.Instance.RefreshDesktop();
                System.Diagnostics.Process.Start(new ProcessStartInfo() { FileName = sNewUpdataFilePath, Arguments = "-U", UseShellExecute = true });
                Environment.Exit(0);
            });
        }


        public void RefreshDesign(RefreshDesignProtocol refreshDesign)
        {
            try
            {
                // Replaces one design entry after its files change. The old entry with the same
                // lower-case path is removed, and a new one is built from refreshDesign if the
                // file still exists and its effect package is registered, so a deleted design file
                // simply drops the entry.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    string key = refreshDesign.strPath.ToLower();
                    if (vExitsDesignPath.ContainsKey(key))
                    {
                        foreach (var item in vLocalDesignList)
                        {
                            if (item.designPath == key)
                            {
                                vLocalDesignList.Remove(item);
                                vExitsDesignPath.Remove(item.designPath);
                                break;
                            }
                        }
                    }



                    // Config and thumbnail paths are built beside the design file, using the
                    // folder of the lower-cased key.
                    string sDesignDir = System.IO.Path.GetDirectoryName(key);
                    if (File.Exists(key))
                    {
                        if (vExitsPackageList.ContainsKey(refreshDesign.sEffectName))
                        {
                            LocalDesignItem item = new LocalDesignItem();
                            item.iId = iDesignId++;
                            item.designPath = key;
                            item.author = refreshDesign.author;
                            item.authorEmail = refreshDesign.email;
                            item.sName = refreshDesign.sName;
                            item.sDesc = refreshDesign.sDesc;
                            item.sConfigPath = sDesignDir + @"\" + refreshDesign.sConfigFile;
                            item.sConfigPath = item.sConfigPath.ToLower();
                            item.sEffectName = refreshDesign.sEffectName;
                            item.sModelParh = vExitsPackageList[refreshDesign.sEffectName].GetPackageDllPath().ToLower();
                            item.lCreateTime = refreshDesign.lCreatTime;
                            item.sThumbFile = sDesignDir + @"\" + refreshDesign.sThumbFile;
                            item.sDesignRatio = refreshDesign.sDesignRatio;
                            vLocalDesignList.Add(item);
                            vExitsDesignPath.Add(item.designPath, item);
                        }
                    }


                });
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        public void Reset()
        {
            // Re-detects monitors and rebuilds every monitor's setting while keeping which
            // monitors were running. First the start flags are remembered and running effects
            // stopped; then monitors and desktop data are refreshed, servers of monitors with
            // bMultiprocess false are stopped, and LoadMonitor rebuilds the defaults; finally the
            // saved settings are applied with the remembered start flags.
            MainSettingMgr.Instance.SaveConfig();

            // Start flags keyed by monitor index, taken before anything is stopped. For example,
            // {0: true, 1: false} means only monitor 0 is restarted later.
            Dictionary<int, bool> vRecoverDatas = new Dictionary<int, bool>();
            foreach (var item in vDictMonitorEffect)
            {
                vRecoverDatas[item.Value.iMonitorIndex] = item.Value.bStartEffect;
                if (item.Value.bStartEffect)
                {
                    item.Value.bStartEffect = false;
                    item.Value?.StopEffect();
                }

            }

            MonitorToolFunction.Instance.RefreshMonitor();
            DesktopWindowManger.Instance.InitData(true);

            // 关闭正在运行的特效
            foreach (var item in vDictMonitorEffect)
            {
                if (item.Value.bMultiprocess == false)
                    item.Value.StopServer();
            }

            vMonitorList.Clear();
            // Both are cleared so LoadMonitor can rebuild them from the newly counted monitors.
            vDictMonitorEffect.Clear();

            LoadMonitor();

            List<MonitorEffectInfo> vEffectList = MainSettingMgr.Instance.GetMonitorEffectList();
            try
            {
                if (vEffectList != null)
                {
                    foreach (MonitorEffectInfo effectInfo in vEffectList)
                    {
                        if (vDictMonitorEffect.ContainsKey(effectInfo.iMonitorIndex))
                        {
                            // A saved setting takes its running flag from before the reset rather
                            // than from the settings file; a monitor that did not exist before
                            // keeps the saved flag.
                            if (vRecoverDatas.ContainsKey(effectInfo.iMonitorIndex))
                            {
                                effectInfo.bStartEffect = vRecoverDatas[effectInfo.iMonitorIndex];
                            }
                            vDictMonitorEffect[effectInfo.iMonitorIndex] = effectInfo;
                            UpdataMoitor(effectInfo);

                            if (effectInfo.bStartAutoSwitch)
                            {
                                effectInfo.StartAutoSwitch();
                            }
                        }
                    }

                    if (vDictMonitorEffect != null)
                    {
                        // bInit is true so the entries just applied are not overwritten by the
                        // previous current setting.
                        SelectMoitorByName(vMonitorList[0].sMonitorName, true);
                    }
                }
                else
                {
                    // With nothing saved, the first monitor's default setting becomes current and
                    // the plugin flags are re-read.
                    curMonitorEffectSetting = vDictMonitorEffect[0];
                    RefreshPluginPower();
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }
    }
}
