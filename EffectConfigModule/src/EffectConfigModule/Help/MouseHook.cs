using System;
using App = System.Windows.Application;
using System.Runtime.InteropServices;

namespace EffectConfigModule.Help
{
    /// <summary>
    /// 鼠标钩子类
    /// </summary>
    public class MouseHook : GlobalHook
    {
        /// <summary>
        /// When true, down, up, click and double-click are not raised; wheel and move still are.
        /// </summary>
        public bool _shieldMouseInteraction = false;

        /// <summary>
        /// 鼠标事件常量
        /// </summary>
        private enum MouseEventType
        {
            None,       //未定义
            MouseDown,  //鼠标按下
            MouseUp,    //鼠标松开
            DoubleClick,//双击
            MouseWheel, //滚动
            MouseMove   //移动
        }

        /// <summary>
        /// 鼠标按键
        /// </summary>
        public enum MouseButtons
        {
            None,//0
            Left,    // 1
            Right,   // 2
            Middle   // 3
        }

        /// <summary>
        /// 鼠标事件参数
        /// </summary>
        public class MouseEventArgs
        {
            /// <summary>
            /// 单击次数：WM_LBUTTONDOWN、 WM_LBUTTONUP单击为1，双击为2
            /// </summary>
            public int Clicks { get; set; }

            /// <summary>
            /// 鼠标按键
            /// </summary>
            public MouseButtons Button { get; set; }

            /// <summary>
            /// 鼠标的 当前位置坐标 x，y
            /// </summary>
            public int X { get; set; }
            public int Y { get; set; }

            /// <summary>
            /// 鼠标滚轮事件
            /// </summary>
            public int Delta { get; set; }


            /// <summary>
            /// 鼠标事件参数
            /// </summary>
            /// <param name="btn"></param>
            /// <param name="clicks"></param>
            /// <param name="x"></param>
            /// <param name="y"></param>
            /// <param name="delta"></param>
            public MouseEventArgs(MouseButtons btn, int clicks, int x, int y, int delta)
            {
                this.Button = btn;
                this.Clicks = clicks;
                this.X = x;
                this.Y = y;
                this.Delta = delta;
            }
        }
        /// <summary>
        /// 鼠标事件委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void MouseEventHandler(object sender, MouseEventArgs e);
        /// <summary>
        /// 鼠标按键事件
        /// </summary>
        public event MouseEventHandler MouseDown;
        /// <summary>
        /// 鼠标松开事件
        /// </summary>
        public event MouseEventHandler MouseUp;
        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        public event MouseEventHandler MouseMove;
        /// <summary>
        /// 鼠标滚轮事件
        /// </summary>
        public event MouseEventHandler MouseWheel;
        /// <summary>
        /// 鼠标单击事件
        /// </summary>
        public new event EventHandler Click;
        /// <summary>
        /// 鼠标双击事件 
        /// </summary>
        public new event EventHandler DoubleClick;

        /// <summary>
        /// The base is given 0; the hook type and the requested thread id are set afterwards.
        /// </summary>
        public MouseHook(int hookThreadId = 0) : base(0)
        {
            this._hookType = WH_MOUSE_LL;
            this._hookThreadId = hookThreadId;
        }

        public void SetShieldMouse(bool shieldMouseInteraction)
        {
            _shieldMouseInteraction = shieldMouseInteraction;
        }

