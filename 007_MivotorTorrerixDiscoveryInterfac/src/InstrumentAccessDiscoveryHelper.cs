using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Mivotor.Torrerix.Discovery.Interfaces
{
    /// <summary>
    /// Helper class to read and write a service information structure to the respective 
    /// discovery XML document. For instrument discovery info the <see cref="XElement"/>
    /// document passed to the methods of this class medate to be the immediate child 
    /// of the ICA element in the discovery info document.
    /// </summary>
    public static class InstrumentAccessDiscoveryHelper
    {
        /// <summary>
        /// XML tag of the element containing the uri of the sequence running in the instrument.
        /// </summary>
        public static readonly String SequenceUriTag = "SequenceUri";

        /// <summary>
        /// XML tag of the element containing the number of instruments of a instrument control agent.
        /// </summary>
        public static readonly String InstrumentCountTag = "InstrumentCount";

        /// <summary>
        /// Reads all sequences in a ICA instance's discovery info.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>The list of uris of the sequences running in the instruments handled by the ICA instance.</returns>
        public static IEnumerable<Uri> RunningSequenceCollection(this ServiceInfo serviceInfo)
        {
            List<Uri> sequenceUriList = new List<Uri>();

            // Only the first SequenceUri element is read, so the result has at most one entry, and
            // is empty when the element is absent or empty.
            XElement sequenceElement = serviceInfo.ServiceData.Element(SequenceUriTag);

            if (sequenceElement != null && !String.IsNullOrEmpty(sequenceElement.Value))
            {
                // The value is stored escaped and is unescaped before parsing. A value that is not
                // an absolute URI throws UriFormatException.
                Uri retVal = new Uri(Uri.UnescapeDataString(sequenceElement.Value));

                sequenceUriList.Add(retVal);
            }

            return sequenceUriList;
        }
    }
}
