namespace Mivotor.Common.ReportFormula.Extension
{
    /// <summary>
    /// The namespace for formula extensions; the editor imports it and no type of it is used yet.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
