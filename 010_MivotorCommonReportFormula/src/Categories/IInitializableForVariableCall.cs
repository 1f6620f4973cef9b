namespace Mivotor.Common.ReportFormula.Categories
{
    /// <summary>
    /// You can implement this interface in a IParameterContainer: after parsing, a property of the parameter container
    /// will be set.
    /// </summary>
    public interface IInitializableForVariableCall
    {
        /// <summary>
        /// Called once the call has been parsed, so the container can read the call.
        /// </summary>
        void Initialize(VariableCall call);
    }
}
