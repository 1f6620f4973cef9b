/*
 * Groups three formula line models, for formula, header and unit, behind one object and re-raises
 * their property changes as its own. Localization and context set here are pushed to all three
 * lines, but the number format is kept only here. The CultureInvariant properties are the stored
 * form; the line models convert between the user's localized text and that invariant form.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Common.ReportFormula;
using Mivotor.Torrerix.Data;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// The edited report column: its formula, header and unit lines and its number format. Changes
    /// of the lines, the format or the context are reported by PropertyChanged.
    /// </summary>
    public class FormulaColumnViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Formats are offered in this order; "General" comes last and is dropped when not asked
        /// for.
        /// </summary>
        private static readonly string[] s_StandardFormats = { "0", "0.0", "0.00", "0.000", "0.0000", "0.00E+00", "0.0%", "General" };
        private IReportObject m_Context;
        private string m_Format = string.Empty;

        public FormulaColumnViewModel(ICustomFormulaSource customFormulaSource)
        {
            CustomFormulaSource = customFormulaSource;
            FormulaViewModel = new FormulaLineViewModel();
            HeaderViewModel = new FormulaLineViewModel();
            UnitViewModel = new FormulaLineViewModel();
            // A Text change on any of the three lines, header and unit included, is reported as
            // "Formula". Other names, such as CurrentVariableDescription, pass through unchanged.
            foreach (FormulaLineViewModel line in new[] { FormulaViewModel, HeaderViewModel, UnitViewModel })
                line.PropertyChanged += (sender, e) => OnPropertyChanged(e.PropertyName == nameof(FormulaLineViewModel.Text) ? "Formula" : e.PropertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICustomFormulaSource CustomFormulaSource { get; }
        public FormulaLineViewModel FormulaViewModel { get; }
        public FormulaLineViewModel HeaderViewModel { get; }
        public FormulaLineViewModel UnitViewModel { get; }

        public IParserLocalization ParserLocalization
        {
            // Read from the formula line only; the setter keeps all three lines in step.
            get { return FormulaViewModel.ParserLocalization; }
            set
            {
                // Each line turns its text into invariant form and back under the new
                // localization, so the formula stays the same while its written form changes.
                FormulaViewModel.ParserLocalization = value;
                HeaderViewModel.ParserLocalization = value;
                UnitViewModel.ParserLocalization = value;
            }
        }

        public IReportObject Context
        {
            get { return m_Context; }
            set
            {
                m_Context = value;
                FormulaViewModel.Context = value;
                HeaderViewModel.Context = value;
                UnitViewModel.Context = value;
                // Raised on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(Context));
            }
        }

        public string Format
        {
            get { return m_Format; }
            set
            {
                // Null is stored as empty, and setting an unchanged value raises nothing.
                value = value ?? string.Empty;
                if (m_Format == value) return;
                m_Format = value;
                OnPropertyChanged(nameof(Format));
            }
        }

        public string CultureInvariantFormat
        {
            // The format is stored as it is; no culture conversion takes place.
            get { return Format; }
            set { Format = value; }
        }

        public string CultureInvariantFormula
        {
            get { return FormulaViewModel.CultureInvariantText; }
            set { FormulaViewModel.CultureInvariantText = value; }
        }

        public string CultureInvariantHeader
        {
            get { return HeaderViewModel.CultureInvariantText; }
            set { HeaderViewModel.CultureInvariantText = value; }
        }

        public string CultureInvariantUnit
        {
            get { return UnitViewModel.CultureInvariantText; }
            set { UnitViewModel.CultureInvariantText = value; }
        }

        /// <summary>The number formats offered in the format box (with the automatic "General" where asked).</summary>
        public static IEnumerable<string> GetStandardFormats(bool includeGeneral)
        {
            // Lazy: formats are produced as the caller enumerates them, and
            // GetStandardFormats(false) gives the seven formats without "General".
            foreach (string format in s_StandardFormats)
                if (includeGeneral || format != "General")
                    yield return format;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
