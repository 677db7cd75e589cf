using System;
using System.Collections.Generic;
using System.Windows;

namespace RalvaZa
{
    /// <summary>
    /// What the renderer was started with, and the parts MainWindow shares.
    /// </summary>
    public class MainVM
    {
        private static readonly Lazy<MainVM> _instance = new Lazy<MainVM>(() => new MainVM());
        public static MainVM Instance => _instance.Value;

        public string Guid { get; set; } = "";
        public int MonitorIndex { get; set; }
        public string DllPath { get; set; } = "";
        /// <summary>
        /// The effect's start command: a video path, a web item or a design's option file.
        /// </summary>
        public string Command { get; set; } = "";
        public bool DebugMode { get; set; }
        public string DebugPluginPath { get; set; } = "";
        public IntPtr MonitorHwnd { get; set; }
        public IntPtr WorkWHwnd { get; set; }
        public IntPtr ProgmanHwnd { get; set; }
        /// <summary>
        /// The monitor's rectangle in screen pixels.
        /// </summary>
        public Rect WorkRect { get; set; }
        public MainWindow MainWindow { get; set; }
        public PluginCtrl BasePlugin { get; set; }

        /// <summary>
        /// The plug-ins turned on, by key.
        /// </summary>
        private readonly Dictionary<string, LANVENIXMsg.PluginLoadInfo> _runPluginList = new Dictionary<string, LANVENIXMsg.PluginLoadInfo>();

        public void InsertRunPluginList(string key, LANVENIXMsg.PluginLoadInfo info)
        {
            _runPluginList[key] = info;
        }

        public void RemoveRunPluginList(string key)
        {
            _runPluginList.Remove(key);
        }

        public bool IsRunPlugin(string key)
        {
            return _runPluginList.ContainsKey(key);
        }
    }
}
