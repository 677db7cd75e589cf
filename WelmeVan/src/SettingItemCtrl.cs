/*
 * A Button for a settings row, carrying a main icon with size, a third icon with size and
 * visibility, and a hover background brush. The class holds no logic; the style found through its
 * default style key uses these values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelmeVan
{
	public class SettingItemCtrl : Button
	{
		static SettingItemCtrl()
		{
			// Makes WPF look up a style keyed by SettingItemCtrl instead of the plain Button
			// style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SettingItemCtrl), new FrameworkPropertyMetadata(typeof(SettingItemCtrl)));
		}

		#region 图标/背景

		/// <summary>
		/// Both icons are typed BitmapImage, so other ImageSource kinds are rejected by SetValue.
		/// Unset icons read as null.
		/// </summary>
		public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(BitmapImage), typeof(SettingItemCtrl));
		public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(double), typeof(SettingItemCtrl));
		public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(double), typeof(SettingItemCtrl));

		public static readonly DependencyProperty ThirdIconProperty = DependencyProperty.Register("ThirdIcon", typeof(BitmapImage), typeof(SettingItemCtrl));
		/// <summary>
		/// These sizes are int while the main icon's are double, so a double assigned in code needs
		/// a cast. Unset values read as 0.
		/// </summary>
		public static readonly DependencyProperty ThirdIconWidthProperty = DependencyProperty.Register("ThirdIconWidth", typeof(int), typeof(SettingItemCtrl));
		public static readonly DependencyProperty ThirdIconHeightProperty = DependencyProperty.Register("ThirdIconHeight", typeof(int), typeof(SettingItemCtrl));
		/// <summary>
		/// With no metadata, the default is Visibility.Visible, the enum's zero value, so the third
		/// icon counts as visible until set otherwise.
		/// </summary>
		public static readonly DependencyProperty ThirdIconVisibilityProperty = DependencyProperty.Register("ThirdIconVisibility", typeof(Visibility), typeof(SettingItemCtrl));

		/// <summary>
		/// Typed SolidColorBrush; it is null until set.
		/// </summary>
		public static readonly DependencyProperty HoverBackgroundProperty = DependencyProperty.Register("HoverBackground", typeof(SolidColorBrush), typeof(SettingItemCtrl));
		public BitmapImage Icon
		{
			get
			{
				return (BitmapImage)GetValue(IconProperty);
			}
			set
			{
				SetValue(IconProperty, value);
			}
		}
		public double IconWidth
		{
			get
			{
				return (double)GetValue(IconWidthProperty);
			}
			set
			{
				SetValue(IconWidthProperty, value);
			}
		}
		public double IconHeight
		{
			get
			{
				return (double)GetValue(IconHeightProperty);
			}
			set
			{
				SetValue(IconHeightProperty, value);
			}
		}
		public BitmapImage ThirdIcon
		{
			get
			{
				return (BitmapImage)GetValue(ThirdIconProperty);
			}
			set
			{
				SetValue(ThirdIconProperty, value);
			}
		}
		/// <summary>
		/// Like every wrapper here, it is skipped by XAML and bindings, which use the dependency
		/// property directly.
		/// </summary>
		public int ThirdIconWidth
		{
			get
			{
				return (int)GetValue(ThirdIconWidthProperty);
			}
			set
			{
				SetValue(ThirdIconWidthProperty, value);
			}
		}
		public int ThirdIconHeight
		{
			get
			{
				return (int)GetValue(ThirdIconHeightProperty);
			}
			set
			{
				SetValue(ThirdIconHeightProperty, value);
			}
		}
		public Visibility ThirdIconVisibility
		{
			get
			{
				return (Visibility)GetValue(ThirdIconVisibilityProperty);
			}
			set
			{
				SetValue(ThirdIconVisibilityProperty, value);
			}
		}
		public SolidColorBrush HoverBackground
		{
			get
			{
				return (SolidColorBrush)GetValue(HoverBackgroundProperty);
			}
			set
			{
				SetValue(HoverBackgroundProperty, value);
			}
		}
		#endregion
	}
}
