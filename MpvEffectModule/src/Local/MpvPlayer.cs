using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace MpvEffectModule.Local
{
    /// <summary>
    /// One libmpv player drawing into a window, through libmpv's C API (libmpv-2.dll beside the
    /// module or on the path).
    /// </summary>
    public class MpvPlayer : IDisposable
    {
        private const string LibMpv = "libmpv-2.dll";

        [DllImport(LibMpv, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr mpv_create();

        [DllImport(LibMpv, CallingConvention = CallingConvention.Cdecl)]
        private static extern int mpv_initialize(IntPtr ctx);

        [DllImport(LibMpv, CallingConvention = CallingConvention.Cdecl)]
        private static extern void mpv_terminate_destroy(IntPtr ctx);

        [DllImport(LibMpv, CallingConvention = CallingConvention.Cdecl)]
        private static extern int mpv_set_option_string(IntPtr ctx, [MarshalAs(UnmanagedType.LPUTF8Str)] string name, [MarshalAs(UnmanagedType.LPUTF8Str)] string data);

        [DllImport(LibMpv, CallingConvention = CallingConvention.Cdecl)]
        private static extern int mpv_set_property_string(IntPtr ctx, [MarshalAs(UnmanagedType.LPUTF8Str)] string name, [MarshalAs(UnmanagedType.LPUTF8Str)] string data);

        [DllImport(LibMpv, CallingConvention = CallingConvention.Cdecl)]
        private static extern int mpv_command(IntPtr ctx, IntPtr[] args);

        private IntPtr _ctx;

        /// <summary>
        /// Creates the player in the window, looping every file it plays.
        /// </summary>
        public MpvPlayer(IntPtr wid)
        {
            _ctx = mpv_create();
            // These are options, so they must be set before mpv_initialize; the window handle is
            // passed as a decimal number.
            mpv_set_option_string(_ctx, "wid", wid.ToInt64().ToString());
            mpv_set_option_string(_ctx, "loop-file", "inf");
            mpv_set_option_string(_ctx, "hwdec", "auto");
            mpv_set_option_string(_ctx, "input-default-bindings", "no");
            mpv_set_option_string(_ctx, "osc", "no");
            mpv_initialize(_ctx);
        }

        public void Load(string path)
        {
            Command("loadfile", path, "replace");
        }

        public void SetProperty(string name, string value)
        {
            mpv_set_property_string(_ctx, name, value);
        }

        /// <summary>
        /// Runs an mpv command given as its words.
        /// </summary>
        public void Command(params string[] words)
        {
            // mpv_command takes a null-terminated array of UTF-8 strings, hence the trailing
            // IntPtr.Zero.
            IntPtr[] args = words.Select(Marshal.StringToCoTaskMemUTF8).Append(IntPtr.Zero).ToArray();
            try
            {
                mpv_command(_ctx, args);
            }
            finally
            {
                // Runs even when the call throws; freeing the zero terminator does nothing.
                foreach (IntPtr arg in args)
                {
                    Marshal.FreeCoTaskMem(arg);
                }
            }
        }

        public void Dispose()
        {
            // Zeroing the context makes a second Dispose a no-op.
            if (_ctx != IntPtr.Zero)
            {
                mpv_terminate_destroy(_ctx);
                _ctx = IntPtr.Zero;
            }
        }
    }
}
