using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace LANVENIXToolFuction
{
    /// <summary>
    /// The monitors, in the order Windows lists them, and placing a window behind the desktop
    /// icons over one of them.
    /// </summary>
    public class MonitorToolFunction
    {
        private static readonly Lazy<MonitorToolFunction> _instance = new Lazy<MonitorToolFunction>(() => new MonitorToolFunction());
        public static MonitorToolFunction Instance => _instance.Value;

        private Screen[] _screens = Screen.AllScreens;

        /// <summary>
        /// Reads the monitors again, after one was added, removed or moved.
        /// </summary>
        public void RefreshMonitor()
        {
            _screens = Screen.AllScreens;
        }

        public int GetMonitorCount()
        {
            return _screens.Length;
        }

        /// <summary>
        /// The HMONITOR of the monitor at index, or zero when there is none.
        /// </summary>
        public IntPtr GetMonitorHandle(int index)
        {
            if (index < 0 || index >= _screens.Length)
            {
                return IntPtr.Zero;
            }
            System.Drawing.Rectangle bounds = _screens[index].Bounds;
            return Win32.MonitorFromPoint(new System.Drawing.Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2), 0);
        }

        /// <summary>
        /// The index of the monitor with this HMONITOR, or -1.
        /// </summary>
        public int GetMonitorIndex(IntPtr monitorHandle)
        {
            return Enumerable.Range(0, _screens.Length).FirstOrDefault(i => GetMonitorHandle(i) == monitorHandle, -1);
        }

        /// <summary>
        /// The monitor's rectangle in screen pixels; the primary monitor's when index is unknown.
        /// </summary>
        public Rect GetMonitorRect(int index)
        {
            System.Drawing.Rectangle bounds = (index >= 0 && index < _screens.Length ? _screens[index] : Screen.PrimaryScreen).Bounds;
            return new Rect(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
        }

        /// <summary>
        /// True when the top-level window at the point, other than the desktop and the taskbar,
        /// covers the whole monitor it is on.
        /// </summary>
        public bool IsFullWindowByPoint(System.Drawing.Point point)
        {
            IntPtr hwnd = Win32.GetAncestor(Win32.WindowFromPoint(point), 2);
            if (hwnd == IntPtr.Zero)
            {
                return false;
            }
            StringBuilder className = new StringBuilder(256);
            Win32.GetClassName(hwnd, className, className.Capacity);
            if (new[] { "Progman", "WorkerW", "Shell_TrayWnd" }.Contains(className.ToString()))
            {
                return false;
            }
            Win32.GetWindowRect(hwnd, out Win32.RECT rect);
            System.Drawing.Rectangle bounds = Screen.FromPoint(point).Bounds;
            return rect.Left <= bounds.Left && rect.Top <= bounds.Top && rect.Right >= bounds.Right && rect.Bottom >= bounds.Bottom;
        }

        /// <summary>
        /// Parents the window to the desktop's WorkerW (Progman on Windows 7) and makes it cover
        /// the monitor at index.
        /// </summary>
        public void SetWindowToDeskTop(Window window, int index)
        {
            DesktopWindowManger.Instance.InitData(false);
            IntPtr parent = AssistTools.Instance.IsWin7() ? DesktopWindowManger.Instance.ProgmanHandle : DesktopWindowManger.Instance.WorkerwHandle;
            Rect rect = GetMonitorRect(index);
            window.WindowStyle = WindowStyle.None;
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowInTaskbar = false;
            IntPtr handle = new WindowInteropHelper(window).EnsureHandle();
            System.Drawing.Point point = new System.Drawing.Point((int)rect.Left, (int)rect.Top);
            Win32.ScreenToClient(parent, ref point);
            Win32.SetParent(handle, parent);
            Win32.SetWindowPos(handle, IntPtr.Zero, point.X, point.Y, (int)rect.Width, (int)rect.Height,
                (int)(Win32.SetWindowPosFlags.SWP_NOACTIVATE | Win32.SetWindowPosFlags.SWP_NOZORDER | Win32.SetWindowPosFlags.SWP_SHOWWINDOW));
            window.Show();
        }
    }
}
