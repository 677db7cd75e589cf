/*
 * Keeps the Windows taskbars styled from a background loop owned by one shared view model. The
 * constructor loads the taskbar options and starts a task that, on its first pass, finds the
 * primary taskbar and every secondary one and stores them in Taskbars.Bars. About every 10 ms
 * after that, it refreshes the maximized state when flagged, copies the current transparency
 * choice into the shared options and reapplies styles to each bar. Callers change that choice
 * through SetTaskbarState, whose fields the loop reads on its next pass.
 */
using WelmeVan.TaskbarTool.Structs;
using System;
using System.Windows;
using WelmeVan.TaskbarTool.Enums;
using System.Windows.Media;
using QuameNix.UI;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;
using WelmeVan.ViewModel;

namespace WelmeVan.TaskbarTool
{
    public class TaskbarVM : ViewModelBase
    {
        /// <summary>
        /// Built on first access to Instance. The constructor is public, so any other instance
        /// starts a loop of its own.
        /// </summary>
        private static readonly Lazy<TaskbarVM> lazyVM =
            new Lazy<TaskbarVM>(() => new TaskbarVM());

        private Task ApplyTask;
        public bool FindTaskbarHandles { get; set; } = true;
        public bool bNeedUpdate { get; set; } = true;
        public bool bOpenTrans; //开启任务栏透明
        public bool bUserBlur;
        public Color transColor = new Color();
        public static TaskbarVM Instance
        {
            get { return lazyVM.Value; }
        }
        public TaskbarVM()
        {
            TaskbarTool.TT.InitializeOptions();
            StartTask();
        }

        public void StartTask()
        {
            if (ApplyTask == null)
                ApplyTask = new Task(() => ApplyToAllTaskbars());
            // Task.Start throws InvalidOperationException on a task that has already started, so
            // this succeeds only once per instance.
            ApplyTask.Start();
        }
        private void ApplyToAllTaskbars()
        {
            // Reset only when the loop begins; a later handle search appends to this list.
            Taskbars.Bars = new List<Taskbar>();
            while (true)
            {
                if (FindTaskbarHandles)
                {
                    Taskbars.Bars.Add(new Taskbar(Externals.FindWindow("Shell_TrayWnd", null)));

                    IntPtr nextHandle = IntPtr.Zero;
                    while (true)
                    {
                        // Passing the previous handle as the child-after argument moves the search
                        // past it, so each call returns the next secondary taskbar until Zero ends
                        // the walk.
                        nextHandle = Externals.FindWindowEx(IntPtr.Zero, nextHandle, "Shell_SecondaryTrayWnd", "");
                        if (nextHandle == IntPtr.Zero)
                            break;
                        else
                            Taskbars.Bars.Add(new Taskbar(nextHandle));
                    }

                    FindTaskbarHandles = false;

                    // Invoke blocks this thread until the settings pass has run once on the UI
                    // thread.
                    Application.Current.Dispatcher.Invoke(new Action(() => { UpdateAllSettings(); }));
                }

                if (Taskbars.MaximizedStateChanged)
                    Taskbars.UpdateMaximizedState();

                UpdateAllSettings();

                foreach (var bar in Taskbars.Bars)
                {
                    Taskbars.ApplyStyles(bar);
                }

                // Polls roughly 100 times a second, so changes made through SetTaskbarState show
                // within about one pass.
                System.Threading.Thread.Sleep(10);
            }
        }

        private void cw()
        {
            UpdateAllSettings();
        }

        /// <summary>
        /// When transparency is on, colour and accent state are rewritten and pushed on every call.
        /// When it is off, the disabled state is pushed only on the change, so a steady off state
        /// costs one comparison per pass.
        /// </summary>
        private void UpdateAllSettings()
        {
            if (bOpenTrans)
            {
                TaskbarTool.TT.Options.Settings.MainTaskbarStyle.GradientColor = this.transColor.ToString();
                TaskbarTool.TT.Options.Settings.MainTaskbarStyle.AccentState = (byte)(bUserBlur ? AccentState.ACCENT_ENABLE_BLURBEHIND : AccentState.ACCENT_ENABLE_TRANSPARENTGRADIENT);
                Taskbars.UpdateAllSettings();
            }
            else
            {
                if (TaskbarTool.TT.Options.Settings.MainTaskbarStyle.AccentState != (byte)AccentState.ACCENT_DISABLED)
                {
                    TaskbarTool.TT.Options.Settings.MainTaskbarStyle.AccentState = (byte)AccentState.ACCENT_DISABLED;
                    Taskbars.UpdateAllSettings();
                }
            }
        }

        /// <summary>
        /// bNeedUpdate ends up true when either bForceUpdate or bOpen is true, e.g. (bOpen false,
        /// bForceUpdate false) gives false.
        /// </summary>
        public void SetTaskbarState(bool bOpen, Color color, bool blur, bool bForceUpdate)
        {
            if (bForceUpdate)
                this.bNeedUpdate = true;
            else
                this.bNeedUpdate = bOpen;
            bUserBlur = blur;
            bOpenTrans = bOpen;
            transColor = color;
        }
    }
}
