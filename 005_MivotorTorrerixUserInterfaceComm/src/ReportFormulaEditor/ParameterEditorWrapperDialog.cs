/*
 * Opens an editor for a report variable's parameters in a modal-style form. Create reads the
 * editor control type from the variable's parameter description, creates that control with its
 * parameterless constructor and docks it above an OK/Cancel strip. The caller then moves
 * parameters in and out through EditedParameters and passes the call's context through SetContext;
 * both go straight to the hosted control.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ReportFormulaEditor
{
    /// <summary>A dialog around a report variable's parameter editor control, with OK and Cancel.</summary>
    public class ParameterEditorWrapperDialog : Form
    {
        private readonly BaseParameterEditorControl m_Editor;

        private ParameterEditorWrapperDialog(BaseParameterEditorControl editor, VariableCall call)
        {
            m_Editor = editor;
            // The title is empty when the call or its variable is null.
            Text = call?.Variable?.Name ?? string.Empty;
            editor.Dock = DockStyle.Fill;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // The panel flows right to left, so Cancel, added first, sits at the right edge with
            // OK to its left.
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // The editor is added before the button strip so that the strip docks to the bottom
            // first and the editor fills only the space left above it.
            Controls.Add(editor);
            Controls.Add(buttons);
            // Enter closes with OK and Esc with Cancel, through the buttons' DialogResult.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The editor control type the variable's parameters name; null when it has none.</summary>
        public static Type GetEditorControlType(IReportVariableDescription variable)
        {
            Type type = variable?.ParameterDescription?.EditorControlType;
            // A type that does not derive from BaseParameterEditorControl counts as no editor, so
            // the cast in Create cannot fail for a returned type.
            return type != null && typeof(BaseParameterEditorControl).IsAssignableFrom(type) ? type : null;
        }

        public static ParameterEditorWrapperDialog Create(VariableCall call, IParameterContainer parameters)
        {
            Type type = GetEditorControlType(call?.Variable);
            if (type == null)
                throw new ArgumentException("The variable has no parameter editor.", nameof(call));
            // Activator.CreateInstance throws when the type has no public parameterless
            // constructor.
            return new ParameterEditorWrapperDialog((BaseParameterEditorControl)Activator.CreateInstance(type), call);
        }

        public IParameterContainer EditedParameters
        {
            get { return m_Editor.EditedParameters; }
            set { m_Editor.EditedParameters = value; }
        }

        public void SetContext(VariableCall call, IFormulaTreeNode triggerFormulaNode)
        {
            // A null call passes a null context.
            m_Editor.SetContext(call?.Context, triggerFormulaNode);
        }
    }
}
