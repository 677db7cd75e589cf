using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using LANVENIXToolFuction;

namespace WelmeVan
{
    /// <summary>
    /// A window that shows an effect inside WelmeVan's own process.
    /// </summary>
    public abstract class EffectWindow : Window
    {
        public abstract void SetEffect(string dllPath);
        public abstract void Stop();
        public abstract void ShowConfig();
    }

    /// <summary>
    /// Shows an effect DLL's view the way the renderer loads it: its static
    /// EffectViewImpl.CreateView gives the view and NotifyEffect takes the commands.
    /// </summary>
    public class DefaultEffectWindow : EffectWindow
    {
        private readonly string _guid;
        private readonly int _monitorIndex;
        private string _dllPath = "";
        private MethodInfo _notify;

        public DefaultEffectWindow(string guid, int monitorIndex)
        {
            _guid = guid;
            _monitorIndex = monitorIndex;
            Background = Brushes.Black;
        }

        /// <summary>
        /// Loads and starts the effect; the one shown already is only started again.
        /// </summary>
        public override void SetEffect(string dllPath)
        {
            try
            {
                string fullPath = Path.GetFullPath(dllPath);
                if (string.Compare(fullPath, _dllPath, true) != 0)
                {
                    Notify("stop");
                    Type impl = Assembly.LoadFrom(fullPath).GetTypes().First(t => t.Name == "EffectViewImpl");
                    _notify = impl.GetMethod("NotifyEffect", BindingFlags.Public | BindingFlags.Static);
                    Content = impl.GetMethod("CreateView", BindingFlags.Public | BindingFlags.Static)
                        .Invoke(null, new object[] { _guid, _monitorIndex, fullPath }) as FrameworkElement;
                    _dllPath = fullPath;
                    Notify("init", new Dictionary<string, object>() { { "infos", "" }, { "dpi", AssistTools.Instance.GetDpiFromVisual(this).ToString(System.Globalization.CultureInfo.InvariantCulture) } });
                }
                Notify("start");
            }
            catch (Exception e)
            {
                LogHelper.LogError($"load {dllPath}: {e}");
            }
        }

        public override void Stop()
        {
            Notify("stop");
        }

        public override void ShowConfig()
        {
            Notify("config");
        }

        private void Notify(string command, Dictionary<string, object> more = null)
        {
            Dictionary<string, object> d = more ?? new Dictionary<string, object>();
            d["guid"] = _guid;
            d["command"] = command;
            _notify?.Invoke(null, new object[] { d });
        }
    }
}
