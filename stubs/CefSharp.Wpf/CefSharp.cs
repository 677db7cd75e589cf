// Stub: a plain stand-in for CefSharp (the Chromium browser for WPF), which is a whole browser
// engine and is not served here. It holds the types and members WelmeVan and
// WebEffectModule call, in the namespaces they import. There is no browser: a
// ChromiumWebBrowser shows nothing, and loading an address only raises the address and loading
// events, so the code that waits for a page goes on; scripts sent to it are dropped.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp
{
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettingsBase settings)
        {
            IsInitialized = true;
            return true;
        }

        public static uint ColorSetARGB(uint a, uint r, uint g, uint b)
        {
            return (a << 24) | (r << 16) | (g << 8) | b;
        }

        public static IRequestContext GetGlobalRequestContext()
        {
            return new RequestContext();
        }
    }

    public interface IRequestContext
    {
        bool RegisterSchemeHandlerFactory(string schemeName, string domainName, ISchemeHandlerFactory factory);
    }

    /// <summary>
    /// The browsers' shared context; with no browser there is nothing to serve, so a scheme
    /// handler is taken and not used.
    /// </summary>
    public class RequestContext : IRequestContext
    {
        public bool RegisterSchemeHandlerFactory(string schemeName, string domainName, ISchemeHandlerFactory factory)
        {
            return true;
        }
    }

    public class CefSettingsBase
    {
        public string CachePath { get; set; } = "";
        public uint BackgroundColor { get; set; }
        public CommandLineArgDictionary CefCommandLineArgs { get; } = new CommandLineArgDictionary();
        public List<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();

        public void RegisterScheme(CefCustomScheme scheme)
        {
            CefCustomSchemes.Add(scheme);
        }
    }

    /// <summary>
    /// Chromium command-line switches; a switch without a value is given "1".
    /// </summary>
    public class CommandLineArgDictionary : Dictionary<string, string>
    {
        public void Add(string key)
        {
            Add(key, "1");
        }
    }

    public interface ISchemeHandlerFactory
    {
    }

    public class CefCustomScheme
    {
        public string SchemeName { get; set; }
        public bool IsFetchEnabled { get; set; }
        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    /// <summary>
    /// What the browser asks about a page's context menu; with no page it asks nothing.
    /// </summary>
    public interface IContextMenuHandler
    {
    }

    /// <summary>
    /// What the browser asks about a page's popups; with no page it asks nothing.
    /// </summary>
    public interface ILifeSpanHandler
    {
    }

    public enum CefErrorCode
    {
        None = 0,
        TimedOut = -7,
        ConnectionFailed = -102,
        NameNotResolved = -105,
        InternetDisconnected = -106,
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0,
        LeftMouseButton = 1 << 4,
    }

    public enum MouseButtonType
    {
        Left = 0,
    }

    public struct MouseEvent
    {
        public MouseEvent(int x, int y, CefEventFlags modifiers)
        {
            X = x;
            Y = y;
            Modifiers = modifiers;
        }

        public int X { get; }
        public int Y { get; }
        public CefEventFlags Modifiers { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        public bool IsLoading { get; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public string Message { get; set; } = "";
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public CefErrorCode ErrorCode { get; set; }
    }

    public interface IFrame
    {
        void ExecuteJavaScriptAsync(string code);
    }

    public interface IBrowserHost
    {
        void SendMouseMoveEvent(MouseEvent mouseEvent, bool mouseLeave);
        void SendMouseClickEvent(MouseEvent mouseEvent, MouseButtonType mouseButtonType, bool mouseUp, int clickCount);
    }

    public interface IBrowser
    {
        IBrowserHost GetHost();
    }
}

namespace CefSharp.SchemeHandler
{
    /// <summary>
    /// Would serve the files of rootFolder under scheme://hostName/; with no browser it serves
    /// nothing.
    /// </summary>
    public class FolderSchemeHandlerFactory : ISchemeHandlerFactory
    {
        public FolderSchemeHandlerFactory(string rootFolder, string schemeName = null, string hostName = null, string defaultPage = "index.html")
        {
        }
    }
}

namespace CefSharp.Wpf
{
    public class CefSettings : CefSettingsBase
    {
    }

    /// <summary>
    /// The browser control: shows nothing. Setting Address (or Load) raises AddressChanged and
    /// then LoadingStateChanged, loading and loaded, on the calling thread; no console message
    /// or load error is ever raised.
    /// </summary>
    public class ChromiumWebBrowser : ContentControl, IDisposable, IBrowser, IBrowserHost, IFrame
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            "Address", typeof(string), typeof(ChromiumWebBrowser), new PropertyMetadata("", OnAddressChanged));

        public event DependencyPropertyChangedEventHandler AddressChanged;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<LoadErrorEventArgs> LoadError;

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public IContextMenuHandler MenuHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }

        private static void OnAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChromiumWebBrowser browser = (ChromiumWebBrowser)d;
            browser.AddressChanged?.Invoke(browser, e);
            browser.LoadingStateChanged?.Invoke(browser, new LoadingStateChangedEventArgs(true));
            browser.LoadingStateChanged?.Invoke(browser, new LoadingStateChangedEventArgs(false));
        }

        public void Load(string url)
        {
            Address = url;
        }

        /// <summary>
        /// With no pages there is no history to move in, and nothing to reload.
        /// </summary>
        public void Back()
        {
        }

        public void Forward()
        {
        }

        public void Reload()
        {
        }

        public IBrowser GetBrowser()
        {
            return this;
        }

        public IBrowserHost GetHost()
        {
            return this;
        }

        public IFrame GetMainFrame()
        {
            return this;
        }

        /// <summary>
        /// There is no page to run the script in.
        /// </summary>
        public void ExecuteScriptAsync(string script)
        {
        }

        public void ExecuteJavaScriptAsync(string code)
        {
        }

        public void SendMouseMoveEvent(MouseEvent mouseEvent, bool mouseLeave)
        {
        }

        public void SendMouseClickEvent(MouseEvent mouseEvent, MouseButtonType mouseButtonType, bool mouseUp, int clickCount)
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace CefSharp.Wpf.HwndHost
{
    public class CefSettings : CefSettingsBase
    {
    }

    /// <summary>
    /// The browser hosted in its own window; the same stand-in.
    /// </summary>
    public class ChromiumWebBrowser : Wpf.ChromiumWebBrowser
    {
    }
}
