using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace EffectConfigModule.Help
{
    /// <summary>
    /// A Windows hook (SetWindowsHookEx) of the type a subclass sets, calling its
    /// HookCallbackProcedure; low-level hooks need a message loop on the thread that starts them.
    /// </summary>
    public abstract class GlobalHook
    {
        /// <summary>
        /// The Win32 hook id for low-level mouse input.
        /// </summary>
        protected const int WH_MOUSE_LL = 14;

        [StructLayout(LayoutKind.Sequential)]
        protected struct POINT
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// PtrToStructure copies fields by position, so the field order and sizes must match the
        /// native MSLLHOOKSTRUCT. extraInfo is pointer-sized.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        protected struct MouseLLHookStruct
        {
            public POINT pt;
            public int mouseData;
            public int flags;
            public int time;
            public IntPtr extraInfo;
        }

        /// <summary>
        /// Must match the native hook procedure signature, because this delegate is passed to
        /// SetWindowsHookEx.
        /// </summary>
        protected delegate int HookProc(int nCode, int wParam, IntPtr lParam);

        protected int _hookType;
        protected int _hookThreadId;
        protected IntPtr _handleToHook = IntPtr.Zero;
        // Held so the delegate the hook calls is not collected while installed.
        private readonly HookProc _hookCallback;

        protected GlobalHook(int hookType)
        {
            _hookType = hookType;
            _hookCallback = HookCallbackProcedure;
        }

        public bool IsStarted => _handleToHook != IntPtr.Zero;

        public void Start()
        {
            if (!IsStarted)
            {
                // On failure SetWindowsHookEx returns IntPtr.Zero, so IsStarted stays false and
                // Start can be called again.
                _handleToHook = SetWindowsHookEx(_hookType, _hookCallback, GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName), _hookThreadId);
            }
        }

        public void Stop()
        {
            if (IsStarted)
            {
                UnhookWindowsHookEx(_handleToHook);
                // Cleared so that IsStarted reads false and a later Start installs a new hook.
                _handleToHook = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The returned value goes back to Windows. MouseHook returns CallNextHookEx's result so
        /// other hooks still see the input.
        /// </summary>
        protected abstract int HookCallbackProcedure(int nCode, int wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        /// <summary>
        /// Public so subclasses can pass each event on to the next hook.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int CallNextHookEx(IntPtr idHook, int nCode, int wParam, IntPtr lParam);
    }
}
