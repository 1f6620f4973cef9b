using System.Xml;

using Mivotor.Torrerix.ConsoleFramework;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
    // Allows the cell models to request the current layout and selected channel from its OWNER (Injection History).
    internal interface ICellModelDataProvider
    {
        /// <summary>
        /// Read on each request, so cells see the channel currently chosen.
        /// </summary>
        string SelectedChannel { get; }
        InjectionQueryResultCollection ResultCollection { get; }

        /// <summary>
        /// Returns an XmlDocument rather than a string, so cells read the layout as parsed XML.
        /// </summary>
        XmlDocument GetLayoutXml();

        InjectionTaskMaster TaskMaster { get; }
    }
}
