using System;
using System.IO;
using CefSharp;
using CefSharp.Wpf;

namespace WelmeVan.CefSharpBrower
{
    /// <summary>
    /// Initialises the browser engine once for the whole program.
    /// </summary>
    public class CefSharpHelp
    {
        private static readonly Lazy<CefSharpHelp> _instance = new Lazy<CefSharpHelp>(() => new CefSharpHelp());
        public static CefSharpHelp Instance => _instance.Value;

        /// <summary>
        /// Does nothing once the engine runs; an empty cachePath keeps the cache under
        /// %AppData%\WelmeVan.
        /// </summary>
        public void Initialize(string cachePath)
        {
            if (Cef.IsInitialized)
            {
                return;
            }
            CefSettings settings = new CefSettings();
            settings.CachePath = string.IsNullOrEmpty(cachePath)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WelmeVan", "browserCache")
                : cachePath;
            Cef.Initialize(settings);
        }
    }

    /// <summary>
    /// Given to a browser so its pages show no context menu.
    /// </summary>
    public class CefNullMenuHandler : IContextMenuHandler
    {
    }

    /// <summary>
    /// Given to the gallery browser for the popups its pages open.
    /// </summary>
    public class CefLifeSpanHandler : ILifeSpanHandler
    {
    }
}
