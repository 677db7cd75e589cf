/*
 * Hosts a draggable settings window for an EffectConfigInfo model, which the caller passes to
 * SetDataContext before the window loads. Each control handler reads the changed EffectConfigItem
 * from its sender's DataContext and passes a key and a string value to OnValueChange, which
 * restarts auto switching when it is on and forwards the pair to actValueChange. The three
 * constructors set the design size and scale that are later handed to SaveDesignWindow. The
 * windows for saving configs, saving designs and auto-switch settings are each held in a field
 * that is set while the window is open and cleared by its Closed handler. Mouse shielding is
 * switched on at load and off at close, and a held arrow key on a slider repeats through a 500 ms
 * timer whose ticks run on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CydeRel;
using System.IO;
using System.Timers;
using System.Windows.Controls.Primitives;
using System.Drawing;
using EffectConfigModule.Help;

namespace EffectConfigModule
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// The model from SetDataContext; OnLoadedEvent and almost every handler dereference it, so
        /// SetDataContext has to run before the window loads.
        /// </summary>
        private EffectConfigInfo _vm;
        /// <summary>
        /// Receives every key/value pair that reaches OnValueChange; when it is null the
        /// notification is skipped.
        /// </summary>
        public Action<string, string> actValueChange { get; set; }
        /// <summary>
        /// After an arrow KeyDown on a slider, each 500 ms tick moves _curSlider one more step
        /// until KeyUp, loss of focus or closing stops it. System.Timers.Timer raises Elapsed on a
        /// thread-pool thread, which is why OnKeyDownTimer hops to the dispatcher.
        /// </summary>
        private System.Timers.Timer _keyDownTimer = new System.Timers.Timer(500);
        /// <summary>
        /// Size passed to SaveDesignWindow; it stays 1920x1080 unless a constructor supplies
        /// another one.
        /// </summary>
        private System.Windows.Size _designSize = new System.Windows.Size(1920, 1080);
        /// <summary>
        /// Scale relative to 96 DPI, where 1 means no scaling; it is also passed to
        /// SaveDesignWindow.
        /// </summary>
        private double _dpi = 1;
        /// <summary>
        /// Converts between the font text stored in fontItem.value and the System.Drawing.Font used
        /// by the font dialog.
        /// </summary>
        private System.Drawing.FontConverter _fontConverter = new System.Drawing.FontConverter();
        /// <summary>
        /// The slider that last received an arrow KeyDown; the timer ticks step this slider.
        /// </summary>
        Slider _curSlider;
        /// <summary>
        /// Direction of the timed repeats: true steps up by 1 (Right/Down), false steps down by 1
        /// (Left/Up).
        /// </summary>
        bool _keyDownAdd;
        /// <summary>
        /// Keeps the default 1920x1080 design size and a scale of 1.
        /// </summary>
        public ConfigWindow()
        {
            InitializeComponent();
            this.Loaded += OnLoadedEvent;
            this.Closed += OnClosedEvent;
            _keyDownTimer.Elapsed += OnKeyDownTimer;

        }
        /// <summary>
        /// Derives the design size in device pixels from another element. For example, a 1280x720
        /// element on a 144 DPI display has M11 = 1.5, so dpiX is 144, scale is 1.5 and the design
        /// size is 1920x1080. If the element has no presentation source, the scale stays 1.
        /// </summary>
        public ConfigWindow(FrameworkElement element)
        {
            InitializeComponent();
            PresentationSource source = PresentationSource.FromVisual(element);
            double dpiX = 96;
            if (source?.CompositionTarget != null)
            {
                dpiX = 96 * source.CompositionTarget.TransformToDevice.M11;
            }
            double scale = dpiX / 96;
            _dpi = scale;
            // ActualWidth and ActualHeight are device-independent units, so multiplying by the
            // scale gives physical pixels; both are 0 if the element has not been laid out yet.
            _designSize = new System.Windows.Size(element.ActualWidth * scale, element.ActualHeight * scale);
            this.Loaded += OnLoadedEvent;
            this.Closed += OnClosedEvent;
            _keyDownTimer.Elapsed += OnKeyDownTimer;
        }
        /// <summary>
        /// Takes the design size and scale as given; dpi defaults to 1.
        /// </summary>
        public ConfigWindow(System.Windows.Size designSize, double dpi = 1)
        {
            InitializeComponent();
            _dpi = dpi;
            _designSize = designSize;
            this.Loaded += OnLoadedEvent;
            this.Closed += OnClosedEvent;
            _keyDownTimer.Elapsed += OnKeyDownTimer;
        }
        /// <summary>
        /// Turns on mouse shielding and sets the width from effectConfigShowMore: 360 for the
        /// collapsed view and 661 with the config list shown. These are the same widths that
        /// ShowCfgList_Click and HideCfgList_Click use.
        /// </summary>
        private void OnLoadedEvent(object sender, RoutedEventArgs e)
        {
            // InvokeAsync queues the work on the dispatcher, so it runs after this handler has
            // returned rather than inline.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                MouseHookManager.Instance.SetShieldMouse(true);
                if (_vm.effectConfigShowMore == 0)
                {
                    ContentGrids.Width = 360;
                    Width = 360;
                }
                else
                {
                    ContentGrids.Width = 661;
                    Width = 661;
                }
            });

        }
        /// <summary>
        /// Undoes the mouse shielding turned on at load, releases the key repeat timer and closes
        /// the child windows. _saveDesignWindow is not closed here, so a design window can outlive
        /// this one.
        /// </summary>
        private void OnClosedEvent(object sender, EventArgs e)
        {
            MouseHookManager.Instance.SetShieldMouse(false);
            // Disposing stops further Elapsed events and releases the timer.
            _keyDownTimer.Dispose();
            if (_saveConfigWindow != null)
            {
                _saveConfigWindow.Close();
                _saveConfigWindow = null;
            }
            if (_autoCfgWindow != null)
            {
                _autoCfgWindow.Close();
                _autoCfgWindow = null;
            }
        }
        /// <summary>
        /// Each of these three fields is non-null only while its window is open; the Closed lambdas
        /// reset it to null, which allows another one to be opened.
        /// </summary>
        private SaveConfigWindow _saveConfigWindow;
        private SaveDesignWindow _saveDesignWindow;
        private AutoCfgWindow _autoCfgWindow;

        /// <summary>
        /// The same object serves both as the binding source and as the model the handlers use.
        /// </summary>
        public void SetDataContext(EffectConfigInfo vm)
        {
            DataContext = _vm = vm;
        }

        /// <summary>
        /// A left-button press anywhere on the window moves it. DragMove throws
        /// InvalidOperationException when the left button is not down, and the empty catch swallows
        /// that.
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

        /// <summary>
        /// Resets every item with a non-negative typeIndex to its default, except folder dropdowns
        /// and folder selects; items with a negative typeIndex are left alone. Any exception stops the loop partway
        /// through.
        /// </summary>
        private void Restore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var item in _vm.items)
                {
                    if (item.typeIndex >= 0 && item.typeIndex != (int)EffectType.FolderDropdown && item.typeIndex != (int)EffectType.FolderSelect)
                    {
                        item.SetValue(item.defaultValue);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Saves to the current config path before closing; if the save throws, the window stays
        /// open and the error is shown.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EffectConfigTool.SaveConfig(_vm, _vm.effectConfigPath);
                Close();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Every value handler ends here. When auto switching is on (effectAutoSwitchConfig == 1),
        /// it is stopped and started again, so each edit restarts it; then actValueChange receives
        /// the key and the value as text.
        /// </summary>
        void OnValueChange(string key, string value)
        {
            if (_vm.effectAutoSwitchConfig == 1)
            {
                _vm.StopSwtich();
                _vm.StartSwtich();
            }
            actValueChange?.Invoke(key, value);
        }
        /// <summary>
        /// label信息change
        /// </summary>
        private void label_change(object sender, RoutedEventArgs e)
        {
            // Like the other value handlers, this one takes the EffectConfigItem from the sender's
            // DataContext.
            EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
            OnValueChange(item.key, item.labelItem.value);
        }

        /// <summary>
        /// 开关信息
        /// </summary>
        private void check_change(object sender, RoutedEventArgs e)
        {
            EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
            // Listeners receive the value as its ToString text.
            OnValueChange(item.key, item.checkboxItem.value.ToString());
        }

        private void list_change(object sender, RoutedEventArgs e)
        {
            EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
            // GetValue turns the whole list into one string; the list editing handlers below
            // report that same string after each change.
            OnValueChange(item.key, item.listItem.GetValue());
        }

        /// <summary>
        /// 下拉框
        /// </summary>
        private void combo_changed(object sender, SelectionChangedEventArgs e)
        {
            EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
            OnValueChange(item.key, item.dropdownItem.value.ToString());
        }
        private void folderDropdown_changed(object sender, SelectionChangedEventArgs e)
        {
            EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
            OnValueChange(item.key, item.folderItem.value.ToString());
        }

        private void color_change(object sender, RoutedEventArgs e)
        {
            EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
            OnValueChange(item.key, item.colorItem.value);
        }

        /// <summary>
        /// Opens the Windows Forms color dialog on the item's current colour and writes the choice
        /// back in HTML form, such as "#FF0000". This handler does not call OnValueChange itself.
        /// </summary>
        private void colorChoose_click(object sender, RoutedEventArgs e)
        {
            try
            {
                EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
                System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
                dialog.AllowFullOpen = true;
                dialog.AnyColor = true;
                // FromHtml throws on text it cannot parse; the catch then swallows the error and
                // no dialog opens.
                dialog.Color = System.Drawing.ColorTranslator.FromHtml(item.colorItem.value);

                if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
                {
                    //获取颜色值
                    System.Drawing.Color curColor = dialog.Color;
                    item.colorItem.value = System.Drawing.ColorTranslator.ToHtml(curColor);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Fires on every change to Value, including each step from the key repeat timer, so a held
        /// arrow key sends one notification per step.
        /// </summary>
        private void slider_changed(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
                OnValueChange(item.key, item.sliderItem.value.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the chosen file into folderItem.path and selects it. If a file with that name
        /// already exists, only a Yes answer overwrites it, but either answer selects the name. A
        /// file that did not exist before is also added to items. Any failure, such as a missing
        /// folder or a locked file, is swallowed without a message.
        /// </summary>
        private void folderDropdownAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                if (!string.IsNullOrEmpty(item.folderItem.filter))
                {
                    var filter = item.folderItem.filter;
                    // A dialog filter reads '|' as the separator between label and pattern, so the
                    // item's '|'-separated patterns are joined with ';' under a single "Files"
                    // label. For example, "*.png|*.jpg" becomes "Files|*.png;*.jpg".
                    filter = filter.Replace('|', ';');
                    dialog.Filter = "Files|" + filter;
                }
                else
                {
                    dialog.Filter = "所有文件|*.*";
                }
                if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
                {
                    string file = dialog.FileName;
                    string fileName = System.IO.Path.GetFileName(file);

                    // The copy keeps the chosen file's name: picking C:\a\x.png with a path of
                    // D:\fx gives D:\fx\x.png.
                    string target = item.folderItem.path + "\\" + fileName;
                    if (System.IO.File.Exists(target))
                    {
                        MessageBoxResult res = System.Windows.MessageBox.Show("已经存在相同文件,是否覆盖", "提示", MessageBoxButton.YesNo);
                        if (res == MessageBoxResult.Yes)
                        {
                            System.IO.File.Copy(file, target, true);
                        }
                        // The existing name is selected whether or not the user allowed the
                        // overwrite.
                        item.folderItem.value = fileName;
                        OnValueChange(item.key, fileName);
                    }
                    else
                    {

                        System.IO.File.Copy(file, target, true);
                        item.folderItem.items.Add(fileName);
                        item.folderItem.value = fileName;
                        OnValueChange(item.key, fileName);
                    }


                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Stores the full path of the chosen file and copies nothing. The filter is used exactly
        /// as given, so it must be a valid label|pattern filter; an invalid one makes the Filter
        /// setter throw ArgumentException, which the catch swallows.
        /// </summary>
        private void file_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                if (!string.IsNullOrEmpty(item.folderSelItem.filter))
                {
                    dialog.Filter = item.folderSelItem.filter;
                }
                else
                {
                    dialog.Filter = "所有文件|*.*";
                }
                if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
                {
                    string file = dialog.FileName;
                    item.folderSelItem.value = file;
                    OnValueChange(item.key, item.folderSelItem.value);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Passes the font through FontConverter's text form, for example "Arial, 12pt". Only OK
        /// stores the chosen font and reports it.
        /// </summary>
        private void font_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
                System.Windows.Forms.FontDialog dialog = new System.Windows.Forms.FontDialog();
                dialog.ShowApply = true;
                if (!string.IsNullOrEmpty(item.fontItem.value))
                {
                    // If the stored text cannot be converted, an exception is thrown here and the
                    // catch skips the dialog entirely.
                    dialog.Font = _fontConverter.ConvertFromString(item.fontItem.value) as System.Drawing.Font;
                }

                if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
                {
                    item.fontItem.value = _fontConverter.ConvertToString(dialog.Font);
                    OnValueChange(item.key, item.fontItem.value);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Text-box counterparts of the dialog handlers, which report typed changes as they happen.
        /// </summary>
        private void folderSelect_changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
                OnValueChange(item.key, item.folderSelItem.value.ToString());
            }
            catch
            {
            }
        }
        private void fontSelect_changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
                OnValueChange(item.key, item.fontItem.value.ToString());
            }
            catch
            {
            }
        }


        #region 配置
        /// <summary>
        /// Widens the window to 661 and records the choice in effectConfigShowMore, which
        /// OnLoadedEvent reads to pick the width at the next load.
        /// </summary>
        private void ShowCfgList_Click(object sender, RoutedEventArgs e)
        {
            _vm.effectConfigShowMore = 1;
            ContentGrids.Width = 661;
            Width = 661;
        }

        private void HideCfgList_Click(object sender, RoutedEventArgs e)
        {
            _vm.effectConfigShowMore = 0;
            ContentGrids.Width = 360;
            Width = 360;
        }

        /// <summary>
        /// Only one save window at a time; the Closed handler clears _saveConfigWindow so that another one can be
        /// opened.
        /// </summary>
        private void SaveConfig_Click(object sender, RoutedEventArgs e)
        {
            if (_saveConfigWindow == null)
            {
                _saveConfigWindow = new SaveConfigWindow(_vm);
                _saveConfigWindow.Closed += (s, d) =>
                {
                    try
                    {
                        _saveConfigWindow = null;
                    }
                    catch
                    {
                    }
                };
                _saveConfigWindow.Owner = this;
                _saveConfigWindow.Show();
            }
        }
        /// <summary>
        /// Saves to the current config path on every click, even when a design window is already
        /// open. It then opens at most one SaveDesignWindow, centred on this window, with the
        /// stored design size and scale.
        /// </summary>
        private void SaveDesign_Click(object sender, RoutedEventArgs e)
        {
            EffectConfigTool.SaveConfig(_vm, _vm.effectConfigPath);
            if (_saveDesignWindow == null)
            {
                _saveDesignWindow = new SaveDesignWindow(_vm, _designSize, _dpi);
                _saveDesignWindow.Closed += (s, d) =>
                {
                    try
                    {
                        _saveDesignWindow = null;
                    }
                    catch
                    {
                    }
                };
                _saveDesignWindow.Owner = this;
                _saveDesignWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _saveDesignWindow.Show();
            }
        }
        /// <summary>
        /// Loads the chosen .cfg file into the model and then calls CleanStopSwich. Any error,
        /// including a failed load, is swallowed without a message.
        /// </summary>
        private void LoadConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "cfg|*.cfg";
                if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
                {
                    string file = dialog.FileName;
                    _vm.LoadConfigPath(file);
                    _vm.CleanStopSwich();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Toggles according to the current flag: 0 starts auto switching, and any other value
        /// stops it.
        /// </summary>
        private void AutoSwitchConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //自动切换配置
                if (_vm.effectAutoSwitchConfig == 0)
                {
                    _vm.StartSwtich();
                }
                else
                {
                    _vm.StopSwtich();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Uses the same one-window-at-a-time pattern as SaveConfig_Click, here for the auto-switch
        /// settings window.
        /// </summary>
        private void AutoSwitchSetting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_autoCfgWindow == null)
                {
                    _autoCfgWindow = new AutoCfgWindow(_vm);
                    _autoCfgWindow.Closed += (s, d) =>
                    {
                        try
                        {
                            _autoCfgWindow = null;
                        }
                        catch
                        {
                        }
                    };
                    _autoCfgWindow.Owner = this;
                    _autoCfgWindow.Show();
                }
            }
            catch
            {

            }
        }

        private void useConfig_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                EffectConfigFileInfo file = ((FrameworkElement)sender).DataContext as EffectConfigFileInfo;
                if (file != null)
                {
                    _vm.SelectConfigPath(file.index, true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// hoverSwitchIndex tracks the config row under the mouse.
        /// </summary>
        private void CfgFileItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                EffectConfigFileInfo file = ((FrameworkElement)sender).DataContext as EffectConfigFileInfo;
                if (file != null)
                {
                    _vm.hoverSwitchIndex = file.index;
                }
            }
            catch
            {
            }
        }

        private void CfgFileItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            EffectConfigFileInfo file = ((FrameworkElement)sender).DataContext as EffectConfigFileInfo;
            if (file != null)
            {
                // The value is reset to 0 only if no other row has claimed it since, so an Enter
                // from the next row that arrives before this Leave is not undone.
                if (_vm.hoverSwitchIndex == file.index)
                {
                    _vm.hoverSwitchIndex = 0;
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, showing the index and file name, and deletes through the model
        /// only on Yes.
        /// </summary>
        private void delBtn_Click(object sender, RoutedEventArgs e)
        {
            EffectConfigFileInfo file = ((FrameworkElement)sender).DataContext as EffectConfigFileInfo;
            if (file != null)
            {
                var res = System.Windows.Forms.MessageBox.Show(
                    $"是否删除{file.index}:{file.fileName}", "删除配置",
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                   System.Windows.Forms.MessageBoxIcon.Warning);
                if (System.Windows.Forms.DialogResult.Yes == res)
                {
                    _vm.DeleteConfig(file.index);
                }
            }
        }

        /// <summary>
        /// Selects the pressed config by its index, with the same call the double-click handler
        /// makes.
        /// </summary>
        private void CfgFileItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            EffectConfigFileInfo file = ((FrameworkElement)sender).DataContext as EffectConfigFileInfo;
            if (file != null)
            {
                _vm.SelectConfigPath(file.index, true);
            }
        }

        /// <summary>
        /// Moves the slider one step within its range and starts the repeat timer in that
        /// direction: Left and Up step down, Right and Down step up. For example, with Value 5 in a
        /// range of 0 to 10, Right gives 6 at once, then 7, 8 and so on every 500 ms until it
        /// reaches 10 or the key is released.
        /// </summary>
        private void Slider_KeyDown(object sender, KeyEventArgs e)
        {
            var slider = _curSlider = (Slider)sender;
            if (e.Key == Key.Left || e.Key == Key.Up)
            {
                if (slider.Value > slider.Minimum)
                {
                    slider.Value = slider.Value - 1;
                }
                _keyDownAdd = false;
                _keyDownTimer.Start();
            }
            else if (e.Key == Key.Right || e.Key == Key.Down)
            {
                if (slider.Value < slider.Maximum)
                {
                    slider.Value = slider.Value + 1;
                }
                _keyDownAdd = true;
                _keyDownTimer.Start();
            }

        }
        /// <summary>
        /// Releasing either arrow key direction stops the timer, whichever direction started it.
        /// </summary>
        private void Slider_KeyUp(object sender, KeyEventArgs e)
        {
            var slider = (Slider)sender;
            if (e.Key == Key.Left || e.Key == Key.Up)
            {
                _keyDownTimer.Stop();
            }
            else if (e.Key == Key.Right || e.Key == Key.Down)
            {
                _keyDownTimer.Stop();
            }

        }

        /// <summary>
        /// A slider that loses focus (another window, another control) gets no KeyUp, so the
        /// repeats stop here.
        /// </summary>
        private void Slider_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _keyDownTimer.Stop();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the slider is changed only inside the dispatcher
        /// callback. A tick queued just before Stop can still move the slider once more. When there
        /// is no current Application, the tick does nothing.
        /// </summary>
        private void OnKeyDownTimer(object sender, ElapsedEventArgs e)
        {
            Application.Current?.Dispatcher?.InvokeAsync(() =>
            {
                if (_keyDownAdd)
                {
                    if (_curSlider.Value < _curSlider.Maximum)
                    {
                        _curSlider.Value = _curSlider.Value + 1;
                    }
                }
                else
                {
                    if (_curSlider.Value > _curSlider.Minimum)
                    {
                        _curSlider.Value = _curSlider.Value - 1;
                    }
                }
            });
        }
        #endregion
        #region 文本处理

        /// <summary>
        /// Overload for text boxes: it copies the text into labelItem.value before reporting it,
        /// whereas the RoutedEventArgs overload reports the value that is already bound.
        /// </summary>
        private void label_change(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var tb = (TextBox)sender;
            EffectConfigItem item = ((FrameworkElement)sender).DataContext as EffectConfigItem;
            item.labelItem.value = tb.Text;
            OnValueChange(item.key, item.labelItem.value);
        }
        #endregion

        #region List文本处理
        /// <summary>
        /// The text to add comes from the button's Tag. Empty text is ignored, and an exact,
        /// case-sensitive duplicate is refused with a message.
        /// </summary>
        private void AddList_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as Button;
            string addItem = element.Tag as string;
            if (string.IsNullOrEmpty(addItem))
            {
                return;
            }
            EffectConfigItem item = element.DataContext as EffectConfigItem;
            if (item != null)
            {
                foreach (var it in item.listItem.items)
                {
                    if (it.value == addItem)
                    {
                        MessageBox.Show("已经存在此项");
                        return;
                    }
                }
                listValue lit = new listValue();
                lit.value = addItem;
                item.listItem.items.Add(lit);
                OnValueChange(item.key, item.listItem.GetValue());
            }
        }
        /// <summary>
        /// The listValue comes from the menu item's DataContext, but the owning EffectConfigItem
        /// comes from a ListBox. A context menu sits outside the visual tree, so the code walks up
        /// from its PlacementTarget to the first ListBox ancestor and uses that ListBox's
        /// DataContext. RemoveList_Click, DownList_Click and CleanList_Click find the owner the
        /// same way.
        /// </summary>
        private void UpList_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }
            listValue lit = (listValue)item.DataContext;
            if (lit == null)
            {
                return;
            }
            // The walk starts at the placement target's parent, so the target itself is never
            // tested.
            var parent = VisualTreeHelper.GetParent(((ContextMenu)item.Parent).PlacementTarget);
            while (parent != null)
            {
                if (parent is System.Windows.Controls.ListBox)
                {
                    break;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (parent == null)
            {
                return;
            }
            EffectConfigItem eitem = (parent as ListBox).DataContext as EffectConfigItem;
            if (eitem == null)
            {
                return;
            }
            int index = eitem.listItem.items.IndexOf(lit);
            // Index 0 is already first, and -1 means the value is not in this list. For example,
            // an entry at index 2 moves to index 1.
            if (index <= 0)
            {
                return;
            }
            eitem.listItem.items.Move(index, index - 1);
            OnValueChange(eitem.key, eitem.listItem.GetValue());
        }
        private void RemoveList_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }
            listValue lit = (listValue)item.DataContext;
            if (lit == null)
            {
                return;
            }
            var parent = VisualTreeHelper.GetParent(((ContextMenu)item.Parent).PlacementTarget);
            while (parent != null)
            {
                if (parent is System.Windows.Controls.ListBox)
                {
                    break;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (parent == null)
            {
                return;
            }
            EffectConfigItem eitem = (parent as ListBox).DataContext as EffectConfigItem;
            if (eitem == null)
            {
                return;
            }
            // If the value is not in this list, nothing is removed, but the change is still
            // reported.
            eitem.listItem.items.Remove(lit);
            OnValueChange(eitem.key, eitem.listItem.GetValue());
        }
        private void DownList_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }
            listValue lit = (listValue)item.DataContext;
            if (lit == null)
            {
                return;
            }
            var parent = VisualTreeHelper.GetParent(((ContextMenu)item.Parent).PlacementTarget);
            while (parent != null)
            {
                if (parent is System.Windows.Controls.ListBox)
                {
                    break;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (parent == null)
            {
                return;
            }
            EffectConfigItem eitem = (parent as ListBox).DataContext as EffectConfigItem;
            if (eitem == null)
            {
                return;
            }
            int index = eitem.listItem.items.IndexOf(lit);
            // Stops at -1 (not found) and at the last index. For example, with 4 items, index 3
            // stays where it is and index 1 moves to 2.
            if (index == -1 || index >= eitem.listItem.items.Count - 1)
            {
                return;
            }
            eitem.listItem.items.Move(index, index + 1);
            OnValueChange(eitem.key, eitem.listItem.GetValue());
        }
        /// <summary>
        /// Clears every entry of the list the menu was opened on, without asking, and reports the
        /// empty list.
        /// </summary>
        private void CleanList_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other menu handlers, this one casts directly, so the sender must be a
            // MenuItem inside a ContextMenu.
            var parent = VisualTreeHelper.GetParent(((ContextMenu)((MenuItem)sender).Parent).PlacementTarget);
            while (parent != null)
            {
                if (parent is System.Windows.Controls.ListBox)
                {
                    break;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (parent == null)
            {
                return;
            }
            EffectConfigItem eitem = (parent as ListBox).DataContext as EffectConfigItem;
            if (eitem == null)
            {
                return;
            }
            eitem.listItem.items.Clear();
            OnValueChange(eitem.key, eitem.listItem.GetValue());
        }
        #endregion
    }
}
