/*
 * Draws a custom border on a WinForms panel by painting straight onto the window device context in
 * its Paint handler, taking the color from a WPF brush. Setting the color or the width invalidates
 * the panel, so the border is redrawn with the new values.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace MpvEffectModule.Local
{
    public class PanelEx : System.Windows.Forms.Panel
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowDC(IntPtr hwnd);
        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        public PanelEx()
        {
            // ResizeRedraw repaints the whole panel on every resize, so the border follows the new
            // size instead of leaving old edges behind.
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, false);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.Paint += PanelEx_Paint;
        }

        private void PanelEx_Paint(object sender, PaintEventArgs e)
        {
            if (this.BorderStyle == BorderStyle.FixedSingle)
            {
                // Only FixedSingle borders are drawn and a null brush skips drawing; the brush
                // must be a SolidColorBrush, because the casts below assume that type.
                if (_borderColor == null) return;
                // GetWindowDC covers the whole window, so the rectangle starts at 0,0 and spans
                // Width by Height in window coordinates.
                var hdc = GetWindowDC(this.Handle);
                var graphics = Graphics.FromHdc(hdc);
                try
                {
                    // The WPF color's ARGB bytes are copied into a System.Drawing color, and the
                    // same color, width and solid style are used for all four sides.
                    ControlPaint.DrawBorder(graphics, new Rectangle(0, 0, this.Width, this.Height), System.Drawing.Color.FromArgb(((SolidColorBrush)_borderColor).Color.A, ((SolidColorBrush)_borderColor).Color.R, ((SolidColorBrush)_borderColor).Color.G, ((SolidColorBrush)_borderColor).Color.B), _borderWidth, ButtonBorderStyle.Solid
                        , System.Drawing.Color.FromArgb(((SolidColorBrush)_borderColor).Color.A, ((SolidColorBrush)_borderColor).Color.R, ((SolidColorBrush)_borderColor).Color.G, ((SolidColorBrush)_borderColor).Color.B), _borderWidth, ButtonBorderStyle.Solid
                        , System.Drawing.Color.FromArgb(((SolidColorBrush)_borderColor).Color.A, ((SolidColorBrush)_borderColor).Color.R, ((SolidColorBrush)_borderColor).Color.G, ((SolidColorBrush)_borderColor).Color.B), _borderWidth, ButtonBorderStyle.Solid
                        , System.Drawing.Color.FromArgb(((SolidColorBrush)_borderColor).Color.A, ((SolidColorBrush)_borderColor).Color.R, ((SolidColorBrush)_borderColor).Color.G, ((SolidColorBrush)_borderColor).Color.B), _borderWidth, ButtonBorderStyle.Solid);
                }
                finally
                {
                    // The Graphics object is disposed before the DC is released, and each
                    // GetWindowDC needs a matching ReleaseDC, even when the drawing throws.
                    graphics.Dispose();
                    ReleaseDC(this.Handle, hdc);
                }
            }
        }

        /// <summary>
        /// The default is fully transparent black (alpha 0), so a border is drawn but stays
        /// invisible until a visible color is set.
        /// </summary>
        private System.Windows.Media.Brush _borderColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));

        [Description("组件的边框颜色。"), Category("Appearance")]
        public System.Windows.Media.Brush BorderColorEx
        {
            get { return this._borderColor; }
            set { this._borderColor = value; this.Invalidate(); }
        }

        private int _borderWidth = 1;
         
        [Description("组件的边框宽度。"), Category("Appearance")]
        public int BorderWidth
        {
            get { return this._borderWidth; }
            set { this._borderWidth = value; this.Invalidate(); }
        }
    }
}
