using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace LANVENIXToolFuction
{
    public class AssistTools
    {
        private static readonly Lazy<AssistTools> _instance = new Lazy<AssistTools>(() => new AssistTools());
        public static AssistTools Instance => _instance.Value;

        private readonly Random _random = new Random();
        private readonly Dictionary<string, ulong> _lastOperate = new Dictionary<string, ulong>();

        /// <summary>
        /// The user's roaming application-data folder, joined with sub ("" gives the folder
        /// itself).
        /// </summary>
        public string GetAppdataPath(string sub)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), sub);
        }

        public string GetTempPath()
        {
            return Path.GetTempPath();
        }

        /// <summary>
        /// The MD5 of the file's bytes as 32 lower-case hex digits.
        /// </summary>
        public string GetFileMd5(string path)
        {
            using FileStream file = File.OpenRead(path);
            return Convert.ToHexString(MD5.HashData(file)).ToLower();
        }

        /// <summary>
        /// Sets the current desktop wallpaper again, so the desktop is redrawn without a frame a
        /// wallpaper window left behind.
        /// </summary>
        public void RefreshDesktop()
        {
            const int SPI_GETDESKWALLPAPER = 0x0073, SPI_SETDESKWALLPAPER = 0x0014, SPIF_SENDCHANGE = 0x02;
            StringBuilder wallpaper = new StringBuilder(260);
            Win32.SystemParametersInfo(SPI_GETDESKWALLPAPER, wallpaper.Capacity, wallpaper, 0);
            Win32.SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, wallpaper, SPIF_SENDCHANGE);
        }

        /// <summary>
        /// A random number from 0 to max - 1.
        /// </summary>
        public int Rand(int max)
        {
            lock (_random)
            {
                return _random.Next(max);
            }
        }

        public bool IsWin7()
        {
            Version version = Environment.OSVersion.Version;
            return version.Major == 6 && version.Minor == 1;
        }

        /// <summary>
        /// The scale of the visual's monitor: 1.0 at 96 DPI.
        /// </summary>
        public double GetDpiFromVisual(Visual visual)
        {
            PresentationSource source = PresentationSource.FromVisual(visual);
            double dpiX = 96.0;
            if (source?.CompositionTarget != null)
            {
                dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
            }
            return dpiX / 96.0;
        }

        /// <summary>
        /// True when at least intervalMs has passed since the last call with this key that returned
        /// true (or there was none); the time is then recorded.
        /// </summary>
        public bool CheckOperateInterval(string key, int intervalMs)
        {
            ulong now = TimeHelp.GetTickCount64();
            lock (_lastOperate)
            {
                if (_lastOperate.TryGetValue(key, out ulong last) && now - last < (ulong)intervalMs)
                {
                    return false;
                }
                _lastOperate[key] = now;
                return true;
            }
        }
    }
}
