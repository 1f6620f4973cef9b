using System;
using System.Xml.Linq;

namespace Mivotor.Torrerix.Discovery.Interfaces.Storage
{
    /// <summary>
    /// This class provides data for the <see cref="IFileStorage.ObjectsChangedHandler"/> event.
    /// </summary>
    public class ObjectsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets information used to query the server for the changes.
        /// </summary>
        /// <value>
        /// The information used to query the server for the changes.
        /// </value>
        public XElement QueryInfo { get; private set; }

        /// <summary>
        /// Initializes a new instance of the ObjectsChangedEventArgs class.
        /// </summary>
        /// <param name="queryInfo">Information used to query the server for the changes.</param>
        public ObjectsChangedEventArgs(XElement queryInfo)
        {
            // Stored without a null check, so handlers should allow for a null QueryInfo.
            QueryInfo = queryInfo;
        }
    }
}
