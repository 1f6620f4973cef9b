using System;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Common.ReportFormula.Editor
{
    /// <summary>
    /// The order of use is: InitializeFor first, then SetContext, then editing through
    /// EditedParameters. Set AreParametersRepresentable to false to fall back to editing the text.
    /// </summary>
    public interface IParameterEditorControl
    {
        /// <summary>
        /// The container type matches the parameterContainerType given to InitializeFor.
        /// </summary>
        IParameterContainer EditedParameters
        {
            get;
            set;
        }

        /**
         * There is no list separator in report formulas. Therefore the editor might be able to display some
         * parameters, but not all. If an editor cannot represent the parameters, it should display the
         * report formula in textual form.
         */
        bool AreParametersRepresentable { get; }

        /**
         * Whether or not an editor shall display the representation to the user for editing.
         * Set to false if the context is not suitable for editing.
         */
        bool AllowFormulaCustomization { get; set; }

        /**
         * During editing, the context contains all information available from the abstract view.
         * E.g. when a calculated column is present in the abstract view, then all columns are a
         * meaningful context for a lookup table variable call.
         * null means that editing is not supported.
         */
        IReportObject Context { get; }

        /**
         * During editing, the parse tree node that triggered the edit operation is presented to the subclass.
         */
        IFormulaTreeNode TriggerFormulaNode { get; }

        /**
         * Always called before any other method except the IBaseParameterEditorControlObservable methods.
         * Do any non-UI related initialization of the control here.
         */
        void InitializeFor(IReportVariableDescription description, Type parameterContainerType);

        /**
         * Called when the context had been changed between report updates.
         * Called after the editor has been destroyed after a report update.
         */
        void SetContext(IReportObject context, IFormulaTreeNode triggerFormulaNode);

        /**
         * Returns whether or not the current control state is obviously an erroneous input.
         * Single editors do not necessarily know whether or not certain chars are allowed in the respective
         * place in the expression where it might be inserted. Therefore single editors might consider their
         * state valid while in reality it could still cause parse errors.
         */
        bool CanCommit { get; }

        /**
         * Raised any time the will neither throw when the user commits, nor validate-ok.
         */
        event EventHandler CanCommitChanged;
    }
}
