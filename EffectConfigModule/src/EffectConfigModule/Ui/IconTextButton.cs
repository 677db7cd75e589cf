using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EffectConfigModule.Ui
{
    /// <summary>
    /// Button with its own icon and text brush for the normal, hover and pressed states. These
    /// properties only hold the values; the default style keyed on this type must bind them to be
    /// seen.
    /// </summary>
    public class IconTextButton : Button
    {
        public static readonly DependencyProperty IconProperty;
        public static readonly DependencyProperty HoverIconProperty;
        public static readonly DependencyProperty PushIconProperty;
        public static readonly DependencyProperty NormalTxtColorProperty;
        public static readonly DependencyProperty HoverTxtColorProperty;
        public static readonly DependencyProperty PushTxtColorProperty;

        static IconTextButton()
        {
            // Registered without metadata, so every unset icon or brush is null. The types are
            // BitmapImage and SolidColorBrush, not ImageSource or Brush, so other image or brush
            // kinds cannot be assigned.
            IconProperty = DependencyProperty.Register("Icon", typeof(BitmapImage), typeof(IconTextButton));
            HoverIconProperty = DependencyProperty.Register("HoverIcon", typeof(BitmapImage), typeof(IconTextButton));
            PushIconProperty = DependencyProperty.Register("PushIcon", typeof(BitmapImage), typeof(IconTextButton));
            NormalTxtColorProperty = DependencyProperty.Register("NormalTxtColor", typeof(SolidColorBrush), typeof(IconTextButton));
            HoverTxtColorProperty = DependencyProperty.Register("HoverTxtColor", typeof(SolidColorBrush), typeof(IconTextButton));
            PushTxtColorProperty = DependencyProperty.Register("PushTxtColor", typeof(SolidColorBrush), typeof(IconTextButton));

            // Makes WPF look up the template by this type instead of Button, so a style for
            // IconTextButton must exist in the theme resources.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconTextButton), new FrameworkPropertyMetadata(typeof(IconTextButton)));
        }

        public BitmapImage Icon
        {
            get => (BitmapImage)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public BitmapImage HoverIcon
        {
            get => (BitmapImage)GetValue(HoverIconProperty);
            set => SetValue(HoverIconProperty, value);
        }

        public BitmapImage PushIcon
        {
            get => (BitmapImage)GetValue(PushIconProperty);
            set => SetValue(PushIconProperty, value);
        }

        public SolidColorBrush NormalTxtColor
        {
            get => (SolidColorBrush)GetValue(NormalTxtColorProperty);
            set => SetValue(NormalTxtColorProperty, value);
        }

        public SolidColorBrush HoverTxtColor
        {
            get => (SolidColorBrush)GetValue(HoverTxtColorProperty);
            set => SetValue(HoverTxtColorProperty, value);
        }

        public SolidColorBrush PushTxtColor
        {
            get => (SolidColorBrush)GetValue(PushTxtColorProperty);
            set => SetValue(PushTxtColorProperty, value);
        }
    }
}
