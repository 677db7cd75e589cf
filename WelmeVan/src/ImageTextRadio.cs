/*
 * A RadioButton with four icon slots: unselected and selected, each with a hover variant. It also
 * carries an icon width and height. The class only stores these values, and the style found
 * through its default style key decides which icon is shown.
 */
using System.Windows;

namespace WelmeVan
{
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    public class ImageTextRadio : RadioButton
    {
        static ImageTextRadio()
        {
            // Makes WPF look up a style keyed by ImageTextRadio rather than inheriting the
            // RadioButton style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageTextRadio), new FrameworkPropertyMetadata(typeof(ImageTextRadio)));
        }

        /// <summary>
        /// Every icon slot is typed BitmapImage, so SetValue rejects other ImageSource kinds. No
        /// metadata is given, so unset icons read as null.
        /// </summary>
        public static readonly DependencyProperty UnSelectedIconProperty = DependencyProperty.Register("UnSelectedIcon", typeof(BitmapImage), typeof(ImageTextRadio));
        public static readonly DependencyProperty UnSelectedIconHoverProperty = DependencyProperty.Register("UnSelectedIconHover", typeof(BitmapImage), typeof(ImageTextRadio));
        public static readonly DependencyProperty SelectedIconProperty = DependencyProperty.Register("SelectedIcon", typeof(BitmapImage), typeof(ImageTextRadio));
        public static readonly DependencyProperty SelectedIconHoverProperty = DependencyProperty.Register("SelectedIconHover", typeof(BitmapImage), typeof(ImageTextRadio));
        /// <summary>
        /// Unset sizes read as 0 rather than NaN.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(double), typeof(ImageTextRadio));
        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(double), typeof(ImageTextRadio));

        /// <summary>
        /// Bindings and XAML go straight to the dependency property, so these wrappers hold no
        /// logic and should not gain any.
        /// </summary>
        public BitmapImage UnSelectedIcon
        {
            get { return (BitmapImage)GetValue(UnSelectedIconProperty); }
            set { SetValue(UnSelectedIconProperty, value); }
        }
        public BitmapImage UnSelectedIconHover
        {
            get { return (BitmapImage)GetValue(UnSelectedIconHoverProperty); }
            set { SetValue(UnSelectedIconHoverProperty, value); }
        }
        public BitmapImage SelectedIcon
        {
            get { return (BitmapImage)GetValue(SelectedIconProperty); }
            set { SetValue(SelectedIconProperty, value); }
        }
        public BitmapImage SelectedIconHover
        {
            get { return (BitmapImage)GetValue(SelectedIconHoverProperty); }
            set { SetValue(SelectedIconHoverProperty, value); }
        }
        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }
        public double IconHeight
        {
            get { return (double)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }
    }
}
