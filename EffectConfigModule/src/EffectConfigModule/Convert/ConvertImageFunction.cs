/*
 * Loads a bitmap from an absolute path or URI, optionally decoded at a given pixel width, and
 * returns null for a null or empty path.
 */
using System;
using System.Windows.Media.Imaging;

namespace EffectConfigModule.Convert
{
    public class ConvertImageFunction
    {
        /// <summary>
        /// 画像解析関数
        /// </summary>
        /// <param name="value">パス</param>
        /// <param name="limit">横幅</param>
        /// <returns></returns>
        public static BitmapImage ConvImage(string value, int limit = 0)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // UriKind.Absolute makes a relative path throw UriFormatException here instead of
            // resolving it.
            Uri sourceUri = new Uri(value, UriKind.Absolute);

            BitmapImage image = new BitmapImage();

            // Zero keeps the native width; a positive limit decodes at that width.
            if (limit != 0)
            {
                image.DecodePixelWidth = limit;
            }

            image.BeginInit();
            image.CreateOptions = BitmapCreateOptions.DelayCreation;
            // OnLoad reads the whole file while loading, so no stream stays open on it afterwards.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = sourceUri;
            image.EndInit();

            return image;
        }
    }
}
