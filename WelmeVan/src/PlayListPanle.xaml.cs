/*
 * Drives a playlist panel that lets the user drag one list entry onto another to reorder the
 * shared play list in MainVM. Context-menu and double-click handlers pass the entry or file held
 * in a control's Tag or DataContext to MainVM methods and commands. A popup opened from a switch
 * button is closed by a polling timer once the pointer has left both the button and the popup.
 * Holding Up/Down or +/- on a slider keeps stepping it through a second timer. Both timers are
 * System.Timers.Timer, so their Elapsed handlers run off the UI thread and reach controls only
 * through the application Dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Timers;
using QuameNix.UI.Controls.Buttons;

namespace WelmeVan
{
    /// <summary>
    /// PlayListPanle.xaml 的交互逻辑
    /// </summary>
    public partial class PlayListPanle : UserControl
    {
        /// <summary>
        /// Set while the pointer is over the switch button; SwitchHideTimer_Elapsed reads it with
        /// bSwtichPopupHover to decide whether the popup may close.
        /// </summary>
        public bool bSwtichBtnHover { get; set; }
        public bool bSwtichPopupHover { get; set; }
        /// <summary>
        /// Created on the first hover of the switch button and reused after that; it ticks every
        /// 300 ms until a tick closes the popup.
        /// </summary>
        private Timer SwitchHideTimer;
        public PlayListPanle()
        {
            InitializeComponent();
            // The style is built in code so every generated ListBoxItem accepts drops and raises
            // its own mouse events for drag reordering, with the ListBoxItem as sender in each
            // handler.
            Style itemStyle = new Style(typeof(ListBoxItem));
            itemStyle.Setters.Add(new Setter(ListBoxItem.AllowDropProperty, true));
            itemStyle.Setters.Add(new EventSetter(ListBoxItem.PreviewMouseLeftButtonDownEvent,
                new MouseButtonEventHandler(s_PreviewMouseLeftButtonDown)));
            itemStyle.Setters.Add(new EventSetter(ListBoxItem.PreviewMouseMoveEvent,
                new MouseEventHandler(s_PreviewMouseMoveEvent)));
            itemStyle.Setters.Add(new EventSetter(ListBoxItem.PreviewMouseLeftButtonUpEvent,
                new MouseButtonEventHandler(s_PreviewMouseLeftButtonUp)));
            itemStyle.Setters.Add(new EventSetter(ListBoxItem.DropEvent,
                new DragEventHandler(playListItem_Drop)));

            playListBox.ItemContainerStyle = itemStyle;
            // The key repeat timer is subscribed once here; Slider_KeyDown and Slider_KeyUp only
            // start and stop it.
            _keyDownTimer.Elapsed += OnKeyDownTimer;
        }

        #region 拖拽
        /// <summary>
        /// Set by a left press on an item and cleared by a release, a drop or the start of a drag,
        /// so a mouse move begins a drag only after a press on an item.
        /// </summary>
        bool _isDown;
        private void s_PreviewMouseMoveEvent(object sender, MouseEventArgs e)
        {
            if (_isDown && (sender is ListBoxItem))
            {
                ListBoxItem item = (sender as ListBoxItem);
                item.IsSelected = true;
                // DoDragDrop does not return until the drag ends, so clearing the flag first keeps
                // mouse moves during or after the drag from starting another one.
                _isDown = false;
                // The dragged data is the item's DataContext, which playListItem_Drop reads back as
                // a LocalPlayListItem.
                DragDrop.DoDragDrop(item, item.DataContext, DragDropEffects.Move);
            }
        }

        private void s_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBoxItem)
            {
                _isDown = true;
                (sender as ListBoxItem).IsSelected = true;
            }
        }
        private void s_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBoxItem)
            {
                (sender as ListBoxItem).IsSelected = true;
                _isDown = false;
            }
        }
        /// <summary>
        /// Runs on the target item. Both indices come from playListBox.Items but are used on
        /// vPlayList, so the list box must show vPlayList in the same order. Dropping an item on
        /// itself changes nothing, and so does dropping data that is not a LocalPlayListItem.
        /// </summary>
        void playListItem_Drop(object sender, DragEventArgs e)
        {
            _isDown = false;
            //移动的数据
            LocalPlayListItem _move_data = e.Data.GetData(typeof(LocalPlayListItem)) as LocalPlayListItem;

            //放置位置Item
            var _place_item = sender as ListBoxItem;
            LocalPlayListItem _place_data = _place_item.DataContext as LocalPlayListItem;
            if (_move_data == null || _place_data == null)
                return;
            //得到索引
            var moveIndex = playListBox.Items.IndexOf(_move_data);
            var placeIndex = playListBox.Items.IndexOf(_place_data);

            if (moveIndex == placeIndex)
                return;

            //移位置
            if (moveIndex < placeIndex)
            {
                // Inserting before removing keeps moveIndex valid, because placeIndex + 1 is greater
                // than moveIndex. With moveIndex = 1 and placeIndex = 3, the copy goes in at 4, and
                // removing index 1 leaves the item at 3, where the target was.
                MainVM.Instance.curMonitorEffectSetting.vPlayList.Insert(placeIndex + 1, _move_data);
                MainVM.Instance.curMonitorEffectSetting.vPlayList.RemoveAt(moveIndex);
            }
            else
            {
                // Inserting at placeIndex pushes the original entry from moveIndex to moveIndex + 1.
                // With moveIndex = 3 and placeIndex = 1, the copy lands at 1 and the old entry is
                // removed from 4.
                int movedIndex = moveIndex + 1;

                //保持数量
                if (MainVM.Instance.curMonitorEffectSetting.vPlayList.Count + 1 > movedIndex)
                {
                    MainVM.Instance.curMonitorEffectSetting.vPlayList.Insert(placeIndex, _move_data);
                    MainVM.Instance.curMonitorEffectSetting.vPlayList.RemoveAt(movedIndex);
                    return;
                }
            }
        }
        #endregion

        /// <summary>
        /// Marks mouse presses inside the panel as handled so they stop bubbling up to the panel's
        /// ancestors.
        /// </summary>
        private void panelGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void panelGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void playListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// The MenuItem's Tag carries the file to delete; the cast throws if the Tag holds another
        /// type.
        /// </summary>
        private void RemoveMenu_Click(object sender, RoutedEventArgs e)
        {
            PlayListFile _file = (PlayListFile)((MenuItem)sender).Tag;
            MainVM.Instance.DeletePlayListFile(_file);
        }

        private void CleanPlayList_Click(object sender, RoutedEventArgs e)
        {
            MainVM.Instance.CleanPlayList();
        }


        /// <summary>
        /// The commands are invoked with ?., so nothing happens while MainVM has not set them.
        /// </summary>
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            LocalPlayListItem _CurPlayItem = (LocalPlayListItem)((MenuItem)sender).Tag;
            MainVM.Instance.SwicthPlayListItemCmd?.Execute(_CurPlayItem);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            LocalPlayListItem _CurPlayItem = (LocalPlayListItem)((MenuItem)sender).Tag;
            MainVM.Instance.DeletePlayListItemCmd?.Execute(_CurPlayItem);
        }

        /// <summary>
        /// A double-click on an entry's play button switches to the entry bound as the button's
        /// DataContext.
        /// </summary>
        private void playBtn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FXIconButton _btn = (FXIconButton)sender;
            LocalPlayListItem _CurPlayItem = (LocalPlayListItem)_btn.DataContext;
            MainVM.Instance.SwicthPlayListItemCmd?.Execute(_CurPlayItem);
        }

        /// <summary>
        /// Opening the popup also starts the 300 ms poll. Each hover flag has its own enter/leave
        /// pair, so moving from the button into the popup keeps it open as long as one flag is set
        /// when a tick fires.
        /// </summary>
        private void SwitchSetting_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                bSwtichBtnHover = true;

                if (SwitchHideTimer == null)
                {
                    SwitchHideTimer = new Timer();
                    SwitchHideTimer.Interval = 300;
                    SwitchHideTimer.Elapsed += SwitchHideTimer_Elapsed;
                }

                if (!SwitchHideTimer.Enabled)
                {
                    SwitchHideTimer.Start();
                }

                if (!SwitchPopup.IsOpen)
                    SwitchPopup.IsOpen = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Leaving only clears the flag; the popup closes at the next timer tick that finds both
        /// flags clear.
        /// </summary>
        private void SwitchSetting_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                bSwtichBtnHover = false;
            }
            catch
            {

            }
        }

        private void SwitchPopup_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                bSwtichPopupHover = true;
            }
            catch
            {

            }
        }

        private void SwitchPopup_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                bSwtichPopupHover = false;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The flags are checked here to avoid needless dispatches,
        /// then checked again on the UI thread, because the pointer may re-enter between the tick
        /// and the dispatched call. Stopping the timer there ends the poll until the next hover
        /// starts it again.
        /// </summary>
        private void SwitchHideTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (bSwtichBtnHover || bSwtichPopupHover)
                    return;

                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                  {
                      try
                      {
                          if (bSwtichBtnHover || bSwtichPopupHover)
                              return;

                          SwitchHideTimer.Stop();
                          SwitchPopup.IsOpen = false;
                      }
                      catch
                      {

                      }
                  });
            }
            catch
            {
            }
        }

        /// <summary>
        /// AutoReset is left at its default, so while a key is held this ticks every 500 ms and
        /// steps the slider once per tick.
        /// </summary>
        private Timer _keyDownTimer = new Timer(500);
        private bool _keyDownAdd;
        private Slider _sliderKeying;
        /// <summary>
        /// Steps by exactly 1, whatever the slider's SmallChange is, and stops at the bounds. From
        /// Value 5 with Maximum 7, holding Up gives 6 at once, 7 at the first tick, and then it
        /// stays at 7. Nothing happens once Slider_KeyUp has cleared _sliderKeying.
        /// </summary>
        private void OnKeyDownTimer(object sender, ElapsedEventArgs e)
        {
            System.Windows.Application.Current?.Dispatcher?.InvokeAsync(() =>
            {
                if (_sliderKeying == null)
                    return;

                if (_keyDownAdd)
                {
                    if (_sliderKeying.Value < _sliderKeying.Maximum)
                    {
                        _sliderKeying.Value++;
                    }
                }
                else
                {
                    if (_sliderKeying.Value > _sliderKeying.Minimum)
                    {
                        _sliderKeying.Value--;
                    }
                }
            });
        }

        /// <summary>
        /// The first step happens at once on the key event, and the timer repeats it after that.
        /// Keys other than Up, Down, Add and Subtract still set _sliderKeying but do not start the
        /// timer.
        /// </summary>
        private void Slider_KeyDown(object sender, KeyEventArgs e)
        {
             var slider = (Slider)sender;
            _sliderKeying = slider;
            if (e.Key == Key.Down || e.Key == Key.Subtract)
            {
                if (slider.Value > slider.Minimum)
                {
                    slider.Value--;
                }
                _keyDownAdd = false;
                _keyDownTimer.Start();
            }
            else if (e.Key == Key.Up || e.Key == Key.Add)
            {
                if (slider.Value < slider.Maximum)
                {
                    slider.Value++;
                }
                _keyDownAdd = true;
                _keyDownTimer.Start();
            }
        }

        /// <summary>
        /// _sliderKeying is cleared on any key release, so a pending tick finds null and does
        /// nothing, but the timer stops only for the four stepping keys.
        /// </summary>
        private void Slider_KeyUp(object sender, KeyEventArgs e)
        {
            var slider = (Slider)sender;
            _sliderKeying = null;
            if (e.Key == Key.Down || e.Key == Key.Subtract)
            {
                _keyDownTimer.Stop();
            }
            else if (e.Key == Key.Up || e.Key == Key.Add)
            {
                _keyDownTimer.Stop();
            }
        }
    }
}
