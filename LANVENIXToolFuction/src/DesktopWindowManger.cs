using System;

namespace LANVENIXToolFuction
{
    /// <summary>
    /// Finds Progman and the WorkerW window that lies between the wallpaper and the desktop icons.
    /// </summary>
    public class DesktopWindowManger
    {
        private static readonly Lazy<DesktopWindowManger> _instance = new Lazy<DesktopWindowManger>(() => new DesktopWindowManger());
        public static DesktopWindowManger Instance => _instance.Value;

        public IntPtr ProgmanHandle { get; private set; } = IntPtr.Zero;
        public IntPtr WorkerwHandle { get; private set; } = IntPtr.Zero;

        /// <summary>
        /// Looks the windows up again when forced or when the handles known are no longer windows.
        /// </summary>
        public void InitData(bool force)
        {
            if (!force && Win32.IsWindow(ProgmanHandle) == 1 && Win32.IsWindow(WorkerwHandle) == 1)
            {
                return;
            }
            ProgmanHandle = Win32.FindWindow("Progman", null);
            // Asks Progman to create the WorkerW behind the icons.
            int result = 0;
            Win32.SendMessageTimeout(ProgmanHandle, 0x052C, 0, 0, 0, 1000, ref result);
            IntPtr workerw = IntPtr.Zero;
            // The WorkerW wanted is the top-level one that follows the window holding the icons
            // (SHELLDLL_DefView).
            Win32.EnumWindows((hwnd, lParam) =>
            {
                if (Win32.FindWindowEx(hwnd, IntPtr.Zero, "SHELLDLL_DefView", null) != IntPtr.Zero)
                {
                    workerw = Win32.FindWindowEx(IntPtr.Zero, hwnd, "WorkerW", null);
                }
                return true;
            }, IntPtr.Zero);
            // Newer Windows keeps that WorkerW inside Progman.
            if (workerw == IntPtr.Zero)
            {
                workerw = Win32.FindWindowEx(ProgmanHandle, IntPtr.Zero, "WorkerW", null);
            }
            WorkerwHandle = workerw;
        }
    }
}
