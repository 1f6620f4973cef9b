using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing
{
    /// <summary>
    ///     Provides operation for conversion of the instance to the corresponding sheet description structure.
    /// </summary>
    public interface ISheetDescriptionConvertible
    {
        /// <summary>
        ///     Returns ISheetDescription corresponding to this instance.
        /// </summary>
        ISheetDescription SheetDescription { get; }
    }
}
