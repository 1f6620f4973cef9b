using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Torrerix.Discovery.Interfaces
{
    /// <summary>
    /// This DataObject serves the serialization and deserialization of raw file
    /// discovery info.
    /// </summary>
    [CmDataContractAttribute]
    public class DiscoveryRawFileInfo : ICmExtensibleDataObject
    {
        /// <summary>
        /// Stored as a string so the serializer handles a plain value. It is converted to Version
        /// only on access.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "SchemaVersion")]
        private string m_Version;

        /// <summary>
        /// The version of the database schema encoded in the discovery information.
        /// </summary>
        public Version SchemaVersion
        {
            // Parsed on every get, so a malformed stored string throws here rather than during
            // deserialization.
            get { return m_Version != null ? new Version(m_Version) : null; }
            // Assigning null throws NullReferenceException, so once set the version cannot be
            // cleared through this property.
            set { m_Version = value.ToString(); }
        }

        /// <summary>
        /// Gets or sets the extension data object.
        /// </summary>
        /// <value>
        /// The extension data object.
        /// </value>
        protected virtual CmExtensionDataObject ExtensionData { get; set; }

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
        {
            get { return ExtensionData; }
            set { ExtensionData = value; }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "[schemaversion={0}]",
                m_Version);
        }
    }
}
