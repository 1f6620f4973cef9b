/*
 * Lets the user edit a font through a face combo box, a size box and four style check boxes, and
 * keeps the result in one Font field. Setting ControlledFont copies the font into the editors. Any
 * editor change builds a new Font from all of them and raises ControlledFontChanged. A flag that
 * is set while the editors are being filled stops those programmatic changes from rebuilding the
 * font or raising the event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>Edits a font: face, size, bold, italic, underline and strikeout. ControlledFontChanged tells of each change.</summary>
    public class SmartFontControl : UserControl
    {
        /// <summary>
        /// DropDown style lets a face name be typed as well as picked from the installed families.
        /// </summary>
        private readonly ComboBox m_Face = new ComboBox { DropDownStyle = ComboBoxStyle.DropDown, Width = 150 };
        private readonly NumericUpDown m_Size = new NumericUpDown { Minimum = 1, Maximum = 200, DecimalPlaces = 1, Width = 60 };
        private readonly CheckBox m_Bold = new CheckBox { Text = "Bold", AutoSize = true };
        private readonly CheckBox m_Italic = new CheckBox { Text = "Italic", AutoSize = true };
        private readonly CheckBox m_Underline = new CheckBox { Text = "Underline", AutoSize = true };
        private readonly CheckBox m_Strikeout = new CheckBox { Text = "Strikeout", AutoSize = true };
        private Font m_Font = Control.DefaultFont;
        /// <summary>
        /// True only while ShowFont fills the editors; OnEdited returns at once while it is set.
        /// </summary>
        private bool m_Showing;

        public SmartFontControl()
        {
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = true };
            foreach (FontFamily family in FontFamily.Families)
                m_Face.Items.Add(family.Name);
            layout.Controls.AddRange(new Control[] { m_Face, m_Size, m_Bold, m_Italic, m_Underline, m_Strikeout });
            Controls.Add(layout);
            m_Face.TextChanged += OnEdited;
            m_Size.ValueChanged += OnEdited;
            foreach (CheckBox box in new[] { m_Bold, m_Italic, m_Underline, m_Strikeout })
                box.CheckedChanged += OnEdited;
            // Fills the editors from the default font before any font is assigned.
            ShowFont();
        }

        public event EventHandler ControlledFontChanged;

        public Office2007Theme Office2007ColorTheme { get; set; }
        public VisualStyle Style { get; set; }

        public Font ControlledFont
        {
            get { return m_Font; }
            set
            {
                // Null falls back to the default font, so the editors always have a font to show.
                m_Font = value ?? Control.DefaultFont;
                ShowFont();
            }
        }

        private void ShowFont()
        {
            m_Showing = true;
            try
            {
                m_Face.Text = m_Font.Name;
                // Clamped because NumericUpDown rejects values outside 1..200; a 250-point font
                // shows as 200.
                m_Size.Value = Math.Max(m_Size.Minimum, Math.Min(m_Size.Maximum, (decimal)m_Font.Size));
                m_Bold.Checked = m_Font.Bold;
                m_Italic.Checked = m_Font.Italic;
                m_Underline.Checked = m_Font.Underline;
                m_Strikeout.Checked = m_Font.Strikeout;
            }
            finally
            {
                m_Showing = false;
            }
        }

        private void OnEdited(object sender, EventArgs e)
        {
            // An empty face name is ignored, so clearing the combo box keeps the last font.
            if (m_Showing || string.IsNullOrEmpty(m_Face.Text)) return;
            FontStyle style = (m_Bold.Checked ? FontStyle.Bold : 0) | (m_Italic.Checked ? FontStyle.Italic : 0) |
                              (m_Underline.Checked ? FontStyle.Underline : 0) | (m_Strikeout.Checked ? FontStyle.Strikeout : 0);
            // Keeps the previous font's unit, so the size box is read in that unit.
            m_Font = new Font(m_Face.Text, (float)m_Size.Value, style, m_Font.Unit);
            ControlledFontChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
