/*
 * Builds a fixed-size progress window in code and lets worker code drive it through properties.
 * Title, Line1 and Value map straight onto the form, the label and the bar. Cancelling only sets
 * HasUserCancelled, which the caller must poll; the button also replaces the text line with
 * CancelMessage and disables itself, so it fires once. Show opens the form modelessly, and Dispose
 * disposes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls.ProgressControls
{
    /// <summary>
    /// A modeless progress window: a title, a line of text, a progress bar and, when the work can
    /// be cancelled, a Cancel button that shows CancelMessage and sets HasUserCancelled.
    /// </summary>
    public class WindowsProgressDialog : IDisposable
    {
        private readonly Form m_Form;
        private readonly Label m_Line1;
        private readonly ProgressBar m_ProgressBar;
        private readonly Button m_ButtonCancel;

        public WindowsProgressDialog()
        {
            m_Form = new Form { FormBorderStyle = FormBorderStyle.FixedDialog, ControlBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(380, 100) };
            m_Line1 = new Label { Location = new Point(12, 12), Size = new Size(356, 20), AutoEllipsis = true };
            m_ProgressBar = new ProgressBar { Location = new Point(12, 38), Size = new Size(356, 18), Minimum = 0, Maximum = 100 };
            // Hidden until CanCancel is set, because its Visible flag is where CanCancel is
            // stored.
            m_ButtonCancel = new Button { Text = "Cancel", Location = new Point(293, 66), Size = new Size(75, 24), Visible = false };
            m_ButtonCancel.Click += (sender, e) =>
            {
                // Nothing resets this, so it stays true for the dialog's life.
                HasUserCancelled = true;
                m_Line1.Text = CancelMessage;
                m_ButtonCancel.Enabled = false;
            };
            m_Form.Controls.AddRange(new Control[] { m_Line1, m_ProgressBar, m_ButtonCancel });
        }

        public string Title { get { return m_Form.Text; } set { m_Form.Text = value; } }
        public string CancelMessage { get; set; }
        public bool CanCancel { get { return m_ButtonCancel.Visible; } set { m_ButtonCancel.Visible = value; } }
        public bool HasUserCancelled { get; private set; }
        public string Line1 { get { return m_Line1.Text; } set { m_Line1.Text = value; } }
        /// <summary>
        /// Clamped to the bar's 0..100 range, since ProgressBar rejects values outside
        /// Minimum..Maximum.
        /// </summary>
        public int Value { get { return m_ProgressBar.Value; } set { m_ProgressBar.Value = Math.Max(0, Math.Min(100, value)); } }

        /// <summary>Shows the part done of the whole.</summary>
        public void UpdateProgress(int done, int total)
        {
            // Multiplies in long so large counts cannot overflow before the division: 3 of 4 gives
            // 75. A zero or negative total shows 0, and done beyond total is clamped to 100 by
            // Value.
            Value = total <= 0 ? 0 : (int)(100L * done / total);
        }

        /// <summary>The window's handle; zero until it is shown.</summary>
        public IntPtr Handle { get { return m_Form.IsHandleCreated ? m_Form.Handle : IntPtr.Zero; } }

        public void Show(IWin32Window owner)
        {
            m_Form.Show(owner);
        }

        public void Dispose()
        {
            m_Form.Dispose();
        }
    }
}
