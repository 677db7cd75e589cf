namespace WelmeVan.TaskbarTool
{
    /// <summary>
    /// The taskbar style chosen: its colour as "#AARRGGBB" and its AccentState (0 off, 2
    /// transparent, 3 blurred).
    /// </summary>
    public class TaskbarStyle
    {
        public string GradientColor { get; set; } = "#00000000";
        public byte AccentState { get; set; }
    }

    public class TaskbarSettings
    {
        public TaskbarStyle MainTaskbarStyle { get; set; } = new TaskbarStyle();
    }

    public class TaskbarOptions
    {
        public TaskbarSettings Settings { get; set; } = new TaskbarSettings();
    }

    public static class TT
    {
        public static TaskbarOptions Options { get; private set; } = new TaskbarOptions();

        /// <summary>
        /// Starts from no style: the taskbars keep the system's look.
        /// </summary>
        public static void InitializeOptions()
        {
            Options = new TaskbarOptions();
        }
    }
}
