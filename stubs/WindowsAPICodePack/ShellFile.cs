// Stub: a plain stand-in for the Windows API Code Pack's shell files
// (Microsoft.WindowsAPICodePack.Shell), which NuGet does not serve and which asks the Windows
// shell for thumbnails. It holds what WelmeVan's MainVM calls; its thumbnail is a blank picture.
using System;
using System.Drawing;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellThumbnail
    {
        /// <summary>
        /// A blank 256x144 picture.
        /// </summary>
        public Bitmap ExtraLargeBitmap => new Bitmap(256, 144);
    }

    public class ShellFile : IDisposable
    {
        public ShellThumbnail Thumbnail { get; } = new ShellThumbnail();

        public static ShellFile FromFilePath(string path)
        {
            return new ShellFile();
        }

        public void Dispose()
        {
        }
    }
}
