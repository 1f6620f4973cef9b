/*
 * Binds a WinForms text box both ways to a formula line model. Typing pushes the box text into the
 * model, and a Text change in the model is copied back into the box. Key and mouse releases pass
 * the caret position on, so the model can find the variable at the caret. The m_Updating flag
 * stops each direction from echoing back into the other.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Torrerix.Data;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>Finds the custom formulas a formula may call (those of the sequence).</summary>
    public class CustomFormulaSourceManager
    {
        public CustomFormulaSourceManager(ISequence sequence)
        {
            Sequence = sequence;
        }

        public ISequence Sequence { get; }
    }

    /// <summary>A one-line formula editor bound to a <see cref="FormulaLineViewModel"/>: typing sets the model's text, model changes show in the box.</summary>
    public class FormulaTextBox : UserControl
    {
        private readonly TextBox m_TextBox = new TextBox { Dock = DockStyle.Fill };
        private readonly Button m_OpenDialogButton = new Button { Dock = DockStyle.Right, Width = 24, Text = "..." };
        private FormulaLineViewModel m_Model;
        /// <summary>
        /// Set while one side is being copied to the other; both handlers skip their copy while it
        /// is set.
        /// </summary>
        private bool m_Updating;

        public FormulaTextBox()
        {
            Controls.Add(m_TextBox);
            Controls.Add(m_OpenDialogButton);
            m_OpenDialogButton.Visible = false;
            m_TextBox.TextChanged += (sender, e) =>
            {
                // Without this check, writing the model would raise its Text change, which would
                // then write the box again.
                if (m_Model != null && !m_Updating)
                {
                    m_Updating = true;
                    try { m_Model.Text = m_TextBox.Text; }
                    finally { m_Updating = false; }
                }
                // Raised for both typed and model-driven changes, so listeners of this control see
                // every text change.
                OnTextChanged(EventArgs.Empty);
            };
            // SelectionStart is read after the key or click has moved the caret, and the model
            // clamps it to its text length.
            m_TextBox.KeyUp += (sender, e) => UpdateCaret();
            m_TextBox.MouseUp += (sender, e) => UpdateCaret();
        }

        public ICustomFormulaSource CustomFormulaSource { get; set; }
        public CustomFormulaSourceManager CustomFormulaSourceManager { get; set; }

        public bool OpenDialogButtonVisible
        {
            get { return m_OpenDialogButton.Visible; }
            set { m_OpenDialogButton.Visible = value; }
        }

        public FormulaLineViewModel Model
        {
            get { return m_Model; }
            set
            {
                // Unsubscribing stops a replaced model from updating this box; a null model leaves
                // the box text as it is.
                if (m_Model != null) m_Model.PropertyChanged -= OnModelPropertyChanged;
                m_Model = value;
                if (m_Model != null)
                {
                    m_Model.PropertyChanged += OnModelPropertyChanged;
                    ShowModelText();
                }
            }
        }

        public override string Text
        {
            get { return m_TextBox.Text; }
            // Writes to the inner box, whose TextChanged then pushes the text into the model.
            set { m_TextBox.Text = value; }
        }

        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
                if (m_TextBox != null) m_TextBox.BackColor = value;
            }
        }

        private void UpdateCaret()
        {
            if (m_Model != null) m_Model.CaretPosition = m_TextBox.SelectionStart;
        }

        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FormulaLineViewModel.Text)) ShowModelText();
        }

        private void ShowModelText()
        {
            // Needs a non-null model, which both callers ensure. Equal texts are not reassigned,
            // so no extra TextChanged is raised.
            if (m_Updating || m_TextBox.Text == m_Model.Text) return;
            m_Updating = true;
            try { m_TextBox.Text = m_Model.Text; }
            finally { m_Updating = false; }
        }
    }
}
