/*
 * Paints an optional image, then the control's text, then a horizontal line from just after the
 * text to the right edge, all centred vertically. Setting LineColor, Image or Text invalidates the
 * control so the next paint shows the change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>A caption followed by a horizontal line, separating groups of controls.</summary>
    public class SeparatorLine : Control
    {
        private Color m_LineColor = Color.LightGray;
        private Image m_Image;

        public SeparatorLine()
        {
            // ResizeRedraw repaints on every resize, so the line always reaches the new right
            // edge.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Height = 16;
        }

        public Color LineColor
        {
            get { return m_LineColor; }
            set { m_LineColor = value; Invalidate(); }
        }

        public Image Image
        {
            get { return m_Image; }
            set { m_Image = value; Invalidate(); }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = 0;
            if (m_Image != null)
            {
                // The image is centred vertically; the text starts 2 pixels after it.
                e.Graphics.DrawImage(m_Image, 0, (Height - m_Image.Height) / 2);
                x = m_Image.Width + 2;
            }
            Size text = TextRenderer.MeasureText(Text ?? string.Empty, Font);
            TextRenderer.DrawText(e.Graphics, Text ?? string.Empty, Font, new Point(x, (Height - text.Height) / 2), ForeColor);
            // The line starts 4 pixels after the text, or right after the image when there is no
            // text. E.g. a 16-pixel image and 50-pixel text start it at 16 + 2 + 50 + 4 = 72.
            x += string.IsNullOrEmpty(Text) ? 0 : text.Width + 4;
            using (var pen = new Pen(m_LineColor))
                e.Graphics.DrawLine(pen, x, Height / 2, Width, Height / 2);
        }
    }
}
