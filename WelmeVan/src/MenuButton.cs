/*
 * A Button carrying three SolidColorBrush values for its normal, hover and pressed states. The
 * class only stores them, and the style found through its default style key applies them.
 */
namespace WelmeVan
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// 多状态颜色的button
    /// </summary>
    public class MenuButton : Button
    {
        static MenuButton()
        {
            // Makes WPF look up a style keyed by MenuButton instead of using the Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuButton), new FrameworkPropertyMetadata(typeof(MenuButton)));
        }

        #region 状态颜色
        /// <summary>
        /// No metadata is supplied, so all three brushes read as null until set. Assigning a
        /// non-solid brush fails the type check.
        /// </summary>
        public static readonly DependencyProperty NormalColorProperty = DependencyProperty.Register("NormalColor", typeof(SolidColorBrush), typeof(MenuButton));
        public static readonly DependencyProperty HoverColorProperty = DependencyProperty.Register("HoverColor", typeof(SolidColorBrush), typeof(MenuButton));
        public static readonly DependencyProperty PushColorProperty = DependencyProperty.Register("PushColor", typeof(SolidColorBrush), typeof(MenuButton));
        /// <summary>
        /// XAML and bindings bypass these wrappers and call GetValue and SetValue directly.
        /// </summary>
        public SolidColorBrush NormalColor
        {
            get
            {
                return (SolidColorBrush)this.GetValue(NormalColorProperty);
            }
            set
            {
                this.SetValue(NormalColorProperty, value);
            }
        }
        public SolidColorBrush HoverColor
        {
            get
            {
                return (SolidColorBrush)this.GetValue(HoverColorProperty);
            }
            set
            {
                this.SetValue(HoverColorProperty, value);
            }
        }
        public SolidColorBrush PushColor
        {
            get
            {
                return (SolidColorBrush)this.GetValue(PushColorProperty);
            }
            set
            {
                this.SetValue(PushColorProperty, value);
            }
        }
        #endregion

    }
}
