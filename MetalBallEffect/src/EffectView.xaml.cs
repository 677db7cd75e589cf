/*
 * Plays an animated pixel-shader effect over a background image and applies user settings to it. A
 * host drives the view through NotifyEffect commands. "init" stores a config path, "start" and
 * "stop" attach or detach a per-frame handler, "switch" loads a new config or background image,
 * and "config" and "design" open editing windows. On load, the embedded JSON config is parsed,
 * overlaid with the stored path and replayed item by item through OnConfigValueChange, which
 * parses string values into shader parameters, image and stretch settings. Each rendered frame
 * advances the shader's Time and, if auto-hue is on, cycles Hue, while LimitSize keeps the effect
 * element sized to the image and the view's aspect ratio.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EffectConfigModule;
using CydeRel;
using MetalBallEffect.Shaders;
using MetalBallEffect.ViewModel;

namespace MetalBallEffect
{
    public partial class EffectView : UserControl
    {
        //默认图表生成样式文件
        string _defaultCfgPath = "";

        /// <summary>
        /// Monitor index passed to EffectConfigParseString when the embedded config is parsed on
        /// load.
        /// </summary>
        int _monitorIndex = 0;
        EffectViewModel vm;

        /// <summary>
        /// Shader attached to Back in the constructor; every setting ends up as one of its
        /// dependency properties, which feed the pixel shader's constant registers.
        /// </summary>
        MetalBall _effect = new MetalBall();
        /// <summary>
        /// True while CompositionTarget.Rendering is subscribed; Start and Stop check and flip it,
        /// so the handler is added at most once and never removed when absent.
        /// </summary>
        bool _start;

        //动画时间
        double _timeTick = 0.0;
        int _onTimeCount = 0;
        double _angleBreathe = 0.0f;
        double _angleChangeSpeed = 0.0f;
        /// <summary>
        /// Amount added to the shader Time on each frame; the "speed" setting sets it to
        /// value/1000, so a setting of 30 gives the initial 0.03.
        /// </summary>
        public double _curSpeed = 0.03;
        public double _curBreatheSpeed = 0.03;
        public double _curChangeSpeed = 0.03;

        /// <summary>
        /// Directory path handed to the config parser on load.
        /// </summary>
        string _dllPath = "";

        // 配置
        public EffectConfigInfo _effectConfig = new EffectConfigInfo();

        // 默认图片
        public BitmapImage _defaultImage = new BitmapImage(new Uri("pack://application:,,,/MetalBallEffect;Component/Resources/1.jpg"));

        /// <summary>
        /// At most one of these two windows is open at a time: each Show method closes both before
        /// opening its own, and each window's Closing handler clears its field.
        /// </summary>
        public ConfigWindow _configWindow = null;
        public SaveDesignWindow _saveDesignWindow = null;

        /// <summary>
        /// When set, each frame adds 0.5 to Hue; set from the "AtuoHue" setting.
        /// </summary>
        public bool _bAutoHue = false;
        public bool _bAutoWidthHeight = false;
        public bool _bAutoRefracton = false;
        public bool _bAutoChangeColor = false;
        public bool _bAutoBreathe = false;
        public double _curAlpha = 1;
        public double _curBottomFlashSize = 0.2;
        /// <summary>
        /// Last hue from the "imgHue" setting, kept so Hue can be restored when auto-hue is turned
        /// off.
        /// </summary>
        public double _curHue;


        public Color _changeColor;
        public Color _orgColor;
        public Color _curColor;

        /// <summary>
        /// 256-entry gradient from _orgColor towards _changeColor, built by SetColorChange; filled
        /// on the first call and overwritten in place afterwards.
        /// </summary>
        public List<Color> _argColor = new List<Color>();

        // 线程
        public System.Timers.Timer _timer;

      
        /// <summary>
        /// Pixel size of the current background image; LimitSize caps the effect width to its
        /// Width.
        /// </summary>
        public Size _imageSize = new System.Windows.Size(0, 0);
        /// <summary>
        /// Seeds _imageSize from the default image so LimitSize has a size before any "ImageBk"
        /// setting is applied.
        /// </summary>
        public EffectView(int monitorIndex, string dllPath)
        {
            _monitorIndex = monitorIndex;
            this.DataContext = vm = EffectViewModel.Instance;

            this.InitializeComponent();
            this._dllPath = dllPath;

            //设置效果(代码设置效果)
            Back.Effect = _effect;
            //定时器
            _timer = new System.Timers.Timer(30);
            // System.Timers.Timer raises Elapsed on a pool thread, so OnTimer hands its work to
            // the UI dispatcher.
            _timer.Elapsed += OnTimer;

            this.Loaded += EffectView_Loaded;
            Unloaded += new RoutedEventHandler(EffectView_Unloaded);
            this.SizeChanged += new SizeChangedEventHandler(EffectView_SizeChanged);

            
            _imageSize.Width = _defaultImage.PixelWidth;
            _imageSize.Height = _defaultImage.PixelHeight;
        }


        //启动
        #region Method
        void Start()
        {
            // Subscribing twice would make Time advance twice per frame, so the flag guards the
            // subscription.
            if (!_start)
            {
                _start = !_start;
                //添加渲染事件
                System.Windows.Media.CompositionTarget.Rendering += CompositionTarget_Rendering;
            }
        }
        void Stop()
        {
            if (_start)
            {
                _start = !_start;
                //移除渲染事件
                System.Windows.Media.CompositionTarget.Rendering -= CompositionTarget_Rendering;
            }
        }

        /// <summary>
        /// Same time and hue step as the per-frame handler, run through the dispatcher because the
        /// shader's dependency properties must be set on the UI thread; it does nothing while
        /// stopped.
        /// </summary>
        void OnTimer(object sender, ElapsedEventArgs e)
        {
            // If there is no current application or dispatcher, the null-conditional calls skip
            // the tick.
            System.Windows.Application.Current?.Dispatcher?.InvokeAsync(() =>
            {
                if (_start)
                {
                    _onTimeCount++;
                    _timeTick += _curSpeed;
                    _angleBreathe += _curBreatheSpeed;
                    _angleChangeSpeed += _curChangeSpeed;
                    _effect.Time = _timeTick;
                    if (_bAutoHue)
                    {
                        // Hue wraps at 360: from 359.5 adding 0.5 gives 360, which is not above
                        // 360, so Hue becomes 360, and on the next step 360.5 exceeds it and Hue
                        // resets to 0.
                        if (_effect.Hue + 0.5 > 360)
                        {
                            _effect.Hue = 0;
                        }
                        else
                        {
                            _effect.Hue = _effect.Hue + 0.5;
                        }
                    }
                }
            });
        }

 
        /// <summary>
        /// Runs once per WPF frame while started; Time grows without bound, e.g. 0.03 per frame is
        /// about 1.8 per second at 60 fps.
        /// </summary>
        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_start)
            {
                _timeTick += _curSpeed;
                _angleBreathe += _curBreatheSpeed;
                _angleChangeSpeed += _curChangeSpeed;
                _effect.Time = _timeTick;

                if (_bAutoHue)
                {
                    if (_effect.Hue + 0.5 > 360)
                    {
                        _effect.Hue = 0;
                    }
                    else
                    {
                        _effect.Hue = _effect.Hue + 0.5;
                    }
                }
            }

        }
      
 
        #endregion

        #region 用户设置

        //  通知渲染器
        internal void NotifyEffect(Dictionary<string, object> cfg)
        {
            // Any exception, such as a missing "command" key, an unreadable file or a value that
            // fails to parse, is swallowed so the host call never throws.
            try
            {
                if (cfg == null || cfg.Count == 0)
                    return;

                // A dictionary without "command" throws KeyNotFoundException here, which the catch
                // below absorbs.
                var command = cfg["command"].ToString();
                switch (command)
                {
                    case "init":
                        {
                            //渲染器初始化
                            if (cfg.ContainsKey("infos"))
                            {
                                // Only stored; the file is read in EffectView_Loaded, so "init"
                                // must arrive before the view loads for the path to apply at
                                // start-up.
                                _defaultCfgPath = cfg["infos"].ToString();
                            }
                        }
                        break;
                    case "start":
                        {
                            Start();
                        }
                        break;
                    case "stop":
                        {
                            Stop();
                        }
                        break;
                    // Exit only stops rendering, the same as "stop".
                    case "exit":
                        {
                            Stop();
                        }
                        break;
                    case "config":
                        {
                            ShowConfig();
                        }
                        break;
                    case "design":
                        {
                            ShowDesign();
                        }
                        break;
                    case "switch":
                        {
                            // 切换当前配置
                            if (cfg.ContainsKey ("path"))
                            {
                                var path = cfg ["path"].ToString ();
                                // An empty or nonexistent path leaves everything unchanged.
                                if (!string.IsNullOrEmpty (path) && File.Exists (path))
                                {
                                    var ext = System.IO.Path.GetExtension (path);
                                    // Extensions are matched by substring, case-insensitively; a
                                    // json or cfg file replaces the current settings and every
                                    // item is applied again.
                                    if (ext.IndexOf ("json", StringComparison.CurrentCultureIgnoreCase) != -1 ||
                                        ext.IndexOf("cfg", StringComparison.CurrentCultureIgnoreCase) != -1)
                                    {
                                        _defaultCfgPath = path;
                                        _effectConfig.LoadConfigPath(_defaultCfgPath);
                                        // 刷新
                                        RefreshEffect();
                                    }
                                    else if (ext.IndexOf("bmp", StringComparison.CurrentCultureIgnoreCase) != -1 ||
                                             ext.IndexOf("png", StringComparison.CurrentCultureIgnoreCase) != -1 ||
                                             ext.IndexOf("jpg", StringComparison.CurrentCultureIgnoreCase) != -1 ||
                                             ext.IndexOf("jpeg", StringComparison.CurrentCultureIgnoreCase) != -1)
                                    {
                                        // An image file only changes the first item keyed
                                        // "ImageBk", applies it at once and saves the config.
                                        foreach (var item in _effectConfig.items)
                                        {
                                            if (string.Compare (item.key, "ImageBk", StringComparison.CurrentCultureIgnoreCase)==0)
                                            {
                                                item.SetValue(path);
                                                OnConfigValueChange("ImageBk", path);
                                                EffectConfigTool.SaveConfig(_effectConfig, "");
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Needs a non-empty config, otherwise shows a message. Any open config or design window is
        /// closed first, then a new config window is bound to the current config and its value
        /// changes are routed to OnConfigValueChange.
        /// </summary>
        void ShowConfig()
        {
            if (_effectConfig == null || _effectConfig.items.Count == 0)
            {
                System.Windows.MessageBox.Show("此特效没设置选项");
                return;
            }
            if (_configWindow != null)
            {
                _configWindow.Close();
                _configWindow = null;
            }
            if (_saveDesignWindow != null)
            {
                _saveDesignWindow.Close();
                _saveDesignWindow = null;
            }

            if (_configWindow == null)
            {
                _configWindow = new ConfigWindow(this);
                _configWindow.actValueChange += OnConfigValueChange;
                _configWindow.SetDataContext(this._effectConfig);
            }

            // Clearing the field on close lets the next call create a fresh window.
            _configWindow.Closing += (object s, CancelEventArgs e) =>
            {
                this._configWindow = null;
            };
            _configWindow.Show();
        }
      

        /// <summary>
        /// Needs a non-empty config. Writes the config to effectConfigPath, closes both editing
        /// windows, then shows a new design window centered on screen and topmost.
        /// </summary>
        void ShowDesign()
        {
            if (_effectConfig == null || _effectConfig.items.Count == 0)
            {
                System.Windows.MessageBox.Show("此特效没设置选项");
                return;
            }

            EffectConfigTool.SaveConfig(_effectConfig, this._effectConfig.effectConfigPath);

            if (_saveDesignWindow != null)
            {
                _saveDesignWindow.Close();
                _saveDesignWindow = null;
            }
            if (_configWindow != null)
            {
                _configWindow.Close();
                _configWindow = null;
            }

            if (_saveDesignWindow == null)
            {
                _saveDesignWindow = new SaveDesignWindow(this._effectConfig, this);
                _saveDesignWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
            _saveDesignWindow.Closing += (object s, CancelEventArgs e) =>
             {
                 this._saveDesignWindow = null;
             };

            _saveDesignWindow.Topmost = true;

            _saveDesignWindow.Show();
        }

        /// <summary>
        /// Turns one config item into view or shader state; values arrive as strings and are parsed
        /// per key, so a malformed value throws to the caller, where NotifyEffect and
        /// EffectView_Loaded catch it. Unknown keys are ignored.
        /// </summary>
        void OnConfigValueChange(string key, string value)
        {
            switch (key)
            {
                case "ImageBk":
                    {
                        // The image is decoded through AssistHelp at the view's actual size; a
                        // missing file or a null result falls back to the default image below.
                        if (!string.IsNullOrEmpty(value) && System.IO.File.Exists(value))
                        {

                            BitmapImage loadBitmap = AssistHelp.LoadLocalImage(value, (int)this.ActualWidth, (int)this.ActualHeight);

                            if (loadBitmap != null)
                            {
                                this.ImgBk.ImageSource = loadBitmap;
                                _imageSize.Width = loadBitmap.PixelWidth;
                                _imageSize.Height = loadBitmap.PixelHeight;
                                LimitSize();
                                GC.Collect();
                                // Leaving the switch here skips the default-image fallback.
                                break;
                            }
                        }
                        if (_defaultImage != null)
                        {
                            this.ImgBk.ImageSource = _defaultImage;
                            _imageSize.Width = _defaultImage.PixelWidth;
                            _imageSize.Height = _defaultImage.PixelHeight;
                        }
                        LimitSize();
                        GC.Collect();
                    }
                    break;
                case "ImageStrength":
                    {
                        // 1 is Fill, 2 Uniform, 3 UniformToFill; any other number gives Uniform
                        // for the image and None for br.
                        switch (int.Parse(value))
                        {
                            case 1:
                                {
                                    ImgBk.Stretch = Stretch.Fill;
                                    br.Stretch = Stretch.Fill;
                                }
                                break;
                            case 2:
                                {
                                    ImgBk.Stretch = Stretch.Uniform;
                                    br.Stretch = Stretch.Uniform;
                                }
                                break;
                            case 3:
                                {
                                    ImgBk.Stretch = Stretch.UniformToFill;
                                    br.Stretch = Stretch.UniformToFill;
                                }
                                break;
                            default:
                                {
                                    ImgBk.Stretch = Stretch.Uniform;
                                    br.Stretch = Stretch.None;
                                }
                                break;
                        }
                    }
                    break;

                case "speed":
                    {
                        // Example: a setting of 30 gives 0.03 added to Time per frame.
                        _curSpeed = double.Parse(value) / 1000.0f;
                    }
                    break;
               
                case "imgHue":
                    {
                        // Stored in tenths of a degree: 1800 gives Hue 180.0, also kept in
                        // _curHue.
                        _effect.Hue = _curHue = int.Parse(value) / 10.0;
                    }
                    break;
                case "imgSat":
                    {
                        // Stored in thousandths: 1000 gives 1.0.
                        _effect.Saturation = int.Parse(value) / 1000.0;
                    }
                    break;
                case "imgLum":
                    {
                        _effect.Luminosity = int.Parse(value) / 1000.0;
                    }
                    break;
                case "Direction":
                    {
                        // Booleans become 1 or 0 because shader constants are floating-point.
                        _effect.Direction = bool.Parse(value) ? 1 : 0;
                    }
                    break;
                case "UpDownReverse":
                    {
                        _effect.UpDownReverse = bool.Parse(value) ? 1 : 0;
                    }
                    break;
                case "BallSize":
                    {
                        // Inverted scale: a larger setting gives a smaller value, e.g. 800 gives
                        // 2.0 and 1000 gives 0.
                        _effect.BallSize = (1000.0f - double.Parse(value) )/ 100f;
                    }
                    break;
                case "WidthStretch":
                    {
                        // Percent: 150 gives 1.5.
                        _effect.WidthStretch = double.Parse(value) / 100.0f;
                    }
                    break;
                case "HeightStretch":
                    {
                        _effect.HeightStretch = double.Parse(value) / 100.0f;
                    }
                    break;
                case "Light":
                    {
                        _effect.Light = double.Parse(value) / 100.0f;
                    }
                    break;
                case "FrameLight":
                    {
                        _effect.FrameLight = double.Parse(value) / 100.0f;
                    }
                    break;
                case "Forward":
                    {
                        _effect.Forward = bool.Parse(value) ? 1 : 0;
                    }
                    break;
                // The key must match the config item's spelling exactly; turning auto-hue off puts
                // back the last "imgHue" value.
                case "AtuoHue":
                    {
                        _bAutoHue = bool.Parse(value);
                        if (!_bAutoHue)
                        {
                            _effect.Hue = _curHue;
                        }
                    }
                    break;
                // Turning this off restores the view size as resolution at once; turning it on
                // takes effect at the next SizeChanged, which sets 1×1.
                case "AtuoWidthHeight":
                    {
                        _bAutoWidthHeight = bool.Parse(value);
                        if (!_bAutoWidthHeight)
                        {
                            _effect.ResolutionX = this.ActualWidth;
                            _effect.ResolutionY = this.ActualHeight;
                        }
                    }
                    break;
            }
        }


        #endregion

        #region 鼠标事件

        internal void MouseEvent(List<int> mouseEvent)
        {
            try
            {
                if (mouseEvent == null)
                    return;

                var count = mouseEvent.Count;

                if (count == 0)
                    return;
            }
            catch
            {

            }
        }


        #endregion

        void EffectView_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }
        /// <summary>
        /// Reads the embedded config.json, parses it with the dll path, a fixed name and the
        /// monitor index, overlays the file at _defaultCfgPath and applies every item; then gives
        /// the shader the view's actual size. An exception anywhere also skips the resolution
        /// update.
        /// </summary>
        void EffectView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string uri = "pack://application:,,,/MetalBallEffect;Component/Resources/config.json";
                string jsonStr = "";
                using (Stream stream = Application.GetResourceStream(new Uri(uri, UriKind.RelativeOrAbsolute)).Stream)
                {
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        jsonStr = reader.ReadToEnd();
                        _effectConfig = EffectConfigTool.EffectConfigParseString(jsonStr, _dllPath, "MetalBallEffect_v1.0", _monitorIndex);

                        _effectConfig.LoadConfigPath(_defaultCfgPath);
                        //刷新
                        RefreshEffect();
                    }
                }
                if (_effect != null)
                {
                    _effect.ResolutionX = this.ActualWidth;
                    _effect.ResolutionY = this.ActualHeight;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replays every item in list order; an item that throws stops the remaining ones, since
        /// there is no per-item catch.
        /// </summary>
        void RefreshEffect()
        {
            foreach (var item in _effectConfig.items)
            {
                var value = item.GetValue();
                var key = item.key;
                OnConfigValueChange(key, value);
            }
        }

        /// <summary>
        /// Fills _argColor with 256 steps from _orgColor to _changeColor in fixed point, channels
        /// scaled by 256. Example: R from 0 to 255 gives a step of 255*256/255 = 256, so entry i
        /// has R = i. Truncating the step can end short: 0 to 100 gives step 100 and a last entry
        /// of 255*100/256 = 99.
        /// </summary>
        void SetColorChange()
        {
            int R = _orgColor.R * 256;
            int G = _orgColor.G * 256;
            int B = _orgColor.B * 256;

            int incR = -(R - _changeColor.R * 256) / 255;
            int incG = -(G - _changeColor.G * 256) / 255;
            int incB = -(B - _changeColor.B * 256) / 255;

            if (_argColor.Count == 0)
            {
                for (int i = 0; i < 256; i++)
                {
                    _argColor.Add(System.Windows.Media.Color.FromRgb((byte)(R / 256), (byte)(G / 256), (byte)(B / 256)));
                    R += incR;
                    G += incG;
                    B += incB;
                }
            }
            else
            {
                for (int i = 0; i < 256; i++)
                {
                    _argColor[i] = System.Windows.Media.Color.FromRgb((byte)(R / 256), (byte)(G / 256), (byte)(B / 256));
                    R += incR;
                    G += incG;
                    B += incB;
                }
            }
        }

        /// <summary>
        /// Auto size sets the shader resolution to 1×1, otherwise to the view's actual size; then
        /// Back is resized to match.
        /// </summary>
        void EffectView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_effect != null)
            {
                if (_bAutoWidthHeight)
                {
                    _effect.ResolutionX = 1;
                    _effect.ResolutionY = 1;
                }
                else
                {
                    _effect.ResolutionX = this.ActualWidth;
                    _effect.ResolutionY = this.ActualHeight;

                }
                LimitSize();
            }
        }

        double GetImageRatioHeight(double w)
        {
            return w * this.ActualHeight / this.ActualWidth;
        }

        double GetImageRatioWidth(double h)
        {
            return h * this.ActualWidth / this.ActualHeight;
        }

        /// <summary>
        /// Back width becomes the smaller of the image width and the view width, capped at 3000,
        /// and its height follows the view's aspect ratio. Example: view 1920×1080 and image 1280
        /// wide give 1280×720.
        /// </summary>
        void LimitSize()
        {
            if (this.ActualWidth > _imageSize.Width)
            {
                Back.Width = Math.Min(_imageSize.Width, 3000);
                Back.Height = GetImageRatioHeight(Back.Width); 
            }
            else
            {
                Back.Width = Math.Min(this.ActualWidth, 3000);
                Back.Height = GetImageRatioHeight(Back.Width);

            }
        }
    }
}
