/*
 * A RadioButton with icon and text whose look is driven by dependency properties. These cover
 * border thickness and corners, brushes for the normal, hover, checked, pressed and disabled
 * states, text alignment and margin, and two icons with size and margin. The class holds no logic;
 * the style chosen by its default style key decides how the values are used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelmeVan
{
    public class IconTextRadio : RadioButton
    {
        /// <summary>
        /// Points the default style key at this type, so WPF looks up a style keyed by
        /// IconTextRadio instead of the one for RadioButton.
        /// </summary>
        static IconTextRadio()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconTextRadio), new FrameworkPropertyMetadata(typeof(IconTextRadio)));
        }

        /// <summary>
        /// None of these registrations supply metadata, so unset value types read as their
        /// defaults. Thickness is zero on every side, CornerRadius is zero and TextAlignment is
        /// Left. Unset brushes read as null.
        /// </summary>
        public static readonly DependencyProperty BorderTickProperty = DependencyProperty.Register("BorderTick", typeof(Thickness), typeof(IconTextRadio));
        public static readonly DependencyProperty BorderRadiusProperty = DependencyProperty.Register("BorderRadius", typeof(CornerRadius), typeof(IconTextRadio));
        /// <summary>
        /// The brush properties are typed SolidColorBrush, so SetValue rejects a gradient or image
        /// brush with an ArgumentException.
        /// </summary>
        public static readonly DependencyProperty BorderForegroundProperty = DependencyProperty.Register("BorderForeground", typeof(SolidColorBrush), typeof(IconTextRadio));
        public static readonly DependencyProperty BorderHoverBackgroundProperty = DependencyProperty.Register("BorderHoverBackground", typeof(SolidColorBrush), typeof(IconTextRadio));
        public static readonly DependencyProperty BorderCheckBackgroundProperty = DependencyProperty.Register("BorderCheckBackground", typeof(SolidColorBrush), typeof(IconTextRadio));
        public static readonly DependencyProperty BorderDisableBackgroundProperty = DependencyProperty.Register("BorderDisableBackground", typeof(SolidColorBrush), typeof(IconTextRadio));
        public static readonly DependencyProperty BorderClickBackgroundProperty = DependencyProperty.Register("BorderClickBackground", typeof(SolidColorBrush), typeof(IconTextRadio));
        /// <summary>
        /// Each registered name must match its CLR wrapper's name for XAML attributes and bindings
        /// to resolve.
        /// </summary>
        public static readonly DependencyProperty TextHoriAlignmentProperty = DependencyProperty.Register("TextHoriAlignment", typeof(TextAlignment), typeof(IconTextRadio));
        public static readonly DependencyProperty HoverForegroundProperty = DependencyProperty.Register("HoverForeground", typeof(SolidColorBrush), typeof(IconTextRadio));
        public static readonly DependencyProperty CheckForegroundProperty = DependencyProperty.Register("CheckForeground", typeof(SolidColorBrush), typeof(IconTextRadio));
        public static readonly DependencyProperty DisableForegroundProperty = DependencyProperty.Register("DisableForeground", typeof(SolidColorBrush), typeof(IconTextRadio));
        public static readonly DependencyProperty ClickForegroundProperty = DependencyProperty.Register("ClickForeground", typeof(SolidColorBrush), typeof(IconTextRadio));
        public static readonly DependencyProperty BorderBackgroundProperty = DependencyProperty.Register("BorderBackground", typeof(SolidColorBrush), typeof(IconTextRadio));
        public static readonly DependencyProperty TextMarginProperty = DependencyProperty.Register("TextMargin", typeof(Thickness), typeof(IconTextRadio));

        /// <summary>
        /// ButtonIcon accepts only BitmapImage, while CheckButtonIcon takes any ImageSource, for
        /// example a DrawingImage.
        /// </summary>
        public static readonly DependencyProperty ButtonIconProperty = DependencyProperty.Register("ButtonIcon", typeof(BitmapImage), typeof(IconTextRadio));
        public static readonly DependencyProperty CheckButtonIconProperty = DependencyProperty.Register("CheckButtonIcon", typeof(ImageSource), typeof(IconTextRadio));
        /// <summary>
        /// Unset width and height read as 0, not NaN.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(double), typeof(IconTextRadio));
        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(double), typeof(IconTextRadio));
        public static readonly DependencyProperty IconMarginProperty = DependencyProperty.Register("IconMargin", typeof(Thickness), typeof(IconTextRadio));

        /// <summary>
        /// XAML and bindings call GetValue and SetValue directly, skipping these wrappers, so logic
        /// added to a setter would not run for them.
        /// </summary>
        public Thickness BorderTick
        {
            get { return (Thickness)GetValue(BorderTickProperty); }
            set { SetValue(BorderTickProperty, value); }
        }
        public CornerRadius BorderRadius
        {
            get { return (CornerRadius)GetValue(BorderRadiusProperty); }
            set { SetValue(BorderRadiusProperty, value); }
        }
        public SolidColorBrush BorderForeground
        {
            get { return (SolidColorBrush)GetValue(BorderForegroundProperty); }
            set { SetValue(BorderForegroundProperty, value); }
        }
        public SolidColorBrush BorderHoverBackground
        {
            get { return (SolidColorBrush)GetValue(BorderHoverBackgroundProperty); }
            set { SetValue(BorderHoverBackgroundProperty, value); }
        }
        public SolidColorBrush BorderCheckBackground
        {
            get { return (SolidColorBrush)GetValue(BorderCheckBackgroundProperty); }
            set { SetValue(BorderCheckBackgroundProperty, value); }
        }
        public SolidColorBrush BorderDisableBackground
        {
            get { return (SolidColorBrush)GetValue(BorderDisableBackgroundProperty); }
            set { SetValue(BorderDisableBackgroundProperty, value); }
        }
        public SolidColorBrush BorderClickBackground
        {
            get { return (SolidColorBrush)GetValue(BorderClickBackgroundProperty); }
            set { SetValue(BorderClickBackgroundProperty, value); }
        }
        /// <summary>
        /// An unset value reads as TextAlignment.Left, the enum's zero value.
        /// </summary>
        public TextAlignment TextHoriAlignment
        {
            get { return (TextAlignment)GetValue(TextHoriAlignmentProperty); }
            set { SetValue(TextHoriAlignmentProperty, value); }
        }
        public SolidColorBrush HoverForeground
        {
            get { return (SolidColorBrush)GetValue(HoverForegroundProperty); }
            set { SetValue(HoverForegroundProperty, value); }
        }
        public SolidColorBrush CheckForeground
        {
            get { return (SolidColorBrush)GetValue(CheckForegroundProperty); }
            set { SetValue(CheckForegroundProperty, value); }
        }
        public SolidColorBrush DisableForeground
        {
            get { return (SolidColorBrush)GetValue(DisableForegroundProperty); }
            set { SetValue(DisableForegroundProperty, value); }
        }
        public SolidColorBrush ClickForeground
        {
            get { return (SolidColorBrush)GetValue(ClickForegroundProperty); }
            set { SetValue(ClickForegroundProperty, value); }
        }
        public SolidColorBrush BorderBackground
        {
            get { return (SolidColorBrush)GetValue(BorderBackgroundProperty); }
            set { SetValue(BorderBackgroundProperty, value); }
        }
        public Thickness TextMargin
        {
            get { return (Thickness)GetValue(TextMarginProperty); }
            set { SetValue(TextMarginProperty, value); }
        }

        /// <summary>
        /// Assigning an ImageSource that is not a BitmapImage fails both the cast here and the type
        /// check in SetValue.
        /// </summary>
        public BitmapImage ButtonIcon
        {
            get { return (BitmapImage)GetValue(ButtonIconProperty); }
            set { SetValue(ButtonIconProperty, value); }
        }
        /// <summary>
        /// Because this is typed ImageSource, styles can assign it images of other kinds than
        /// BitmapImage.
        /// </summary>
        public ImageSource CheckButtonIcon
        {
            get { return (ImageSource)GetValue(CheckButtonIconProperty); }
            set { SetValue(CheckButtonIconProperty, value); }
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
        /// <summary>
        /// Like TextMargin, an unset value reads as a zero Thickness.
        /// </summary>
        public Thickness IconMargin
        {
            get { return (Thickness)GetValue(IconMarginProperty); }
            set { SetValue(IconMarginProperty, value); }
        }
    }
}
