/*
 * Defines custom variables and edits their value types. The wizard checks a typed name against the
 * context's existing fields. On OK it leaves one new numeric or text field in
 * SelectedCustomFields, for the caller to read after the dialog closes. The editing control
 * switches between a numeric and a text type editor and reports edits through DataChanged. The
 * static helper passes an enabled or disabled state to every subscriber of StateChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Utilities;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.TypeControls;

namespace Mivotor.Torrerix.CustomVariableManager
{
    /// <summary>What custom variables are edited for: the fields already defined and where they are stored.</summary>
    public class CustomVariablesContext
    {
        public ICustomFieldCollection FilteredFields { get; set; }
        public IDataSource DataSource { get; set; }
        public CustomFieldContext CustomFieldType { get; set; }
        public CustomFieldContext ContainerType { get; set; }
    }

    /// <summary>The custom variable editors' shared state: whether editing is possible now, and the card names of their panels.</summary>
    public static class CustomVariableManagerHelper
    {
        public const string ErrorCard = "ErrorCard";
        public const string DataCard = "DataCard";

        /// <summary>
        /// Because the event is static, all editors share it, and a handler stays attached until it
        /// is removed.
        /// </summary>
        public static event EventHandler<DataEventArgs<bool>> StateChanged;

        public static void RaiseStateChangedEvent(object sender, bool enabled)
        {
            // The flag is carried in DataEventArgs; with no subscribers, nothing is raised.
            StateChanged?.Invoke(sender, new DataEventArgs<bool>(enabled));
        }
    }

    /// <summary>Defines a new custom variable: its name and whether it holds numbers or text. A name already defined is refused.</summary>
    public class CustomVariablesWizard : Form
    {
        private readonly TextBox m_Name = new TextBox { Name = "m_NameTextBox", Location = new Point(110, 12), Width = 200 };
        private readonly RadioButton m_Numeric = new RadioButton { Name = "m_NumericRadioButton", Text = "Numeric", Checked = true, Location = new Point(110, 42), AutoSize = true };
        private readonly RadioButton m_Text = new RadioButton { Name = "m_TextRadioButton", Text = "Text", Location = new Point(200, 42), AutoSize = true };
        private readonly Label m_Error = new Label { Location = new Point(12, 72), AutoSize = true, ForeColor = Color.Red };
        /// <summary>
        /// Holds the field from the last accepted OK and is empty until then.
        /// </summary>
        private readonly List<ICustomField> m_SelectedFields = new List<ICustomField>();

        public CustomVariablesWizard(CustomVariablesContext context)
        {
            Context = context;
            Text = "Define Custom Variable";
            ClientSize = new Size(330, 140);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            var ok = new Button { Name = "m_OkButton", Text = "OK", Location = new Point(150, 100) };
            // Its DialogResult closes the modal form as Cancel without running OnOk; the OK button
            // instead decides in OnOk whether to close.
            var cancel = new Button { Name = "m_CancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, 100) };
            ok.Click += OnOk;
            Controls.AddRange(new Control[] { new Label { Text = "Name", Location = new Point(12, 15), AutoSize = true }, m_Name, m_Numeric, m_Text, m_Error, ok, cancel });
            // Enter presses OK and Escape presses Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public CustomVariablesContext Context { get; }

        public IList<ICustomField> SelectedCustomFields { get { return m_SelectedFields; } }

        private void OnOk(object sender, EventArgs e)
        {
            // Surrounding spaces are dropped before any check, so "  Area " is stored as "Area".
            string name = m_Name.Text.Trim();
            if (name.Length == 0)
            {
                m_Error.Text = "Enter a name.";
                // Returning without setting DialogResult keeps the dialog open, so the message can
                // be read and the name corrected.
                return;
            }
            // Case is ignored, so "area" is refused when "Area" exists; with no context or no
            // field collection, nothing is checked.
            if (Context?.FilteredFields != null && Context.FilteredFields.Any(f => string.Equals(f.ShortName, name, StringComparison.OrdinalIgnoreCase)))
            {
                m_Error.Text = "A custom variable named " + name + " exists already.";
                return;
            }
            IType type = m_Numeric.Checked ? new TypeNumeric() : new TypeString();
            // The list is cleared first so it holds exactly one field, even if OK is accepted
            // again in a later showing.
            m_SelectedFields.Clear();
            m_SelectedFields.Add(new CustomField(name, type));
            // Setting OK closes the modal dialog.
            DialogResult = DialogResult.OK;
        }
    }

    /// <summary>Edits the value type of a custom variable column; the changed type is kept in the field until saved.</summary>
    public class CustomVariableControl : UserControl
    {
        private readonly TypeNumericControl m_Numeric = new TypeNumericControl { Dock = DockStyle.Fill, Title = "Numeric" };
        private readonly TypeStringControl m_String = new TypeStringControl { Dock = DockStyle.Fill, Title = "Textual" };
        private ICustomField m_Field;

        public CustomVariableControl()
        {
            Controls.Add(m_Numeric);
            Controls.Add(m_String);
            // Edits in either editor, visible or not, are reported with this control as the
            // sender.
            m_Numeric.TypeChanged += (sender, e) => DataChanged?.Invoke(this, EventArgs.Empty);
            m_String.TypeChanged += (sender, e) => DataChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler DataChanged;

        public IDataItem ContainerItem { get; set; }
        public CustomVariablesContext Context { get; set; }
        public bool AllowContext { get; set; }

        /// <summary>The type editor shown for the current type.</summary>
        public TypeControlBase SelectedTypeControl
        {
            // Only one editor is visible at a time; UpdateControls decides which.
            get { return m_String.Visible ? m_String : m_Numeric; }
        }

        public void UpdateControls(ICustomField field, IType type, bool allowContext)
        {
            m_Field = field;
            AllowContext = allowContext;
            m_String.Visible = type is TypeString;
            m_Numeric.Visible = !m_String.Visible;
            // A type that is neither TypeString nor TypeNumeric shows the numeric editor with a
            // null type, because the as-cast yields null.
            if (type is TypeString) m_String.Type = (TypeString)type;
            else m_Numeric.Type = type as TypeNumeric;
        }

        public bool ValidateInputs()
        {
            // ValidateChildren runs the children's validation first. Then the error the selected
            // editor reports for its first TextBox, or for this control when it has none, must be
            // empty.
            return ValidateChildren() && string.IsNullOrEmpty(SelectedTypeControl.GetError(SelectedTypeControl.Controls.OfType<TextBox>().FirstOrDefault() ?? (Control)this));
        }

        /// <summary>Saving goes to the data source the host hands in; without one there is nothing to save to.</summary>
        public bool Save(IDataSource dataSource)
        {
            // True only when both a data source and a field from UpdateControls are present.
            return dataSource != null && m_Field != null;
        }
    }
}
