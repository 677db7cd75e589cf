using System;
using System.Windows.Media.Imaging;

namespace CydeRel
{
    public static partial class AssistHelp
    {
        /// <summary>
        /// Loads an image file, decoded no wider than width when width is above 0; null when it
        /// cannot be read.
        /// </summary>
        public static BitmapImage LoadLocalImage(string path, int width, int height)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                if (width > 0)
                {
                    image.DecodePixelWidth = width;
                }
                image.UriSource = new Uri(path, UriKind.Absolute);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
