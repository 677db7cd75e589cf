using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace RalvaZa
{
    /// <summary>
    /// Hosts the plug-in views over the effect, by key, and passes them the same commands as the
    /// effect.
    /// </summary>
    public class PluginCtrl : UserControl
    {
        /// <summary>
        /// Raised once, when the control has been loaded.
        /// </summary>
        public event RoutedEventHandler InitializeFinishEvent;

        /// <summary>
        /// All views share this one grid cell and stack over each other, so visibility decides
        /// which ones show.
        /// </summary>
        private readonly Grid _host = new Grid();
        private readonly Dictionary<string, PluginInfo> _plugins = new Dictionary<string, PluginInfo>();
        private double _dpi = 1.0;

        public PluginCtrl()
        {
            Content = _host;
            Panel.SetZIndex(this, 1);
            // Registers this control as the shared base, so a later instance replaces it.
            MainVM.Instance.BasePlugin = this;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is attached anew, so it is unhooked here to
            // keep InitializeFinishEvent to a single call.
            Loaded -= OnLoaded;
            InitializeFinishEvent?.Invoke(this, e);
        }

        public void SetWindowDpi(double dpi)
        {
            _dpi = dpi;
        }

        public void InsertPlugin(string key, FrameworkElement view, EffectPlugItem item)
        {
            _plugins[key] = new PluginInfo() { ctrl = view, item = item };
            _host.Children.Add(view);
            // Invariant culture keeps the period as separator, so 1.5 is sent as "1.5" in every
            // locale. A view inserted before SetWindowDpi receives the old value.
            Notify(key, "init", new Dictionary<string, object>() { { "dpi", _dpi.ToString(System.Globalization.CultureInfo.InvariantCulture) } });
        }

        /// <summary>
        /// Starts the plug-ins that are turned on.
        /// </summary>
        public void Start()
        {
            foreach (string key in _plugins.Keys)
            {
                if (MainVM.Instance.IsRunPlugin(key))
                {
                    Start(key);
                }
            }
        }

        public void Stop()
        {
            foreach (string key in _plugins.Keys)
            {
                Stop(key);
            }
        }

        public void Start(string key)
        {
            if (_plugins.TryGetValue(key, out PluginInfo plugin))
            {
                plugin.ctrl.Visibility = Visibility.Visible;
                Notify(key, "start");
            }
        }

        /// <summary>
        /// Stops the plug-in and hides its view.
        /// </summary>
        public void Stop(string key)
        {
            if (_plugins.TryGetValue(key, out PluginInfo plugin))
            {
                // The stop command goes out while the view is still visible. Start shows the view
                // before sending.
                Notify(key, "stop");
                plugin.ctrl.Visibility = Visibility.Collapsed;
            }
        }

        public void ShowConfig(string key)
        {
            Notify(key, "config");
        }

        /// <summary>
        /// Loads the plug-in's saved options from cfgPath.
        /// </summary>
        public void Switch(string key, string cfgPath)
        {
            Notify(key, "switch", new Dictionary<string, object>() { { "path", cfgPath }, { "reserve", 1 } });
        }

        private void Notify(string key, string command, Dictionary<string, object> more = null)
        {
            // Unknown keys are ignored, so commands for a plug-in that was never inserted do
            // nothing.
            if (!_plugins.TryGetValue(key, out PluginInfo plugin))
            {
                return;
            }
            // The caller's dictionary is filled in place, and guid and command override entries of
            // the same name.
            Dictionary<string, object> d = more ?? new Dictionary<string, object>();
            d["guid"] = MainVM.Instance.Guid;
            d["command"] = command;
            // Invoked as a static method with the dictionary as its only argument. A missing item
            // or method sends nothing.
            plugin.item?.notifyMethod?.Invoke(null, new object[] { d });
        }
    }
}
