// Stub: stands in for the Windows API Code Pack's shell files (Microsoft.WindowsAPICodePack.Shell),
// which NuGet does not serve. It holds what WelmeVan's MainVM calls and, as the Code Pack does,
// asks the Windows shell for the file's thumbnail (SHCreateItemFromParsingName and
// IShellItemImageFactory.GetImage, by P/Invoke); it works on Windows only.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellThumbnail
    {
        private readonly string _path;

        internal ShellThumbnail(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The shell's 256x256 thumbnail of the file.
        /// </summary>
        public Bitmap ExtraLargeBitmap
        {
            get
            {
                Guid iid = typeof(IShellItemImageFactory).GUID;
                IShellItemImageFactory factory = (IShellItemImageFactory)SHCreateItemFromParsingName(_path, IntPtr.Zero, ref iid);
                try
                {
                    Marshal.ThrowExceptionForHR(factory.GetImage(new Size(256, 256), 0, out IntPtr hbitmap));
                    try
                    {
                        return Image.FromHbitmap(hbitmap);
                    }
                    finally
                    {
                        DeleteObject(hbitmap);
                    }
                }
                finally
                {
                    Marshal.ReleaseComObject(factory);
                }
            }
        }

        [ComImport, Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItemImageFactory
        {
            [PreserveSig]
            int GetImage(Size size, int flags, out IntPtr phbm);
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        private static extern object SHCreateItemFromParsingName(string path, IntPtr bindContext, ref Guid riid);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }

    public class ShellFile : IDisposable
    {
        public ShellThumbnail Thumbnail { get; }

        private ShellFile(string path)
        {
            Thumbnail = new ShellThumbnail(path);
        }

        public static ShellFile FromFilePath(string path)
        {
            return new ShellFile(path);
        }

        public void Dispose()
        {
        }
    }
}
