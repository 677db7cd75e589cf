/*
 * Turns a color string, such as a named color or a hex form like "#FF0000", into a brush through
 * BrushConverter, and falls back to a dark grey default otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace EffectConfigModule.Convert
{
    public class StringToBrushConvert : IValueConverter
    {
        // デフォルトブラシ
        private static SolidColorBrush defaultBrush;

        // コンストラクタ
        public StringToBrushConvert()
        {
            try
            {
                // Shared by all instances and set again by each constructor.
                defaultBrush = new SolidColorBrush(Color.FromArgb(255, 52, 52, 52));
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
                    string strColor = value.ToString();
                    // An empty string skips conversion and goes straight to the default.
                    if (strColor.Length > 0)
                    {
                        BrushConverter converter = new BrushConverter();

                        // A string BrushConverter cannot parse throws, and the catch below turns
                        // that into the default brush.
                        return converter.ConvertFromString(strColor) as SolidColorBrush;
                    }
                }
            }
            catch (Exception)
            {

            }

            return defaultBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
