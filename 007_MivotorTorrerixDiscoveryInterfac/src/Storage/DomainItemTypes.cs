namespace Mivotor.Torrerix.Discovery.Interfaces.Storage
{
    /// <summary>
    /// Lists the identifiers for different types of file items. Applications 
    /// may use custom identifiers.
    /// </summary>
    public static class DomainItemTypes
    {
        /// <summary>
        /// The identifier for panel objects.
        /// </summary>
        public static readonly string Panel = "Panel";

        /// <summary>
        /// The identifier for panel set objects.
        /// </summary>
        public static readonly string PanelSet = "PanelSet";
    }
}
