using CydeRel;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace EffectConfigModule.Convert
{
    public sealed class FolderDropdownToImageConverter : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Lazy keeps one shared instance, created on first use of Instance.
        /// </summary>
        private static readonly Lazy<FolderDropdownToImageConverter> Lazy =
            new Lazy<FolderDropdownToImageConverter>(
                () => new FolderDropdownToImageConverter());

        /// <summary>
        /// スタティックインスタンス
        /// </summary>
        public static FolderDropdownToImageConverter Instance
        {
            get
            {
                return Lazy.Value;
            }
        }

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Any value that is not a folderDropdown, or has no selected file, gives a null image.
            folderDropdown data = value as folderDropdown;
            if (data == null || string.IsNullOrEmpty(data.value))
            {
                return null;
            }

            // The selected file name is joined to its folder with a backslash, e.g. path "C:\img"
            // and value "a.png" give "C:\img\a.png".
            string path = data.path + "\\" + data.value;
            int limit = 0;
            // The binding's ConverterParameter is the decode width; it must be integer text, or
            // int.Parse throws.
            if (parameter != null)
            {
                limit = int.Parse(parameter.ToString());
            }

            return ConvertImageFunction.ConvImage(path, limit);
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: an image cannot be turned back into a selection.
            return null;
        }

        /// <summary>
        /// The same for a MultiBinding whose first value is the folderDropdown; the others only make
        /// the image follow them, such as the chosen value.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(values[0], targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
