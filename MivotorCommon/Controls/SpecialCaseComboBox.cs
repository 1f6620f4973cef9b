/*
 * A pick raises ValueChangeCommitted at once; typing only sets a flag, and the event follows when
 * validation next runs, so several keystrokes give one event. TextValue trims on read, at the ends
 * the two flags name, and turns null into empty text when set.
 */
using System;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A combo box whose value is its text (TextValue), optionally trimmed; ValueChangeCommitted
    /// tells when the user picked an item or left the box after typing.
    /// </summary>
    public class SpecialCaseComboBox : ComboBoxAdv
    {
        /// <summary>
        /// Stays true from the first typed change until validation reads and clears it.
        /// </summary>
        private bool m_Edited;

        public bool TrimLeadingWhitespace { get; set; }
        public bool TrimTrailingWhitespace { get; set; }

        public event EventHandler ValueChangeCommitted;

        public string TextValue
        {
            get
            {
                string text = Text ?? string.Empty;
                // With only leading trimming on, "  a " reads as "a ".
                if (TrimLeadingWhitespace) text = text.TrimStart();
                if (TrimTrailingWhitespace) text = text.TrimEnd();
                return text;
            }
            set { Text = value ?? string.Empty; }
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            base.OnSelectionChangeCommitted(e);
            ValueChangeCommitted?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnTextUpdate(EventArgs e)
        {
            base.OnTextUpdate(e);
            m_Edited = true;
        }

        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            if (!m_Edited) return;
            m_Edited = false;
            ValueChangeCommitted?.Invoke(this, EventArgs.Empty);
        }
    }
}
