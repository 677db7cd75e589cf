/*
 * Hosts a web page effect inside a WPF control: the page's folder is served to a CefSharp browser
 * through a custom "localfolder" scheme, and the page gets live audio spectrum data, mouse input
 * from a global hook, and its options through calls to a script function. EffectViewImpl keeps one
 * view per guid and routes command dictionaries to it. An "init" command decodes the effect
 * description, picks the page, sets up the engine and browser and points the browser at the page.
 * When the page finishes loading, the audio visualizer is built and every stored option is pushed
 * into the page before the browser is shown. "start" and "stop" toggle visibility and recording,
 * and Loaded and Unloaded attach and detach the hook handlers that turn screen points into browser
 * coordinates.
 */
using CefSharp;
using CefSharp.SchemeHandler;
using CefSharp.Wpf.HwndHost;
using EffectConfigModule;
using EffectConfigModule.Help;
using CydeRel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using WebEffectModule.ViewModel;
using static EffectConfigModule.Help.MouseHook;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Timer = System.Timers.Timer;

namespace WebEffectModule
{
    /// <summary>
    /// EffectView.xaml 的交互逻辑
    /// </summary>
    public partial class EffectView : UserControl
    {
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_LBUTTONDBLCLK = 0x0203;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_RBUTTONDBLCLK = 0x0206;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MBUTTONUP = 0x0208;
        private const int WM_MBUTTONDBLCLK = 0x0209;

        /// <summary>
        /// Handle of the window hosting this control, set in EffectView_Loaded and used as the
        /// target of every ScreenToClient call; until Loaded runs it stays IntPtr.Zero.
        /// </summary>
        public IntPtr _ownHwnd = IntPtr.Zero;
        public int _web2Hwnd;

        /// <summary>
        /// Monitor number given at construction and passed to EffectConfigParseFile together with
        /// the config name.
        /// </summary>
        private int _monitorIndex;

        [DllImport("user32", EntryPoint = "ScreenToClient")]
        public static extern bool ScreenToClient(IntPtr hwnd, ref Point p);

        [DllImport("user32", EntryPoint = "ClientToScreen")]
        public static extern bool ClientToScreen(IntPtr hwnd, ref Point p);

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr PostMessageW(IntPtr hWnd, int Msg, IntPtr wParam, UIntPtr lParam);


