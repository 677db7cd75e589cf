/*
 * Drives a TurbulenceTunnel2 shader effect, attached to the element Back over a background image,
 * from string-keyed configuration items. When the view loads, it parses an embedded JSON config,
 * overlays the file stored by an earlier "init" command, and pushes every item through
 * OnConfigValueChange. That method converts each value and writes it to the shader or the image.
 * Host commands arrive through NotifyEffect. "start" and "stop" gate a 30 ms timer whose ticks
 * advance shader time on the UI thread, and "switch" reloads a config or replaces the background
 * image. Size changes keep the shader resolution and the image box in the control's aspect ratio.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using TurbulenceTunnelEffect.ViewModel;

namespace TurbulenceTunnelEffect
{
    public partial class EffectView : UserControl
    {
        /// <summary>
        /// Held as a whole Point so that OnConfigValueChange can change one axis and then write
        /// both axes to the effect together.
        /// </summary>
        public Point _OffCentering = new Point(0.5, 0.5);
        /// <summary>
        /// Set by the "init" or "switch" command; EffectView_Loaded reads it, so an "init" path
        /// takes effect only if it arrives before the view loads.
        /// </summary>
        string _defaultCfgPath = "";
        int _monitorIndex = 0;
        EffectViewModel vm;

        /// <summary>
        /// Attached to Back in the constructor; every shader parameter set in this class goes
        /// through this instance.
        /// </summary>
        SharderEffect.TurbulenceTunnel2 _effect = new SharderEffect.TurbulenceTunnel2();
        /// <summary>
        /// True between Start and Stop; timer ticks do no work while it is false.
        /// </summary>
        bool _start;
        /// <summary>
        /// Accumulated shader time; each active tick adds _curSpeed to it.
        /// </summary>
        double _timeTick;
        /// <summary>
        /// Counts active ticks; CompositionTarget_Rendering uses its parity to push Time on every
        /// second tick only.
        /// </summary>
        int _onTimeCount;

        double _angleBreathe;
        double _angleChangeSpeed;

        //当前速度,这里实际意义是当前渐变速度
        public double _curSpeed = 0.03;
        //呼吸速度
        public double _curBreatheSpeed = 0.03;
        //改变颜色速度
        public double _curChangeSpeed = 0.03;


        /// <summary>
        /// Passed to EffectConfigTool.EffectConfigParseString when the embedded config is parsed on
        /// load.
        /// </summary>
        string _dllPath = "";
        /// <summary>
        /// Replaced in EffectView_Loaded by the parsed embedded config; NotifyEffect, ShowConfig
        /// and ShowDesign all read and write this same object.
        /// </summary>
        public CydeRel.EffectConfigInfo _effectConfig = new CydeRel.EffectConfigInfo();
        /// <summary>
        /// Fallback background for ImageBk when no usable file is given; its pixel size also seeds
        /// _imageSize in the constructor.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage _defaultImage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/TurbulenceTunnelEffect;Component/Resources/1.jpg"));
        /// <summary>
        /// ShowConfig and ShowDesign close whichever window is open before opening their own, so at
        /// most one of these two is open, and each Closing handler clears its field.
        /// </summary>
        public EffectConfigModule.ConfigWindow _configWindow = null;
        public EffectConfigModule.SaveDesignWindow _saveDesignWindow = null;

        //是否自动旋转色相
        public bool _bAutoHue = false;
        //是否自动切换图形
        public bool _bAutoRefracton = false;
        //是否自动变色
        public bool _bAutoChangeColor = false;
        //是否自动呼吸
        public bool _bAutoBreathe = false;
        //当前背景图像透明度
        public double _curAlpha = 1.0;
        //当前底部闪烁大小
        public double _curBottomFlashSize = 0.2;
        //当前色相旋转角度
        public double _curHue = 0.0;
        //切换颜色
        public Color _changeColor;
        //当前颜色
        public Color _orgColor;
        //变化颜色
        public Color _curColor;
        //插值颜色数组
        public List<Color> _argColor = new List<Color>();

        //孔洞位置
        public Point _holePos;
        //孔洞移动方向
        public Point _holeMovement;
        //控制刷新频率
        public System.Timers.Timer _timer = null;

        //图片大小
        public Size _imageSize = new Size(0, 0);

        /// <summary>
        /// InitializeComponent must run before Back.Effect is assigned, because Back is created
        /// from the XAML. The 30 ms timer is only created here; Start begins it.
        /// </summary>
        public EffectView(int monitorIndex,string dllPath)
        {
            this._monitorIndex = monitorIndex;
            DataContext = vm = EffectViewModel.Instance;
            InitializeComponent();
            this._dllPath = dllPath;
            Back.Effect = _effect;
            _timer = new System.Timers.Timer(30);
            _timer.Elapsed += OnTimer;
            Loaded += EffectView_Loaded;
            Unloaded += EffectView_Unloaded;
            SizeChanged += EffectView_SizeChanged;
            _imageSize.Width = _defaultImage.PixelWidth;
            _imageSize.Height = _defaultImage.PixelHeight;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so the work is queued to the
        /// application dispatcher, because the shader effect must be changed on its owning UI
        /// thread. If there is no current application, the tick does nothing.
        /// </summary>
        void OnTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            System.Windows.Application.Current?.Dispatcher?.InvokeAsync(() =>
            {
                if (_start)
                {
                    _onTimeCount++;
                    // With "speed" set to 30, _curSpeed is 0.03, so Time grows by 0.03 per tick,
                    // about 1.0 per second at the nominal 30 ms interval.
                    _timeTick += _curSpeed;

                    _angleBreathe += _curBreatheSpeed;
                    _angleChangeSpeed += _curChangeSpeed;

                    _effect.Time = _timeTick;

                    // Auto hue adds 0.5 degrees per tick and wraps to 0 once the next step would
                    // pass 360, so a full turn takes 720 ticks, about 21.6 s nominally.
                    if (_bAutoHue)
                    {
                        if (_effect.ImgHue + 0.5 > 360.0)
                        {
                            _effect.ImgHue = 0;
                        }
                        else
                        {
                            _effect.ImgHue = _effect.ImgHue + 0.5;
                        }
                    }
                }
            });

        }

        /// <summary>
        /// The _start guard makes repeated start commands harmless; the timer is started only on
        /// the transition from stopped to started.
        /// </summary>
        void Start()
        {
            if (!_start)
            {
                _start = !_start;
                _timer.Start();
            }
        }

        /// <summary>
        /// Stopping leaves _timeTick and the hue where they are, so a later Start resumes from the
        /// same shader state.
        /// </summary>
        void Stop()
        {
            if (_start)
            {

                _start = !_start;
                _timer.Stop();
            }
        }
        /// <summary>
        /// Does the same per-frame work as OnTimer but writes Time only on even tick counts; it
        /// already runs on the UI thread, so no dispatch is needed.
        /// </summary>
        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_start)
            {
                _onTimeCount++;
                _timeTick += _curSpeed;

                _angleBreathe += _curBreatheSpeed;
                _angleChangeSpeed += _curChangeSpeed;


                if (_onTimeCount % 2 == 0)
                {
                    _effect.Time = _timeTick;
                }

                if (_bAutoHue)
                {
                    if (_effect.ImgHue + 0.5 > 360.0)
                    {
                        _effect.ImgHue = 0;
                    }
                    else
                    {
                        _effect.ImgHue = _effect.ImgHue + 0.5;
                    }
                }
            }
        }

        /// <summary>
        /// A cfg without a "command" key makes the indexer throw, and that exception, like any
        /// other here, is swallowed by the empty catch. Unknown commands fall through to default
        /// and do nothing.
        /// </summary>
        internal void NotifyEffect(Dictionary<string, object> cfg)
        {
            try
            {
                if (cfg != null && cfg.Count > 0)
                {
                    var cmd = cfg["command"].ToString();
                    switch (cmd)
                    {
                        case "init":
                            {
                                if (cfg.ContainsKey("infos"))
                                {
                                    // Only stored here; EffectView_Loaded later loads this path
                                    // over the embedded defaults.
                                    this._defaultCfgPath = cfg["infos"].ToString();
                                }
                                break;
                            }
                        case "start":
                            // "exit" below does the same as "stop"; neither releases the timer or
                            // the windows.
                            Start();
                            break;
                        case "stop":
                            Stop();
                            break;
                        case "exit":
                            Stop();
                            break;
                        case "config":
                            {
                                ShowConfig();
                                break;
                            }
                        case "design":
                            {
                                ShowDesign();
                                break;
                            }
                        case "switch":
                            {
                                //切换图Path
                                if (cfg.ContainsKey("path"))
                                {
                                    var path = cfg["path"].ToString();
                                    // The extension is matched by substring, ignoring case:
                                    // ".json" or ".cfg" reloads the whole config, and ".bmp",
                                    // ".png", ".jpg" or ".jpeg" replaces only the background. Any
                                    // other existing file is ignored.
                                    if (!string.IsNullOrEmpty(path) && File.Exists(path))
                                    {
                                        var extension = Path.GetExtension(path);
                                        if (extension.IndexOf("json", StringComparison.CurrentCultureIgnoreCase) != -1 ||
                                            extension.IndexOf("cfg", StringComparison.CurrentCultureIgnoreCase) != -1)
                                        {
                                            _defaultCfgPath = path;
                                            // After a new config is loaded, RefreshEffect
                                            // re-applies every item, so image, colour and motion
                                            // settings all follow the new file.
                                            _effectConfig.LoadConfigPath(_defaultCfgPath);
                                            RefreshEffect();
                                        }
                                        else if (extension.IndexOf("bmp", StringComparison.CurrentCultureIgnoreCase) != -1 ||
                                            extension.IndexOf("png", StringComparison.CurrentCultureIgnoreCase) != -1 ||
                                            extension.IndexOf("jpg", StringComparison.CurrentCultureIgnoreCase) != -1 ||
                                            extension.IndexOf("jpeg", StringComparison.CurrentCultureIgnoreCase) != -1)
                                        {
                                            // Only the first item whose key equals "ImageBk",
                                            // ignoring case, is updated, applied at once and
                                            // saved. If no such item exists, nothing changes.
                                            foreach (var item in _effectConfig.items)
                                            {
                                                if (string.Compare(item.key, "ImageBk", true) == 0)
                                                {
                                                    item.SetValue(path);
                                                    OnConfigValueChange("ImageBk", path);
                                                    CydeRel.EffectConfigTool.SaveConfig(_effectConfig, "");
                                                    break;
                                                }
                                            }
                                        }

                                    }
                                }

                                break;
                            }
                        default:
                            break;
                    }

                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// With no config items there is nothing to edit, so a message box is shown and no window
        /// opens. The window's actValueChange is wired to OnConfigValueChange, so edits apply to
        /// the shader live.
        /// </summary>
        void ShowConfig()
        {

            if (this._effectConfig == null || this._effectConfig.items.Count == 0)
            {
                System.Windows.MessageBox.Show("此特效没设置选项");
                return;
            }
            if (this._configWindow != null)
            {
                this._configWindow.Close();
                this._configWindow = null;
            }
            if (this._saveDesignWindow != null)
            {
                this._saveDesignWindow.Close();
                this._saveDesignWindow = null;
            }
            if (this._configWindow == null)
            {
                this._configWindow = new EffectConfigModule.ConfigWindow(this);
                this._configWindow.actValueChange += OnConfigValueChange;
                this._configWindow.SetDataContext(this._effectConfig);

            }

            this._configWindow.Closing += (s, e) =>
            {
                this._configWindow = null;
            };
            this._configWindow.Show();
        }


        /// <summary>
        /// The current config is saved to its own effectConfigPath before the design window opens,
        /// so that window starts from the values now in effect. It opens centred and topmost.
        /// </summary>
        void ShowDesign()
        {

            if (this._effectConfig == null || this._effectConfig.items.Count == 0)
            {
                System.Windows.MessageBox.Show("此特效没设置选项");
                return;
            }

            CydeRel.EffectConfigTool.SaveConfig(this._effectConfig, this._effectConfig.effectConfigPath);
            if (this._saveDesignWindow != null)
            {
                this._saveDesignWindow.Close();
                this._saveDesignWindow = null;
            }
            if (this._configWindow != null)
            {
                this._configWindow.Close();
                this._configWindow = null;
            }
            if (this._saveDesignWindow == null)
            {
                this._saveDesignWindow = new EffectConfigModule.SaveDesignWindow(this._effectConfig, this);
                this._saveDesignWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            }

            this._saveDesignWindow.Closing += (s, e) =>
            {
                this._saveDesignWindow = null;
            };

            this._saveDesignWindow.Topmost = true;
            this._saveDesignWindow.Show();
        }

        /// <summary>
        /// Values arrive as strings and are parsed per key; most numeric keys are scaled by 1/1000,
        /// so "500" gives 0.5. A malformed value throws out of this method, and inside
        /// RefreshEffect that stops the remaining items from being applied. Unknown keys are
        /// ignored.
        /// </summary>
        void OnConfigValueChange(string key, string value)
        {
            switch (key)
            {
                case "ImageBk":
                    {
                        if (!string.IsNullOrEmpty(value) && File.Exists(value))
                        {
                            // The image is loaded at the control's current pixel size. Only a
                            // non-null result is shown, and its size is stored so that LimitSize
                            // fits Back to it.
                            var bmp = CydeRel.AssistHelp.LoadLocalImage(value,(int)this.ActualWidth,(int)this.ActualHeight);
                            if (bmp != null)
                            {
                                this.ImgBk.ImageSource = bmp;
                                _imageSize.Width = bmp.PixelWidth;
                                _imageSize.Height = bmp.PixelHeight;
                                LimitSize();
                                GC.Collect();

                                break;
                            }
                        }
                        // Reached when the value is empty, the file is missing, or loading
                        // returned null; the embedded default image is shown and its size is used
                        // instead.
                        if (new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/TurbulenceTunnelEffect;Component/Resources/1.jpg")) != null)
                        {
                            if (_defaultImage != null)
                            {
                                this.ImgBk.ImageSource = _defaultImage;
                            }
                            _imageSize.Width = _defaultImage.PixelWidth;
                            _imageSize.Height = _defaultImage.PixelHeight;
                            LimitSize();
                            GC.Collect();
                        }
                    }
                    break;
                case "ImageStrength":
                    {
                        // 1 is Fill, 2 is Uniform and 3 is UniformToFill for both ImgBk and br.
                        // Any other number gives Uniform for ImgBk and None for br.
                        switch (int.Parse(value))
                        {
                            case 1:
                                ImgBk.Stretch = Stretch.Fill;
                                br.Stretch = Stretch.Fill;
                                break;
                            case 2:
                                ImgBk.Stretch = Stretch.Uniform;
                                br.Stretch = Stretch.Uniform;
                                break;
                            case 3:
                                ImgBk.Stretch = Stretch.UniformToFill;
                                br.Stretch = Stretch.UniformToFill;
                                break;
                            default:
                                ImgBk.Stretch = Stretch.Uniform;
                                br.Stretch = Stretch.None;
                                break;
                        }
                    }
                    break;
                case "speed":
                    {
                        this._curSpeed = double.Parse(value) / 1000.0;

                    }
                    break;
                case "AboutReversal":
                    {
                        // Boolean keys become 1.0 or 0.0 because shader parameters are doubles.
                        _effect.ImgDirection = bool.Parse(value) ? 1.0 : 0.0;
                    }
                    break;
                case "UpDownReversal":
                    {
                        _effect.ImgUpDownReverse = bool.Parse(value) ? 1.0 : 0.0;
                    }
                    break;

                case "imgHue":
                    {
                        // Hue is stored in tenths of a degree, so "1800" gives 180 degrees. It is
                        // written to the shader only when auto hue is off, so it does not reset a
                        // running rotation.
                        this._curHue = int.Parse(value) / 10.0;
                        if (!this._bAutoHue)
                        {
                            _effect.ImgHue = _curHue;
                        }

                    }
                    break;
                case "imgSat":
                    {
                        _effect.ImgSat = int.Parse(value) / 1000.0;
                    }
                    break;
                case "imgLum":
                    {
                        _effect.ImgLum = int.Parse(value) / 1000.0;
                    }
                    break;
                case "AutoHue":
                    {
                        this._bAutoHue = bool.Parse(value);
                        if (!this._bAutoHue)
                        {
                            // ImgHue returns to the picture hue kept by imgHue.
                            _effect.ImgHue = _curHue;
                        }
                        break;
                    }
                case "offSet":
                    {
                        _effect.OffSet = int.Parse(value) / 1000.0;
                    }
                    break;
                case "MoveMode":
                    {
                        // MoveMode passes the integer through unscaled.
                        _effect.Move = int.Parse(value);
                    }
                    break;
                case "Movespeed":
                    {
                        _effect.Movespeed = int.Parse(value) / 1000.0;
                    }
                    break;
                case "NoiseFinalMultiplier":
                    {
                        _effect.NoiseFinalMultiplier = int.Parse(value) / 1000.0;
                    }
                    break;
                case "NoiseStrength":
                    {
                        _effect.NoiseStrength = int.Parse(value) / 1000.0;
                    }
                    break;
                case "symmetry":
                    {
                        _effect.Symmetry = bool.Parse(value) ? 1.0 : 0.0;
                    }
                    break;
                case "EffHue":
                    {
                        _effect.EffHue = int.Parse(value) / 10.0;
                    }
                    break;
                case "EffSat":
                    {
                        _effect.EffSat = int.Parse(value) / 1000.0;
                    }
                    break;
                case "EffLum":
                    {
                        _effect.EffLum = int.Parse(value) / 1000.0;
                    }
                    break;
                case "OffCenteringX":
                    {
                        // Point is a struct, so one axis is changed on the field copy and the
                        // whole Point is then reassigned, which makes the shader see the change.
                        _OffCentering.X = int.Parse(value) / 1000.0;
                        _effect.OffCentering = _OffCentering;
                    }
                    break;
                case "OffCenteringY":
                    {
                        _OffCentering.Y = int.Parse(value) / 1000.0;
                        _effect.OffCentering = _OffCentering;
                    }
                    break;
                case "layerCount":
                    {
                        // layerCount and dotSize pass through unscaled, unlike the /1000 keys
                        // around them.
                        _effect.LayerCount = double.Parse(value);
                    }
                    break;
                case "aberration":
                    {
                        _effect.Aberration = double.Parse(value) / 1000.0;
                    }
                    break;
                case "aberrationSize":
                    {
                        _effect.AberrationSize = double.Parse(value) / 1000.0;
                    }
                    break;
                case "dotSize":
                    {
                        _effect.DotSize = double.Parse(value);
                    }
                    break;
            }
        }


        internal void MouseEvent(List<int> mouseEvent)
        {
            try
            {
                if (mouseEvent != null)
                {
                    if (mouseEvent.Count > 0)
                    {

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void EffectView_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Config loading and resolution setup share one try, so any exception, for example a
        /// missing resource or a parse error, silently skips everything after it.
        /// </summary>
        private void EffectView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string path = "pack://application:,,,/TurbulenceTunnelEffect;Component/Resources/config.json";
                string data = "";
                using (var stream = Application.GetResourceStream(new Uri(path, UriKind.RelativeOrAbsolute)).Stream)
                {
                    using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                    {
                        data = reader.ReadToEnd();
                        this._effectConfig = CydeRel.EffectConfigTool.EffectConfigParseString(data, this._dllPath,
                            "TurbulenceTunnelEffect_v1.0", this._monitorIndex);
                        this._effectConfig.LoadConfigPath(this._defaultCfgPath);
                        RefreshEffect();
                    }
                }
                if (_effect != null)
                {
                    // The shader width is fixed at 1920 and its height follows the control's
                    // aspect ratio; a 1920x1080 control gives aspect 1.78 and ResolutionY 1080.
                    var aspect = this.ActualWidth / this.ActualHeight;
                    _effect.ResolutionX = 1920;
                    _effect.ResolutionY = 1920 / aspect;
                }
            }
            catch
            {
            }

        }


        /// <summary>
        /// Replays every config item through OnConfigValueChange in item order, so the view matches
        /// the config after a load or a switch.
        /// </summary>
        void RefreshEffect()
        {
            //进行加载更新再次刷新视图
            foreach (var item in this._effectConfig.items)
            {
                var value = item.GetValue();
                var key = item.key;
                OnConfigValueChange(key, value);
            }
        }

        //设置颜色插值
        void SetColorChange()
        {
            // The components are held as fixed point with 8 fractional bits. Each step adds
            // (target − start)·256/255, so 256 entries run from _orgColor to _changeColor. For
            // example, R from 0 to 255 gives a step of 256 and entry i holds R = i.
            int R = this._orgColor.R * 256;
            int G = this._orgColor.G * 256;
            int B = this._orgColor.B * 256;
            int rvalue = (R - this._changeColor.R * 256) / (-255);
            int gvalue = (G - this._changeColor.G * 256) / (-255);
            int bvalue = (B - this._changeColor.B * 256) / (-255);
            var count = 0;
            // The first call fills the list; later calls overwrite the same 256 slots in place, so
            // the list never grows past 256.
            if (this._argColor.Count == 0)
            {
                for (; count < 256; count++)
                {
                    _argColor.Add(System.Windows.Media.Color.FromRgb((byte)(R / 256), (byte)(G / 256), (byte)(B / 256)));
                    R += rvalue;
                    G += gvalue;
                    B += bvalue;
                }
                return;
            }
            for (; count < 256;)
            {
                _argColor[count] = System.Windows.Media.Color.FromRgb((byte)(R / 256), (byte)(G / 256), (byte)(B / 256));
                R += rvalue;
                G += gvalue;
                B += bvalue;
                count++;
            }

        }

        /// <summary>
        /// Keeps the shader resolution in the new aspect ratio and refits Back; the calculation
        /// matches the one in EffectView_Loaded.
        /// </summary>
        private void EffectView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this._effect != null)
            {
                var aspect = this.ActualWidth / this.ActualHeight;
                _effect.ResolutionX = 1920;
                _effect.ResolutionY = 1920 / aspect;
                LimitSize();
            }
        }

        //获取按照高度比值
        double GetImageRatioHeight(double w)
        {
            // Scales a width by the control's height-to-width ratio; 1280 on a 1920x1080 control
            // gives 720.
            return w * this.ActualHeight / ActualWidth;
        }
        //获取按照比例宽度
        double GetImageRatioWidth(double h)
        {
            return h * this.ActualWidth / this.ActualHeight;
        }

        /// <summary>
        /// Back takes the image width when the control is wider than the image, otherwise the
        /// control width, capped at 3000 in both cases. Its height keeps the control's aspect
        /// ratio, so a 1280-wide image on a 1920x1080 control gives a 1280x720 Back.
        /// </summary>
        void LimitSize()
        {
            //小于图像宽,使用图像尺寸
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
