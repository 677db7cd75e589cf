using System;
using System.Threading;
using System.Windows;
using LANVENIXToolFuction;

namespace RalvaZa
{
    /// <summary>
    /// WelmeVan starts the renderer with nine arguments: its process id, the guid, the effect
    /// DLL, the monitor index, the monitor, WorkerW and Progman handles, the command and the
    /// plug-in flag. Started by hand it runs in debug mode: "RalvaZa.exe [effect.dll [plugin.dll]]".
    /// </summary>
    public partial class App : Application
    {
        private Mutex _mutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            string[] args = e.Args;
            MainVM vm = MainVM.Instance;
            if (args.Length >= 9)
            {
                vm.Guid = args[1];
                vm.DllPath = args[2];
                vm.MonitorIndex = int.Parse(args[3]);
                vm.MonitorHwnd = new IntPtr(long.Parse(args[4]));
                vm.WorkWHwnd = new IntPtr(long.Parse(args[5]));
                vm.ProgmanHwnd = new IntPtr(long.Parse(args[6]));
                vm.Command = args[7];
            }
            else
            {
                vm.DebugMode = true;
                vm.Guid = Guid.NewGuid().ToString("N");
                vm.DllPath = args.Length > 0 ? args[0] : "";
                vm.DebugPluginPath = args.Length > 1 ? args[1] : "";
                vm.MonitorHwnd = MonitorToolFunction.Instance.GetMonitorHandle(0);
                DesktopWindowManger.Instance.InitData(true);
                vm.WorkWHwnd = DesktopWindowManger.Instance.WorkerwHandle;
                vm.ProgmanHwnd = DesktopWindowManger.Instance.ProgmanHandle;
            }
            vm.WorkRect = MonitorToolFunction.Instance.GetMonitorRect(vm.MonitorIndex);

            // WelmeVan checks this mutex to know whether this guid's renderer is still alive.
            _mutex = new Mutex(true, $"____MUTEX_RalvaZa_EXE_NAMEPIPE_{vm.Guid}__");
            if (!vm.DebugMode)
            {
                EffectClient.Instance.Start(vm.Guid);
            }
            // Started by WelmeVan, the window shows itself once it is placed behind the icons, so
            // a failed effect load leaves none on screen.
            MainWindow window = new MainWindow();
            if (vm.DebugMode)
            {
                window.Show();
            }
        }
    }
}
