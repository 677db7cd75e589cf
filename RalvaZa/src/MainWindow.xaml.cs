/*
 * Hosts a loaded effect plugin's view in a WPF window and, outside debug mode, re-parents that
 * window under the desktop's Progman or WorkerW window so it draws as the wallpaper.
 * Window_Initialized drives setup: it loads the effect DLL, sends it an "init" command, switches
 * to wallpaper or tool-window mode, then starts the effect. Every command reaches the effect as a
 * dictionary carrying "guid" and "command", passed to its static notify method on the UI
 * dispatcher. A dispatcher timer samples three screen points and stops the effect while a
 * full-screen window covers any of them, restarting it otherwise. Extra plugins are loaded,
 * started and stopped by key through MainVM's base plugin.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using LANVENIXToolFuction;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Application = System.Windows.Application;
using Rect = System.Windows.Rect;

namespace RalvaZa
{
    public partial class MainWindow : EffectWindow
    {
        /// <summary>
        /// Effect loaded by LoadEffectPath; its reflected methods create the view and receive every
        /// command dictionary.
        /// </summary>
        private EffectPlugItem _pluginItem;
        public int _iMonitorIndex;

        private string _lastEffectPath = "";
        public string _guid = "";
        /// <summary>
        /// Three screen sample points (near top-left, centre, near bottom-right of the work area)
        /// set in SetWindowToWallpaper and tested for full-screen windows.
        /// </summary>
        public System.Drawing.Point[] _curScreenPoint = new System.Drawing.Point[3];

        private System.Windows.Threading.DispatcherTimer _dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Raises OnTimer every 1000 ms once started; the handler marshals its work onto the UI
        /// dispatcher.
        /// </summary>
        private System.Timers.Timer _timer = new System.Timers.Timer(1000);

        /// <summary>
        /// Number of timer ticks skipped before full-screen checks begin; shared by OnTimer and
        /// dispatcherTimer_Tick through _iDelayCount.
        /// </summary>
        public const int _iDelayCheck = 20;
        public int _iDelayCount;
        /// <summary>
        /// Scale factor relative to 96 DPI, so 1.0 means 96 DPI and 1.5 means 144 DPI.
        /// </summary>
        double _monitorDpi = 1.0;
        public int _curIndex;
        /// <summary>
        /// True after a "start" notice and false after a "stop" notice, so Start and Stop notify
        /// the effect only on a change.
        /// </summary>
        bool _bStart;
        private NotifyIcon _notifyIcon;
        /// <summary>
        /// True while the window is parented to the desktop; SetWindowToWallpaper and SetWindowTool
        /// use it to skip a switch already made.
        /// </summary>
        private bool _lastWallpaper;

        public MainWindow()
        {
            InitializeComponent();

            // DPI is read first so Init can send it to the effect; the timer is only configured
            // here and started by SetWindowToWallpaper.
            GetMonitorDpi();
            _curIndex = MonitorToolFunction.Instance.GetMonitorIndex(MainVM.Instance.MonitorHwnd);
            _dispatcherTimer.Interval = TimeSpan.FromMilliseconds(800.0);
            _dispatcherTimer.Tick += dispatcherTimer_Tick;
            plugin.InitializeFinishEvent += OnPluginInitFinish;
            Closed += MainWindow_Closed;
        }

        /// <summary>
        /// Ending the process here also ends every other window and timer; the desktop is refreshed
        /// only when the window was acting as the wallpaper.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            if (_lastWallpaper)
            {
                AssistTools.Instance.RefreshDesktop();
            }
            Environment.Exit(0);
        }


        /// <summary>
        /// Same delay-then-check logic as dispatcherTimer_Tick, but run from a thread-pool timer,
        /// hence the InvokeAsync onto the UI thread.
        /// </summary>
        public void OnTimer(Object source, System.Timers.ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if(_iDelayCount < _iDelayCheck)
                {
                    _iDelayCount++;
                    return;
                }
                if (MonitorToolFunction.Instance.IsFullWindowByPoint(_curScreenPoint[0]) ||
                    MonitorToolFunction.Instance.IsFullWindowByPoint(_curScreenPoint[1]) ||
                    MonitorToolFunction.Instance.IsFullWindowByPoint(_curScreenPoint[2]))
                {
                    Stop();
                }
                else
                {
                    Start();
                }
            }
            );
        }

        /// <summary>
        /// Re-hides the WorkerW window on Win7 on each timer tick; if the stored handle is no
        /// longer a window, the desktop handles are re-read and the new WorkerW hidden.
        /// </summary>
        public void Win7Reset()
        {
            LogHelper.LogError($"test0 {_dispatcherTimer.Interval.Milliseconds}");
            LogHelper.LogError($"b:{MainVM.Instance.WorkWHwnd}");
            // IsWindow is compared with 1 because the wrapper returns an int rather than a bool.
            if (Win32.IsWindow(MainVM.Instance.WorkWHwnd) == 1)
            {
                if (Win32.IsWindowVisible(MainVM.Instance.WorkWHwnd))
                {
                    Win32.ShowWindow(MainVM.Instance.WorkWHwnd, (int)Win32.WindowShowStyle.Hide);
                    Win32.ShowWindowAsync(MainVM.Instance.WorkWHwnd, (int)Win32.WindowShowStyle.Hide);
                    // The flags keep the hide from moving, resizing, reordering or activating the
                    // window.
                    Win32.SetWindowPos(MainVM.Instance.WorkWHwnd, IntPtr.Zero, 0, 0, 0, 0, (int)(Win32.SetWindowPosFlags.SWP_HIDEWINDOW | Win32.SetWindowPosFlags.SWP_NOACTIVATE | Win32.SetWindowPosFlags.SWP_NOZORDER | Win32.SetWindowPosFlags.SWP_NOMOVE | Win32.SetWindowPosFlags.SWP_NOSIZE));
                }
            }
            else
            {
                LogHelper.LogError("Win7Reset WorkWHwnd Reset");
                // Passing true makes DesktopWindowManger re-read the desktop handles, which are
                // then copied into MainVM for every later lookup.
                DesktopWindowManger.Instance.InitData(true);
                MainVM.Instance.WorkWHwnd = DesktopWindowManger.Instance.WorkerwHandle;
                MainVM.Instance.ProgmanHwnd = DesktopWindowManger.Instance.ProgmanHandle;
                LogHelper.LogError($"a:{MainVM.Instance.ProgmanHwnd} b:{MainVM.Instance.WorkWHwnd}");
                AssistTools.Instance.RefreshDesktop();
                Win32.ShowWindow(MainVM.Instance.WorkWHwnd, (int)Win32.WindowShowStyle.Hide);
                Win32.ShowWindowAsync(MainVM.Instance.WorkWHwnd, (int)Win32.WindowShowStyle.Hide);
                Win32.SetWindowPos(MainVM.Instance.WorkWHwnd, IntPtr.Zero, 0, 0, 0, 0, (int)Win32.SetWindowPosFlags.SWP_HIDEWINDOW);
                // 1 is SW_SHOWNORMAL, so Progman is shown again after the WorkerW handle is
                // replaced.
                Win32.ShowWindow(MainVM.Instance.ProgmanHwnd, 1);
            }
        }


        /// <summary>
        /// Placement-based variant of Win7Reset that also adjusts how often the dispatcher timer
        /// fires.
        /// </summary>
        public void Win7ResetByPlacement()
        {
            LogHelper.LogError($"test0 {_dispatcherTimer.Interval.Milliseconds}");
            LogHelper.LogError($"b:{MainVM.Instance.WorkWHwnd}");
            Win32.WINDOWPLACEMENT wp = new Win32.WINDOWPLACEMENT();
            // GetWindowPlacement needs the structure's length set before the call.
            wp.Length = Marshal.SizeOf(wp);
            int iret = Win32.GetWindowPlacement(MainVM.Instance.WorkWHwnd, ref wp);
            if (iret == 1)
            {
                LogHelper.LogError($"wp.showCmd: {wp.showCmd} wp.flag:{wp.flags}");
                // The window is forced hidden only when its stored placement says it is not
                // already hidden.
                if (wp.showCmd != (int)Win32.WindowShowStyle.Hide)
                {
                    LogHelper.LogError($"test2:  {MainVM.Instance.WorkWHwnd}");
                    wp.showCmd = (int)Win32.WindowShowStyle.Hide; //SW_HIDE
                    Win32.SetWindowPlacement(MainVM.Instance.WorkWHwnd, ref wp);
                    Win32.ShowWindow(MainVM.Instance.WorkWHwnd, (int)Win32.WindowShowStyle.Hide);
                    Win32.ShowWindow(MainVM.Instance.WorkWHwnd, (int)Win32.WindowShowStyle.Hide);
                    Win32.SetWindowPos(MainVM.Instance.WorkWHwnd, IntPtr.Zero, 0, 0, 0, 0, (int)(Win32.SetWindowPosFlags.SWP_HIDEWINDOW | Win32.SetWindowPosFlags.SWP_NOACTIVATE | Win32.SetWindowPosFlags.SWP_NOZORDER | Win32.SetWindowPosFlags.SWP_NOMOVE | Win32.SetWindowPosFlags.SWP_NOSIZE));
                    Show();
                }
                else
                {
                    LogHelper.LogError($"test1 {MainVM.Instance.WorkWHwnd} ");
                    // Once the WorkerW reports hidden, the interval returns to the constructor's
                    // 800 ms.
                    _dispatcherTimer.Interval = TimeSpan.FromMilliseconds(800.0);
                }
            }
            else
            {
                LogHelper.LogError("test3 reset");
                DesktopWindowManger.Instance.InitData(true);
                MainVM.Instance.WorkWHwnd = DesktopWindowManger.Instance.WorkerwHandle;
                MainVM.Instance.ProgmanHwnd = DesktopWindowManger.Instance.ProgmanHandle;
                LogHelper.LogError($"a:{MainVM.Instance.ProgmanHwnd} b:{MainVM.Instance.WorkWHwnd}");

                // After re-reading the handles, WorkerW is shown at 1x1 and then hidden twice, and
                // the interval drops to 100 ms, so later ticks come eight times as often until the
                // branch above restores 800 ms.
                Win32.SetWindowPos(MainVM.Instance.WorkWHwnd, IntPtr.Zero, 0, 0, 1, 1, (int)(Win32.SetWindowPosFlags.SWP_NOACTIVATE | Win32.SetWindowPosFlags.SWP_NOMOVE | Win32.SetWindowPosFlags.SWP_NOZORDER | Win32.SetWindowPosFlags.SWP_SHOWWINDOW));
                Win32.ShowWindow(MainVM.Instance.WorkWHwnd, (int)Win32.WindowShowStyle.Hide);

                Win32.SetWindowPos(MainVM.Instance.WorkWHwnd, IntPtr.Zero, 0, 0, 0, 0, (int)Win32.SetWindowPosFlags.SWP_HIDEWINDOW);
                _dispatcherTimer.Interval = TimeSpan.FromMilliseconds(100.0);
            }
        }

        /// <summary>
        /// With the 800 ms interval, ticks 1 to 20 only raise _iDelayCount to 20, so the first
        /// full-screen check runs on tick 21, about 16.8 seconds after the timer starts.
        /// </summary>
        public void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (_iDelayCount < _iDelayCheck)
            {
                _iDelayCount++;
                return;
            }
            if (AssistTools.Instance.IsWin7())
            {
                Win7Reset();
            }
            // Any one covered sample point is enough to stop the effect; Start and Stop do nothing
            // when the state is unchanged, so calling them every tick only notifies on changes.
            if (MonitorToolFunction.Instance.IsFullWindowByPoint(_curScreenPoint[0]) ||
              MonitorToolFunction.Instance.IsFullWindowByPoint(_curScreenPoint[1]) ||
              MonitorToolFunction.Instance.IsFullWindowByPoint(_curScreenPoint[2]))
            {
                Stop();
            }
            else
            {
                Start();
            }
        }

        public void Window_Initialized(object sender, EventArgs e)
        {
            _guid = MainVM.Instance.Guid;
            _iMonitorIndex = MainVM.Instance.MonitorIndex;
            MainVM.Instance.MainWindow = this;
            _lastEffectPath = MainVM.Instance.DllPath;
            // An empty DLL path from MainVM falls back to the default effect module in the working
            // directory.
            if (MainVM.Instance.DllPath == "")
            {
                _lastEffectPath = "defaulteffectmodule.dll";
            }
            
            // If the effect fails to load, none of init, wallpaper placement or start runs, but
            // the tray icon is still created.
            if (LoadEffectPath(_lastEffectPath))
            {
                Init();
                if (!MainVM.Instance.DebugMode)
                {
                    SetWindowToWallpaper();
                }
                else
                { 
                    // Setting this first lets SetWindowTool pass its guard and switch to a normal
                    // 1024x768 window.
                    _lastWallpaper = true;
                    SetWindowTool();
                } 
                Start();
            }
            CreateTrayIcon();
        }

        /// <summary>
        /// Sends "init" with the startup command infos and the DPI scale, then passes the same
        /// scale to the plugin host control.
        /// </summary>
        public void Init()
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Dictionary<string, object> d = new Dictionary<string, object>();
                d.Add("guid", _guid);
                d.Add("command", "init");
                d.Add("infos", MainVM.Instance.Command);
                // Invariant culture keeps the decimal point fixed, so a scale of 1.5 is sent as
                // "1.5" in every locale.
                d.Add("dpi", _monitorDpi.ToString(System.Globalization.CultureInfo.InvariantCulture));
                _pluginItem?.notifyMethod?.Invoke(null,new object[]{d} );
                plugin.SetWindowDpi(_monitorDpi);
            });
        }

        /// <summary>
        /// The flag is flipped inside the dispatcher callback, so several queued Start calls send
        /// only one "start" notice.
        /// </summary>
        public override void Start()
        {
            Application.Current.Dispatcher.InvokeAsync(() => {
                
                if(!_bStart)
                {
                    _bStart = !_bStart;
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    d.Add("guid", _guid);
                    d.Add("command", "start");
                    _pluginItem?.notifyMethod?.Invoke(null, new object[] { d });
                    LogHelper.LogInfo($"Notice Start: bstart={_bStart}");
                    // The base plugin host is started alongside the effect so extra plugins follow
                    // the same run state.
                    MainVM.Instance.BasePlugin?.Start();
                }
            });
        }

        /// <summary>
        /// Mirror of Start: sends "stop" and stops the base plugin only when the effect is
        /// currently running.
        /// </summary>
        public override void Stop()
        {
            Application.Current.Dispatcher.InvokeAsync(() => {
                if (_bStart)
                {
                    _bStart = !_bStart; 
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    d.Add("guid", _guid);
                    d.Add("command", "stop");
                    _pluginItem?.notifyMethod?.Invoke(null, new object[] { d });
                    LogHelper.LogInfo($"Notice Stop: bstart={ _bStart}");
                    MainVM.Instance.BasePlugin?.Stop();
                }


            });
        }

        /// <summary>
        /// Forwards the new path and the reserved integer unchanged to the effect; no run state is
        /// changed here.
        /// </summary>
        public override void SwitchEffect(string strPath,int iReserve)
        {
            Application.Current.Dispatcher.InvokeAsync(() => {
                Dictionary<string, object> d = new Dictionary<string, object>();
                d.Add("guid", _guid);
                d.Add("command", "switch");
                d.Add("path", strPath);
                d.Add("reserve", iReserve);
                _pluginItem?.notifyMethod?.Invoke(null, new object[] { d });
                LogHelper.LogInfo("Notice swtich: path=" + strPath);
            });
        }

        public override void ShowConfig()
        {
            Application.Current.Dispatcher.InvokeAsync(() => {
                Dictionary<string, object> d = new Dictionary<string, object>();
                d.Add("guid", _guid);
                d.Add("command", "config");
                _pluginItem?.notifyMethod?.Invoke(null, new object[] { d });
            });

        }

        public override void ShowDesign()
        {
            Application.Current.Dispatcher.InvokeAsync(() => {
                Dictionary<string, object> d = new Dictionary<string, object>();
                d.Add("guid", _guid);
                d.Add("command", "design");
                _pluginItem?.notifyMethod?.Invoke(null, new object[] { d });
            });

        }

        /// <summary>
        /// Loads the effect DLL and asks it to build its view from the guid, monitor index and full
        /// DLL path; it returns false when loading fails or the result is not a FrameworkElement.
        /// </summary>
        private Boolean LoadEffectPath(string dllPath)
        {

            _pluginItem = EffectPluginMgr.Instance.LoadEffect(dllPath);
            if (_pluginItem == null)
                return false;
            // The pattern match also catches a null result or a missing create method, so only a
            // real FrameworkElement is added to Main.
            if (!(_pluginItem?.createViewMethod?.Invoke(null, new object[] { _guid, _iMonitorIndex, System.IO.Path.GetFullPath(dllPath) }) is FrameworkElement ctrl))
            {
                return false;
            }
            Main.Children.Add(ctrl);
            return true;
        }


        /// <summary>
        /// On systems other than Win7 it asks the monitor for its effective DPI and divides by 96,
        /// so 144 gives 1.5; a non-zero HRESULT or an exception falls back to the window's visual
        /// DPI.
        /// </summary>
        public double GetMonitorDpi()
        {
            uint ix = 96;
            uint iy = 96;
            if(!AssistTools.Instance.IsWin7())
            {
                try
                {
                    if (Win32.GetDpiForMonitor(MainVM.Instance.MonitorHwnd,Win32.DpiType.EFFECTIVE,out ix,out iy).ToInt32()  == 0)
                    {
                        _monitorDpi = (ix * 1.0) / 96;
                        return _monitorDpi;
                    }
                }
                catch
                {
                }
                _monitorDpi = AssistTools.Instance.GetDpiFromVisual(this);
            }
            else
            {
                _monitorDpi = AssistTools.Instance.GetDpiFromVisual(this);
            }
            return _monitorDpi;
        }
        /// <summary>
        /// Makes the window a borderless, non-activating child of the desktop window covering
        /// MainVM.WorkRect, then shows it and starts the full-screen check timer.
        /// </summary>
        public void SetWindowToWallpaper()
        {
            try
            {
                if (_lastWallpaper == true)
                {
                    return;
                }
                // Without a WorkerW handle nothing is changed and _lastWallpaper stays false, so a
                // later call can try again.
                if (MainVM.Instance.WorkWHwnd == IntPtr.Zero)
                {
                    LogHelper.LogError("WorkerwHandle is Null");
                    return;
                }
                _lastWallpaper = true;
                WindowStyle = WindowStyle.None;
                ResizeMode = ResizeMode.NoResize;
                ShowInTaskbar = false;

                IntPtr windowHandle = new WindowInteropHelper(this).EnsureHandle();
                IntPtr workWHandle = MainVM.Instance.WorkWHwnd;
                IntPtr progmanHandle = MainVM.Instance.ProgmanHwnd;
                IntPtr realParentHandle = IntPtr.Zero;
                if (AssistTools.Instance.IsWin7())
                {
                    realParentHandle = progmanHandle;
                }
                else
                {
                    realParentHandle = workWHandle;
                }

                Rect workRect = MainVM.Instance.WorkRect;
                System.Drawing.Point point = new System.Drawing.Point((int)workRect.Left, (int)workRect.Top);
                // A child window is placed in its parent's client coordinates, so the work area's
                // screen corner is converted against the chosen parent.
                Win32.ScreenToClient(realParentHandle, ref point);
                double dpi = AssistTools.Instance.GetDpiFromVisual(this);
                // WorkRect is divided by the visual's DPI scale to get the WPF size. For example,
                // 3840x2160 at scale 2.0 gives 1920x1080. SetWindowPos takes the pixel size.
                int childWidth = (int)(workRect.Width / dpi);
                int childHeight = (int)(workRect.Height / dpi);

                Width = childWidth;
                Height = childHeight;

              
                // For a work area at 0,0 sized 1920x1080 the sample points are (100,100),
                // (960,540) and (1820,980).
                _curScreenPoint[0] = new System.Drawing.Point((int)(workRect.Left + 100), (int)(workRect.Top + 100));
                _curScreenPoint[1] = new System.Drawing.Point((int)(workRect.Left + workRect.Width / 2), (int)(workRect.Top + workRect.Height / 2));
                _curScreenPoint[2] = new System.Drawing.Point((int)(workRect.Left + (workRect.Width - 100)), (int)(workRect.Top + (workRect.Height - 100)));
               
                // On Win7 the window goes under Progman and WorkerW is hidden; otherwise the
                // window itself is hidden before it is parented to WorkerW.
                if (AssistTools.Instance.IsWin7())
                {
                    Win32.SetParent(windowHandle, progmanHandle);
                    Win32.ShowWindow(workWHandle, (int)Win32.WindowShowStyle.Hide);
                }
                else
                {
                    Win32.ShowWindow(windowHandle, (int)Win32.WindowShowStyle.Hide);
                    Win32.SetParent(windowHandle, workWHandle);
                }
                 IntPtr oldWindowLong = Win32.GetWindowLong(windowHandle, (int)Win32.GWL.GWL_EXSTYLE);
                // WS_EX_NOACTIVATE keeps clicks on the wallpaper from activating it.
                Win32.SetWindowLong(windowHandle, (int)Win32.GWL.GWL_EXSTYLE, new IntPtr(oldWindowLong.ToInt32() | (int)Win32.WS_EX.WS_EX_NOACTIVATE));
                // SWP_NOZORDER makes SetWindowPos ignore the HWND_BOTTOM argument, so this call
                // only moves the window and sizes it in pixels.
                Win32.SetWindowPos(windowHandle, (IntPtr)Win32.SpecialWindowHandles.HWND_BOTTOM, point.X, point.Y, (int)workRect.Width, (int)workRect.Height, (int)(Win32.SetWindowPosFlags.SWP_NOACTIVATE | Win32.SetWindowPosFlags.SWP_NOZORDER));
                Show();
                _dispatcherTimer.Start();
                _lastWallpaper = true;
            }
            catch (Exception e)
            {

                LogHelper.LogError(e.ToString());
            }
        }

        /// <summary>
        /// Detaches the window from the desktop parent and shows it as a normal minimisable
        /// 1024x768 window in the taskbar; it does nothing when not in wallpaper mode.
        /// </summary>
        public void SetWindowTool()
        {
            try
            {
                if (_lastWallpaper == false)
                {
                    return;
                }
                WindowStyle = WindowStyle.ThreeDBorderWindow;
                ResizeMode = ResizeMode.CanMinimize;
                IntPtr windowHandle = new WindowInteropHelper(this).EnsureHandle();
                // A zero parent makes the window top-level again.
                Win32.SetParent(windowHandle, IntPtr.Zero);
                Width = 1024;
                Height = 768;

                Win32.ShowWindow(windowHandle, 1);

                _lastWallpaper = false;
                ShowInTaskbar = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// The tray menu exists only in debug mode, and at most once because of the null check.
        /// </summary>
        private void CreateTrayIcon()
        {
            try
            {
                if (!MainVM.Instance.DebugMode)
                {
                    return;
                }
                if (_notifyIcon != null)
                {
                    return;
                }

                var contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
                var bgToolStripMenuItem = new ToolStripMenuItem("设置背景");
                bgToolStripMenuItem.Click += setBackgroundClicked;
                contextMenuStrip.Items.Add(bgToolStripMenuItem);

                var wndToolStripMenuItem = new ToolStripMenuItem("设置窗口");
                wndToolStripMenuItem.Click += setWindowClicked;
                contextMenuStrip.Items.Add(wndToolStripMenuItem);

                var snapShotMenuItem = new ToolStripMenuItem("创建缩略图");
                snapShotMenuItem.Click += snapShotClicked;
                contextMenuStrip.Items.Add(snapShotMenuItem);

                var configToolStripItem = new ToolStripMenuItem("设置");
                configToolStripItem.Click += ShowConfigClicked;
                contextMenuStrip.Items.Add(configToolStripItem);

                var configPluginStripItem = new ToolStripMenuItem("设置插件");
                configPluginStripItem.Click += ShowPluginConfig;
                contextMenuStrip.Items.Add(configPluginStripItem);


                var exitMenuItem = new ToolStripMenuItem("退出");
                exitMenuItem.Click += ExitItemClicked;
                contextMenuStrip.Items.Add(exitMenuItem);
 
                _notifyIcon = new NotifyIcon();
                _notifyIcon.Text = "特效DEMO";
                // The icon is taken from the running executable.
                _notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
                _notifyIcon.Visible = true;
                _notifyIcon.ContextMenuStrip = contextMenuStrip;
                _notifyIcon.MouseClick += NotifyIconClicked;
            }
            catch (System.Exception)
            {
            }
        }

        private void setBackgroundClicked(object sender, EventArgs e)
        {
            SetWindowToWallpaper();
        }

        private void setWindowClicked(object sender, EventArgs e)
        {
            SetWindowClicked();
        }

        /// <summary>
        /// After leaving wallpaper mode the desktop is refreshed so the normal wallpaper is drawn
        /// again.
        /// </summary>
        public void SetWindowClicked()
        {
            try
            {
                SetWindowTool();
                AssistTools.Instance.RefreshDesktop();
            }
            catch
            {

            }
        }

        private void ShowConfigClicked(object sender, EventArgs e)
        {         
            ShowConfig();
        }

        private void ShowPluginConfig(object sender, EventArgs e)
        {
            // Uses the same "debug" key under which OnPluginInitFinish registers the debug plugin.
            MainVM.Instance.BasePlugin.ShowConfig("debug");
        }

        /// <summary>
        /// Starts the snapshot helper from the application folder, passing the current effect path
        /// and the target image path under the roaming AppData folder.
        /// </summary>
        private void snapShotClicked(object sender, EventArgs e)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string tempPath = $"{path}\\WelmeVan\\SnapShot\\shot.jpg";

            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = AppDomain.CurrentDomain.BaseDirectory + "\\RenlevexEffectShot.exe",
                UseShellExecute = false,
                ArgumentList = { _lastEffectPath ?? "", tempPath }
            });
        }

        /// <summary>
        /// Disposing the tray icon before exiting removes it from the notification area right away.
        /// </summary>
        private void ExitItemClicked(object sender,EventArgs e)
        {
            Hide();
            _notifyIcon?.Dispose();
            AssistTools.Instance.RefreshDesktop();
            Environment.Exit(0);
        }

        private void NotifyIconClicked(object sender, MouseEventArgs e)
        {
            Show();
        }

        /// <summary>
        /// In debug mode the plugin given by DebugPluginPath is loaded at once under the key
        /// "debug"; otherwise the client is told loading succeeded and sends plugin loads itself.
        /// </summary>
        private void OnPluginInitFinish(object sender, RoutedEventArgs e)
        {
            if (MainVM.Instance.DebugMode)
            {
                LANVENIXMsg.PluginLoadInfo info = new LANVENIXMsg.PluginLoadInfo()
                {
                    iReserve = 0,
                    sKey = "debug",
                    sPath = MainVM.Instance.DebugPluginPath,
                    sCommand ="",
                    bPowerOn = true,
                };
                LoadPlugininfo(info);
            }
            else
            {
                EffectClient.Instance.ToSendClient(LANVENIXMsg.PrimaryPackType.LoadedSuccend);
            }
            
        }

        /// <summary>
        /// Power-on loads the DLL only when the manager does not already have it, then records the
        /// plugin as running and starts it by key; power-off removes and stops it by key.
        /// </summary>
        public void LoadPlugininfo(LANVENIXMsg.PluginLoadInfo info)
        {
            Application.Current.Dispatcher.InvokeAsync(() => {
                if (info.bPowerOn)
                {
                    if(!EffectPluginMgr.Instance.IsExitsPlugin(info.sPath))
                    {
                        // A failed load returns before the plugin is added to the run list.
                        if (!LoadPlugPath(info.sKey, info.sPath))
                        {
                            return;
                        }
                    }
                    MainVM.Instance.InsertRunPluginList(info.sKey, info);
                    MainVM.Instance.BasePlugin?.Start(info.sKey);
                }
                else
                {
                    MainVM.Instance.RemoveRunPluginList(info.sKey);
                    MainVM.Instance.BasePlugin?.Stop(info.sKey);
                }
            });
        }
       
        public void ShowPluginConfig(LANVENIXMsg.PluginShowConfig cfg)
        {
            Application.Current.Dispatcher.InvokeAsync(() => {
                MainVM.Instance.BasePlugin.ShowConfig(cfg.sKey);
            });
        }

        public void SwitchPluginConfig(LANVENIXMsg.PluginSwitchConfig cfg)
        {
            Application.Current.Dispatcher.InvokeAsync(() => {
                MainVM.Instance.BasePlugin.Switch(cfg.sKey, cfg.sInfo);
            });
        }
       
        /// <summary>
        /// Loads a plugin DLL, creates its view, and registers view and item with the base plugin
        /// under the key, or under the DLL path when the key is null or empty.
        /// </summary>
        private bool LoadPlugPath(string key, string dllPath)
        {
            EffectPlugItem pluginItem = EffectPluginMgr.Instance.LoadEffect(dllPath);
            if(pluginItem == null)
            {
                return false;
            }

            if (!(pluginItem?.createViewMethod?.Invoke(null, new object[] { _guid, _iMonitorIndex, System.IO.Path.GetFullPath(dllPath) }) is FrameworkElement ctrl))
            {
                return false;
            }
            // Without a base plugin the view is created but not registered, and the method still
            // returns true.
            if (MainVM.Instance.BasePlugin != null)
            {
                if(String.IsNullOrEmpty(key))
                {
                    key = dllPath;
                }
                MainVM.Instance.BasePlugin.InsertPlugin(key,ctrl, pluginItem);
            }
            return true;
        }
    }

    /// <summary>
    /// Pairs a plugin's view with its loaded plugin item.
    /// </summary>
    class PluginInfo
    {
        public FrameworkElement ctrl;
        public EffectPlugItem item;
    }
}
