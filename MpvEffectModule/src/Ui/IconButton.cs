/*
 * Declares two WPF buttons whose look comes from default styles keyed to their own types. Each has
 * dependency properties that a style or template can bind to: images for the normal, hover and
 * pressed states, and, on IconTextButton, text brushes for the same three states. The classes only
 * hold these values; no code here switches between states.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;

namespace MpvEffectModule.Ui
{
    public class IconButton : Button
    {
        static IconButton()
        {
            // Overriding the default style key makes WPF look up a theme style keyed to IconButton
            // instead of using the plain Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconButton)
                , new FrameworkPropertyMetadata(typeof(IconButton)));
        }
        #region 依赖属性
        /// <summary>
        /// Registered with no metadata, so each image defaults to null until it is set in XAML or
        /// code.
        /// </summary>
        public static readonly DependencyProperty IconProperty
            = DependencyProperty.Register("Icon", typeof(BitmapImage), typeof(IconButton));

        public BitmapImage Icon
        {
            // The wrappers only call GetValue and SetValue, because XAML and bindings set the
            // property through the property system and skip the wrapper, so extra logic added here
            // would not run for them.
            get { return (BitmapImage)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static readonly DependencyProperty HoverIconProperty
            = DependencyProperty.Register("HoverIcon", typeof(BitmapImage), typeof(IconButton));

        public BitmapImage HoverIcon
        {
            get { return (BitmapImage)GetValue(HoverIconProperty); }
            set { SetValue(HoverIconProperty, value); }
        }

        public static readonly DependencyProperty PushIconProperty
            = DependencyProperty.Register("PushIcon", typeof(BitmapImage), typeof(IconButton));

        public BitmapImage PushIcon
        {
            get { return (BitmapImage)GetValue(PushIconProperty); }
            set { SetValue(PushIconProperty, value); }
        }
        #endregion
    }

    public class IconTextButton : Button
    {
        static IconTextButton()
        {
            // The same key override as IconButton, so IconTextButton needs its own style keyed to
            // its own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconTextButton)
                , new FrameworkPropertyMetadata(typeof(IconTextButton)));
        }
        #region 依赖属性
        /// <summary>
        /// A name such as Icon can be registered again here because the owner type differs. Each
        /// registered name must match its wrapper for XAML to resolve it.
        /// </summary>
        public static readonly DependencyProperty IconProperty
            = DependencyProperty.Register("Icon", typeof(BitmapImage), typeof(IconTextButton));

        public BitmapImage Icon
        {
            get { return (BitmapImage)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static readonly DependencyProperty HoverIconProperty
            = DependencyProperty.Register("HoverIcon", typeof(BitmapImage), typeof(IconTextButton));

        public BitmapImage HoverIcon
        {
            get { return (BitmapImage)GetValue(HoverIconProperty); }
            set { SetValue(HoverIconProperty, value); }
        }

        public static readonly DependencyProperty PushIconProperty
            = DependencyProperty.Register("PushIcon", typeof(BitmapImage), typeof(IconTextButton));

        public BitmapImage PushIcon
        {
            get { return (BitmapImage)GetValue(PushIconProperty); }
            set { SetValue(PushIconProperty, value); }
        }


        /// <summary>
        /// The text brushes for the three states follow the same pattern as the image properties
        /// and also default to null when unset.
        /// </summary>
        public static readonly DependencyProperty NormalTxtColorProperty
            = DependencyProperty.Register("NormalTxtColor", typeof(System.Windows.Media.SolidColorBrush), typeof(IconTextButton));

        public System.Windows.Media.SolidColorBrush NormalTxtColor
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(NormalTxtColorProperty); }
            set { SetValue(NormalTxtColorProperty, value); }
        }

        public static readonly DependencyProperty HoverTxtColorProperty
            = DependencyProperty.Register("HoverTxtColor", typeof(System.Windows.Media.SolidColorBrush), typeof(IconTextButton));

        public System.Windows.Media.SolidColorBrush HoverTxtColor
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(HoverTxtColorProperty); }
            set { SetValue(HoverTxtColorProperty, value); }
        }

        public static readonly DependencyProperty PushTxtColorProperty
            = DependencyProperty.Register("PushTxtColor", typeof(System.Windows.Media.SolidColorBrush), typeof(IconTextButton));

        public System.Windows.Media.SolidColorBrush PushTxtColor
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(PushTxtColorProperty); }
            set { SetValue(PushTxtColorProperty, value); }
        }
        #endregion
    }
}
