/*
 * Saves the current model under a name the user types. The name is checked for being empty or
 * containing forbidden characters, then written as <name>.cfg in effectConfigFolder through
 * EffectConfigTool.SaveConfig and added to the model's config list, after which the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CydeRel;

namespace EffectConfigModule
{
    /// <summary>
    /// SaveConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SaveConfigWindow : Window
    {
        private EffectConfigInfo _vm;
        public Action<string, string> actValueChange { get; set; }
        public SaveConfigWindow(EffectConfigInfo vm)
        {
            InitializeComponent();
            DataContext = _vm = vm;
        }

        /// <summary>
        /// Handles drag-to-move the same way ConfigWindow does.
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
            catch
            {

            }
        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string file = FileName.Text;
                if (file.Length == 0)
                {
                    MessageBox.Show("文件名为空");
                    return;
                }
                // Rejects characters that are not allowed in file names, the ASCII double quote and
                // the typographic left quote among them.
                if (System.Text.RegularExpressions.Regex.IsMatch(file, @"[?\\*|""“<>:/]"))
                {
                    MessageBox.Show(@"名字不能含有? * : "" < > \ / | ");
                    return;
                }
                // effectConfigFolder is joined to the name with no separator, so it needs a
                // trailing one; for example, "D:\cfg\" and "night" give "D:\cfg\night.cfg".
                string fullfile = _vm.effectConfigFolder + file + ".cfg";
                EffectConfigTool.SaveConfig(_vm, fullfile);
                _vm.AddConfigPath(fullfile);
                Close();
            }
            catch (Exception ex)
            {
                // On any failure the window stays open and the full exception text is shown.
                MessageBox.Show("保存错误" + ex.ToString());
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


    }
}
