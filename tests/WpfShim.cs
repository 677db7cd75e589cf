// Compile-only shim: the WPF members and WelmeVan types that linked files name only on paths these
// tests do not take (a MessageBox in a catch, the dispatcher of a timer callback, the settings
// MainSettingMgr saves from MainVM), and the namespaces they import. Nothing here is called.
using System;

namespace System.Windows
{
    public static class MessageBox
    {
        public static void Show(string text) => throw new NotSupportedException(text);
    }

    public class Application
    {
        public static Application Current => null;
        public ShimDispatcher Dispatcher => null;
    }

    public class ShimDispatcher
    {
        public void InvokeAsync(Action action) => throw new NotSupportedException();
    }
}

namespace EffectConfigModule.Convert { }
namespace EffectConfigModule.SpectrumHelp { }

namespace System.Windows
{
    public class PresentationSource
    {
        public static PresentationSource FromVisual(Media.Visual visual) => null;
        public Media.CompositionTarget CompositionTarget => null;
    }
}

namespace System.Windows.Media
{
    public struct Color { }
    public class Visual { }
    public class CompositionTarget
    {
        public Matrix TransformToDevice => default;
    }
    public struct Matrix
    {
        public double M11 => 1;
    }
}

// The WelmeVan types that MainSettingMgr names on the paths these tests do not take.
namespace WelmeVan.TaskbarTool { }

namespace WelmeVan
{
    public class MonitorEffectInfo { }
    public class LocalPackageItem
    {
        public int iResourceType { get; set; }
    }
    public class LocalVideoItem : LocalVideoBase { }
    public class MainVM
    {
        public static MainVM Instance => null;
        public System.Collections.Generic.Dictionary<int, MonitorEffectInfo> vDictMonitorEffect;
        public System.Windows.Media.Color taskSelectColor;
        public bool bOpenTransTaskbar, bUserTaskbarBlur, bShowTransTaskbar;
        public int iExitStyle, iPlayVideoType, iPluginIndepType, iImgLibSelIndex;
        public string sTempFolder, sEffectPath;
        public string GetDefaultDownloadFolder() => null;
    }
}
