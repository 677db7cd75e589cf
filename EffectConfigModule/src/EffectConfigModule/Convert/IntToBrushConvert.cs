/*
 * Turns a number holding a packed 0xRRGGBB color into a WPF brush, and falls back to a fixed blue
 * default when the value is null or does not parse.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace EffectConfigModule.Convert
{
    public class IntToBrushConvert : IValueConverter
    {
        // デフォルトブラシ
        private static SolidColorBrush defaultBrush;

        // コンストラクタ
        public IntToBrushConvert()
        {
            try
            {
                // The field is static, so every new converter sets the shared default again.
                defaultBrush = new SolidColorBrush(Color.FromArgb(255, 81, 159, 247));
            }
            catch (Exception) { }
        }

        // コンバート
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // 入力値のチェック
                if (value != null)
                {
                    int decValue = int.Parse(value.ToString());
                    // 16777215 is 0xFFFFFF, the largest six-digit hex value, so anything above it
                    // is clamped to white.
                    if (decValue >= 16777215)
                    {
                        decValue = 16777215;
                    }

                    string strColor = decValue.ToString("X2");
                    // X2 only sets a minimum of two digits, so padding to six is needed: 255 gives
                    // "FF", then "0000FF", then "#0000FF", which is blue.
                    strColor = strColor.PadLeft(6, '0');
                    strColor = "#" + strColor;

                    if (strColor.Length > 0)
                    {
                        BrushConverter converter = new BrushConverter();

                        return converter.ConvertFromString(strColor) as SolidColorBrush;
                    }
                }
            }
            catch (Exception)
            {

            }

            // Reached on null input or when parsing or conversion throws.
            return defaultBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
