// Stub: stands in for the VirtualizingWrapPanel library (WpfToolkit.Controls), which NuGet does
// not serve. It holds what WelmeVan's lists use: an ItemsControl that lays its items out in a
// wrap panel inside a scroll viewer, and the SpacingMode kinds.
using System.Windows;
using System.Windows.Controls;

namespace WpfToolkit.Controls
{
    public class VirtualizingItemsControl : ItemsControl
    {
        public VirtualizingItemsControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            FrameworkElementFactory scroll = new FrameworkElementFactory(typeof(ScrollViewer));
            scroll.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            Template = new ControlTemplate(typeof(VirtualizingItemsControl)) { VisualTree = scroll };
        }
    }

    /// <summary>
    /// How free space is shared out between the items of a row.
    /// </summary>
    public enum SpacingMode
    {
        None,
        Uniform,
        BetweenItemsOnly,
        StartAndEndOnly,
    }
}
