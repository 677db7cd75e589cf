using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using WelmeVan.TaskbarTool.Enums;
using WelmeVan.TaskbarTool.Structs;

namespace WelmeVan.TaskbarTool
{
    /// <summary>
    /// One taskbar window.
    /// </summary>
    public class Taskbar
    {
        public Taskbar(IntPtr hwnd)
        {
            HWND = hwnd;
        }

        public IntPtr HWND { get; }

        /// <summary>
        /// Set when the style has gone back to the system's and this bar still shows the old one.
        /// </summary>
        public bool NeedsRestore { get; set; }
    }

    public static class Externals
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);

        [DllImport("user32.dll")]
        public static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WinCompatTrData data);
    }

    /// <summary>
    /// The taskbars found and the accent policy they are given from TT's options.
    /// </summary>
    public static class Taskbars
    {
        public static List<Taskbar> Bars = new List<Taskbar>();

        /// <summary>
        /// There is one style for every state, so a window being maximized changes nothing.
        /// </summary>
        public static bool MaximizedStateChanged;

        private static AccentPolicy _policy;

        public static void UpdateMaximizedState()
        {
            MaximizedStateChanged = false;
        }

        /// <summary>
        /// Turns TT's style into the accent policy: "#AARRGGBB" becomes AABBGGRR.
        /// </summary>
        public static void UpdateAllSettings()
        {
            TaskbarStyle style = TT.Options.Settings.MainTaskbarStyle;
            uint argb = uint.Parse(style.GradientColor.TrimStart('#'), NumberStyles.HexNumber);
            uint abgr = (argb & 0xFF00FF00) | ((argb & 0xFF) << 16) | ((argb >> 16) & 0xFF);
            _policy = new AccentPolicy((AccentState)style.AccentState, 2, unchecked((int)abgr), 0);
            foreach (Taskbar bar in Bars)
            {
                bar.NeedsRestore = _policy.AccentState == AccentState.ACCENT_DISABLED;
            }
        }

        /// <summary>
        /// Sets the policy on the bar; with no style it is set once, to give the bar back to the
        /// system.
        /// </summary>
        public static void ApplyStyles(Taskbar bar)
        {
            if (_policy.AccentState == AccentState.ACCENT_DISABLED)
            {
                if (!bar.NeedsRestore)
                {
                    return;
                }
                bar.NeedsRestore = false;
            }
            int size = Marshal.SizeOf(_policy);
            IntPtr data = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(_policy, data, false);
                WinCompatTrData composition = new WinCompatTrData(WindowCompositionAttribute.WCA_ACCENT_POLICY, data, size);
                Externals.SetWindowCompositionAttribute(bar.HWND, ref composition);
            }
            finally
            {
                Marshal.FreeHGlobal(data);
            }
        }
    }
}
