using System.Windows.Controls;

namespace QuameNix.UI.Controls.Buttons
{
    /// <summary>
    /// A button that shows an icon as its content.
    /// </summary>
    public class FXIconButton : Button
    {
    }

    /// <summary>
    /// A button that shows text as its content.
    /// </summary>
    public class FXTextButton : Button
    {
    }

    public class FXCheckBox : CheckBox
    {
    }
}