        [DllImport("user32", EntryPoint = "PostMessage")]
        public static extern int PostMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        [DllImport("user32", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        private WebEffectModule.ViewModel.EffectViewModel vm;
        private bool _start = false;
        private MouseHookManager _mouseHook = MouseHookManager.Instance;
        /// <summary>
        /// Ratio of device pixels to WPF units, 1.0 at 96 DPI; the hook handlers divide client
        /// pixels by it. It is set by the "init" command.
        /// </summary>
        private double _dpi = 1d;

        /// <summary>
        /// Returns the horizontal scale as a factor of 96 DPI: a TransformToDevice M11 of 1.5 gives
        /// 144 DPI and returns 1.5. With no presentation source, as before the control is shown,
        /// the result is 1.0.
        /// </summary>
        public double GetDpiFromVisual(System.Windows.Media.Visual visual)
        {
            PresentationSource source = PresentationSource.FromVisual(visual);
            double dpiX = 96.0;
            if (source?.CompositionTarget != null)
            {
                dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
            }
            return dpiX / 96.0;
        }
        /// <summary>
        /// Created on the first effect load and added to Back; later effects reuse it by changing
        /// Address. It is null until then, which is why some callers go through Browser?.
        /// </summary>
        private ChromiumWebBrowser _browser = null;
        private ChromiumWebBrowser Browser => _browser;
        private ConfigWindow _configWindow = null;

        private string _dllDictPath = "";

        /// <summary>
        /// Subscribes to its own Loaded and Unloaded and to the view model's RefreshEffect event;
        /// nothing is shown until an "init" or "switch" command supplies an effect.
        /// </summary>
        public EffectView(int monitorIndex, string dllPath)
        {
            InitializeComponent();
            _monitorIndex = monitorIndex;
            this.DataContext = vm = EffectViewModel.Instance;
            vm.dllPath = dllPath;
            vm.dllDictPath = System.IO.Path.GetDirectoryName(dllPath);
            // Page used whenever the requested effect file does not exist, found under
            // Resources\DefaultEffect beside the given DLL.
            vm.sDefaultPath = vm.dllDictPath + @"\Resources\DefaultEffect\ribbon.html";

            this.Loaded += EffectView_Loaded;
            this.Unloaded += EffectView_Unloaded;

            vm.RefreshEffect += EffectView_RefreshEffect;
        }

        /// <summary>
        /// Packs the channels as 0xAARRGGBB, so alpha 255, red 16, green 32, blue 48 gives
        /// 0xFF102030.
        /// </summary>
        public static uint ColorToUInt(System.Drawing.Color color)
        {
            return ((uint)color.A << 24) | (uint)(color.R << 16) | (uint)(color.G << 8) | (uint)(color.B << 0);
        }

        /// <summary>
        /// Both are built again on every finished page load by InitializeAudioVisualizer.
        /// </summary>
        private AudioVisualizer _audioVisual;
        private WebLineSpectrum _lineSpectrum;
        /// <summary>
        /// Holds 128 zeros, matching the bar count; it is sent as the spectrum when no line
        /// spectrum exists yet.
        /// </summary>
        private float[] _gfftBuffer = new float[128];

        /// <summary>
        /// The visualizer calls UpdateSpectrum back with fresh data. The line spectrum reads from
        /// the visualizer and reduces the signal to 128 averaged bars on a logarithmic 20 Hz to 20
        /// kHz axis with square-root scaling.
        /// </summary>
        void InitializeAudioVisualizer()
        {
            _audioVisual = AudioVisualizer.Instance;
            _audioVisual.Initialize(UpdateSpectrum);

            _lineSpectrum = new WebLineSpectrum(128)
            {
                SpectrumProvider = _audioVisual,
                UseAverage = true,
                BarCount = 128,
                BarSpacing = 2,
                IsXLogScale = true,
                ScalingStrategy = ScalingStrategy.Sqrt,
                MaximumFrequency = 20000,
                MinimumFrequency = 20
            };
        }

        /// <summary>
        /// Pushes the current bars to the page as livelyAudioListener([...]). A null result from
        /// the line spectrum sends nothing for that round.
        /// </summary>
        private void UpdateSpectrum()
        {
            try
            {
                var spectrum = _gfftBuffer;
                if (_lineSpectrum != null)
                {
                    spectrum = _lineSpectrum?.livelyGetSystemAudioSpectrum();
                }
                if (spectrum != null)
                {
                    ExecuteScriptAsync("livelyAudioListener", spectrum);
                }
            }
            catch (Exception ex)
            {
                // Shielding is switched on while the message box is open and off once it closes;
                // every catch in this class that shows an error follows the same pattern.
                _mouseHook.SetShieldMouse(true);
                System.Windows.MessageBox.Show(ex.ToString());
                _mouseHook.SetShieldMouse(false);
            }
        }

        private void InitializeCefSettings()
        {
            try
            {
                string srcFile = vm.sLocalPath;
                if (!CefSharp.Cef.IsInitialized)
                {
                    var settings = new CefSharp.Wpf.HwndHost.CefSettings();
                    string localfolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    // The browser cache lives under the user's roaming application data folder.
                    settings.CachePath = Path.Combine(localfolder, "WelmeVan\\webviewCache");
                    settings.CefCommandLineArgs.Add("--disable-gpu-shader-disk-cache");
                    // Lets the page start audio or video playback without a user gesture.
                    settings.CefCommandLineArgs.Add("autoplay-policy", "no-user-gesture-required");

                    settings.BackgroundColor = Cef.ColorSetARGB(255, 0, 0, 0);

                    settings.RegisterScheme(new CefCustomScheme
                    {
                        SchemeName = "localfolder",
                        IsFetchEnabled = true,
                        SchemeHandlerFactory = new FolderSchemeHandlerFactory(
                                                    rootFolder: Path.GetDirectoryName(srcFile),
                                                    hostName: Path.GetFileName(srcFile),
                                                    defaultPage: Path.GetFileName(srcFile))
                    });

                    // Must run before the first ChromiumWebBrowser is created, which happens just
                    // below on the first call.
                    CefSharp.Cef.Initialize(settings);
                }
                else
                {
                    // The engine starts once a process; a later effect's folder is served under
                    // the same scheme from then on.
                    Cef.GetGlobalRequestContext().RegisterSchemeHandlerFactory("localfolder", Path.GetFileName(srcFile),
                        new FolderSchemeHandlerFactory(rootFolder: Path.GetDirectoryName(srcFile), hostName: Path.GetFileName(srcFile), defaultPage: Path.GetFileName(srcFile)));
                }
                // This is the address that RefreshEffect assigns to the browser.
                vm.sEffectPath = "localfolder://" + Path.GetFileName(srcFile);

                // Each view has its own browser, made the first time it shows an effect.
                if (_browser == null)
                {
                    _browser = new CefSharp.Wpf.HwndHost.ChromiumWebBrowser();
                    // Loading state drives the option push and visibility, and console text is
                    // written to the process console.
                    _browser.LoadingStateChanged += Browser_LoadingStateChanged;
                    _browser.ConsoleMessage += Browser_ConsoleMessage;
                    _browser.LoadError += Browser_LoadError;

                    Back.Children.Add(_browser);
                }
            }
            catch (Exception ex)
            {
                _mouseHook.SetShieldMouse(true);
                System.Windows.MessageBox.Show(ex.ToString());
                _mouseHook.SetShieldMouse(false);
            }
        }

        ~EffectView()
        {
            _mouseHook.Stop();
        }

        /// <summary>
        /// Hook points arrive in screen pixels. ScreenToClient makes them relative to the host
        /// window, and dividing by _dpi turns them into WPF units, so client (300, 150) at a scale
        /// of 1.5 becomes (200, 100). Releases outside Back's rendered area are dropped.
        /// </summary>
        private void OnHookMouseUp(object sender, MouseEventArgs e)
        {
            Point point = new Point(e.X, e.Y);
            ScreenToClient(_ownHwnd, ref point);

            point.X = (int)(point.X / _dpi);
            point.Y = (int)(point.Y / _dpi);

            // If Back has zero size, the division gives infinity or NaN; both fail the range test,
            // so nothing is sent.
            double progressX = point.X / Back.RenderSize.Width;
            double progressY = point.Y / Back.RenderSize.Height;
            int x = point.X;
            int y = point.Y;
            if (progressX >= 0.0 && progressX <= 1.0 && progressY >= 0.0 && progressY <= 1.0)
            {
                switch (e.Button)
                {
                    // To tell the browser that the left mouse button was released,
                    // specify MouseButtonType.Left and mouseUp = true.
                    case MouseButtons.Left:
                        {
                            // A move to the same point goes first so the page sees the pointer
                            // where the release happens.
                            var mouseEvent = new MouseEvent(x, y, CefEventFlags.LeftMouseButton);
                            Browser?.GetBrowser().GetHost().SendMouseMoveEvent(mouseEvent, false);
                            Browser?.GetBrowser().GetHost().SendMouseClickEvent(mouseEvent, MouseButtonType.Left, true, e.Clicks);
                        }
                        break;

                    case MouseButtons.Right:
                    case MouseButtons.Middle:
                        {
                            var mouseEvent = new MouseEvent(x, y, CefEventFlags.LeftMouseButton);
                            Browser?.GetBrowser().GetHost().SendMouseMoveEvent(mouseEvent, false);
                            Browser?.GetBrowser().GetHost().SendMouseClickEvent(mouseEvent, MouseButtonType.Left, true, e.Clicks);
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Uses the same conversion and bounds test as OnHookMouseUp, but sends a press (mouseUp
        /// false) with the hook's click count.
        /// </summary>
        private void OnHookMouseDown(object sender, MouseEventArgs e)
        {
            Point point = new Point(e.X, e.Y);
            ScreenToClient(_ownHwnd, ref point);

            point.X = (int)(point.X / _dpi);
            point.Y = (int)(point.Y / _dpi);

            double progressX = point.X / Back.RenderSize.Width;
            double progressY = point.Y / Back.RenderSize.Height;
            int x = point.X;
            int y = point.Y;
            if (progressX >= 0.0 && progressX <= 1.0 && progressY >= 0.0 && progressY <= 1.0)
            {
                switch (e.Button)
                {
                    case MouseButtons.Left:
                        {
                            var mouseEvent = new MouseEvent(x, y, CefEventFlags.LeftMouseButton);
                            Browser?.GetBrowser().GetHost().SendMouseMoveEvent(mouseEvent, false);
                            Browser?.GetBrowser().GetHost().SendMouseClickEvent(mouseEvent, MouseButtonType.Left, false, e.Clicks);
                        }
                        break;

                    case MouseButtons.Right:
                    case MouseButtons.Middle:
                        {
                            var mouseEvent = new MouseEvent(x, y, CefEventFlags.LeftMouseButton);
                            Browser?.GetBrowser().GetHost().SendMouseMoveEvent(mouseEvent, false);
                            Browser?.GetBrowser().GetHost().SendMouseClickEvent(mouseEvent, MouseButtonType.Left, false, e.Clicks);
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Moves are forwarded without the bounds test and with CefEventFlags.None, so no button is
        /// reported as held. Each step is null-checked, so moves that arrive before the browser
        /// exists are dropped.
        /// </summary>
        private void OnHookMouseMove(object sender, MouseEventArgs e)
        {
            Point point = new Point(e.X, e.Y);
            ScreenToClient(_ownHwnd, ref point);

            point.X = (int)(point.X / _dpi);
            point.Y = (int)(point.Y / _dpi);

            Browser?.GetBrowser()?.GetHost()?.SendMouseMoveEvent(new MouseEvent(point.X, point.Y, CefEventFlags.None), false);
        }

        private void EffectView_RefreshEffect(object sender, EventArgs e)
        {
            RefreshEffect();
        }

        /// <summary>
        /// vm.sEffectInfo must hold Base64 of UTF-8 JSON for a LocalWebItem. Decoding and parsing
        /// run on the calling thread, so a malformed value throws to the caller; the rest runs on
        /// the UI dispatcher, where the browser lives.
        /// </summary>
        void RefreshEffect()
        {
            string jsonString = Encoding.UTF8.GetString(Convert.FromBase64String(vm.sEffectInfo));
            vm.WebItem = JsonSerializer.Deserialize<LocalWebItem>(jsonString);
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    // The option file is read only when both its path and the script function name
                    // are given; otherwise vm.effectConfig keeps whatever it held before.
                    if (!string.IsNullOrEmpty(vm.WebItem.EffectConfigPath) && !string.IsNullOrEmpty(vm.WebItem.ConfigFunction))
                    {
                        vm.sEffectFunction = vm.WebItem.ConfigFunction;
                        if (System.IO.File.Exists(vm.WebItem.EffectConfigPath))
                        {
                            string configName = "we_" + vm.WebItem.Title + "_" + vm.WebItem.AppVersion;
                            // Characters not allowed in file names are stripped, so title "A/B"
                            // with version "1.0" gives "we_AB_1.0".
                            configName = Regex.Replace(configName, @"[?\\*|“<>:/]", "");
                            vm.effectConfig = EffectConfigTool.EffectConfigParseFile(vm.WebItem.EffectConfigPath, configName, _monitorIndex);
                        }
                    }
                    if (System.IO.File.Exists(vm.WebItem.EffectPath))
                    {
                        vm.sLocalPath = vm.WebItem.EffectPath;
                    }
                    else
                    {
                        vm.sLocalPath = vm.sDefaultPath;
                    }
                    // Registers the folder and makes sure the browser exists before Address is
                    // set, since Browser is null until then.
                    InitializeCefSettings();

                    Browser.Address = vm.sEffectPath;
                }
                catch (Exception ex)
                {
                    _mouseHook.SetShieldMouse(true);
                    System.Windows.MessageBox.Show(ex.ToString());
                    _mouseHook.SetShieldMouse(false);
                }
            });
        }

        /// <summary>
        /// "init" stores the effect description and scale, then loads; "switch" loads a new
        /// description; "start", "stop" and "exit" toggle display and audio; "config" opens the
        /// option window. Unknown commands are ignored.
        /// </summary>
        internal void NotifyEffect(Dictionary<string, Object> cfg)
        {
            try
            {
                if (cfg == null || cfg.Count == 0)
                {
                    return;
                }
                // A dictionary without "command" throws here and ends up in the message box below.
                switch (cfg["command"].ToString())
                {
                    case "init":
                        {
                            if (cfg.ContainsKey("infos"))
                            {
                                string infos = cfg["infos"].ToString();
                                if (!string.IsNullOrEmpty(infos))
                                {
                                    // An empty infos value keeps the previous description, but
                                    // RefreshEffect still runs and reloads it.
                                    vm.sEffectInfo = infos;
                                }
                            }
                            if (cfg.ContainsKey("dpi"))
                            {
                                // Parsed with invariant culture, so "1.5" means 1.5 on any system;
                                // without a value, the scale is measured from this control.
                                _dpi = double.Parse(cfg["dpi"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                _dpi = GetDpiFromVisual(this);
                            }

                            RefreshEffect();
                        }
                        break;

                    case "start":
                        Start();
                        break;

                    case "stop":
                        Stop();
                        break;

                    case "exit":
                        Stop();
                        break;

                    case "config":
                        ShowConfig();
                        break;

                    case "switch":
                        {
                            if (cfg.ContainsKey("path"))
                            {
                                string path = cfg["path"].ToString();
                                if (!string.IsNullOrEmpty(path))
                                {
                                    // The path value is stored as the effect description, so it
                                    // must be the same Base64 JSON that "init" carries, not a
                                    // plain file path.
                                    vm.sEffectInfo = path;
                                    RefreshEffect();
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                _mouseHook.SetShieldMouse(true);
                System.Windows.MessageBox.Show(ex.ToString());
                _mouseHook.SetShieldMouse(false);
            }
        }

        /// <summary>
        /// Shows a message instead when the effect has no options. Any open option window is closed
        /// and a new one is built around vm.effectConfig, so only one exists at a time.
        /// </summary>
        private void ShowConfig()
        {
            if (vm.effectConfig == null || vm.effectConfig.items.Count == 0)
            {
                _mouseHook.SetShieldMouse(true);
                MessageBox.Show("此特效没设置选项");
                _mouseHook.SetShieldMouse(false);
                return;
            }
            // Closing the old window runs its Closing handler, which re-adds the hook's down and
            // up handlers; they are removed again just below.
            if (_configWindow != null)
            {
                _configWindow.Close();
                _configWindow = null;
            }
            if (_configWindow == null)
            {
                _configWindow = new ConfigWindow();
                _configWindow.actValueChange += OnConfigValueChange;
                _configWindow.SetDataContext(vm.effectConfig);
            }

            // While the window is open, clicks are not forwarded to the page and the shield is on;
            // closing the window restores both.
            _configWindow.Closing += (s, e) =>
            {
                _mouseHook.SetShieldMouse(false);
                _mouseHook.MouseDown += OnHookMouseDown;
                _mouseHook.MouseUp += OnHookMouseUp;
            };
            // Removed before Show so hook presses and releases are no longer forwarded to the
            // page; moves keep flowing.
            _mouseHook.MouseDown -= OnHookMouseDown;
            _mouseHook.MouseUp -= OnHookMouseUp;
            _configWindow.Show();

            _mouseHook.SetShieldMouse(true);
        }

        /// <summary>
        /// Builds one script call with the values as an array, so name "f" with {0.5, 1.25} gives
        /// "f([0.5,1.25]);". The trailing comma is dropped after the loop.
        /// </summary>
        private void ExecuteScriptAsync(string methodName, float[] args)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(methodName);
                sb.Append("([");
                for (int i = 0; i < args.Length; i++)
                {
                    // Script numbers always take a dot, whatever the system's culture.
                    sb.Append(args[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
                    sb.Append(",");
                }
                sb.Remove(sb.Length - 1, 1);
                sb.Append("]);");
                var strFun = sb.ToString();
                // The call returns without waiting for the page.
                Browser.ExecuteScriptAsync(strFun);
            }
            catch (Exception ex)
            {
                _mouseHook.SetShieldMouse(true);
                System.Windows.MessageBox.Show(ex.ToString());
                _mouseHook.SetShieldMouse(false);
            }
        }

        /// <summary>
        /// JSON serialization yields a quoted, escaped string that is also a valid JavaScript
        /// literal, so keys and paths containing quotes or backslashes keep the script intact; null
        /// becomes "".
        /// </summary>
        private static string ToScriptString(string text)
        {
            return JsonSerializer.Serialize(text ?? string.Empty);
        }

        /// <summary>
        /// Called by the option window with the new value as text. Each item with that key gets a
        /// call of the form fn("key", value) using the effect's function name. Check-box text is
        /// lowered, so "True" becomes true; sliders, dropdowns and other types insert the text as
        /// is.
        /// </summary>
        private void OnConfigValueChange(string key, string value)
        {
            foreach (var item in vm.effectConfig.items)
            {
                if (item.key == key)
                {
                    string script;
                    switch (item.typeIndex)
                    {
                        case (int)EffectType.CheckBox:
                            script = vm.sEffectFunction + "(" + ToScriptString(item.key) + ", " + value.ToLower() + @");";
                            break;

                        case (int)EffectType.Color:
                            string color = value;

                            // Values longer than eight characters lose the two characters after
                            // the first, so "#FF112233" becomes "#112233".
                            if (color.Length > 8)
                            {
                                color = color.Remove(1, 2);
                            }
                            script = vm.sEffectFunction + "(" + ToScriptString(item.key) + ", " + ToScriptString(color) + @");";
                            break;

                        case (int)EffectType.Slider:
                            script = vm.sEffectFunction + "(" + ToScriptString(item.key) + ", " + value + @");";
                            break;

                        case (int)EffectType.Dropdown:
                            script = vm.sEffectFunction + "(" + ToScriptString(item.key) + ", " + value + @");";
                            break;

                        case (int)EffectType.FolderDropdown:
                            // Sent as a path relative to the page, so folder "img" with value
                            // "a.png" gives "./img/a.png".
                            string url = "./" + item.folderItem.folder + "/" + value;
                            script = vm.sEffectFunction + "(" + ToScriptString(item.key) + ", " + ToScriptString(url) + @");";
                            break;

                        default:
                            script = vm.sEffectFunction + "(" + ToScriptString(item.key) + ", " + value + @");";
                            break;
                    }
                    Browser.GetMainFrame().ExecuteJavaScriptAsync(script);
                }
            }
        }

        internal void MouseEvent(List<int> mouseEvent)
        {
            try
            {
                if (mouseEvent == null)
                {
                    return;
                }
                int count = mouseEvent.Count;
            }
            catch
            {
                //ignored
            }
        }

        private void EffectView_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The hook outlives the view, so the handlers added at Loaded go with it.
                _mouseHook.MouseMove -= OnHookMouseMove;
                _mouseHook.MouseDown -= OnHookMouseDown;
                _mouseHook.MouseUp -= OnHookMouseUp;
                // After this, the hook runs again only when a page starts loading, where
                // Browser_LoadingStateChanged restarts it.
                _mouseHook.Stop();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Takes the handle of the window hosting this control and subscribes the three hook
        /// handlers. If there is no presentation source yet, reading Handle throws, the error is
        /// ignored, and the handlers stay unsubscribed.
        /// </summary>
        private void EffectView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _ownHwnd = (PresentationSource.FromVisual(this) as HwndSource).Handle;

                _mouseHook.MouseMove += OnHookMouseMove;
                _mouseHook.MouseDown += OnHookMouseDown;
                _mouseHook.MouseUp += OnHookMouseUp;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Repeated calls do nothing because of _start; the flag flips before the try, so it stays
        /// set even if showing or recording fails. Recording starts here only when a page has
        /// already loaded; otherwise the load handler starts it because _start is set.
        /// </summary>
        private void Start()
        {
            if (_start == false)
            {
                _start = !_start;
                try
                {
                    if (Browser != null)
                    {
                        Browser.Visibility = System.Windows.Visibility.Visible;
                    }
                    _audioVisual?.StartRecording();
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Mirrors Start: hides the browser while keeping its layout space, and stops audio
        /// capture.
        /// </summary>
        private void Stop()
        {
            if (_start == true)
            {
                _start = !_start;
                try
                {
                    if (Browser != null)
                    {
                        Browser.Visibility = System.Windows.Visibility.Hidden;
                    }
                    _audioVisual?.Stop();
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Handles both the start and the end of a load. When loading ends, options are pushed, the
        /// browser is shown and the method returns; when loading begins, the global hook is started
        /// if it is not running.
        /// </summary>
        private void Browser_LoadingStateChanged(object sender, CefSharp.LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading == false)
            {
                // A new visualizer and line spectrum are set up after every finished load, and
                // recording resumes when the view is already started.
                InitializeAudioVisualizer();
                if (_start)
                {
                    _audioVisual.StartRecording();
                }
                // Without options, the browser is simply shown. CefSharp raises this event off the
                // UI thread, so visibility changes go through the dispatcher.
                if (vm.effectConfig == null || vm.effectConfig.items == null)
                {
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        _browser.Visibility = System.Windows.Visibility.Visible;
                    });
                    return;
                }
                Task.Run(() =>
                {
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        String strFun = "";
                        // Each option becomes one call such as fn("speed", 5). A failing item is
                        // skipped by its own catch, and the rest still run.
                        foreach (var item in vm.effectConfig.items)
                        {
                            try
                            {
                                string value = "";
                                switch (item.typeIndex)
                                {
                                    case (int)EffectType.CheckBox:
                                        value = vm.sEffectFunction + "(" + ToScriptString(item.key) + ", " + item.checkboxItem.value.ToString().ToLower() + @");";
                                        break;

                                    case (int)EffectType.Color:
                                        value = vm.sEffectFunction + "(" + ToScriptString(item.key) + ", " + ToScriptString(item.colorItem.value.ToString()) + @");";
                                        break;

                                    case (int)EffectType.Slider:
                                        value = vm.sEffectFunction + "(" + ToScriptString(item.key) + ", " + item.sliderItem.value.ToString() + @");";
                                        break;

                                    case (int)EffectType.Dropdown:
                                        value = vm.sEffectFunction + "(" + ToScriptString(item.key) + ", " + item.dropdownItem.value.ToString() + @");";
                                        break;

                                    case (int)EffectType.FolderDropdown:
                                        string shortFileName = "./" + item.folderItem.folder + "/" + item.folderItem.value;
                                        value = vm.sEffectFunction + "(" + ToScriptString(item.key) + ", " + ToScriptString(shortFileName) + @");";
                                        break;

                                    case (int)EffectType.FolderSelect:
                                        string url = "file:///" + item.folderSelItem.value;
                                        value = vm.sEffectFunction + "(" + ToScriptString(item.key) + ", " + ToScriptString(url) + @");";
                                        break;

                                    default:
                                        value = vm.sEffectFunction + "(" + ToScriptString(item.key) + ", " + item.labelItem.value.ToString() + @");";
                                        break;
                                }
                                // The calls are also gathered one per line and written to the
                                // console after the loop.
                                strFun += "\r\n";
                                strFun += value;

                                Browser.GetMainFrame().ExecuteJavaScriptAsync(value);
                                _audioVisual?.StartRecording();
                            }
                            catch
                            {
                            }
                        }
                        System.Console.WriteLine(strFun);
                        // The browser is shown only after all option calls are queued.
                        _browser.Visibility = System.Windows.Visibility.Visible;
                    });
                });

                return;
            }

            // Reached only when loading begins.
            if (!_mouseHook.IsStarted)
            {
                _mouseHook.Start();
            }
        }

        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
            });
        }

        private void Browser_ConsoleMessage(object sender, CefSharp.ConsoleMessageEventArgs e)
        {
            System.Console.WriteLine(e.Message);
        }
    }

    /// <summary>
    /// Registry of views keyed by guid; the static dictionary keeps every view it creates.
    /// </summary>
    public class EffectViewImpl
    {
        private static Dictionary<string, EffectView> _effectManager = new Dictionary<string, EffectView>();

        /// <summary>
        /// A known guid returns the existing view and ignores the new monitor index and DLL path.
        /// </summary>
        public static System.Windows.FrameworkElement CreateView(string guid, int monitorIndex, string dllPath)
        {
            if (_effectManager.ContainsKey(guid))
            {
                return _effectManager[guid];
            }
            _effectManager[guid] = new EffectView(monitorIndex, dllPath);
            return _effectManager[guid];
        }

        /// <summary>
        /// Routes a command to the view named by its "guid" entry. Missing or unknown guids are
        /// ignored, and any exception, including one from a null dictionary, is swallowed.
        /// </summary>
        public static void NotifyEffect(Dictionary<string, Object> cfg)
        {
            try
            {
                if (!cfg.ContainsKey("guid"))
                {
                    return;
                }
                var guid = cfg["guid"].ToString();
                if (_effectManager.ContainsKey(guid))
                {
                    var view = _effectManager[guid];
                    view?.NotifyEffect(cfg);
                }
            }
            catch
            {
                // ignored
            }
        }
    }
}
