using System;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing.GroupingGridConverter
{
    /// <summary>
    ///     Various setting parameters for the operation of the IConverter.ConvertToReportDefinition.
    /// </summary>
    [Flags]
    public enum ConverterOptions
    {
        /// <summary>
        ///     Convert both visible and Invisible GridColumn as well as all GridRow in GroupingGrid.
        ///     No unit markers will be created.
        /// </summary>
        Default = 0x0,

        /// <summary>
        ///     Indicates that only Visible columns will be converted.
        /// </summary>
        Visible = 0x1,

        /// <summary>
        ///     Export only selected rows to report definition.
        /// </summary>
        SelectedRows = 0x2,

        /// <summary>
        ///     Add units to column header. This option has no effect if the configuration of
        ///     grid does not support units.
        /// </summary>
        Units = 0x4
    }
}