        /// <summary>
        /// 鼠标钩子过程的方法实现
        /// </summary>
        /// <param name="nCode"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        protected override int HookCallbackProcedure(int nCode, int wParam, IntPtr lParam)
        {
            //确定绑定了监听事件 且返回值是大于0的值
            if ((nCode > -1) && (this.MouseDown != null || this.MouseUp != null || this.MouseMove != null || this.MouseWheel != null || this.Click != null || this.DoubleClick != null))
            {
                // Negative nCode values, or no subscriber, are passed on untouched.
                MouseLLHookStruct mouseHookStruct = (MouseLLHookStruct)Marshal.PtrToStructure(lParam, typeof(MouseLLHookStruct));
                MouseButtons button = GetButton(wParam);
                MouseEventType mouseEvent = GetEventType(wParam);

                // The wheel amount is the high word of mouseData, cast to Int16 to keep its sign:
                // 0xFF88 gives -120, not 65416. Every other event gets 0, and Clicks is 2 only for
                // a double click.
                MouseEventArgs args = new MouseEventArgs(button, (mouseEvent == MouseEventType.DoubleClick ? 2 : 1), mouseHookStruct.pt.x, mouseHookStruct.pt.y,
                    (mouseEvent == MouseEventType.MouseWheel ? (Int16)((mouseHookStruct.mouseData >> 16) & 0xffff) : 0));

                //这是鼠标右键弹出菜单操作，自己演示的时候可以把它注释掉，可以正常显示MouseUp事件
                if (button == MouseButtons.Right && mouseHookStruct.flags != 0) mouseEvent = MouseEventType.None;

                // The hook callback does not wait for handlers. Each event is queued on the UI
                // dispatcher, so handlers run later on the UI thread with the captured arguments.
                switch (mouseEvent)
                {
                    case MouseEventType.MouseDown:
                        if (MouseDown != null && _shieldMouseInteraction == false)
                        {
                            App.Current.Dispatcher.InvokeAsync(() => { MouseDown(this, args); });
                        }
                        break;
                    case MouseEventType.MouseUp:
                        // Click is raised on every release of any button, and it is queued before
                        // MouseUp.
                        if (Click != null && _shieldMouseInteraction == false)
                        {
                            App.Current.Dispatcher.InvokeAsync(() => { Click(this, new EventArgs()); });
                        }
                        if (MouseUp != null && _shieldMouseInteraction == false)
                        {
                            App.Current.Dispatcher.InvokeAsync(() => { MouseUp(this, args); });
                        }
                        break;
                    case MouseEventType.DoubleClick:
                        if (DoubleClick != null && _shieldMouseInteraction == false)
                        {
                            App.Current.Dispatcher.InvokeAsync(() => { DoubleClick(this, new EventArgs()); });
                        }
                        break;
                    case MouseEventType.MouseWheel:
                        if (MouseWheel != null)
                        {
                            App.Current.Dispatcher.InvokeAsync(() => { MouseWheel(this, args); });
                        }
                        break;
                    case MouseEventType.MouseMove:
                        if (MouseMove != null)
                        {
                            App.Current.Dispatcher.InvokeAsync(() => { MouseMove(this, args); });
                        }
                        break;
                    default:
                        break;
                }
            }
            // Always reached, so every event also goes on to the next hook; this hook never blocks
            // input.
            return GlobalHook.CallNextHookEx(this._handleToHook, nCode, wParam, lParam);
        }

        /// <summary>
        /// Each button has three consecutive message values, for down, up and double click, which
        /// this switch groups by button. The wheel, move and unknown values give None.
        /// </summary>
        private MouseButtons GetButton(int wParam)
        {
            switch (wParam)
            {
                case 513:
                case 514:
                case 515:
                    return MouseButtons.Left;
                case 516:
                case 517:
                case 518:
                    return MouseButtons.Right;
                case 519:
                case 520:
                case 521:
                    return MouseButtons.Middle;
                default:
                    return MouseButtons.None;
            }
        }

        /// <summary>
        /// The same values grouped by action across buttons, plus one value each for wheel and
        /// move. Anything else gives None and raises nothing.
        /// </summary>
        private MouseEventType GetEventType(int wParam)
        {
            switch (wParam)
            {
                case 513:
                case 516:
                case 519:
                    return MouseEventType.MouseDown;
                case 514:
                case 517:
                case 520:
                    return MouseEventType.MouseUp;
                case 515:
                case 518:
                case 521:
                    return MouseEventType.DoubleClick;
                case 522:
                    return MouseEventType.MouseWheel;
                case 512:
                    return MouseEventType.MouseMove;
                default:
                    return MouseEventType.None;
            }
        }
    }
}
