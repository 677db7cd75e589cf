using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MpvEffectModule.Local;
using MpvEffectModule.ViewModel;

namespace MpvEffectModule
{
    /// <summary>
    /// Plays a looping video through libmpv in a Windows Forms panel.
    /// </summary>
    public partial class EffectView : UserControl
    {
        private readonly EffectViewModel vm;
        private MpvPlayer _player;
        private bool _start;
        private readonly int _monitorIndex;
        private CydeRel.EffectConfigInfo _effectConfig;
        private EffectConfigModule.ConfigWindow _configWindow;

        public EffectView(int monitorIndex, string dllPath)
        {
            InitializeComponent();
            DataContext = vm = EffectViewModel.Instance;
            vm.dllPath = dllPath;
            _monitorIndex = monitorIndex;
            vm.RefreshVideo += (s, e) => ApplySettings();
            Loaded += EffectView_Loaded;
        }

        /// <summary>
        /// Reads the embedded option file with the options saved for this monitor laid over it,
        /// and applies every option.
        /// </summary>
        private void EffectView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Uri uri = new Uri("pack://application:,,,/MpvEffectModule;Component/Resources/config.json");
                using (StreamReader reader = new StreamReader(Application.GetResourceStream(uri).Stream, System.Text.Encoding.UTF8))
                {
                    _effectConfig = CydeRel.EffectConfigTool.EffectConfigParseString(reader.ReadToEnd(), vm.dllPath, "VideoEffectModule_v1.0", _monitorIndex);
                }
                foreach (var item in _effectConfig.items)
                {
                    OnConfigValueChange(item.key, item.GetValue());
                }
            }
            catch (Exception)
            {
            }
        }

        private void ShowConfig()
        {
            if (_effectConfig == null)
            {
                return;
            }
            _configWindow?.Close();
            _configWindow = new EffectConfigModule.ConfigWindow(this);
            _configWindow.actValueChange += OnConfigValueChange;
            _configWindow.SetDataContext(_effectConfig);
            _configWindow.Closing += (s, e) => _configWindow = null;
            _configWindow.Show();
        }

        private void OnConfigValueChange(string key, string value)
        {
            switch (key)
            {
                case "isMuted":
                    vm.isMuted = bool.Parse(value);
                    break;
                case "strechMode":
                    vm.strechMode = int.Parse(value);
                    break;
                case "iDrakVal":
                    vm.iDrakVal = int.Parse(value);
                    break;
                case "Hue":
                    vm.Hue = double.Parse(value);
                    break;
                case "Saturation":
                    vm.Saturation = double.Parse(value);
                    break;
                case "Luminosity":
                    vm.Luminosity = double.Parse(value);
                    break;
            }
            vm.Refresh();
        }

        private MpvPlayer Player => _player ??= new MpvPlayer(Panel.Handle);

        /// <summary>
        /// Plays the file, or the module's default video when path is empty.
        /// </summary>
        private void Play(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                path = Path.GetDirectoryName(vm.dllPath) + vm.sVideoPath;
            }
            Player.Load(path);
            Player.SetProperty("pause", _start ? "no" : "yes");
            vm.Refresh();
        }

        /// <summary>
        /// Mute; stretch mode 1 fills, 2 fits, 3 fills and crops, others leave the video
        /// unscaled; darkness 100 is the video's own brightness; hue in tenths of a degree,
        /// saturation and luminosity in thousandths.
        /// </summary>
        private void ApplySettings()
        {
            if (_player == null)
            {
                return;
            }
            _player.SetProperty("mute", vm.isMuted ? "yes" : "no");
            _player.SetProperty("keepaspect", vm.strechMode == 1 ? "no" : "yes");
            _player.SetProperty("panscan", vm.strechMode == 3 ? "1.0" : "0.0");
            _player.SetProperty("video-unscaled", vm.strechMode >= 1 && vm.strechMode <= 3 ? "no" : "yes");
            _player.SetProperty("brightness", Math.Clamp(vm.iDrakVal - 100 + (int)(vm.Luminosity / 10), -100, 100).ToString());
            double degrees = vm.Hue / 10 % 360;
            _player.SetProperty("hue", ((int)((degrees > 180 ? degrees - 360 : degrees) * 100 / 180)).ToString());
            _player.SetProperty("saturation", Math.Clamp((int)((vm.Saturation - 1000) / 10), -100, 100).ToString());
        }

        internal void NotifyEffect(Dictionary<string, object> cfg)
        {
            try
            {
                switch (cfg["command"].ToString())
                {
                    case "init":
                        Play(cfg.TryGetValue("infos", out object infos) ? infos?.ToString() : "");
                        break;
                    case "switch":
                        if (cfg.TryGetValue("path", out object path) && !string.IsNullOrEmpty(path?.ToString()))
                        {
                            Play(path.ToString());
                        }
                        break;
                    case "start":
                        _start = true;
                        _player?.SetProperty("pause", "no");
                        break;
                    case "stop":
                        _start = false;
                        _player?.SetProperty("pause", "yes");
                        break;
                    case "exit":
                        _start = false;
                        _player?.Command("stop");
                        break;
                    case "config":
                        ShowConfig();
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
