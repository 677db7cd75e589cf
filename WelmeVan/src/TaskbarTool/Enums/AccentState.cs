namespace WelmeVan.TaskbarTool.Enums
{
    /// <summary>
    /// How a window's background is composed; 0 gives the system's own.
    /// </summary>
    public enum AccentState
    {
        ACCENT_DISABLED = 0,
        ACCENT_ENABLE_GRADIENT = 1,
        ACCENT_ENABLE_TRANSPARENTGRADIENT = 2,
        ACCENT_ENABLE_BLURBEHIND = 3,
    }

    /// <summary>
    /// The attribute SetWindowCompositionAttribute sets.
    /// </summary>
    public enum WindowCompositionAttribute
    {
        WCA_ACCENT_POLICY = 19,
    }
}
