using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LANVENIXToolFuction
{
    /// <summary>
    /// The user32 and shcore calls, structs and enums that the renderer and WelmeVan use.
    /// </summary>
    public static class Win32
    {
        public enum WindowShowStyle
        {
            Hide = 0,
        }

        /// <summary>
        /// Members can be combined. SetWindowPos takes them as int, so callers cast the
        /// combination.
        /// </summary>
        [Flags]
        public enum SetWindowPosFlags : uint
        {
            SWP_NOSIZE = 0x0001,
            SWP_NOMOVE = 0x0002,
            SWP_NOZORDER = 0x0004,
            SWP_NOACTIVATE = 0x0010,
            SWP_SHOWWINDOW = 0x0040,
            SWP_HIDEWINDOW = 0x0080,
        }

        public enum SpecialWindowHandles
        {
            /// <summary>
            /// Passed as hWndInsertAfter by turning 1 into a handle.
            /// </summary>
            HWND_BOTTOM = 1,
        }

        public enum GWL
        {
            /// <summary>
            /// GetWindowLong takes negative indexes for the style slots.
            /// </summary>
            GWL_EXSTYLE = -20,
        }

        public enum WS_EX : uint
        {
            WS_EX_NOACTIVATE = 0x08000000,
        }

        public enum DpiType
        {
            EFFECTIVE = 0,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>
            /// Sequential layout keeps the native field order of left, top, right and bottom.
            /// </summary>
            public int Left, Top, Right, Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            /// <summary>
            /// Must be set to the size of the struct before GetWindowPlacement or
            /// SetWindowPlacement is called.
            /// </summary>
            public int Length;
            public int flags;
            public int showCmd;
            /// <summary>
            /// System.Drawing.Point is two ints, the same layout as the native POINT.
            /// </summary>
            public System.Drawing.Point ptMinPosition;
            public System.Drawing.Point ptMaxPosition;
            public RECT rcNormalPosition;
        }

        /// <summary>
        /// Returning false stops the enumeration.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr hwnd, IntPtr lParam);

        /// <summary>
        /// Declared as int. A nonzero result means the handle names a window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int IsWindow(IntPtr hWnd);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

        [DllImport("user32.dll")]
        public static extern int GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        public static extern int SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        public static extern bool ScreenToClient(IntPtr hWnd, ref System.Drawing.Point lpPoint);

        [DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")]
        private static extern IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
        private static extern int GetWindowLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
        private static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
        private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        public static IntPtr GetWindowLong(IntPtr hWnd, int nIndex)
        {
            // A 32-bit user32 does not export GetWindowLongPtrW, so the entry point is chosen by
            // pointer size.
            return IntPtr.Size == 8 ? GetWindowLongPtr(hWnd, nIndex) : new IntPtr(GetWindowLong32(hWnd, nIndex));
        }

        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            // In a 32-bit process the IntPtr fits in an int, so ToInt32 loses nothing.
            return IntPtr.Size == 8 ? SetWindowLongPtr(hWnd, nIndex, dwNewLong) : new IntPtr(SetWindowLong32(hWnd, nIndex, dwNewLong.ToInt32()));
        }

        /// <summary>
        /// Returns zero when the call fails or times out.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessageTimeout(IntPtr hWnd, int Msg, int wParam, int lParam, int fuFlags, int uTimeout, ref int lpdwResult);

        /// <summary>
        /// A null lpWindowName matches any title.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// A zero hwndParent searches top-level windows, starting after hwndChildAfter.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        /// <summary>
        /// The delegate is only used during the call, so no reference has to outlive it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr WindowFromPoint(System.Drawing.Point point);

        [DllImport("user32.dll")]
        public static extern IntPtr GetAncestor(IntPtr hwnd, int gaFlags);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// Returns the number of characters copied. The name is cut to nMaxCount - 1 characters.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromPoint(System.Drawing.Point pt, int dwFlags);

        /// <summary>
        /// Unicode selects the wide entry point, so the StringBuilder holds UTF-16 paths.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool SystemParametersInfo(int uiAction, int uiParam, StringBuilder pvParam, int fWinIni);

        /// <summary>
        /// The HRESULT comes back in an IntPtr, and zero means success. shcore.dll provides this
        /// from Windows 8.1 on.
        /// </summary>
        [DllImport("shcore.dll")]
        public static extern IntPtr GetDpiForMonitor(IntPtr hmonitor, DpiType dpiType, out uint dpiX, out uint dpiY);
    }
}
