using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// One edited formula line (formula, header or unit): its text in the user's localization, the
    /// same text in invariant form, and the report variable at the caret.
    /// </summary>
    public class FormulaLineViewModel : INotifyPropertyChanged
    {
        private string m_Text = string.Empty;
        private int m_CaretPosition;
        private IParserLocalization m_ParserLocalization = ReportFormula.InvariantParserLocalization;

        public event PropertyChangedEventHandler PropertyChanged;

        public IReportObject Context { get; set; }

        public IParserLocalization ParserLocalization
        {
            get { return m_ParserLocalization; }
            set
            {
                string invariant = CultureInvariantText;
                m_ParserLocalization = value ?? ReportFormula.InvariantParserLocalization;
                CultureInvariantText = invariant;
            }
        }

        /// <summary>The text as the user sees and types it.</summary>
        public string Text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                OnPropertyChanged(nameof(Text));
                OnPropertyChanged(nameof(CurrentVariableDescription));
            }
        }

        /// <summary>The text in invariant form (as saved); a text that does not parse is kept as typed.</summary>
        public string CultureInvariantText
        {
            get
            {
                if (string.IsNullOrEmpty(m_Text)) return m_Text;
                return new ReportFormula(m_ParserLocalization, m_Text).InvariantFormula;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Text = string.Empty;
                    return;
                }
                var formula = new ReportFormula(ReportFormula.InvariantParserLocalization, value);
                if (formula.ParseError != null)
                {
                    Text = value;
                    return;
                }
                formula.ParserLocalization = m_ParserLocalization;
                Text = formula.Formula == value ? value : formula.ToString();
            }
        }

        /// <summary>The caret's position in the text; the variable there is the current variable.</summary>
        public int CaretPosition
        {
            get { return m_CaretPosition; }
            set
            {
                m_CaretPosition = Math.Max(0, Math.Min(value, m_Text.Length));
                OnPropertyChanged(nameof(CurrentVariableDescription));
            }
        }

        /// <summary>The identifiers (with their arguments) ending at the caret, e.g. "peak" and "area(2)" for "peak.area(2)".</summary>
        public DotSeparatedIdentifierList GetIdentifierAtTextPosition()
        {
            return DotSeparatedIdentifierList.Parse(m_Text, m_CaretPosition);
        }

        /// <summary>The description of the variable at the caret, looked up in the context's categories; null when unknown.</summary>
        public IReportVariableDescription CurrentVariableDescription
        {
            get
            {
                DotSeparatedIdentifierList identifiers = GetIdentifierAtTextPosition();
                if (Context == null || identifiers.Count == 0) return null;
                IReportObjectDescription description = Context.Description;
                IReportVariableDescription variable = null;
                foreach (DotSeparatedIdentifier identifier in identifiers)
                {
                    if (description == null) return null;
                    variable = description.Variables.FirstOrDefault(v => string.Equals(v.Id, identifier.Name, StringComparison.OrdinalIgnoreCase));
                    if (variable == null) return null;
                    description = variable.ReturnObjectDescription;
                }
                return variable;
            }
        }

        public bool CanRequestHelp
        {
            get
            {
                IReportVariableDescription variable = CurrentVariableDescription;
                return variable != null && variable.HelpTopic != ReportVariableHelpManager.InvalidHelpTopicId;
            }
        }

        public VariableCall GetVariableCall()
        {
            IReportVariableDescription variable = CurrentVariableDescription;
            return variable == null ? null : new VariableCall(Context, variable);
        }

        /// <summary>Replaces the argument list of the variable at the caret (or appends one) with <paramref name="arguments"/>.</summary>
        public void ReplaceArgumentsOfCurrentVariable(string arguments)
        {
            DotSeparatedIdentifierList identifiers = GetIdentifierAtTextPosition();
            if (identifiers.Count == 0) return;
            DotSeparatedIdentifier last = identifiers[identifiers.Count - 1];
            int end = last.Start + last.Length;
            Text = m_Text.Substring(0, last.Start) + last.Name + arguments + m_Text.Substring(end);
        }

        public void RequestHelpForCurrentVariable()
        {
            IReportVariableDescription variable = CurrentVariableDescription;
            if (variable != null)
                new Mivotor.Torrerix.Help.SimpleHelpManagerProvider().Manager.DisplayTopicId(null, (Mivotor.Torrerix.Help.HelpTopicId)variable.HelpTopic);
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
