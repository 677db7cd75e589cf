using CydeRel;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EffectConfigModule
{
    /// <summary>
    /// SaveDesignWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SaveDesignWindow : Window
    {
        private EffectConfigInfo _vm;

        public Action<string, string> actValueChange { get; set; }

        public SaveDesignWindow(EffectConfigInfo vm)
        {
            InitializeComponent();

            DataContext = _vm = vm;
        }

        /// <summary>
        /// Reads the size from a laid-out element and converts it from device-independent units to
        /// pixels. The element must already be measured, or ActualWidth and ActualHeight are 0.
        /// </summary>
        public SaveDesignWindow(EffectConfigInfo vm, FrameworkElement element)
        {
            InitializeComponent();

            DataContext = _vm = vm;

            var presentationSource = PresentationSource.FromVisual(element);
            double dpi = 96;
            if (presentationSource?.CompositionTarget != null)
            {
                // M11 is the horizontal device scale, e.g. 1.5 at 150%. Without a presentation
                // source, as for an element not on screen, 96 and 100% are kept. An 800x600
                // element at 1.5 gives "1200x900 150%".
                dpi = 96 * presentationSource.CompositionTarget.TransformToDevice.M11;
            }
            double dpiScale = dpi / 96.0;

            Size designSize = new Size(element.ActualWidth * dpiScale, element.ActualHeight * dpiScale);

            //write to UI
            DesignRatio.Text = $"{(int)designSize.Width}x{(int)designSize.Height} {(int)(dpiScale*100)}%";
        }

        /// <summary>
        /// Here dpi is a scale factor, not dots per inch, and designSize is written unscaled:
        /// 1920x1080 with 1.25 gives "1920x1080 125%".
        /// </summary>
        public SaveDesignWindow(EffectConfigInfo vm, Size designSize,double dpi =1.0)
        {
            InitializeComponent();

            DataContext = _vm = vm;
            DesignRatio.Text = $"{(int)designSize.Width}x{(int)designSize.Height} {(int)(dpi * 100)}%";
        }

        /// <summary>
        /// WindowStyle is None, so there is no title bar; dragging any free area moves the window.
        /// DragMove throws if the left button is no longer down, and that is swallowed.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ButtonState == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            }
            catch (Exception) { }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string name = this.FileName.Text;
                if (string.IsNullOrEmpty(name))
                {
                    MessageBox.Show("文件名为空");
                    return;
                }

                // The name becomes a folder name, so characters Windows forbids in paths are
                // rejected, as is the curly opening quote.
                if (Regex.IsMatch(name, "[?\\\\*|\"“<>:/]"))
                {
                    MessageBox.Show("名字不能含有? * : \" < > \\ / | ");
                    return;
                }

                string folder = $"{PathHelp.GetAppdataPath()}\\WelmeVan\\Design\\{name}\\";

                bool isSavePlugin = SavePlugin.IsChecked.Value;

                // Answering No skips the save, but the window still closes below.
                if (Directory.Exists(folder))
                {
                    var result = MessageBox.Show("已经存在相同文件,是否覆盖", "提示", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        EffectConfigTool.SaveDesign(_vm, name, this.DesignName.Text,
                            this.FileDesc.Text, this.Author.Text, this.Email.Text, DesignRatio.Text, isSavePlugin);
                    }
                }
                else
                {
                    EffectConfigTool.SaveDesign(_vm, name, this.DesignName.Text,
                      this.FileDesc.Text, this.Author.Text, this.Email.Text, DesignRatio.Text, isSavePlugin);
                }

                Close();
            }
            catch (Exception ex)
            {

                // On failure the window stays open, so the user can change the input and save
                // again.
                MessageBox.Show($"保存错误{ex.ToString()}");
            }

        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void RandomFileName_Click(object sender, RoutedEventArgs e)
        {
            // A GUID holds only hex digits and hyphens, so it always passes the character check.
            FileName.Text = Guid.NewGuid().ToString();
        }
    }
}
